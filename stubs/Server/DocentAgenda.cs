// Stand-in for the school's Magister server (the school host's /api): the teacher's agenda in the teacher app.
// A lesson of his (Docent.Lessen) with its pupils (the class's members), their registrations for it ("lesregistraties",
// reasons from "verantwoordingTypes"), its homework (the lesson's Inhoud/InfoType, as the pupils see it), its
// "verantwoord" mark, his own appointments ("docentAfspraken") (the lesson periods are DocentToetsen's).
// A change to a lesson is made to every pupil's copy of it; a schedule change he has read no longer counts as one.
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
    public static class DocentAgenda
    {
        /// <summary>The links of a lesson of teacher mid (its pupils, homework, registrations, related lessons).</summary>
        internal static JsonObject LesLinks(JsonObject a, int mid)
        {
            int id = I(a["Id"]);
            string les = $"/api/medewerkers/{mid}/afspraken/{id}";
            return new JsonObject
            {
                ["self"] = ZenLink("self", les), ["deelnemers"] = ZenLink("deelnemers", les + "/deelnemers"), ["taken"] = ZenLink("taken", les + "/taken"),
                ["verantwoordingen"] = ZenLink("verantwoordingen", $"/api/medewerkers/afspraken/{id}/verantwoordingen"),
                ["verantwoorden"] = ZenLink("verantwoorden", les + "/verantwoorden"),
                ["gerelateerdeAfspraken"] = ZenLink("gerelateerdeAfspraken", les + "/gerelateerd"), ["overnemen"] = ZenLink("overnemen", les + "/overnemen")
            };
        }

        /// <summary>Teacher mid's own appointments in the period asked for, as the agenda lists them.</summary>
        internal static IEnumerable<JsonObject> EigenAfspraken(int mid, HttpContext c) =>
            All("docentAfspraken").Where(a => I(a["_mid"]) == mid && Docent.InPeriode(a, c)).Select(a => EigenOut(a));

        static JsonObject EigenOut(JsonObject a)
        {
            int mid = I(a["_mid"]), id = I(a["Id"]);
            string inhoud = S(a["Inhoud"]);
            return new JsonObject
            {
                ["id"] = id, ["type"] = "NietOnderwijs", ["subtype"] = "Nvt", ["onderwerp"] = S(a["Onderwerp"]), ["inhoud"] = inhoud,
                ["heeftInhoud"] = !string.IsNullOrEmpty(inhoud), ["begin"] = S(a["Start"]), ["einde"] = S(a["Einde"]), ["isPrive"] = true, ["herhaalStatus"] = "Geen",
                ["deelnames"] = new JsonArray(((JsonArray)a["_deelnemers"]).Select(d => (JsonNode)DeelnameOut(I(d))).Where(d => d != null).ToArray()),
                ["locaties"] = new JsonArray(((JsonArray)a["Locaties"]).Select(l => (JsonNode)new JsonObject { ["omschrijving"] = S(l), ["type"] = "Lokaal" }).ToArray()),
                ["links"] = new JsonObject { ["self"] = ZenLink("self", $"/api/medewerkers/{mid}/afspraken/{id}") }
            };
        }

        static JsonObject DeelnameOut(int id)
        {
            if (Medewerker(id) is JsonObject m)
                return new JsonObject { ["id"] = id, ["type"] = "Medewerker", ["code"] = S(m["Docentcode"]), ["voorletters"] = S(m["Voorletters"]), ["Tussenvoegsel"] = S(m["Tussenvoegsel"]), ["achternaam"] = S(m["Achternaam"]) };
            if (Persoon(id) is JsonObject p)
                return new JsonObject { ["id"] = id, ["type"] = "Leerling", ["Roepnaam"] = S(p["Roepnaam"]), ["Tussenvoegsel"] = S(p["Tussenvoegsel"]), ["achternaam"] = S(p["Achternaam"]) };
            return null;
        }

        static JsonObject Les(int mid, int id) => Docent.Lessen(mid).FirstOrDefault(a => I(a["Id"]) == id);

        static JsonObject Eigen(int mid, int id) => All("docentAfspraken").FirstOrDefault(a => I(a["_mid"]) == mid && I(a["Id"]) == id);

        /// <summary>Every pupil's copy of lesson `les` (the same class and hour).</summary>
        static IEnumerable<JsonObject> Kopieen(JsonObject les) => All("afspraken")
            .Where(a => S(a["_klas"]) == S(les["_klas"]) && S((a["_oud"] ?? a)["Start"]) == S((les["_oud"] ?? les)["Start"]));

        static void Zet(JsonObject les, string veld, JsonNode waarde)
        {
            foreach (var a in Kopieen(les).ToList()) a[veld] = waarde?.DeepClone();
        }

        static IEnumerable<int> Deelnemers(JsonObject les) => Docent.Leden(S(les["_klas"]));

        static bool InToekomst(JsonObject les) => D(les["Start"]).ToLocalTime().Date > DateTime.Today;

        static IEnumerable<JsonObject> Redenen() => All("verantwoordingTypes").SelectMany(t => ((JsonArray)t["redenen"]).OfType<JsonObject>());

        static JsonObject Reden(int id) => Redenen().FirstOrDefault(r => I(r["id"]) == id);

        /// <summary>Absent and Vrijstelling stand alone; the other reasons go together.</summary>
        static bool Enkel(int redenId) => S(Reden(redenId)?["type"]) is "Absent" or "Vrijstelling";

        static IEnumerable<JsonObject> Registraties(int lesId) => All("lesregistraties").Where(r => I(r["_afspraak"]) == lesId);

        static JsonObject VerantwoordingenOut(int lesId, int pid) => new JsonObject
        {
            ["persoonId"] = pid, ["afspraakId"] = lesId,
            ["verantwoordingen"] = new JsonArray(Registraties(lesId).Where(r => I(r["_pid"]) == pid).Select(r => (JsonNode)new JsonObject
            {
                ["id"] = I(r["Id"]), ["reden"] = Out(Reden(I(r["_reden"]))),
                ["links"] = new JsonObject { ["self"] = ZenLink("self", $"/api/medewerkers/afspraken/verantwoordingen/{I(r["Id"])}") }
            }).ToArray())
        };

        /// <summary>Teacher mid's other lessons of the same class later on the same day (their registrations can be taken over).</summary>
        static IEnumerable<JsonObject> Gerelateerd(JsonObject les, int mid) => Docent.Lessen(mid)
            .Where(a => S(a["_klas"]) == S(les["_klas"]) && D(a["Start"]).ToLocalTime().Date == D(les["Start"]).ToLocalTime().Date && D(a["Start"]) > D(les["Start"]))
            .OrderBy(a => D(a["Start"]));

        /// <summary>Stores body {inhoud, type} (type by name or number) as the homework of lesson `les`; a message when it is not valid.</summary>
        static string ZetTaak(JsonObject les, JsonNode b)
        {
            string inhoud = S(G(b, "inhoud")), type = S(G(b, "type"));
            int infoType = int.TryParse(type, out var i) ? i : Array.FindIndex(Docent.TaakTypen, t => string.Equals(t, type, StringComparison.OrdinalIgnoreCase));
            if (infoType >= Docent.TaakTypen.Length) infoType = -1;
            if (infoType < 1) return "Onbekend type huiswerk";
            if (string.IsNullOrWhiteSpace(Tekst(inhoud))) return "Huiswerk zonder inhoud";
            Zet(les, "Inhoud", inhoud);
            Zet(les, "InfoType", infoType);
            return null;
        }

        public static void Map(IEndpointRouteBuilder app, string host)
        {
            var api = app.MapGroup("").RequireHost(host).AddEndpointFilter(Aangemeld);

            api.MapGet("/api/medewerkers/{mid:int}/afspraken/{id:int}", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                if (Les(mid, id) is JsonObject les) return Ok(Docent.LesOut(les, mid));
                var eigen = Eigen(mid, id);
                return eigen == null ? NotFound("Afspraak bestaat niet") : Ok(EigenOut(eigen));
            });

            api.MapPost("/api/medewerkers/{mid:int}/afspraken", async (HttpContext c, int mid) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var b = await Body(c);
                string onderwerp = S(G(b, "onderwerp"));
                DateTime start = D(G(b, "start")), einde = D(G(b, "einde"));
                if (string.IsNullOrWhiteSpace(onderwerp)) return Bad("Onderwerp is verplicht");
                if (start == DateTime.MinValue || einde <= start) return Bad("Begin en einde zijn verplicht en het einde ligt na het begin");
                var deelnemers = ((G(b, "deelnemers") as JsonArray) ?? new JsonArray()).Select(d => I(G(d, "id"))).Append(mid).Distinct()
                    .Where(d => Medewerker(d) != null || Docent.Leerlingen(mid).Contains(d)).Select(d => (JsonNode)d).ToArray();
                var locaties = ((G(b, "locaties") as JsonArray) ?? new JsonArray()).Select(l => S(G(l, "omschrijving")))
                    .Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => (JsonNode)l).ToArray();
                var a = new JsonObject
                {
                    ["_mid"] = mid, ["Id"] = NewId(), ["Start"] = Iso(start), ["Einde"] = Iso(einde), ["Onderwerp"] = onderwerp, ["Inhoud"] = S(G(b, "inhoud")),
                    ["Locaties"] = new JsonArray(locaties), ["_deelnemers"] = new JsonArray(deelnemers)
                };
                A("docentAfspraken").Add(a);
                return Created($"/api/medewerkers/{mid}/afspraken/{I(a["Id"])}", EigenOut(a));
            });

            api.MapDelete("/api/medewerkers/{mid:int}/afspraken/{id:int}", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                if (Les(mid, id) != null) return Forbidden("Een les uit het rooster kan niet worden verwijderd");
                var eigen = Eigen(mid, id);
                if (eigen == null) return NotFound("Afspraak bestaat niet");
                A("docentAfspraken").Remove(eigen);
                return Results.NoContent();
            });

            api.MapGet("/api/medewerkers/{mid:int}/afspraken/{id:int}/deelnemers", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null) return NotFound("Les bestaat niet");
                string type = c.Request.Query["type"];
                var items = string.IsNullOrEmpty(type) || type == "leerling"
                    ? Deelnemers(les).Select(Persoon).Where(p => p != null).Select(p => { var o = Docent.LeerlingOut(p); o["isOnlineDeelname"] = false; return (JsonNode)o; }).ToList()
                    : new List<JsonNode>();
                return Ok(ZenLijst(items, items.Count, c.Request.Path + c.Request.QueryString));
            });

            api.MapGet("/api/medewerkers/{mid:int}/afspraken/{id:int}/taken", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null && Eigen(mid, id) == null) return NotFound("Afspraak bestaat niet");
                var items = les != null && I(les["InfoType"]) > 0 && !string.IsNullOrEmpty(S(les["Inhoud"])) ? new List<JsonNode> { Docent.TaakOut(les, mid) } : new List<JsonNode>();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapPost("/api/medewerkers/{mid:int}/afspraken/{id:int}/taken", async (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null) return NotFound("Les bestaat niet");
                if (les["_verantwoordOp"] != null) return Bad("De les is verantwoord");
                if (I(les["InfoType"]) > 0 && !string.IsNullOrEmpty(S(les["Inhoud"]))) return Fout(409, "De les heeft al huiswerk", "Conflict");
                if (ZetTaak(les, await Body(c)) is string fout) return Bad(fout);
                return Created($"/api/medewerkers/{mid}/taken/{id}", Docent.TaakOut(les, mid));
            });

            api.MapPut("/api/medewerkers/{mid:int}/taken/{id:int}", async (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null || I(les["InfoType"]) == 0) return NotFound("Huiswerk bestaat niet");
                if (ZetTaak(les, await Body(c)) is string fout) return Bad(fout);
                return Results.NoContent();
            });

            api.MapDelete("/api/medewerkers/{mid:int}/taken/{id:int}", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null || I(les["InfoType"]) == 0) return NotFound("Huiswerk bestaat niet");
                Zet(les, "Inhoud", null);
                Zet(les, "InfoType", 0);
                return Results.NoContent();
            });

            api.MapGet("/api/verantwoordingen/types", (HttpContext c) =>
            {
                if (!Docent.IsDocent(c)) return Forbidden("Alleen voor docenten");
                var items = All("verantwoordingTypes").Select(t => (JsonNode)Out(t)).ToList();
                return Ok(ZenLijst(items, items.Count, "/api/verantwoordingen/types"));
            });

            api.MapGet("/api/medewerkers/afspraken/{id:int}/verantwoordingen", (HttpContext c, int id) =>
            {
                if (!Docent.IsDocent(c)) return Forbidden("Alleen voor docenten");
                var les = Les(MeId(c), id);
                if (les == null && Eigen(MeId(c), id) == null) return Forbidden("Geen afspraak van deze docent");
                var items = Registraties(id).Select(r => I(r["_pid"])).Distinct().Where(pid => les != null && Deelnemers(les).Contains(pid))
                    .Select(pid => (JsonNode)VerantwoordingenOut(id, pid)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapPost("/api/medewerkers/afspraken/{id:int}/verantwoordingen", async (HttpContext c, int id) =>
            {
                if (!Docent.IsDocent(c) || Les(MeId(c), id) is not JsonObject les) return Forbidden("Geen les van deze docent");
                if (InToekomst(les)) return Bad("De les ligt in de toekomst");
                var b = await Body(c);
                int pid = I(G(b, "persoonId")), redenId = I(G(b, "redenId"));
                if (!Deelnemers(les).Contains(pid)) return Bad("De leerling neemt niet deel aan deze les");
                if (Reden(redenId) is not JsonObject reden || !B(reden["isActief"])) return Bad("Onbekende of niet actieve reden");
                var eigen = Registraties(id).Where(r => I(r["_pid"]) == pid).ToList();
                if (eigen.Any(r => I(r["_reden"]) == redenId)) return Fout(409, "De leerling heeft deze registratie al", "Conflict");
                foreach (var r in eigen.Where(r => Enkel(redenId) || Enkel(I(r["_reden"])))) A("lesregistraties").Remove(r);
                var nieuw = new JsonObject { ["Id"] = NewId(), ["_afspraak"] = id, ["_pid"] = pid, ["_reden"] = redenId };
                A("lesregistraties").Add(nieuw);
                // another reason (te laat, huiswerk vergeten...) means the pupil is there: it comes with the standard presence
                var aanwezig = Redenen().FirstOrDefault(r => S(r["type"]) == "Present" && B(r["isStandaard"]) && B(r["isActief"]));
                if (!Enkel(redenId) && aanwezig != null && !Registraties(id).Any(r => I(r["_pid"]) == pid && S(Reden(I(r["_reden"]))?["type"]) == "Present"))
                    A("lesregistraties").Add(new JsonObject { ["Id"] = NewId(), ["_afspraak"] = id, ["_pid"] = pid, ["_reden"] = I(aanwezig["id"]) });
                return Created($"/api/medewerkers/afspraken/verantwoordingen/{I(nieuw["Id"])}", VerantwoordingenOut(id, pid));
            });

            api.MapDelete("/api/medewerkers/afspraken/verantwoordingen/{id:int}", (HttpContext c, int id) =>
            {
                var r = Find("lesregistraties", id);
                if (r == null) return NotFound("Registratie bestaat niet");
                if (!Docent.IsDocent(c) || Les(MeId(c), I(r["_afspraak"])) == null) return Forbidden("Geen les van deze docent");
                A("lesregistraties").Remove(r);
                return Results.NoContent();
            });

            api.MapPost("/api/medewerkers/{mid:int}/afspraken/{id:int}/verantwoorden", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null) return NotFound("Les bestaat niet");
                if (InToekomst(les)) return Bad("De les ligt in de toekomst");
                Zet(les, "_verantwoordOp", Iso(DateTime.UtcNow));
                return Results.NoContent();
            });

            api.MapGet("/api/medewerkers/{mid:int}/afspraken/{id:int}/gerelateerd", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null) return NotFound("Les bestaat niet");
                var items = Gerelateerd(les, mid).Select(a => (JsonNode)Docent.LesOut(a, mid)).ToList();
                return Ok(ZenLijst(items, items.Count, c.Request.Path));
            });

            api.MapPost("/api/medewerkers/{mid:int}/afspraken/{id:int}/overnemen", async (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les == null) return NotFound("Les bestaat niet");
                var van = Les(mid, I(G(await Body(c), "from")));
                if (van == null || !Gerelateerd(van, mid).Contains(les)) return Bad("De registraties kunnen alleen van een gerelateerde les worden overgenomen");
                foreach (var r in Registraties(id).ToList()) A("lesregistraties").Remove(r);
                foreach (var r in Registraties(I(van["Id"])).ToList())
                    A("lesregistraties").Add(new JsonObject { ["Id"] = NewId(), ["_afspraak"] = id, ["_pid"] = I(r["_pid"]), ["_reden"] = I(r["_reden"]) });
                return Results.NoContent();
            });

            api.MapDelete("/api/medewerkers/{mid:int}/afspraken/wijzigingen/{id:int}", (HttpContext c, int mid, int id) =>
            {
                if (Docent.Zelf(c, mid) is IResult e) return e;
                var les = Les(mid, id);
                if (les?["_oud"] == null) return NotFound("Roosterwijziging bestaat niet");
                Zet(les, "_wijzigingGelezen", true);
                return Results.NoContent();
            });
        }
    }
}
