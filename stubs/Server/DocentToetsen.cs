// Stand-in for the school's Magister server (the school host's /api): a teacher's tests ("toetsen") in the teacher app.
// A test is taken by the pupils of its class; each pupil's study ("cijferStudies") has a subject ("studievak") with grade
// columns per period, and the test is linked per study to one column ("_koppelingen"). Grades entered for a test
// ("toetsBeoordelingen") are provisional until the test is published. A retake makes the test the first chance under a
// hidden result test whose column holds the highest chance; a period's average column is computed from the grades.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static Magister.StubServer.Db;
using static Magister.StubServer.SchoolApi;

namespace Magister.StubServer
{
    public static class DocentToetsen
    {
        static readonly CultureInfo Nl = CultureInfo.GetCultureInfo("nl-NL");

        /// <summary>null when test id exists and is the signed-in teacher's; else 404/403.</summary>
        static IResult Eigen(HttpContext c, int id, out JsonObject t)
        {
            t = Find("toetsen", id);
            if (t == null) return NotFound("Toets bestaat niet");
            return Docent.IsDocent(c) && I(t["_docent"]) == MeId(c) ? null : Forbidden("Alleen de docent van de toets heeft toegang");
        }

        static IEnumerable<int> Leden(JsonObject t) => Docent.Leden(S(t["_klas"]));

        static JsonObject StudieVan(int pid) => All("cijferStudies").FirstOrDefault(s => ((JsonArray)s["_leerlingen"]).Any(l => I(l) == pid));

        static IEnumerable<(JsonObject Studie, JsonObject Vak)> Studievakken() =>
            All("cijferStudies").SelectMany(s => ((JsonArray)s["studievakken"]).OfType<JsonObject>().Select(v => (s, v)));

        static (JsonObject Studie, JsonObject Vak) Studievak(int id) => Studievakken().FirstOrDefault(x => I(x.Vak["Id"]) == id);

        static IEnumerable<JsonObject> Kolommen(JsonObject vak) => ((JsonArray)vak["kolommen"]).OfType<JsonObject>();

        static JsonObject Kolom(int id) => Studievakken().SelectMany(x => Kolommen(x.Vak)).FirstOrDefault(k => I(k["Id"]) == id);

        static JsonObject Periode(JsonObject studie, int id) => ((JsonArray)studie["perioden"]).OfType<JsonObject>().FirstOrDefault(p => I(p["Id"]) == id);

        static IEnumerable<JsonObject> Koppelingen(JsonObject t) => ((JsonArray)t["_koppelingen"]).OfType<JsonObject>();

        /// <summary>The link of test t for the study of pupil pid (null when the pupil's study is not linked).</summary>
        static JsonObject KoppelingVoor(JsonObject t, int pid) =>
            Koppelingen(t).FirstOrDefault(k => Studievak(I(k["studievak"])).Studie == StudieVan(pid));

        static JsonObject Bovenliggende(JsonObject t) => t["bovenliggendeId"] == null ? null : Find("toetsen", I(t["bovenliggendeId"]));

        static List<JsonObject> Kansen(JsonObject resultaat) =>
            All("toetsen").Where(x => x["bovenliggendeId"] != null && I(x["bovenliggendeId"]) == I(resultaat["Id"])).OrderBy(x => I(x["volgnummer"])).ToList();

        static JsonObject Rij(JsonObject t, int pid) => All("toetsBeoordelingen").FirstOrDefault(b => I(b["_toets"]) == I(t["Id"]) && I(b["_pid"]) == pid);

        /// <summary>A date in a request body (a time without zone is the school's local time).</summary>
        static DateTime? Datum(JsonNode n) =>
            DateTime.TryParse(S(n), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal, out var d) ? d : null;

        static double? Getal(string s) => double.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

        static string Cijfer(double d, JsonObject kolom) => d.ToString("F" + (kolom["aantalDecimalen"] == null ? 1 : I(kolom["aantalDecimalen"])), Nl);

        static bool Telt(JsonObject w) => w != null && Getal(S(w["waarde"])) != null && (w["teltMee"] == null || B(w["teltMee"])) && !B(w["inhalen"]) && !B(w["vrijstelling"]);

