// Stand-in for the school's Magister server: messages (v1 API under /api/personen/{pid}/berichten and
// the newer Zen API under /api/berichten), contacts, uploads and attachment downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static Magister.StubServer.Db;

namespace Magister.StubServer
{
    public static partial class SchoolApi
    {
        static JsonObject Contact(int id) => (JsonObject)Persoon(id) ?? Medewerker(id) ?? Find("groepen", id);
        static bool IsGroep(int id) => Find("groepen", id) != null;
        static string ContactNaam(int id)
        {
            var c = Contact(id);
            if (c == null) return "Onbekend";
            return IsGroep(id) ? S(c["Omschrijving"]) : c["Naam"] != null ? S(c["Naam"]) : Naam(c);
        }

        static JsonObject ContactDto(int id)
        {
            var c = Contact(id);
            bool groep = IsGroep(id);
            return new JsonObject
            {
                ["Id"] = id, ["Achternaam"] = groep ? null : S(c?["Achternaam"]), ["Voornaam"] = groep ? null : S(c?["Roepnaam"]),
                ["Tussenvoegsel"] = groep ? null : S(c?["Tussenvoegsel"]), ["Naam"] = ContactNaam(id), ["Type"] = groep ? 1 : 3
            };
        }

        static JsonObject Map(int pid, int id) => All("mappen").FirstOrDefault(m => I(m["_pid"]) == pid && I(m["Id"]) == id);
        static IEnumerable<JsonObject> Berichten(int pid) => All("berichten").Where(b => I(b["_pid"]) == pid);
        static JsonObject Bericht(int pid, int id) => Berichten(pid).FirstOrDefault(b => I(b["Id"]) == id);

        static JsonObject BerichtOut(JsonObject b, bool inhoud)
        {
            var map = Map(I(b["_pid"]), I(b["MapId"]));
            var o = new JsonObject
            {
                ["Id"] = I(b["Id"]), ["MapId"] = I(b["MapId"]), ["MapTitel"] = S(map?["Naam"]), ["Onderwerp"] = S(b["Onderwerp"]),
                ["Afzender"] = ContactDto(I(b["_afzender"])), ["IngekortBericht"] = Kort(S(b["Inhoud"])), ["VerstuurdOp"] = S(b["VerstuurdOp"]),
                ["IsGelezen"] = B(b["IsGelezen"]), ["HeeftPrioriteit"] = B(b["HeeftPrioriteit"]), ["HeeftBijlagen"] = ((JsonArray)b["Bijlagen"])?.Count > 0,
                ["Ontvangers"] = new JsonArray(((JsonArray)b["_aan"]).Select(x => (JsonNode)ContactDto(I(x))).ToArray()),
                ["Begin"] = S(b["Begin"] ?? b["VerstuurdOp"]), ["Einde"] = S(b["Einde"]), ["Soort"] = b["Soort"] == null ? 1 : I(b["Soort"]),
                ["ToonOpVandaagscherm"] = B(b["ToonOpVandaagscherm"]), ["Bijlagen"] = BijlagenOut(b["Bijlagen"])
            };
            if (inhoud) o["Inhoud"] = S(b["Inhoud"]);
            return o;
        }
        static string Kort(string html)
        {
            var t = Tekst(html);
            return t.Length > 100 ? t.Substring(0, 100) + "..." : t;
        }

