// Stand-in for the school's Magister server (the school host's /api): what a teacher ("docent") reads in the
// teacher app. His lessons are the timetable's lessons he gives (one per class and hour, the class's pupils taking
// part), his schedule changes are those lessons as changed against the timetable; his pupils are the members of the
// classes he teaches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static Magister.StubServer.Db;
using static Magister.StubServer.SchoolApi;

namespace Magister.StubServer
{
    public static class Docent
    {
        internal static bool IsDocent(HttpContext c) => S(Me(c)["_rol"]) == "Docent";

        /// <summary>null when the signed-in person is the teacher mid; else 403.</summary>
        internal static IResult Zelf(HttpContext c, int mid) =>
            IsDocent(c) && mid == MeId(c) ? null : Forbidden("Alleen de docent zelf heeft toegang tot deze gegevens");

        /// <summary>The pupils of the classes teacher mid gives lessons to (none for anyone else).</summary>
        public static IEnumerable<int> Leerlingen(int mid)
        {
            var klassen = All("rooster").Where(r => ((JsonArray)r["lessen"]).Any(l => I(l["docent"]) == mid)).Select(r => S(r["klas"])).ToList();
            return All("groepen").Where(g => klassen.Contains(S(g["Omschrijving"]), StringComparer.OrdinalIgnoreCase))
                .SelectMany(g => ((JsonArray)g["_leden"]).Select(l => I(l))).Distinct();
        }

        /// <summary>The timetable's lessons teacher mid gives, one per class and hour.</summary>
        internal static IEnumerable<JsonObject> Lessen(int mid) => All("afspraken")
            .Where(a => a["_klas"] != null && ((JsonArray)a["Docenten"]).Any(d => I(d["Id"]) == mid))
            .GroupBy(a => (S(a["_klas"]), S((a["_oud"] ?? a)["Start"]))).Select(g => g.First());

        internal static bool InPeriode(JsonObject a, HttpContext c)
        {
            var van = Tijd(c.Request.Query["begin"]) ?? DateTime.MinValue;
            var tot = Tijd(c.Request.Query["einde"])?.AddDays(1) ?? DateTime.MaxValue;
            return D(a["Start"]) < tot && D(a["Einde"]) > van;
        }

        internal static bool Vervallen(JsonObject a) => I(a["Status"]) == 5;

        static bool Gewijzigd(JsonObject a) => a["_oud"] is JsonObject oud
            && (I(a["Status"]) != I(oud["Status"]) || S(a["Start"]) != S(oud["Start"]) || S(a["Lokatie"]) != S(oud["Lokatie"]));

        internal static JsonObject Groep(string klas) => All("groepen").FirstOrDefault(g => string.Equals(S(g["Omschrijving"]), klas, StringComparison.OrdinalIgnoreCase));

        /// <summary>The pupils of class `klas`.</summary>
        internal static IEnumerable<int> Leden(string klas) => ((JsonArray)Groep(klas)?["_leden"] ?? new JsonArray()).Select(l => I(l));

        internal static JsonObject LesOut(JsonObject a, int mid)
        {
            string klas = S(a["_klas"]), inhoud = S(a["Inhoud"]);
            var vak = Find("vakken", I(((JsonArray)a["Vakken"])[0]["Id"]));
            var docent = Medewerker(mid);
            return new JsonObject
            {
                ["id"] = I(a["Id"]), ["type"] = "Les", ["subtype"] = "Nvt", ["onderwerp"] = $"{S(vak["Afkorting"])} - {klas}",
                ["inhoud"] = inhoud, ["heeftInhoud"] = !string.IsNullOrEmpty(inhoud), ["begin"] = S(a["Start"]), ["einde"] = S(a["Einde"]),
                ["lesuur"] = new JsonObject { ["begin"] = I(a["LesuurVan"]), ["einde"] = I(a["LesuurTotMet"]) },
                ["onderwijstijd"] = (int)(D(a["Einde"]) - D(a["Start"])).TotalMinutes,
                ["vakken"] = new JsonArray(new JsonObject { ["id"] = I(vak["Id"]), ["Code"] = S(vak["Afkorting"]), ["Omschrijving"] = S(vak["Omschrijving"]) }),
                ["deelnames"] = new JsonArray(
                    new JsonObject { ["id"] = I(Groep(klas)?["Id"]), ["type"] = "Groep", ["code"] = klas },
                    new JsonObject { ["id"] = mid, ["type"] = "Medewerker", ["code"] = S(docent["Docentcode"]), ["voorletters"] = S(docent["Voorletters"]), ["achternaam"] = S(docent["Achternaam"]) }),
                ["locaties"] = new JsonArray(((JsonArray)a["Lokalen"] ?? new JsonArray()).Select(l =>
                    (JsonNode)new JsonObject { ["code"] = S(l["Naam"]), ["omschrijving"] = S(l["Naam"]), ["type"] = "Lokaal" }).ToArray()),
                ["heeftBijlagen"] = ((JsonArray)a["Bijlagen"])?.Count > 0,
                ["links"] = DocentAgenda.LesLinks(a, mid), ["verantwoordOp"] = a["_verantwoordOp"]?.DeepClone()
            };
        }