        /// <summary>Pupil pid's grade for test t as entered (provisional before the definitive one), or for a result test the highest chance.</summary>
        static JsonObject Waarde(JsonObject t, int pid, string soort = null)
        {
            if (B(t["_resultaat"]))
            {
                var hoogste = Kansen(t).Select(k => Waarde(k, pid)).Where(Telt).OrderByDescending(w => Getal(S(w["waarde"]))).FirstOrDefault();
                return hoogste == null ? null : new JsonObject { ["waarde"] = S(hoogste["waarde"]), ["op"] = S(hoogste["op"]) };
            }
            var rij = Rij(t, pid);
            return (JsonObject)(soort == null ? rij?["voorlopig"] ?? rij?["definitief"] : rij?[soort]);
        }

        static bool Ingevoerd(JsonObject t, int pid) => Waarde(t, pid) is JsonObject w && !B(w["inhalen"]);

        static JsonObject CijferOut(int kolomId, int pid, JsonObject w)
        {
            var getal = Getal(S(w?["waarde"]));
            return new JsonObject
            {
                ["kolomId"] = kolomId, ["leerlingId"] = pid, ["waarde"] = S(w?["waarde"]), ["cijferGetal"] = getal, ["isVoldoende"] = getal >= 5.5,
                ["teltMee"] = w?["teltMee"] == null || B(w["teltMee"]), ["isVrijstelling"] = B(w?["vrijstelling"]), ["moetInhalen"] = B(w?["inhalen"]),
                ["ingevoerdOp"] = S(w?["op"])
            };
        }

        static JsonObject Beoordeling(JsonObject t, int pid, string soort) =>
            KoppelingVoor(t, pid)?["kolom"] is JsonNode kolom && Waarde(t, pid, soort) is JsonObject w ? CijferOut(I(kolom), pid, w) : null;

        /// <summary>The grades computed from pupil pid's grades after one for test t: the result of the chances for a retake, else
        /// the weighted average of the period of t's column (null without such a column or grades in it).</summary>
        static JsonArray Berekend(JsonObject t, int pid)
        {
            if (Bovenliggende(t) is JsonObject resultaat)
                return new JsonArray(new[] { Beoordeling(resultaat, pid, null) }.Where(x => x != null).ToArray());
            var koppeling = KoppelingVoor(t, pid);
            var kolom = koppeling?["kolom"] == null ? null : Kolom(I(koppeling["kolom"]));
            var vak = Studievak(I(koppeling?["studievak"])).Vak;
            var gem = vak == null || kolom == null ? null : Kolommen(vak).FirstOrDefault(k => I(k["type"]) == 2 && I(k["periode"]) == I(kolom["periode"]));
            if (gem == null) return null;
            var cijfers = All("toetsen").Where(x => Leden(x).Contains(pid))
                .Select(x => (Kolom: KoppelingVoor(x, pid)?["kolom"] is JsonNode k ? Kolom(I(k)) : null, Waarde: Waarde(x, pid)))
                .Where(x => x.Kolom != null && I(x.Kolom["periode"]) == I(gem["periode"]) && x.Kolom["bovenliggendeId"] == null && Telt(x.Waarde)).ToList();
            double weging = cijfers.Sum(x => Weegfactor(x.Kolom));
            if (weging == 0) return null;
            var w = new JsonObject
            {
                ["waarde"] = Cijfer(Math.Round(cijfers.Sum(x => Getal(S(x.Waarde["waarde"])).Value * Weegfactor(x.Kolom)) / weging, 1), gem),
                ["op"] = Iso(DateTime.UtcNow)
            };
            return new JsonArray(CijferOut(I(gem["Id"]), pid, w));
        }

        static double Weegfactor(JsonObject kolom) => Getal(S(kolom["weegfactor"])) ?? 1;

        static JsonObject StudieOut(JsonObject s) => new JsonObject
        {
            ["id"] = I(s["Id"]), ["Code"] = S(s["Code"]), ["Omschrijving"] = S(s["Omschrijving"]),
            ["links"] = new JsonObject { ["perioden"] = ZenLink("perioden", $"/api/studies/{I(s["Id"])}/cijfers/perioden") }
        };

        static JsonObject PeriodeOut(JsonObject studie, JsonObject p)
        {
            var o = (JsonObject)Out(p);
            o["id"] = I(p["Id"]); o.Remove("Id");
            o["studieId"] = I(studie["Id"]);
            return o;
        }