        /// <summary>Sends a message: a copy in the sender's Verzonden items (2) and one in each recipient's Postvak IN (1).</summary>
        static JsonObject Verstuur(int van, string onderwerp, string inhoud, bool prio, List<int> aan, List<int> cc, List<int> bijlagen, out string fout)
        {
            fout = null;
            if (string.IsNullOrWhiteSpace(onderwerp)) { fout = "Onderwerp is verplicht"; return null; }
            if (aan.Count + cc.Count == 0) { fout = "Er is geen ontvanger opgegeven"; return null; }
            var onbekend = aan.Concat(cc).Where(x => Contact(x) == null).ToList();
            if (onbekend.Count > 0) { fout = "Onbekende ontvanger: " + string.Join(", ", onbekend); return null; }
            var files = new List<Bestand>();
            foreach (var id in bijlagen)
            {
                if (!Bestanden.TryGetValue(id, out var f) || !f.Eigenaren.Contains(van)) { fout = "Onbekende bijlage: " + id; return null; }
                files.Add(f);
            }
            var personen = aan.Concat(cc).SelectMany(x => IsGroep(x) ? ((JsonArray)Find("groepen", x)["_leden"]).Select(l => I(l)) : new[] { x })
                .Where(x => Persoon(x)?["_login"] != null || Map(x, 1) != null).Distinct().ToList();
            string now = Iso(DateTime.UtcNow);
            JsonObject Kopie(int eigenaar, int map, bool gelezen)
            {
                var b = new JsonObject
                {
                    ["_pid"] = eigenaar, ["Id"] = NewId(), ["MapId"] = map, ["Onderwerp"] = onderwerp, ["Inhoud"] = inhoud ?? "", ["_afzender"] = van,
                    ["_aan"] = new JsonArray(aan.Select(x => (JsonNode)x).ToArray()), ["_cc"] = new JsonArray(cc.Select(x => (JsonNode)x).ToArray()),
                    ["VerstuurdOp"] = now, ["IsGelezen"] = gelezen, ["HeeftPrioriteit"] = prio, ["Soort"] = 1,
                    ["Bijlagen"] = new JsonArray(files.Select(f => f.Node.DeepClone()).ToArray())
                };
                foreach (var f in files) f.Eigenaren.Add(eigenaar);
                A("berichten").Add(b);
                return b;
            }
            var verzonden = Kopie(van, 2, true);
            foreach (var p in personen) Kopie(p, 1, false);
            return verzonden;
        }

        static int OngelezenIn(int pid, int map) => Berichten(pid).Count(b => I(b["MapId"]) == map && !B(b["IsGelezen"]));

        static void Verwijder(JsonObject b)
        {
            if (I(b["MapId"]) == 3) A("berichten").Remove(b);
            else b["MapId"] = 3;
        }

        static void VerwijderMap(int pid, JsonObject m)
        {
            foreach (var sub in All("mappen").Where(x => I(x["_pid"]) == pid && I(x["ParentId"]) == I(m["Id"])).ToList()) VerwijderMap(pid, sub);
            foreach (var b in Berichten(pid).Where(b => I(b["MapId"]) == I(m["Id"])).ToList()) b["MapId"] = 3;
            A("mappen").Remove(m);
        }

        static IResult BijlageToegang(HttpContext c, int id)
        {
            if (!Bestanden.TryGetValue(id, out var f)) return NotFound("Bijlage bestaat niet");
            var me = Me(c);
            var mijn = new[] { I(me["Id"]) }.Concat(Kinderen(me).Where(k => ZichtbaarVoorOuder(Persoon(k))));
            return f.Eigenaren.Any(mijn.Contains) ? null : Forbidden("Geen toegang tot deze bijlage");
        }

        static IResult Download(HttpContext c, int id, bool alleenAfbeelding = false)
        {
            if (BijlageToegang(c, id) is IResult e) return e;
            var f = Bestanden[id];
            var ct = S(f.Node["ContentType"]) ?? "application/octet-stream";
            if (alleenAfbeelding && !ct.StartsWith("image/")) return NotFound("Geen miniatuur");
            return Results.File(f.Inhoud, ct, S(f.Node["Naam"]), enableRangeProcessing: true);
        }

        // ---------- 3.4 v1 ----------
        static void MapBerichten(RouteGroupBuilder api)
        {
            api.MapGet("/api/bijlagen/{id:int}", (HttpContext c, int id) => Download(c, id));

            api.MapGet("/api/personen/{pid:int}/berichten/mappen", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                int parent = int.TryParse(c.Request.Query["parentId"], out var p) ? p : 0;
                return Ok(Lijst(All("mappen").Where(m => I(m["_pid"]) == pid && I(m["ParentId"]) == parent).OrderBy(m => I(m["Id"]))
                    .Select(m => (JsonNode)new JsonObject { ["Id"] = I(m["Id"]), ["Naam"] = S(m["Naam"]), ["OngelezenBerichten"] = OngelezenIn(pid, I(m["Id"])), ["ParentId"] = I(m["ParentId"]) })));
            });

