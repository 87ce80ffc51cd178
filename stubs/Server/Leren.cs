// Stand-in for the school's Magister server: studiewijzers and projecten, opdrachten (ELO assignments),
// bronnen (course files) and digitaal lesmateriaal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static Magister.StubServer.Db;

namespace Magister.StubServer
{
    public static partial class SchoolApi
    {
        static bool Van(JsonObject o, int pid) => ((JsonArray)o["_pids"] ?? new JsonArray()).Any(x => I(x) == pid) || I(o["_pid"]) == pid;

        static JsonObject BronLinkOut(JsonObject b, string self)
        {
            var o = (JsonObject)Out(b);
            int soort = I(b["BronSoort"]);
            string contents = soort == 3 ? S(b["Referentie"]) : soort == 0 ? self : "/api/bijlagen/" + I(b["Id"]);
            if (Bestanden.TryGetValue(I(b["Id"]), out var f)) o["Grootte"] = f.Inhoud.Length;
            // Referentie is a number on the wire (BronDto/StudiewijzerBijlageDto); a link's URL travels in its Contents link
            if (!(b["Referentie"] is JsonValue r && r.TryGetValue<int>(out _))) o["Referentie"] = 0;
            // Zichtbaar is the date it becomes visible on the wire (DateTime?); the data's visibility flag stays here
            if (o["Zichtbaar"] is JsonValue z && z.GetValueKind() != System.Text.Json.JsonValueKind.String) o["Zichtbaar"] = null;
            o["Links"] = new JsonArray(Link("Self", self), Link("Contents", contents));
            return o;
        }