        static JsonObject KolomOut(int id)
        {
            var k = Kolom(id);
            var (studie, vak) = Studievakken().First(x => Kolommen(x.Vak).Contains(k));
            var metCijfer = All("toetsen").Where(t => Koppelingen(t).Any(x => x["kolom"] != null && I(x["kolom"]) == id))
                .SelectMany(t => Leden(t).Where(pid => StudieVan(pid) == studie && Ingevoerd(t, pid))).Distinct().Count();
            return new JsonObject
            {
                ["id"] = id, ["naam"] = S(k["naam"]), ["kop"] = S(k["kop"]), ["omschrijving"] = S(k["omschrijving"]),
                ["nummer"] = id % 100, ["volgnummer"] = id % 100, ["weegfactor"] = Weegfactor(k), ["type"] = k["type"] == null ? 17 : I(k["type"]),
                ["deelcijferOptie"] = Kolommen(vak).Any(x => I(x["bovenliggendeId"]) == id) ? 1 : 0, ["opties"] = new JsonArray(),
                ["minCijfer"] = Min(k), ["maxCijfer"] = Max(k), ["aantalDecimalen"] = k["aantalDecimalen"] == null ? 1 : I(k["aantalDecimalen"]),
                ["periode"] = PeriodeOut(studie, Periode(studie, I(k["periode"]))), ["deelnemersMetCijfer"] = metCijfer,
                ["bovenliggendeId"] = k["bovenliggendeId"]?.DeepClone(), ["links"] = new JsonObject()
            };
        }

        static int Min(JsonObject kolom) => kolom["minCijfer"] == null ? 1 : I(kolom["minCijfer"]);
        static int Max(JsonObject kolom) => kolom["maxCijfer"] == null ? 10 : I(kolom["maxCijfer"]);

        static JsonObject KoppelingOut(JsonObject k)
        {
            var (studie, vak) = Studievak(I(k["studievak"]));
            var v = Find("vakken", I(vak["vak"]));
            return new JsonObject
            {
                ["id"] = I(k["id"]),
                ["studievak"] = new JsonObject
                {
                    ["id"] = I(vak["Id"]), ["code"] = S(v["Afkorting"]), ["omschrijving"] = S(v["Omschrijving"]), ["studie"] = StudieOut(studie),
                    ["links"] = new JsonObject { ["kolommen"] = ZenLink("kolommen", $"/api/studievakken/{I(vak["Id"])}/cijfers/kolommen") }
                },
                ["kolom"] = k["kolom"] == null ? null : KolomOut(I(k["kolom"]))
            };
        }

        static string Self(JsonObject t) => $"/api/cijfers/toetsen/{I(t["Id"])}";

        static JsonObject ToetsOut(JsonObject t)
        {
            var groep = Docent.Groep(S(t["_klas"]));
            var vak = Find("vakken", I(t["_vak"]));
            var resultaat = Bovenliggende(t);
            var leden = Leden(t).ToList();
            var o = new JsonObject
            {
                ["id"] = I(t["Id"]), ["type"] = S(t["type"]), ["titel"] = S(t["titel"]), ["inhoud"] = S(t["inhoud"]), ["afnameOp"] = S(t["afnameOp"]),
                ["aangemaaktOp"] = S(t["aangemaaktOp"]), ["isGepubliceerd"] = B(t["isGepubliceerd"]), ["isAfgerond"] = B(t["isAfgerond"]),
                ["bovenliggendeId"] = t["bovenliggendeId"]?.DeepClone(), ["volgnummer"] = t["volgnummer"]?.DeepClone(), ["isHerkansbaar"] = resultaat != null,
                ["magOnderliggendeAanmaken"] = B(t["isGepubliceerd"]) && !B(t["isAfgerond"]) && (resultaat == null || Kansen(resultaat).Last() == t),
                ["status"] = new JsonObject { ["aantalDeelnemers"] = leden.Count, ["aantalIngevoerd"] = leden.Count(pid => Ingevoerd(t, pid)) },
                ["vakken"] = new JsonArray(vak == null ? new JsonNode[0] : new JsonNode[] { new JsonObject { ["id"] = I(vak["Id"]), ["Code"] = S(vak["Afkorting"]), ["Omschrijving"] = S(vak["Omschrijving"]) } }),
                ["groepen"] = new JsonArray(groep == null ? new JsonNode[0] : new JsonNode[] { new JsonObject { ["id"] = I(groep["Id"]), ["Code"] = S(groep["Omschrijving"]), ["Omschrijving"] = S(groep["Omschrijving"]) } }),
                ["links"] = new JsonObject
                {
                    ["self"] = ZenLink("self", Self(t)), ["koppelingen"] = ZenLink("koppelingen", Self(t) + "/koppelingen"),
                    ["deelnemers"] = ZenLink("deelnemers", Self(t) + "/deelnemers"),
                    ["herkansingen"] = ZenLink("herkansingen", $"/api/medewerkers/cijfers/toetsen/{I(t["Id"])}/herkansingen")
                }
            };
            if (resultaat != null) o["links"]["gerelateerdeBeoordelingen"] = ZenLink("gerelateerdeBeoordelingen", Self(t) + "/gerelateerdeBeoordelingen");
            return o;
        }

