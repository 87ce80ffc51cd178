// Stand-in for the school's Magister server (the school host's /api): the persons a teacher ("docent") looks up in the
// teacher app. He finds his pupils (the members of the classes he teaches) and the staff by name, and sees of each
// person the lessons of a day (a pupil's are his classes' lessons), the contact data (profile phone and e-mail, home
// address) and a pupil's parents with theirs; he marks announcements read or unread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static Magister.StubServer.Db;
using static Magister.StubServer.SchoolApi;
using static Magister.StubServer.Docent;

namespace Magister.StubServer
{
    public static class DocentPersonen
    {
        /// <summary>The links of a person ("leerlingen", "medewerkers" or "ouders") to his details in the teacher app.</summary>
        internal static void Links(JsonObject links, string soort, int id)
        {
            string self = $"/api/{soort}/{id}";
            links["contactgegevens"] = ZenLink("contactgegevens", self + "/contactgegevens");
            links["adresgegevens"] = ZenLink("adresgegevens", self + "/adresgegevens");
            if (soort != "leerlingen") return;
            links["aanmeldingen"] = ZenLink("aanmeldingen", $"/api/m6/leerlingen/{id}/aanmeldingen");
            links["afspraken"] = ZenLink("afspraken", self + "/afspraken");
            links["taken"] = ZenLink("taken", self + "/afspraken/taken");
            links["ouders"] = ZenLink("ouders", self + "/ouders");
        }

        /// <summary>null when a teacher asks for the lessons of staff member mid (his own or a colleague's); else 403/404.</summary>
        internal static IResult Collega(HttpContext c, int mid) =>
            !IsDocent(c) ? Forbidden("Alleen voor docenten") : Medewerker(mid) == null ? NotFound("Medewerker bestaat niet") : null;

        static IEnumerable<JsonObject> Groepen(int pid) => All("groepen").Where(g => ((JsonArray)g["_leden"]).Any(l => I(l) == pid));

        /// <summary>The person behind a link ("leerlingen": a pupil he teaches, "ouders": a parent of one, "medewerkers": staff), or why not.</summary>
        static (JsonObject persoon, IResult fout) Persoon(HttpContext c, string soort, int id)
        {
            if (!IsDocent(c)) return (null, Forbidden("Alleen voor docenten"));
            var p = soort == "medewerkers" ? Medewerker(id) : Db.Persoon(id);
            if (p == null) return (null, NotFound("Persoon bestaat niet"));
            var leerlingen = Leerlingen(MeId(c)).ToList();
            bool toegang = soort == "medewerkers" || (soort == "leerlingen" ? leerlingen.Contains(id) : S(p["_rol"]) == "Ouder" && Kinderen(p).Any(leerlingen.Contains));
            return toegang ? (p, null) : (null, Forbidden("Geen toegang tot de gegevens van deze persoon"));
        }

        /// <summary>A pupil's lessons: those of his classes, one per class and hour.</summary>
        static IEnumerable<JsonObject> Lessen(int pid)
        {
            var klassen = Groepen(pid).Select(g => S(g["Omschrijving"])).ToList();
            return All("afspraken").Where(a => a["_klas"] != null && klassen.Contains(S(a["_klas"]), StringComparer.OrdinalIgnoreCase))
                .GroupBy(a => (S(a["_klas"]).ToLowerInvariant(), S((a["_oud"] ?? a)["Start"]))).Select(g => g.First());
        }

        static int DocentVan(JsonObject les) => I(((JsonArray)les["Docenten"])[0]["Id"]);

        static bool Past(string q, params string[] namen) => q.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(w => namen.Any(n => n?.Contains(w, StringComparison.OrdinalIgnoreCase) == true));

        static IResult Zoek(HttpContext c, IEnumerable<JsonObject> personen, Func<JsonObject, JsonObject> uit)
        {
            if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
            string q = c.Request.Query["q"];
            if (string.IsNullOrWhiteSpace(q)) return Bad("Geef een zoekterm");
            int skip = Int(c.Request.Query["skip"]) ?? 0, top = Int(c.Request.Query["top"]) ?? 20;
            var hits = personen.Where(p => Past(q, Naam(p), S(p["Docentcode"]))).OrderBy(p => S(p["Achternaam"])).ThenBy(p => S(p["Roepnaam"])).ToList();
            return Ok(ZenLijst(hits.Skip(skip).Take(top).Select(p => (JsonNode)uit(p)), hits.Count, c.Request.Path + c.Request.QueryString));
        }