            api.MapGet("/api/personen/{pid:int}/berichten", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var q = c.Request.Query;
                var list = Berichten(pid);
                if (int.TryParse(q["mapId"], out var mapId))
                {
                    if (Map(pid, mapId) == null) return NotFound("Map bestaat niet");
                    list = list.Where(b => I(b["MapId"]) == mapId);
                }
                if (bool.TryParse(q["gelezen"], out var gelezen)) list = list.Where(b => B(b["IsGelezen"]) == gelezen);
                var sorted = list.OrderByDescending(b => S(b["VerstuurdOp"])).ToList();
                if (string.Equals(q["count"], "true", StringComparison.OrdinalIgnoreCase)) return Ok(Lijst(Array.Empty<JsonNode>(), sorted.Count));
                int skip = Int(q["skip"]) ?? 0, top = Int(q["top"]) ?? int.MaxValue;
                return Ok(Lijst(sorted.Skip(skip).Take(top).Select(b => (JsonNode)BerichtOut(b, false)), sorted.Count));
            });

            api.MapGet("/api/personen/{pid:int}/berichten/{id:int}", (HttpContext c, int pid, int id) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var b = Bericht(pid, id);
                return b == null ? NotFound("Bericht bestaat niet") : Ok(BerichtOut(b, true));
            });

            api.MapPost("/api/personen/{pid:int}/berichten", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Berichten", "Create") is IResult e) return e;
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldig bericht");
                var aan = ((G(body, "Ontvangers") as JsonArray) ?? new JsonArray()).Select(x => I(G(x, "Id"))).ToList();
                var bijl = ((G(body, "Bijlagen") as JsonArray) ?? new JsonArray()).Select(x => I(G(x, "Id"))).ToList();
                var b = Verstuur(pid, S(G(body, "Onderwerp")), S(G(body, "Inhoud")), B(G(body, "HeeftPrioriteit")), aan, new List<int>(), bijl, out var fout);
                if (b == null) return Bad(fout);
                return Created($"/api/personen/{pid}/berichten/{I(b["Id"])}", BerichtOut(b, true));
            });

            api.MapPut("/api/personen/{pid:int}/berichten/{id:int}", async (HttpContext c, int pid, int id) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var b = Bericht(pid, id);
                if (b == null) return NotFound("Bericht bestaat niet");
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldig bericht");
                if (G(body, "MapId") != null && I(G(body, "MapId")) != I(b["MapId"]))
                {
                    if (Map(pid, I(G(body, "MapId"))) == null) return Bad("Map bestaat niet");
                    b["MapId"] = I(G(body, "MapId"));
                }
                if (G(body, "IsGelezen") != null) b["IsGelezen"] = B(G(body, "IsGelezen"));
                return Ok(BerichtOut(b, true));
            });

            api.MapDelete("/api/personen/{pid:int}/berichten/{id:int}", (HttpContext c, int pid, int id) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var b = Bericht(pid, id);
                if (b == null) return NotFound("Bericht bestaat niet");
                Verwijder(b);
                return Results.NoContent();
            });

            api.MapPost("/api/personen/{pid:int}/berichten/mappen", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var body = await Body(c);
                var naam = S(G(body, "naam"));
                if (string.IsNullOrWhiteSpace(naam)) return Bad("Naam is verplicht");
                int parent = I(G(body, "parentId"));
                if (parent != 0 && Map(pid, parent) == null) return Bad("Bovenliggende map bestaat niet");
                int id = Math.Max(100, All("mappen").Where(m => I(m["_pid"]) == pid).Max(m => I(m["Id"])) + 1);
                var m = new JsonObject { ["_pid"] = pid, ["Id"] = id, ["Naam"] = naam.Trim(), ["ParentId"] = parent };
                A("mappen").Add(m);
                return Created($"/api/personen/{pid}/berichten/mappen/{id}", new JsonObject { ["Id"] = id, ["Naam"] = naam.Trim(), ["OngelezenBerichten"] = 0, ["ParentId"] = parent });
            });

            api.MapPut("/api/personen/{pid:int}/berichten/mappen", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var body = await Body(c);
                var m = Map(pid, I(G(body, "Id")));
                if (m == null) return NotFound("Map bestaat niet");
                if (I(m["Id"]) < 100) return Forbidden("Een systeemmap kan niet worden gewijzigd");
                var naam = S(G(body, "Naam"));
                if (string.IsNullOrWhiteSpace(naam)) return Bad("Naam is verplicht");
                m["Naam"] = naam.Trim();
                if (G(body, "ParentId") != null)
                {
                    int parent = I(G(body, "ParentId"));
                    if (parent != 0 && (Map(pid, parent) == null || parent == I(m["Id"]))) return Bad("Bovenliggende map bestaat niet");
                    m["ParentId"] = parent;
                }
                return Ok(new JsonObject { ["Id"] = I(m["Id"]), ["Naam"] = S(m["Naam"]), ["OngelezenBerichten"] = OngelezenIn(pid, I(m["Id"])), ["ParentId"] = I(m["ParentId"]) });
            });

            api.MapDelete("/api/personen/{pid:int}/berichten/mappen/{mid:int}", (HttpContext c, int pid, int mid) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                var m = Map(pid, mid);
                if (m == null) return NotFound("Map bestaat niet");
                if (mid < 100) return Forbidden("Een systeemmap kan niet worden verwijderd");
                VerwijderMap(pid, m);
                return Results.NoContent();
            });

            api.MapGet("/api/personen/{pid:int}/contactpersonen", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Berichten") is IResult e) return e;
                string type = c.Request.Query["contactPersoonType"], q = c.Request.Query["q"];
                var t = (type ?? "").ToLowerInvariant();
                var kandidaten = new List<JsonObject>();
                if (t == "" || t.Contains("pers") || t.Contains("docent") || t.Contains("medew") || t == "3") kandidaten.AddRange(All("medewerkers"));
                if (t == "" || t.Contains("leerling") || t == "3") kandidaten.AddRange(All("personen").Where(p => S(p["_rol"]) == "Leerling"));
                var ids = kandidaten.Where(k => string.IsNullOrEmpty(q) || ContactNaam(I(k["Id"])).Contains(q, StringComparison.OrdinalIgnoreCase)
                                                 || (S(k["Docentcode"]) ?? "").Equals(q, StringComparison.OrdinalIgnoreCase))
                    .Select(k => I(k["Id"])).Distinct();
                return Ok(Lijst(ids.Select(id => (JsonNode)ContactDto(id))));
            });
        }

        // ---------- 3.5 Zen ----------
        // isAanOuder: addressed to the parents of this pupil; a message here goes to its recipients themselves, never to a pupil's parents
        static JsonObject ZenContact(int id) => new JsonObject
        {
            ["id"] = id, ["weergavenaam"] = ContactNaam(id), ["type"] = IsGroep(id) ? "Groep" : "Persoon", ["isAanOuder"] = false,
            ["links"] = new JsonObject { ["self"] = ZenLink("self", $"/api/contacten/personen/{id}") }
        };
        static JsonObject ZenMap(int pid, JsonObject m)
        {
            int id = I(m["Id"]);
            return new JsonObject
            {
                ["id"] = id, ["naam"] = S(m["Naam"]), ["bovenliggendeId"] = I(m["ParentId"]), ["aantalOngelezen"] = OngelezenIn(pid, id),
                ["links"] = new JsonObject
                {
                    ["self"] = ZenLink("self", $"/api/berichten/mappen/{id}"), ["berichten"] = ZenLink("berichten", $"/api/berichten/mappen/{id}/berichten"),
                    ["children"] = ZenLink("children", $"/api/berichten/mappen/alle?bovenliggendeId={id}")
                }
            };
        }
        static JsonObject ZenBijlage(JsonObject b)
        {
            int id = I(b["Id"]);
            var ct = S(b["ContentType"]) ?? "application/octet-stream";
            var links = new JsonObject { ["self"] = ZenLink("self", $"/api/berichten/bijlagen/{id}"), ["download"] = ZenLink("download", $"/api/berichten/bijlagen/{id}/download") };
            if (ct.StartsWith("image/")) links["thumb"] = ZenLink("thumb", $"/api/berichten/bijlagen/{id}/thumb");
            return new JsonObject
            {
                ["id"] = id, ["naam"] = S(b["Naam"]), ["contentType"] = ct, ["grootte"] = Bestanden.TryGetValue(id, out var f) ? f.Inhoud.Length : 0,
                ["aangemaaktOp"] = S(b["Datum"]), ["gewijzigdOp"] = S(b["Datum"]), ["Status"] = "Available", ["links"] = links
            };
        }
        static JsonObject ZenBericht(JsonObject b, bool vol)
        {
            int id = I(b["Id"]);
            int van = I(b["_afzender"]);
            var o = new JsonObject
            {
                ["id"] = id, ["onderwerp"] = S(b["Onderwerp"]),
                ["afzender"] = new JsonObject { ["id"] = van, ["naam"] = ContactNaam(van), ["links"] = new JsonObject { ["self"] = ZenLink("self", $"/api/contacten/personen/{van}") } },
                ["ontvangers"] = new JsonArray(((JsonArray)b["_aan"]).Select(x => (JsonNode)ZenContact(I(x))).ToArray()),
                ["heeftPrioriteit"] = B(b["HeeftPrioriteit"]), ["heeftBijlagen"] = ((JsonArray)b["Bijlagen"])?.Count > 0, ["isGelezen"] = B(b["IsGelezen"]),
                ["verzondenOp"] = S(b["VerstuurdOp"]), ["mapId"] = I(b["MapId"]),
                ["links"] = new JsonObject
                {
                    ["self"] = ZenLink("self", $"/api/berichten/berichten/{id}"), ["map"] = ZenLink("map", $"/api/berichten/mappen/{I(b["MapId"])}"),
                    ["bijlagen"] = ZenLink("bijlagen", $"/api/berichten/berichten/{id}/bijlagen")
                }
            };
            if (vol)
            {
                o["inhoud"] = S(b["Inhoud"]);
                o["kopieOntvangers"] = new JsonArray(((JsonArray)b["_cc"] ?? new JsonArray()).Select(x => (JsonNode)ZenContact(I(x))).ToArray());
                o["blindeKopieOntvangers"] = new JsonArray();
            }
            return o;
        }

        static void MapZen(RouteGroupBuilder api)
        {
            api.MapGet("/api/berichten/mappen/alle", (HttpContext c) =>
            {
                if (Toegang(c, MeId(c), "Berichten") is IResult e) return e;
                int me = MeId(c);
                var mappen = All("mappen").Where(m => I(m["_pid"]) == me);
                if (int.TryParse(c.Request.Query["bovenliggendeId"], out var parent)) mappen = mappen.Where(m => I(m["ParentId"]) == parent);
                var list = mappen.OrderBy(m => I(m["Id"])).Select(m => (JsonNode)ZenMap(me, m)).ToList();
                return Ok(ZenLijst(list, list.Count, "/api/berichten/mappen/alle"));
            });
            api.MapGet("/api/berichten/mappen/{id:int}", (HttpContext c, int id) =>
            {
                var m = Map(MeId(c), id);
                return m == null ? NotFound("Map bestaat niet") : Ok(ZenMap(MeId(c), m));
            });
            api.MapGet("/api/berichten/mappen/{id:int}/berichten", (HttpContext c, int id) =>
            {
                if (Toegang(c, MeId(c), "Berichten") is IResult e) return e;
                int me = MeId(c);
                if (Map(me, id) == null) return NotFound("Map bestaat niet");
                var q = c.Request.Query;
                var list = Berichten(me).Where(b => I(b["MapId"]) == id);
                string status = q["gelezenStatus"];
                if (string.Equals(status, "Gelezen", StringComparison.OrdinalIgnoreCase)) list = list.Where(b => B(b["IsGelezen"]));
                else if (string.Equals(status, "Ongelezen", StringComparison.OrdinalIgnoreCase)) list = list.Where(b => !B(b["IsGelezen"]));
                else if (!string.IsNullOrEmpty(status) && !string.Equals(status, "Alle", StringComparison.OrdinalIgnoreCase)) return Bad("gelezenStatus moet Alle, Gelezen of Ongelezen zijn");
                string woorden = q["trefwoorden"];
                if (!string.IsNullOrWhiteSpace(woorden))
                    foreach (var w in woorden.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        list = list.Where(b => S(b["Onderwerp"]).Contains(w, StringComparison.OrdinalIgnoreCase) || Tekst(S(b["Inhoud"])).Contains(w, StringComparison.OrdinalIgnoreCase)
                                               || ContactNaam(I(b["_afzender"])).Contains(w, StringComparison.OrdinalIgnoreCase));
                var sorted = list.OrderByDescending(b => S(b["VerstuurdOp"])).ToList();
                int skip = Int(q["skip"]) ?? 0, top = Int(q["top"]) ?? 30;
                return Ok(ZenLijst(sorted.Skip(skip).Take(top).Select(b => (JsonNode)ZenBericht(b, false)), sorted.Count, $"/api/berichten/mappen/{id}/berichten{c.Request.QueryString}"));
            });
            api.MapGet("/api/berichten/berichten/{id:int}", (HttpContext c, int id) =>
            {
                var b = Bericht(MeId(c), id);
                return b == null ? NotFound("Bericht bestaat niet") : Ok(ZenBericht(b, true));
            });
            api.MapPut("/api/berichten/berichten/{id:int}", async (HttpContext c, int id) =>
            {
                var b = Bericht(MeId(c), id);
                if (b == null) return NotFound("Bericht bestaat niet");
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldige body");
                if (G(body, "MapId") != null && I(G(body, "MapId")) != 0)
                {
                    if (Map(MeId(c), I(G(body, "MapId"))) == null) return Bad("Map bestaat niet");
                    b["MapId"] = I(G(body, "MapId"));
                }
                if (G(body, "IsGelezen") != null) b["IsGelezen"] = B(G(body, "IsGelezen"));
                return Results.NoContent();
            });
            api.MapMethods("/api/berichten/berichten", new[] { "PATCH" }, async (HttpContext c) =>
            {
                var body = await Body(c);
                if (G(body, "Berichten") is not JsonArray lijst) return Bad("Berichten ontbreekt");
                var wijzigingen = new List<(JsonObject b, int map)>();
                foreach (var item in lijst)
                {
                    var b = Bericht(MeId(c), I(G(item, "BerichtId")));
                    if (b == null) return NotFound("Bericht bestaat niet: " + I(G(item, "BerichtId")));
                    foreach (var op in (G(item, "patch") as JsonArray) ?? new JsonArray())
                    {
                        if (S(G(op, "op")) != "replace" || !string.Equals(S(G(op, "path")), "/MapId", StringComparison.OrdinalIgnoreCase))
                            return Bad("Alleen 'replace' van /MapId wordt ondersteund");
                        int map = I(G(op, "value"));
                        if (Map(MeId(c), map) == null) return Bad("Map bestaat niet: " + map);
                        wijzigingen.Add((b, map));
                    }
                }
                foreach (var (b, map) in wijzigingen) b["MapId"] = map;
                return Results.NoContent();
            });
            api.MapDelete("/api/berichten/berichten/{id:int}", (HttpContext c, int id) =>
            {
                var b = Bericht(MeId(c), id);
                if (b == null) return NotFound("Bericht bestaat niet");
                Verwijder(b);
                return Results.NoContent();
            });
            api.MapPost("/api/berichten/berichten", async (HttpContext c) =>
            {
                if (Toegang(c, MeId(c), "Berichten", "Create") is IResult e) return e;
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldig bericht");
                var aan = ((G(body, "Geadresseerden") as JsonArray) ?? new JsonArray()).Select(x => I(G(x, "Id"))).ToList();
                var cc = ((G(body, "KopieGeadresseerden") as JsonArray) ?? new JsonArray()).Select(x => I(G(x, "Id"))).ToList();
                var bijl = ((G(body, "Bijlagen") as JsonArray) ?? new JsonArray()).Select(x => I(G(x, "Id"))).ToList();
                var b = Verstuur(MeId(c), S(G(body, "Onderwerp")), S(G(body, "Inhoud")), B(G(body, "HeeftPrioriteit")), aan, cc, bijl, out var fout);
                if (b == null) return Bad(fout);
                return Created($"/api/berichten/berichten/{I(b["Id"])}", ZenBericht(b, true));
            });
            api.MapGet("/api/berichten/berichten/{id:int}/bijlagen", (HttpContext c, int id) =>
            {
                var b = Bericht(MeId(c), id);
                if (b == null) return NotFound("Bericht bestaat niet");
                var list = ((JsonArray)b["Bijlagen"] ?? new JsonArray()).OfType<JsonObject>().Select(x => (JsonNode)ZenBijlage(x)).ToList();
                return Ok(ZenLijst(list, list.Count, $"/api/berichten/berichten/{id}/bijlagen"));
            });
            api.MapGet("/api/berichten/bijlagen/{id:int}", (HttpContext c, int id) =>
            {
                if (BijlageToegang(c, id) is IResult e) return e;
                return Ok(ZenBijlage(Bestanden[id].Node));
            });
            api.MapGet("/api/berichten/bijlagen/{id:int}/download", (HttpContext c, int id) => Download(c, id));
            api.MapGet("/api/berichten/bijlagen/{id:int}/thumb", (HttpContext c, int id) => Download(c, id, true));

            api.MapPost("/api/bestanden", async (HttpContext c) =>
            {
                if (!c.Request.HasFormContentType) return Bad("multipart/form-data verwacht");
                var form = await c.Request.ReadFormAsync();
                var file = form.Files.GetFile("file") ?? form.Files.FirstOrDefault();
                if (file == null) return Bad("Geen bestand ontvangen");
                var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                var node = new JsonObject
                {
                    ["Id"] = NewId(), ["Naam"] = Path.GetFileName(file.FileName), ["ContentType"] = string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType,
                    ["BronSoort"] = 1, ["Datum"] = Iso(DateTime.UtcNow)
                };
                var f = new Bestand { Node = node, Inhoud = ms.ToArray() };
                f.Eigenaren.Add(MeId(c));
                node["Grootte"] = f.Inhoud.Length;
                Bestanden[I(node["Id"])] = f;
                return Ok(new JsonArray(new JsonObject { ["Id"] = I(node["Id"]), ["Naam"] = S(node["Naam"]) }));
            });

            api.MapGet("/api/berichten/handtekening", (HttpContext c) =>
            {
                var h = S(Me(c)["_handtekening"]);
                return Ok(new JsonObject { ["handtekening"] = h ?? "", ["heeftStandaardOndertekening"] = !string.IsNullOrEmpty(h) });
            });

            api.MapGet("/api/contacten/personen", (HttpContext c) =>
            {
                var q = c.Request.Query;
                string z = q["q"];
                int skip = Int(q["skip"]) ?? 0, top = Int(q["top"]) ?? 20;
                var me = Me(c);
                var kandidaten = All("medewerkers").Select(m => (m, "Medewerker")).ToList();
                if (!IsOuder(me)) kandidaten.AddRange(All("personen").Where(p => S(p["_rol"]) == "Leerling" && I(p["Id"]) != MeId(c)).Select(p => (p, "Leerling")));
                var hits = kandidaten.Where(k => string.IsNullOrEmpty(z) || ContactNaam(I(k.Item1["Id"])).Contains(z, StringComparison.OrdinalIgnoreCase)
                                                 || (S(k.Item1["Docentcode"]) ?? "").Equals(z, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(k => S(k.Item1["Achternaam"])).ToList();
                var items = hits.Skip(skip).Take(top).Select(k =>
                {
                    var p = k.Item1; int id = I(p["Id"]);
                    var links = new JsonObject { ["self"] = ZenLink("self", $"/api/contacten/personen/{id}") };
                    if (p["_foto"] != null) links["foto"] = ZenLink("foto", $"/api/contacten/personen/{id}/foto");
                    var klas = All("aanmeldingen").FirstOrDefault(a => I(a["_pid"]) == id && B(a["IsHoofdAanmelding"]));
                    return (JsonNode)new JsonObject
                    {
                        ["id"] = id, ["voorletters"] = S(p["Voorletters"]), ["Roepnaam"] = S(p["Roepnaam"]), ["Tussenvoegsel"] = S(p["Tussenvoegsel"]),
                        ["achternaam"] = S(p["Achternaam"]), ["code"] = S(p["Docentcode"]), ["type"] = k.Item2, ["klas"] = S(klas?["Groep"]?["Omschrijving"]),
                        ["links"] = links
                    };
                });
                return Ok(ZenLijst(items, hits.Count, $"/api/contacten/personen{c.Request.QueryString}"));
            });
            api.MapGet("/api/contacten/groepen", (HttpContext c) =>
            {
                if (Medewerker(MeId(c)) == null) return Forbidden("Alleen medewerkers kunnen groepen adresseren");
                string z = c.Request.Query["q"];
                var hits = All("groepen").Where(g => string.IsNullOrEmpty(z) || S(g["Omschrijving"]).Contains(z, StringComparison.OrdinalIgnoreCase)).ToList();
                var list = hits.Skip(Int(c.Request.Query["skip"]) ?? 0).Take(Int(c.Request.Query["top"]) ?? 20)
                    .Select(g => (JsonNode)new JsonObject { ["id"] = I(g["Id"]), ["code"] = S(g["Omschrijving"]), ["type"] = "Klas" }).ToList();
                return Ok(ZenLijst(list, hits.Count, $"/api/contacten/groepen{c.Request.QueryString}"));
            });
            api.MapGet("/api/contacten/personen/{id:int}/foto", (HttpContext c, int id) =>
            {
                var p = Medewerker(id) ?? Persoon(id);
                if (p == null || p["_foto"] == null) return NotFound("Geen foto");
                return Results.File(Png(S(p["_foto"]), 96), "image/png");
            });
        }
    }
}