        static JsonObject GerelateerdeOut(JsonObject t) => new JsonObject
        {
            ["id"] = I(t["Id"]), ["volgnummer"] = t["volgnummer"]?.DeepClone(), ["afnameOp"] = S(t["afnameOp"]),
            ["koppelingen"] = new JsonArray(Koppelingen(t).Select(k => (JsonNode)new JsonObject { ["kolomId"] = k["kolom"]?.DeepClone(), ["studievakId"] = I(k["studievak"]) }).ToArray()),
            ["links"] = new JsonObject { ["self"] = ZenLink("self", Self(t)), ["koppelingen"] = ZenLink("koppelingen", Self(t) + "/koppelingen") }
        };

        static JsonObject DeelnemerOut(JsonObject t, int pid)
        {
            var o = Docent.LeerlingOut(Persoon(pid));
            o["persoonId"] = pid;
            o["studie"] = StudieVan(pid) is JsonObject s ? StudieOut(s) : null;
            o["voorlopigeBeoordeling"] = Beoordeling(t, pid, "voorlopig");
            o["definitieveBeoordeling"] = Beoordeling(t, pid, "definitief");
            o["links"]["toetsBeoordelingen"] = ZenLink("toetsBeoordelingen", $"{Self(t)}/deelnemers/{pid}/beoordelingen");
            return o;
        }

        /// <summary>The classes and subjects teacher mid gives lessons in (from the timetable).</summary>
        static IEnumerable<JsonObject> Lessen(int mid) => All("rooster")
            .SelectMany(r => ((JsonArray)r["lessen"]).Where(l => I(l["docent"]) == mid).Select(l => (Groep: Docent.Groep(S(r["klas"])), Vak: Find("vakken", I(l["vak"])))))
            .Where(x => x.Groep != null).Distinct().Select(x => new JsonObject
            {
                ["id"] = I(x.Groep["Id"]) * 100 + I(x.Vak["Id"]),
                ["vak"] = new JsonObject { ["id"] = I(x.Vak["Id"]), ["Code"] = S(x.Vak["Afkorting"]), ["Omschrijving"] = S(x.Vak["Omschrijving"]) },
                ["groep"] = new JsonObject { ["id"] = I(x.Groep["Id"]), ["Code"] = S(x.Groep["Omschrijving"]), ["Omschrijving"] = S(x.Groep["Omschrijving"]) },
                ["lesperiode"] = Out(All("lesperioden").FirstOrDefault())
            });

        static string Bewaar(JsonObject t, int pid, JsonNode body)
        {
            var kolom = KoppelingVoor(t, pid)?["kolom"] is JsonNode k ? Kolom(I(k)) : null;
            if (kolom == null) return "De toets is voor de studie van deze leerling nog niet aan een kolom gekoppeld";
            string waarde = S(G(body, "waarde"))?.Trim();
            bool inhalen = B(G(body, "moetInhalen")), vrij = B(G(body, "isVrijstelling")) || B(G(body, "vrijstelling"));
            if (!string.IsNullOrEmpty(waarde))
            {
                if (Getal(waarde) is not double d || d < Min(kolom) || d > Max(kolom))
                    return $"Een cijfer in kolom {S(kolom["naam"])} ligt tussen {Min(kolom)} en {Max(kolom)}";
                waarde = Cijfer(d, kolom);
            }
            var rijen = A("toetsBeoordelingen");
            var rij = Rij(t, pid);
            if (rij == null) rijen.Add(rij = new JsonObject { ["_toets"] = I(t["Id"]), ["_pid"] = pid });
            string soort = B(t["isGepubliceerd"]) ? "definitief" : "voorlopig";
            rij[soort] = string.IsNullOrEmpty(waarde) && !inhalen && !vrij ? null : new JsonObject
            {
                ["waarde"] = string.IsNullOrEmpty(waarde) ? null : waarde, ["teltMee"] = G(body, "teltMee") == null || B(G(body, "teltMee")),
                ["inhalen"] = inhalen, ["vrijstelling"] = vrij, ["op"] = Iso(DateTime.UtcNow)
            };
            if (rij["voorlopig"] == null && rij["definitief"] == null) rijen.Remove(rij);
            return null;
        }