        static JsonObject OuderOut(JsonObject o, int volgnummer)
        {
            int id = I(o["Id"]);
            var links = new JsonObject { ["self"] = ZenLink("self", $"/api/ouders/{id}") };
            Links(links, "ouders", id);
            return new JsonObject
            {
                ["Roepnaam"] = S(o["Roepnaam"]), ["Tussenvoegsel"] = S(o["Tussenvoegsel"]), ["achternaam"] = S(o["Achternaam"]),
                ["voorletters"] = S(o["Voorletters"]), ["aanhef"] = new JsonObject { ["omschrijving"] = S(o["_aanhef"]) },
                ["verzorgerType"] = S(o["_verzorgerType"]), ["volgnummer"] = volgnummer, ["links"] = links
            };
        }

        static IEnumerable<JsonNode> Contactgegevens(JsonObject p)
        {
            var profiel = p["_profiel"] as JsonObject;
            if (S(profiel?["Mobiel"]) is string mobiel)
                yield return new JsonObject { ["type"] = "Telefoonnummer", ["soort"] = "Mobiel", ["telefoonnummer"] = mobiel, ["isGeheim"] = false };
            if (S(profiel?["EmailAdres"]) is string mail)
                yield return new JsonObject { ["type"] = "Emailadres", ["label"] = "E-mail", ["emailadres"] = mail };
        }

        static IEnumerable<JsonNode> Adresgegevens(JsonObject p)
        {
            if (p["_adres"] is not JsonObject a) yield break;
            yield return new JsonObject
            {
                ["type"] = "Bezoek", ["straat"] = S(a["Straatnaam"]), ["huisnummer"] = S(a["Huisnummer"]), ["toevoeging"] = S(a["Toevoeging"]),
                ["postcode"] = S(a["Postcode"]), ["plaats"] = S(a["Woonplaats"]), ["land"] = "Nederland"
            };
        }

        public static void Map(IEndpointRouteBuilder app, string host)
        {
            var api = app.MapGroup("").RequireHost(host).AddEndpointFilter(Aangemeld);

            api.MapGet("/api/leerlingen/zoeken", (HttpContext c) => Zoek(c, Leerlingen(MeId(c)).Select(Db.Persoon).Where(p => p != null), LeerlingOut));

            api.MapGet("/api/medewerkers/zoeken", (HttpContext c) => Zoek(c, All("medewerkers"), MedewerkerOut));

            api.MapGet("/api/m6/leerlingen/{pid:int}/aanmeldingen", (HttpContext c, int pid) =>
            {
                if (Persoon(c, "leerlingen", pid).fout is IResult e) return e;
                var items = Groepen(pid).Select(g => (JsonNode)new JsonObject
                {
                    ["id"] = I(g["Id"]), ["isHoofdAanmelding"] = true,
                    ["groep"] = new JsonObject { ["id"] = I(g["Id"]), ["code"] = S(g["Omschrijving"]) }
                }).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapGet("/api/leerlingen/{pid:int}/afspraken", (HttpContext c, int pid) =>
            {
                if (Persoon(c, "leerlingen", pid).fout is IResult e) return e;
                return AfsprakenLijst(c, Lessen(pid), DocentVan);
            });

            api.MapGet("/api/leerlingen/{pid:int}/afspraken/taken", (HttpContext c, int pid) =>
            {
                if (Persoon(c, "leerlingen", pid).fout is IResult e) return e;
                return TakenLijst(c, Lessen(pid), DocentVan);
            });

            api.MapGet("/api/leerlingen/{pid:int}/ouders", (HttpContext c, int pid) =>
            {
                if (Persoon(c, "leerlingen", pid).fout is IResult e) return e;
                var items = All("personen").Where(o => S(o["_rol"]) == "Ouder" && Kinderen(o).Contains(pid))
                    .Select((o, i) => (JsonNode)OuderOut(o, i + 1)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            const string Soort = "{soort:regex(^(leerlingen|medewerkers|ouders)$)}";
            api.MapGet($"/api/{Soort}/{{id:int}}/contactgegevens", (HttpContext c, string soort, int id) =>
            {
                var (p, e) = Persoon(c, soort, id);
                if (e != null) return e;
                var items = Contactgegevens(p).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapGet($"/api/{Soort}/{{id:int}}/adresgegevens", (HttpContext c, string soort, int id) =>
            {
                var (p, e) = Persoon(c, soort, id);
                if (e != null) return e;
                var items = Adresgegevens(p).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapPut("/api/mededelingen/{id:int}", async (HttpContext c, int id) =>
            {
                if (!IsDocent(c)) return Forbidden("Alleen voor docenten");
                var m = Find("mededelingen", id);
                if (m == null) return NotFound("Mededeling bestaat niet");
                var gelezen = G(await Body(c), "IsGelezen");
                if (gelezen == null) return Bad("IsGelezen ontbreekt");
                var lezers = (JsonArray)m["_gelezen"];
                foreach (var x in lezers.Where(x => I(x) == MeId(c)).ToList()) lezers.Remove(x);
                if (B(gelezen)) lezers.Add(MeId(c));
                return Ok(MededelingOut(m, MeId(c)));
            });
        }
    }
}