        // ---------- 3.7 studiewijzers & projecten ----------
        static void MapStudiewijzers(RouteGroupBuilder api, string pad, string soort, string priv)
        {
            IEnumerable<JsonObject> Lijst_(int pid) => All("studiewijzers").Where(s => S(s["_soort"]) == soort && Van(s, pid));
            JsonObject Kop(JsonObject s)
            {
                var o = (JsonObject)Out(s);
                o.Remove("Onderdelen");
                return o;
            }

            api.MapGet($"/api/leerlingen/{{pid:int}}/{pad}", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, priv) is IResult e) return e;
                var list = Lijst_(pid);
                var peil = Tijd(c.Request.Query["peildatum"]);
                if (peil != null) list = list.Where(s => D(s["Van"]) <= peil.Value.AddDays(1) && D(s["TotEnMet"]).AddDays(1) > peil.Value);
                string vakken = c.Request.Query["vakken"];
                if (!string.IsNullOrEmpty(vakken))
                {
                    var codes = vakken.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(v => int.TryParse(v, out var id) ? S(Find("vakken", id)?["Afkorting"]) : v.Trim())
                        .Where(x => x != null).ToList();
                    list = list.Where(s => ((JsonArray)s["VakCodes"]).Any(vc => codes.Contains(S(vc), StringComparer.OrdinalIgnoreCase)));
                }
                return Ok(Lijst(list.OrderBy(s => S(s["Titel"])).Select(s => (JsonNode)Kop(s))));
            });

            api.MapGet($"/api/leerlingen/{{pid:int}}/{pad}/{{sid:int}}", (HttpContext c, int pid, int sid) =>
            {
                if (Toegang(c, pid, priv) is IResult e) return e;
                var s = Lijst_(pid).FirstOrDefault(x => I(x["Id"]) == sid);
                if (s == null) return NotFound("Studiewijzer bestaat niet");
                var o = Kop(s);
                var onderdelen = ((JsonArray)s["Onderdelen"]).OfType<JsonObject>().Where(x => B(x["IsZichtbaar"])).OrderBy(x => I(x["Volgnummer"])).Select(x =>
                {
                    var od = (JsonObject)Out(x);
                    od.Remove("Bronnen");
                    return (JsonNode)od;
                });
                o["Onderdelen"] = Lijst(onderdelen);
                return Ok(o);
            });

            api.MapGet($"/api/leerlingen/{{pid:int}}/{pad}/{{sid:int}}/onderdelen/{{oid:int}}", (HttpContext c, int pid, int sid, int oid) =>
            {
                if (Toegang(c, pid, priv) is IResult e) return e;
                var s = Lijst_(pid).FirstOrDefault(x => I(x["Id"]) == sid);
                var od = s == null ? null : ((JsonArray)s["Onderdelen"]).OfType<JsonObject>().FirstOrDefault(x => I(x["Id"]) == oid && B(x["IsZichtbaar"]));
                if (od == null) return NotFound("Onderdeel bestaat niet");
                var o = (JsonObject)Out(od);
                o["Bronnen"] = new JsonArray(((JsonArray)od["Bronnen"] ?? new JsonArray()).OfType<JsonObject>().Where(b => b["Zichtbaar"] == null || B(b["Zichtbaar"]))
                    .OrderBy(b => I(b["Volgnr"])).Select(b => (JsonNode)BronLinkOut(b, $"/api/leerlingen/{pid}/{pad}/{sid}/onderdelen/{oid}")).ToArray());
                return Ok(o);
            });
        }

        // ---------- 3.8 opdrachten ----------
        static JsonObject VersieOut(int pid, JsonObject o, JsonObject v)
        {
            var r = (JsonObject)Out(v);
            r["OpdrachtId"] = I(o["Id"]);
            r["Vak"] = S(o["Vak"]);
            r["InleverenVoor"] = S(o["InleverenVoor"]);
            r["LeerlingBijlagen"] = BijlagenOut(v["LeerlingBijlagen"]);
            r["FeedbackBijlagen"] = BijlagenOut(v["FeedbackBijlagen"]);
            r["IsTeLaat"] = v["IngeleverdOp"] != null && D(v["IngeleverdOp"]) > D(o["InleverenVoor"]);
            r["Links"] = new JsonArray(Link("Self", $"/api/personen/{pid}/opdrachten/versie/{I(v["Id"])}"));
            return r;
        }

        static JsonObject OpdrachtOut(int pid, JsonObject o)
        {
            var r = (JsonObject)Out(o);
            r.Remove("Versies");
            var versies = ((JsonArray)o["Versies"] ?? new JsonArray()).OfType<JsonObject>().OrderBy(v => I(v["VersieNummer"])).ToList();
            var laatste = versies.LastOrDefault();
            r["StatusLaatsteOpdrachtVersie"] = laatste == null ? 5 : I(laatste["Status"]);
            r["LaatsteOpdrachtVersienummer"] = laatste == null ? 0 : I(laatste["VersieNummer"]);
            r["IngeleverdOp"] = laatste?["IngeleverdOp"]?.DeepClone();
            r["Beoordeling"] = laatste?["Beoordeling"]?.DeepClone();
            r["BeoordeeldOp"] = laatste?["BeoordeeldOp"]?.DeepClone();
            r["Bijlagen"] = BijlagenOut(o["Bijlagen"]);
            r["MagInleveren"] = MagInleveren(o, laatste);
            r["Links"] = new JsonArray(Link("Self", $"/api/personen/{pid}/opdrachten/{I(o["Id"])}"));
            r["VersieNavigatieItems"] = new JsonArray(versies.Select(v => (JsonNode)new JsonObject
            {
                ["Id"] = I(v["Id"]), ["Omschrijving"] = "Versie " + I(v["VersieNummer"]),
                ["Links"] = new JsonArray(Link("Self", $"/api/personen/{pid}/opdrachten/versie/{I(v["Id"])}"))
            }).ToArray());
            return r;
        }

        static bool MagInleveren(JsonObject o, JsonObject laatste) =>
            !B(o["Afgesloten"]) && (laatste == null || I(laatste["Status"]) is 2 or 3 or 5 or 7);

        static (JsonObject o, JsonObject v) Versie(int pid, int vid)
        {
            foreach (var o in All("opdrachten").Where(x => I(x["_pid"]) == pid))
            {
                var v = ((JsonArray)o["Versies"] ?? new JsonArray()).OfType<JsonObject>().FirstOrDefault(x => I(x["Id"]) == vid);
                if (v != null) return (o, v);
            }
            return (null, null);
        }

        static void MapLeren(RouteGroupBuilder api)
        {
            MapStudiewijzers(api, "studiewijzers", "studiewijzer", "Studiewijzers");
            MapStudiewijzers(api, "projecten", "project", "Projecten");

            api.MapGet("/api/personen/{pid:int}/opdrachten", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "EloOpdracht") is IResult e) return e;
                string status = c.Request.Query["status"];
                var list = All("opdrachten").Where(o => I(o["_pid"]) == pid).Select(o => OpdrachtOut(pid, o));
                if (string.Equals(status, "openstaand", StringComparison.OrdinalIgnoreCase)) list = list.Where(o => !B(o["Afgesloten"]) && I(o["StatusLaatsteOpdrachtVersie"]) != 1);
                else if (string.Equals(status, "afgesloten", StringComparison.OrdinalIgnoreCase)) list = list.Where(o => B(o["Afgesloten"]) || I(o["StatusLaatsteOpdrachtVersie"]) == 1);
                return Ok(Lijst(list.OrderBy(o => S(o["InleverenVoor"]))));
            });
            api.MapGet("/api/personen/{pid:int}/opdrachten/{oid:int}", (HttpContext c, int pid, int oid) =>
            {
                if (Toegang(c, pid, "EloOpdracht") is IResult e) return e;
                var o = All("opdrachten").FirstOrDefault(x => I(x["_pid"]) == pid && I(x["Id"]) == oid);
                return o == null ? NotFound("Opdracht bestaat niet") : Ok(OpdrachtOut(pid, o));
            });
            api.MapGet("/api/personen/{pid:int}/opdrachten/versie/{vid:int}", (HttpContext c, int pid, int vid) =>
            {
                if (Toegang(c, pid, "EloOpdracht") is IResult e) return e;
                var (o, v) = Versie(pid, vid);
                return v == null ? NotFound("Versie bestaat niet") : Ok(VersieOut(pid, o, v));
            });
            api.MapPut("/api/personen/{pid:int}/opdrachten/versie/{vid:int}", async (HttpContext c, int pid, int vid) =>
            {
                if (Toegang(c, pid, "EloOpdracht", "Update") is IResult e) return e;
                if (pid != MeId(c)) return Forbidden("Alleen de leerling zelf kan inleveren");
                var (o, v) = Versie(pid, vid);
                if (v == null) return NotFound("Versie bestaat niet");
                var laatste = ((JsonArray)o["Versies"]).OfType<JsonObject>().OrderBy(x => I(x["VersieNummer"])).Last();
                if (laatste != v || !MagInleveren(o, v)) return Forbidden("Deze versie kan niet meer worden gewijzigd");
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldige versie");
                if (G(body, "LeerlingOpmerking") != null) v["LeerlingOpmerking"] = S(G(body, "LeerlingOpmerking"));
                if (G(body, "LeerlingBijlagen") is JsonArray bl)
                {
                    var nieuw = new JsonArray();
                    foreach (var x in bl)
                    {
                        int id = I(G(x, "Id"));
                        if (!Bestanden.TryGetValue(id, out var f) || !f.Eigenaren.Contains(pid)) return Bad("Onbekende bijlage: " + id);
                        nieuw.Add(f.Node.DeepClone());
                    }
                    v["LeerlingBijlagen"] = nieuw;
                }
                int status = G(body, "Status") == null ? I(v["Status"]) : I(G(body, "Status"));
                if (status == 4 && I(v["Status"]) != 4)
                {
                    v["IngeleverdOp"] = Iso(DateTime.UtcNow);
                    v["Status"] = 4;
                }
                else if (status == 2 && I(v["Status"]) == 5)
                {
                    v["GestartOp"] = Iso(DateTime.UtcNow);
                    v["Status"] = 2;
                }
                else if (status != I(v["Status"])) return Bad("Ongeldige statusovergang");
                return Ok(VersieOut(pid, o, v));
            });

            // ---------- 3.9 bronnen & leermiddelen ----------
            api.MapGet("/api/personen/{pid:int}/bronnen", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Bronnen") is IResult e) return e;
                var mine = All("bronnen").Where(b => Van(b, pid));
                int parent = 0;
                if (int.TryParse(c.Request.Query["parentId"], out var p))
                {
                    if (p != 0 && !mine.Any(b => I(b["Id"]) == p && I(b["BronSoort"]) == 0)) return NotFound("Map bestaat niet");
                    parent = p;
                }
                var list = mine.Where(b => I(b["ParentId"]) == parent);
                if (int.TryParse(c.Request.Query["soort"], out var soort) && c.Request.Query["parentId"].Count == 0) list = list.Where(b => I(b["BronSoort"]) == soort);
                return Ok(Lijst(list.OrderBy(b => I(b["VolgNr"])).Select(b => (JsonNode)BronLinkOut(b, I(b["BronSoort"]) == 0 ? $"/api/personen/{pid}/bronnen?parentId={I(b["Id"])}" : "/api/bijlagen/" + I(b["Id"])))));
            });

            api.MapGet("/api/personen/{pid:int}/lesmateriaal", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "DigitaalLesmateriaal") is IResult e) return e;
                return Ok(Lijst(All("lesmateriaal").Where(l => I(l["_pid"]) == pid).Select(l =>
                {
                    var o = (JsonObject)Out(l);
                    var vak = Find("vakken", I(l["_vak"]));
                    o["Vak"] = vak == null ? null : new JsonObject { ["Id"] = I(vak["Id"]), ["Afkorting"] = S(vak["Afkorting"]), ["Omschrijving"] = S(vak["Omschrijving"]), ["Naam"] = S(vak["Omschrijving"]) };
                    o["Links"] = new JsonArray(Link("content", $"/api/personen/{pid}/lesmateriaal/{I(l["Id"])}/content"));
                    return (JsonNode)o;
                })));
            });
            api.MapGet("/api/personen/{pid:int}/lesmateriaal/{lid:int}/content", (HttpContext c, int pid, int lid) =>
            {
                if (Toegang(c, pid, "DigitaalLesmateriaal") is IResult e) return e;
                var l = All("lesmateriaal").FirstOrDefault(x => I(x["_pid"]) == pid && I(x["Id"]) == lid);
                if (l == null) return NotFound("Lesmateriaal bestaat niet");
                if (I(l["Status"]) != 0) return Forbidden("Dit lesmateriaal is niet actief");
                return Results.Redirect(S(l["_url"]));
            });
            api.MapGet("/ecs/dtdl/{ean}/redirect", (HttpContext c, string ean) =>
            {
                var mijn = new[] { MeId(c) }.Concat(Kinderen(Me(c)));
                var l = All("lesmateriaal").FirstOrDefault(x => S(x["EAN"]) == ean && mijn.Contains(I(x["_pid"])));
                return l == null ? NotFound("Lesmateriaal bestaat niet") : Results.Redirect(S(l["_url"]));
            });
            api.MapPost("/api/nonce", async (HttpContext c) =>
            {
                var body = await Body(c);
                var url = S(G(body, "Url"));
                if (string.IsNullOrEmpty(url)) return Bad("Url is verplicht");
                return Ok(new JsonObject
                {
                    ["Message"] = "OK", ["Nonce"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)), ["Url"] = url, ["SessionId"] = Guid.NewGuid().ToString()
                });
            });
        }
    }
}