        static JsonObject WijzigingOut(JsonObject a, int mid)
        {
            var oud = (JsonObject)a["_oud"].DeepClone();
            oud["_klas"] = S(a["_klas"]);
            int id = I(a["Id"]);
            return new JsonObject
            {
                ["oud"] = LesOut(oud, mid), ["nieuw"] = Vervallen(a) ? null : LesOut(a, mid),
                ["links"] = new JsonObject
                {
                    ["self"] = ZenLink("self", $"/api/medewerkers/{mid}/afspraken/wijzigingen/{id}"),
                    ["afspraak"] = ZenLink("afspraak", $"/api/medewerkers/{mid}/afspraken/{id}")
                }
            };
        }

        internal static readonly string[] TaakTypen = { "Onbekend", "Huiswerk", "Proefwerk", "Tentamen", "SchriftelijkeOverhoring", "MondelingeOverhoring", "Anders" };

        internal static JsonObject TaakOut(JsonObject a, int mid) => new JsonObject
        {
            ["id"] = I(a["Id"]), ["afspraakId"] = I(a["Id"]), ["type"] = TaakTypen[Math.Min(I(a["InfoType"]), TaakTypen.Length - 1)],
            ["inhoud"] = S(a["Inhoud"]), ["heeftBijlagen"] = ((JsonArray)a["Bijlagen"])?.Count > 0,
            ["links"] = new JsonObject { ["self"] = ZenLink("self", $"/api/medewerkers/{mid}/taken/{I(a["Id"])}") }
        };

        /// <summary>The lessons of `lessen` in the period asked for (status=actief: not cancelled) and `meer` (own appointments), by
        /// their start; `docent` gives the teacher of a lesson.</summary>
        internal static IResult AfsprakenLijst(HttpContext c, IEnumerable<JsonObject> lessen, Func<JsonObject, int> docent, IEnumerable<JsonObject> meer = null)
        {
            bool actief = string.Equals(c.Request.Query["status"], "actief", StringComparison.OrdinalIgnoreCase);
            var items = lessen.Where(a => InPeriode(a, c) && !(actief && Vervallen(a))).Select(a => LesOut(a, docent(a)))
                .Concat(meer ?? new JsonObject[0]).OrderBy(a => D(a["begin"])).Select(a => (JsonNode)a).ToList();
            return Ok(ZenLijst(items, items.Count, c.Request.Path + c.Request.QueryString));
        }

        /// <summary>The homework of the lessons of `lessen` in the period asked for, by their start.</summary>
        internal static IResult TakenLijst(HttpContext c, IEnumerable<JsonObject> lessen, Func<JsonObject, int> docent)
        {
            var items = lessen.Where(a => InPeriode(a, c) && I(a["InfoType"]) > 0 && !string.IsNullOrEmpty(S(a["Inhoud"])))
                .OrderBy(a => D(a["Start"])).Select(a => (JsonNode)TaakOut(a, docent(a))).ToList();
            return Ok(ZenLijst(items, items.Count, c.Request.Path + c.Request.QueryString));
        }

        internal static JsonObject MedewerkerOut(JsonObject m)
        {
            int id = I(m["Id"]);
            var links = new JsonObject
            {
                ["self"] = ZenLink("self", $"/api/medewerkers/{id}"),
                ["afspraken"] = ZenLink("afspraken", $"/api/medewerkers/{id}/afspraken"),
                ["taken"] = ZenLink("taken", $"/api/medewerkers/{id}/afspraken/taken"),
                ["mededelingen"] = ZenLink("mededelingen", "/api/mededelingen")
            };
            if (m["_foto"] != null) links["foto"] = ZenLink("foto", $"/api/medewerkers/{id}/foto");
            DocentPersonen.Links(links, "medewerkers", id);
            return new JsonObject
            {
                ["id"] = id, ["Roepnaam"] = S(m["Roepnaam"]), ["Tussenvoegsel"] = S(m["Tussenvoegsel"]), ["achternaam"] = S(m["Achternaam"]),
                ["voorletters"] = S(m["Voorletters"]), ["code"] = S(m["Docentcode"]), ["links"] = links
            };
        }

        internal static JsonObject LeerlingOut(JsonObject p)
        {
            int id = I(p["Id"]);
            var links = new JsonObject { ["self"] = ZenLink("self", $"/api/leerlingen/{id}") };
            if (p["_foto"] != null) links["foto"] = ZenLink("foto", $"/api/leerlingen/{id}/foto");
            DocentPersonen.Links(links, "leerlingen", id);
            return new JsonObject
            {
                ["id"] = id, ["Roepnaam"] = S(p["Roepnaam"]), ["Tussenvoegsel"] = S(p["Tussenvoegsel"]), ["achternaam"] = S(p["Achternaam"]),
                ["voorletters"] = S(p["Voorletters"]), ["geboortedatum"] = S(p["Geboortedatum"]),
                ["stamnummer"] = S(p["_stamNr"] ?? All("aanmeldingen").FirstOrDefault(a => I(a["_pid"]) == id)?["_stamNr"]),
                ["klassen"] = new JsonArray(All("groepen").Where(g => ((JsonArray)g["_leden"]).Any(l => I(l) == id)).Select(g => (JsonNode)S(g["Omschrijving"])).ToArray()),
                ["links"] = links
            };
        }