        public static void Map(IEndpointRouteBuilder app, string host)
        {
            var api = app.MapGroup("").RequireHost(host).AddEndpointFilter(Aangemeld);

            api.MapGet("/api/lesperioden", () => Ok(ZenLijst(All("lesperioden").Select(Out), All("lesperioden").Count(), "/api/lesperioden")));

            api.MapGet("/api/medewerkers/{mid:int}/lessen", (HttpContext c, int mid) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var items = Lessen(mid).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path + c.Request.QueryString));
            });

            api.MapGet("/api/medewerkers/{mid:int}/cijfers/toetsen", (HttpContext c, int mid) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var van = Tijd(c.Request.Query["begin"]) ?? DateTime.MinValue;
                var tot = Tijd(c.Request.Query["einde"])?.AddDays(1) ?? DateTime.MaxValue;
                string status = c.Request.Query["status"];
                int skip = Int(c.Request.Query["skip"]) ?? 0, top = Int(c.Request.Query["top"]) ?? 50;
                var alle = All("toetsen").Where(t => I(t["_docent"]) == mid && !B(t["_resultaat"]) && D(t["afnameOp"]) >= van && D(t["afnameOp"]) < tot
                        && (string.IsNullOrEmpty(status) || B(t["isAfgerond"]) == (status == "Afgerond")))
                    .OrderBy(t => D(t["afnameOp"])).ThenBy(t => I(t["Id"])).ToList();
                return Ok(ZenLijst(alle.Skip(skip).Take(top).Select(ToetsOut), alle.Count, c.Request.Path + c.Request.QueryString));
            });

            api.MapPost("/api/medewerkers/{mid:int}/cijfers/toetsen", async (HttpContext c, int mid) =>
            {
                if (!Docent.IsDocent(c) || mid != MeId(c)) return Forbidden("Alleen de docent zelf kan toetsen aanmaken");
                var body = await Body(c);
                string titel = S(G(body, "titel"))?.Trim(), type = S(G(body, "type"));
                var op = Datum(G(body, "afnameOp"));
                if (string.IsNullOrEmpty(titel) || op == null || string.IsNullOrEmpty(type)) return Bad("Een toets heeft een titel, een soort en een afnamedatum");
                if (!All("lesperioden").Any(p => D(p["begin"]) <= op && op < D(p["einde"]).AddDays(1))) return Bad("De afnamedatum ligt buiten de lesperiode");
                var t = new JsonObject
                {
                    ["Id"] = NewId(), ["_docent"] = mid, ["type"] = type, ["titel"] = titel, ["afnameOp"] = Iso(op.Value), ["aangemaaktOp"] = Iso(DateTime.UtcNow),
                    ["isGepubliceerd"] = false, ["isAfgerond"] = false, ["_koppelingen"] = new JsonArray()
                };
                A("toetsen").Add(t);
                return Created(Self(t), ToetsOut(t));
            });

            // the lesson (class and subject) of a new test: its pupils take it, linked per study to no column yet
            api.MapPost("/api/m6/cijfers/toetsen/{id:int}", async (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                int lesId = I(G(await Body(c), "id"));
                var les = Lessen(MeId(c)).FirstOrDefault(l => I(l["id"]) == lesId);
                if (les == null) return Bad("Onbekende les");
                t["_klas"] = S(les["groep"]["Code"]); t["_vak"] = I(les["vak"]["id"]);
                var studies = Leden(t).Select(StudieVan).Where(s => s != null).Distinct();
                t["_koppelingen"] = new JsonArray(StudievakkenVan(studies, I(t["_vak"])).Select((v, i) =>
                    (JsonNode)new JsonObject { ["id"] = I(t["Id"]) * 10 + i + 1, ["studievak"] = I(v["Id"]), ["kolom"] = null }).ToArray());
                return Ok(ToetsOut(t));
            });

            api.MapGet("/api/cijfers/toetsen/{id:int}", (HttpContext c, int id) => Eigen(c, id, out var t) ?? Ok(ToetsOut(t)));

            api.MapPut("/api/cijfers/toetsen/{id:int}", async (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                var body = await Body(c);
                if (B(G(body, "isGepubliceerd")) && !B(t["isGepubliceerd"]))
                {
                    t["isGepubliceerd"] = true;
                    foreach (var rij in All("toetsBeoordelingen").Where(b => I(b["_toets"]) == id && b["voorlopig"] != null))
                    {
                        rij["definitief"] = rij["voorlopig"].DeepClone();
                        rij["voorlopig"] = null;
                    }
                }
                if (B(G(body, "isAfgerond")) && !B(t["isAfgerond"]))
                {
                    if (!B(t["isGepubliceerd"])) return Bad("Alleen een gepubliceerde toets kan worden afgerond");
                    t["isAfgerond"] = true;
                }
                return Ok(ToetsOut(t));
            });

            api.MapDelete("/api/cijfers/toetsen/{id:int}", (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                if (B(t["isGepubliceerd"]) || B(t["isAfgerond"])) return Bad("Een gepubliceerde of afgeronde toets kan niet worden verwijderd");
                A("toetsen").Remove(t);
                foreach (var rij in All("toetsBeoordelingen").Where(b => I(b["_toets"]) == id).ToList()) A("toetsBeoordelingen").Remove(rij);
                return Results.NoContent();
            });

            api.MapGet("/api/cijfers/toetsen/{id:int}/koppelingen", (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                var items = Koppelingen(t).Select(k => (JsonNode)KoppelingOut(k)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapPut("/api/cijfers/toetsen/{id:int}/koppelingen", async (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                if (B(t["isGepubliceerd"]) || t["volgnummer"] != null) return Bad("De kolommen van deze toets kunnen niet meer worden gewijzigd");
                var wijzigingen = (await Body(c) as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
                foreach (var w in wijzigingen)
                {
                    var k = Koppelingen(t).FirstOrDefault(x => I(x["id"]) == I(G(w, "id")));
                    if (k == null || !Kolommen(Studievak(I(k["studievak"])).Vak).Any(x => I(x["Id"]) == I(G(w, "kolomId")) && x["type"] == null && x["bovenliggendeId"] == null))
                        return Bad("Deze kolom hoort niet bij de studie van de toets");
                }
                foreach (var w in wijzigingen) Koppelingen(t).First(x => I(x["id"]) == I(G(w, "id")))["kolom"] = I(G(w, "kolomId"));
                return Results.NoContent();
            });

            api.MapGet("/api/cijfers/toetsen/{id:int}/deelnemers", (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                var items = Leden(t).Select(pid => (JsonNode)DeelnemerOut(t, pid)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapPut("/api/cijfers/toetsen/{id:int}/deelnemers/{pid:int}/beoordelingen", async (HttpContext c, int id, int pid) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                if (!Leden(t).Contains(pid)) return NotFound("Deze leerling maakt de toets niet");
                if (B(t["isAfgerond"])) return Bad("De toets is afgerond");
                if (Bewaar(t, pid, await Body(c)) is string fout) return Bad(fout);
                var o = CijferOut(I(KoppelingVoor(t, pid)["kolom"]), pid, Waarde(t, pid, B(t["isGepubliceerd"]) ? "definitief" : "voorlopig"));
                o["berekendeCijfers"] = Berekend(t, pid);
                return Ok(o);
            });

            api.MapGet("/api/cijfers/toetsen/{id:int}/gerelateerdeBeoordelingen", (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                var resultaat = Bovenliggende(t);
                var toetsen = resultaat == null ? new List<JsonObject>() : Kansen(resultaat).Prepend(resultaat).ToList();
                var items = Leden(t).Select(pid =>
                {
                    var o = DeelnemerOut(t, pid);
                    o["beoordelingen"] = new JsonArray(toetsen.Select(x => (JsonNode)Beoordeling(x, pid, null)).Where(x => x != null).ToArray());
                    return (JsonNode)o;
                }).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapGet("/api/medewerkers/cijfers/toetsen/{id:int}/herkansingen", (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                var items = Bovenliggende(t) is JsonObject resultaat ? Kansen(resultaat).Prepend(resultaat).Select(x => (JsonNode)GerelateerdeOut(x)).ToList() : new List<JsonNode>();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            // a retake: the first time the test becomes chance 1 under a result test holding its columns (each column gets a
            // column per chance below it); every retake is the next chance, with its own column
            api.MapPost("/api/medewerkers/cijfers/toetsen/{id:int}/herkansingen", async (HttpContext c, int id) =>
            {
                if (Eigen(c, id, out var t) is IResult e) return e;
                var op = Datum(G(await Body(c), "AfnameOp"));
                if (op == null) return Bad("Een herkansing heeft een afnamedatum");
                if (!B(t["isGepubliceerd"]) || B(t["isAfgerond"])) return Bad("Alleen van een gepubliceerde, niet afgeronde toets kan een herkansing worden gemaakt");
                var resultaat = Bovenliggende(t);
                if (resultaat == null)
                {
                    resultaat = (JsonObject)t.DeepClone();
                    resultaat["Id"] = NewId(); resultaat["_resultaat"] = true;
                    A("toetsen").Add(resultaat);
                    t["bovenliggendeId"] = I(resultaat["Id"]); t["volgnummer"] = 1;
                    foreach (var k in Koppelingen(t).Where(k => k["kolom"] != null)) k["kolom"] = Kanskolom(I(k["kolom"]), 1);
                }
                int volgnummer = Kansen(resultaat).Max(k => I(k["volgnummer"])) + 1;
                var herkansing = (JsonObject)resultaat.DeepClone();
                herkansing.Remove("_resultaat");
                herkansing["Id"] = NewId(); herkansing["afnameOp"] = Iso(op.Value); herkansing["aangemaaktOp"] = Iso(DateTime.UtcNow);
                herkansing["isGepubliceerd"] = false; herkansing["bovenliggendeId"] = I(resultaat["Id"]); herkansing["volgnummer"] = volgnummer;
                foreach (var k in Koppelingen(herkansing).Where(k => k["kolom"] != null)) k["kolom"] = Kanskolom(I(k["kolom"]), volgnummer);
                A("toetsen").Add(herkansing);
                return Created(Self(herkansing), ToetsOut(herkansing));
            });

            api.MapGet("/api/studies/{id:int}/cijfers/perioden", (HttpContext c, int id) =>
            {
                var studie = Find("cijferStudies", id);
                if (!Docent.IsDocent(c)) return Forbidden("Alleen voor docenten");
                if (studie == null) return NotFound("Studie bestaat niet");
                var items = ((JsonArray)studie["perioden"]).OfType<JsonObject>().Select(p => (JsonNode)PeriodeOut(studie, p)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapGet("/api/studievakken/{id:int}/cijfers/kolommen", (HttpContext c, int id) =>
            {
                var (studie, vak) = Studievak(id);
                if (!Docent.IsDocent(c)) return Forbidden("Alleen voor docenten");
                if (vak == null) return NotFound("Studievak bestaat niet");
                int? periode = Int(c.Request.Query["periodeId"]);
                var items = Kolommen(vak).Where(k => k["bovenliggendeId"] == null && (periode == null || I(k["periode"]) == periode))
                    .Select(k => (JsonNode)KolomOut(I(k["Id"]))).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path + c.Request.QueryString));
            });
        }

        static IEnumerable<JsonObject> StudievakkenVan(IEnumerable<JsonObject> studies, int vak) =>
            studies.SelectMany(s => ((JsonArray)s["studievakken"]).OfType<JsonObject>().Where(v => I(v["vak"]) == vak));

        /// <summary>The column of chance n below result column id (made when first needed).</summary>
        static int Kanskolom(int id, int n)
        {
            var vak = Studievakken().First(x => Kolommen(x.Vak).Any(k => I(k["Id"]) == id)).Vak;
            var kolom = Kolom(id);
            var kans = Kolommen(vak).FirstOrDefault(k => I(k["bovenliggendeId"]) == id && I(k["_kans"]) == n);
            if (kans == null)
            {
                kans = new JsonObject
                {
                    ["Id"] = NewId(), ["periode"] = I(kolom["periode"]), ["naam"] = $"{S(kolom["naam"])}.{n}", ["kop"] = $"{S(kolom["kop"])} {n}e kans",
                    ["omschrijving"] = $"{S(kolom["omschrijving"])} ({n}e kans)", ["weegfactor"] = 0, ["bovenliggendeId"] = id, ["_kans"] = n
                };
                ((JsonArray)vak["kolommen"]).Add(kans);
            }
            return I(kans["Id"]);
        }
    }
}