        static int DagenTotVerjaardag(JsonObject p)
        {
            var geboren = D(p["Geboortedatum"]).ToLocalTime().Date;
            var vandaag = DateTime.Today;
            var verjaardag = geboren.AddYears(vandaag.Year - geboren.Year);
            if (verjaardag < vandaag) verjaardag = verjaardag.AddYears(1);
            return (verjaardag - vandaag).Days;
        }

        internal static JsonObject MededelingOut(JsonObject m, int me)
        {
            var o = (JsonObject)Out(m);
            o["isGelezen"] = ((JsonArray)m["_gelezen"]).Any(x => I(x) == me);
            if (Medewerker(I(m["_eigenaar"])) is JsonObject eigenaar) o["eigenaar"] = MedewerkerOut(eigenaar);
            o["links"] = new JsonObject { ["self"] = ZenLink("self", $"/api/mededelingen/{I(m["Id"])}") };
            return o;
        }

        public static void Map(IEndpointRouteBuilder app, string host)
        {
            var api = app.MapGroup("").RequireHost(host).AddEndpointFilter(Aangemeld);

            api.MapGet("/api/medewerkers/{mid:int}", (HttpContext c, int mid) =>
            {
                if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
                var m = Medewerker(mid);
                return m == null ? NotFound("Medewerker bestaat niet") : Ok(MedewerkerOut(m));
            });

            api.MapGet("/api/medewerkers/{mid:int}/foto", (HttpContext c, int mid) =>
            {
                if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
                var m = Medewerker(mid);
                if (m?["_foto"] == null) return NotFound("Geen foto");
                return Results.File(Png(S(m["_foto"]), 96), "image/png");
            });

            api.MapGet("/api/medewerkers/{mid:int}/afspraken", (HttpContext c, int mid) =>
            {
                if (DocentPersonen.Collega(c, mid) is IResult e) return e;
                return AfsprakenLijst(c, Lessen(mid), _ => mid, DocentAgenda.EigenAfspraken(mid, c));
            });

            api.MapGet("/api/medewerkers/{mid:int}/afspraken/taken", (HttpContext c, int mid) =>
            {
                if (DocentPersonen.Collega(c, mid) is IResult e) return e;
                return TakenLijst(c, Lessen(mid), _ => mid);
            });

            api.MapGet("/api/medewerkers/{mid:int}/afspraken/wijzigingen", (HttpContext c, int mid) =>
            {
                if (Zelf(c, mid) is IResult e) return e;
                var items = Lessen(mid).Where(a => Gewijzigd(a) && !B(a["_wijzigingGelezen"]) && (InPeriode(a, c) || InPeriode((JsonObject)a["_oud"], c)))
                    .OrderBy(a => D(a["Start"])).Select(a => (JsonNode)WijzigingOut(a, mid)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path + c.Request.QueryString));
            });

            api.MapGet("/api/mededelingen", (HttpContext c) =>
            {
                if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
                string status = c.Request.Query["gelezenStatus"];
                int skip = Int(c.Request.Query["skip"]) ?? 0, top = Int(c.Request.Query["top"]) ?? 20;
                var alle = All("mededelingen").Select(m => MededelingOut(m, MeId(c)))
                    .Where(m => status is not ("Gelezen" or "Ongelezen") || B(m["isGelezen"]) == (status == "Gelezen"))
                    .OrderByDescending(m => D(m["begin"])).ToList();
                return Ok(ZenLijst(alle.Skip(skip).Take(top), alle.Count, c.Request.Path + c.Request.QueryString));
            });

            api.MapGet("/api/mededelingen/{id:int}", (HttpContext c, int id) =>
            {
                if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
                var m = Find("mededelingen", id);
                return m == null ? NotFound("Mededeling bestaat niet") : Ok(MededelingOut(m, MeId(c)));
            });

            api.MapGet("/api/leerlingen/jarigen", (HttpContext c) =>
            {
                if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
                var items = Leerlingen(MeId(c)).Select(Persoon).Where(p => p != null && DagenTotVerjaardag(p) < 7)
                    .OrderBy(DagenTotVerjaardag).Select(p => (JsonNode)LeerlingOut(p)).ToList();
                return Ok(ZenLijst(items, items.Count, "/api/leerlingen/jarigen"));
            });

            api.MapGet("/api/leerlingen/{pid:int}", (HttpContext c, int pid) =>
            {
                if (!IsDocent(c) || !Leerlingen(MeId(c)).Contains(pid)) return Forbidden("Geen toegang tot de gegevens van deze leerling");
                return Ok(LeerlingOut(Persoon(pid)));
            });
        }
    }
}
