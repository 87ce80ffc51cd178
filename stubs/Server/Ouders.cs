// Stand-in for the school's Magister server: ouderavonden (parent evenings: invitations, registration,
// time slots) and toestemmingen (consents).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static Magister.StubServer.Db;

namespace Magister.StubServer
{
    public static partial class SchoolApi
    {
        // ---------- 3.11 ouderavonden ----------
        static JsonObject Personeelslid(int id)
        {
            var m = Medewerker(id);
            return m == null ? null : new JsonObject { ["Id"] = id, ["Naam"] = S(m["Naam"]), ["Docentcode"] = S(m["Docentcode"]) };
        }

        static JsonObject UitnodigingOut(JsonObject u)
        {
            var oa = Find("ouderavonden", I(u["_ouderavond"]));
            int id = I(u["Id"]);
            var links = new JsonArray(
                Link("Self", $"/api/personen/{I(u["IdPersoon"])}/ouderavonden/{I(oa["Id"])}/uitnodiging"),
                Link("Personeel", $"/api/ouderavonden/uitnodigingen/{id}/personeel"),
                Link("Gespreksverzoeken", $"/api/ouderavonden/{I(oa["Id"])}/gespreksverzoeken"));
            if (I(u["IdInschrijving"]) != 0) links.Add(Link("Inschrijving", $"/api/ouderavonden/inschrijvingen/{I(u["IdInschrijving"])}"));
            return new JsonObject
            {
                ["Id"] = id, ["IdPersoon"] = I(u["IdPersoon"]), ["IdInschrijving"] = I(u["IdInschrijving"]), ["HasInschrijvingen"] = I(u["IdInschrijving"]) != 0,
                ["IsAfgemeld"] = B(u["IsAfgemeld"]), ["Ouderavond"] = Out(oa), ["Links"] = links
            };
        }

        /// <summary>The staff a parent may ask to talk to: the teachers and mentor of each visible child.</summary>
        static List<JsonObject> MogelijkPersoneel(JsonObject ouder)
        {
            var res = new List<JsonObject>();
            foreach (var kid in Kinderen(ouder).Where(k => ZichtbaarVoorOuder(Persoon(k))))
                foreach (var a in All("aanmeldingen").Where(a => I(a["_pid"]) == kid && B(a["IsHoofdAanmelding"])))
                {
                    foreach (var v in ((JsonArray)a["_vakken"]).OfType<JsonObject>())
                        res.Add(new JsonObject
                        {
                            ["Id"] = kid * 10000 + I(v["docent"]), ["Personeelslid"] = Personeelslid(I(v["docent"])),
                            ["VakOmschrijving"] = S(Find("vakken", I(v["vak"]))["Omschrijving"]), ["IdPersoonLeerling"] = kid
                        });
                    if (a["_mentor"] != null && !res.Any(r => I(r["IdPersoonLeerling"]) == kid && I(r["Personeelslid"]["Id"]) == I(a["_mentor"])))
                        res.Add(new JsonObject
                        {
                            ["Id"] = kid * 10000 + I(a["_mentor"]), ["Personeelslid"] = Personeelslid(I(a["_mentor"])), ["VakOmschrijving"] = "Mentor", ["IdPersoonLeerling"] = kid
                        });
                }
            return res;
        }

        static JsonObject MijnUitnodiging(HttpContext c, Func<JsonObject, bool> f) =>
            All("ouderavondUitnodigingen").FirstOrDefault(u => I(u["IdPersoon"]) == MeId(c) && f(u));

        /// <summary>Validates and stores a registration, then plans a time slot for each chosen staff member.</summary>
        static IResult Inschrijven(HttpContext c, JsonObject oa, JsonObject uitn, JsonNode body, JsonObject ins)
        {
            if (D(oa["EindeInschrijven"]) < DateTime.UtcNow) return Bad("De inschrijftermijn is verlopen");
            var cfg = (JsonObject)oa["OuderavondConfiguratie"];
            var dagdelen = ((JsonArray)oa["DagDelen"]).OfType<JsonObject>().ToList();
            var mogelijk = MogelijkPersoneel(Me(c));
            var keuzes = ((G(body, "Personeelkeuzes") as JsonArray) ?? new JsonArray()).ToList();
            if (keuzes.Count == 0) return Bad("Kies ten minste één gesprek");
            if (keuzes.Count > I(cfg["MaximaalAantalGesprekPersoneelPerOuder"])) return Bad($"Er kunnen maximaal {I(cfg["MaximaalAantalGesprekPersoneelPerOuder"])} gesprekken worden aangevraagd");
            foreach (var grp in keuzes.GroupBy(k => I(G(k, "IdPersoonLeerling"))))
                if (grp.Count() > I(cfg["MaximaalAantalGesprekKindPerOuder"])) return Bad($"Er kunnen maximaal {I(cfg["MaximaalAantalGesprekKindPerOuder"])} gesprekken per kind worden aangevraagd");
            var voorkeuren = new JsonArray();
            foreach (var v in (G(body, "DagdeelVoorkeuren") as JsonArray) ?? new JsonArray())
            {
                var dd = dagdelen.FirstOrDefault(d => I(d["Id"]) == I(G(v, "IdOuderavondDagdeel")));
                if (dd == null) return Bad("Onbekend dagdeel: " + I(G(v, "IdOuderavondDagdeel")));
                voorkeuren.Add(new JsonObject
                {
                    ["Id"] = I(G(v, "Id")) != 0 ? I(G(v, "Id")) : NewId(), ["Beschikbaarheid"] = I(G(v, "Beschikbaarheid")), ["GlobaleTijdwens"] = B(cfg["TijdsWensToestaan"]) ? I(G(v, "GlobaleTijdwens")) : 0,
                    ["IdOuderavondDagdeel"] = I(dd["Id"]), ["Omschrijving"] = S(dd["Omschrijving"]), ["Beginmoment"] = S(dd["Beginmoment"]), ["Eindmoment"] = S(dd["Eindmoment"]),
                    ["Vroegmoment"] = S(dd["VroegMoment"]), ["Laatmoment"] = S(dd["LaatMoment"])
                });
            }
            if (voorkeuren.Count > 0 && voorkeuren.All(v => I(v["Beschikbaarheid"]) == 2)) return Bad("Kies ten minste één dagdeel waarop u beschikbaar bent");

            int insId = ins == null ? NewId() : I(ins["Id"]);
            var nieuweKeuzes = new List<JsonObject>();
            foreach (var k in keuzes)
            {
                int mid = I(G(G(k, "Personeelslid"), "Id")), kid = I(G(k, "IdPersoonLeerling"));
                var pm = mogelijk.FirstOrDefault(p => I(p["Personeelslid"]["Id"]) == mid && I(p["IdPersoonLeerling"]) == kid);
                if (pm == null) return Bad($"Medewerker {mid} kan niet worden gekozen voor leerling {kid}");
                bool dubbel = B(G(k, "DubbeleDuur"));
                if (dubbel && !B(cfg["DubbeleDuurToestaan"])) return Bad("Dubbele gespreksduur is niet toegestaan");
                nieuweKeuzes.Add(new JsonObject
                {
                    ["Id"] = I(G(k, "Id")) != 0 ? I(G(k, "Id")) : NewId(), ["IdOuderavondInschrijving"] = insId, ["Personeelslid"] = Personeelslid(mid),
                    ["VakOmschrijving"] = S(pm["VakOmschrijving"]), ["IdPersoonLeerling"] = kid, ["DubbeleDuur"] = dubbel,
                    ["BeginTijd"] = null, ["EindTijd"] = null, ["Ruimte"] = null, ["IsPersoneelslidVolgeboekt"] = false
                });
            }

            // plan: slots already taken by other registrations (per staff member) and by this parent
            var bezet = All("ouderavondInschrijvingen").Where(x => x != ins && I(x["IdOuderavond"]) == I(oa["Id"]))
                .SelectMany(x => ((JsonArray)x["Personeelkeuzes"]).OfType<JsonObject>()).Where(k => k["BeginTijd"] != null)
                .Select(k => (mid: I(k["Personeelslid"]["Id"]), b: D(k["BeginTijd"]), e: D(k["EindTijd"]))).ToList();
            var eigen = new List<(DateTime b, DateTime e)>();
            var kandidaten = dagdelen.Select(d =>
            {
                var v = voorkeuren.OfType<JsonObject>().FirstOrDefault(x => I(x["IdOuderavondDagdeel"]) == I(d["Id"]));
                return (d, beschikbaar: v == null ? (voorkeuren.Count == 0 ? 0 : 2) : I(v["Beschikbaarheid"]), wens: v == null ? 0 : I(v["GlobaleTijdwens"]));
            }).Where(x => x.beschikbaar != 2).OrderByDescending(x => x.beschikbaar == 1).ToList();
            int duur = Math.Max(5, I(cfg["Gespreksduur"]));
            foreach (var k in nieuweKeuzes)
            {
                int mid = I(k["Personeelslid"]["Id"]);
                var lengte = TimeSpan.FromMinutes(duur * (B(k["DubbeleDuur"]) ? 2 : 1));
                bool gepland = false;
                foreach (var (d, _, wens) in kandidaten)
                {
                    var begin = D(d["Beginmoment"]); var eind = D(d["Eindmoment"]);
                    var starts = new List<DateTime>();
                    for (var t = begin; t + lengte <= eind; t = t.AddMinutes(duur)) starts.Add(t);
                    if (wens == 2) starts.Reverse();
                    foreach (var t in starts)
                    {
                        var te = t + lengte;
                        if (bezet.Any(x => x.mid == mid && x.b < te && x.e > t) || eigen.Any(x => x.b < te && x.e > t)) continue;
                        k["BeginTijd"] = Iso(t); k["EindTijd"] = Iso(te); k["Ruimte"] = S(Medewerker(mid)["_lokaal"]) ?? S(oa["_locatie"]);
                        bezet.Add((mid, t, te)); eigen.Add((t, te));
                        gepland = true;
                        break;
                    }
                    if (gepland) break;
                }
                k["IsPersoneelslidVolgeboekt"] = !gepland;
            }

            bool nieuw = ins == null;
            ins ??= new JsonObject { ["Id"] = insId, ["IdOuderavond"] = I(oa["Id"]), ["IdPersoon"] = MeId(c) };
            ins["IsGeroosterd"] = nieuweKeuzes.All(k => k["BeginTijd"] != null);
            ins["LocatieOmschrijving"] = S(oa["_locatie"]);
            ins["LocatieAdres"] = S(oa["_adres"]);
            ins["DagdeelVoorkeuren"] = voorkeuren;
            ins["Personeelkeuzes"] = new JsonArray(nieuweKeuzes.Select(k => (JsonNode)k).ToArray());
            if (nieuw) A("ouderavondInschrijvingen").Add(ins);
            uitn["IdInschrijving"] = insId;
            uitn["IsAfgemeld"] = false;
            return nieuw ? Created($"/api/ouderavonden/inschrijvingen/{insId}", Out(ins)) : Ok(Out(ins));
        }

        static void MapOuderavonden(RouteGroupBuilder api)
        {
            IResult AlleenOuder(HttpContext c) => IsOuder(Me(c)) && Heeft(Me(c), "Ouderavonden", "Read") ? null : Forbidden("Ouderavonden zijn alleen voor ouders");

            api.MapGet("/api/ouderavonden/weergavestatus", (HttpContext c) =>
            {
                int status = 0;
                if (IsOuder(Me(c)))
                    foreach (var u in All("ouderavondUitnodigingen").Where(u => I(u["IdPersoon"]) == MeId(c)))
                    {
                        var oa = Find("ouderavonden", I(u["_ouderavond"]));
                        bool voorbij = ((JsonArray)oa["DagDelen"]).All(d => D(d["Eindmoment"]) < DateTime.UtcNow);
                        if (voorbij) continue;
                        status = Math.Max(status, !B(u["IsAfgemeld"]) && I(u["IdInschrijving"]) == 0 && D(oa["EindeInschrijven"]) > DateTime.UtcNow ? 2 : 1);
                    }
                return Ok(new JsonObject { ["Status"] = status });
            });
            api.MapGet("/api/ouderavonden/uitnodigingen", (HttpContext c) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                var r = Lijst(All("ouderavondUitnodigingen").Where(u => I(u["IdPersoon"]) == MeId(c)).Select(u => (JsonNode)UitnodigingOut(u)));
                r["Links"] = new JsonArray(Link("Self", "/api/ouderavonden/uitnodigingen"));
                return Ok(r);
            });
            api.MapGet("/api/personen/{pid:int}/ouderavonden/{oaid:int}/uitnodiging", (HttpContext c, int pid, int oaid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                if (pid != MeId(c)) return Forbidden("Geen toegang tot de uitnodiging van een ander");
                var u = MijnUitnodiging(c, x => I(x["_ouderavond"]) == oaid);
                return u == null ? NotFound("Geen uitnodiging voor deze ouderavond") : Ok(UitnodigingOut(u));
            });
            api.MapGet("/api/ouderavonden/uitnodigingen/{uid:int}/personeel", (HttpContext c, int uid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                if (MijnUitnodiging(c, x => I(x["Id"]) == uid) == null) return NotFound("Uitnodiging bestaat niet");
                return Ok(Lijst(MogelijkPersoneel(Me(c))));
            });
            api.MapGet("/api/ouderavonden/{oaid:int}/gespreksverzoeken", (HttpContext c, int oaid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                if (MijnUitnodiging(c, x => I(x["_ouderavond"]) == oaid) == null) return NotFound("Geen uitnodiging voor deze ouderavond");
                var kids = Kinderen(Me(c)).Where(k => ZichtbaarVoorOuder(Persoon(k))).ToList();
                return Ok(Lijst(All("gespreksverzoeken").Where(g => I(g["IdOuderavond"]) == oaid && kids.Contains(I(g["IdPersoonLeerling"]))).Select(g => (JsonNode)new JsonObject
                {
                    ["Id"] = I(g["Id"]), ["IdOuderavond"] = oaid, ["Medewerker"] = Personeelslid(I(g["_medewerker"])), ["IdPersoonLeerling"] = I(g["IdPersoonLeerling"])
                })));
            });
            api.MapGet("/api/ouderavonden/inschrijvingen/{iid:int}", (HttpContext c, int iid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                var ins = All("ouderavondInschrijvingen").FirstOrDefault(x => I(x["Id"]) == iid && I(x["IdPersoon"]) == MeId(c));
                return ins == null ? NotFound("Inschrijving bestaat niet") : Ok(Out(ins));
            });
            api.MapPut("/api/ouderavonden/uitnodigingen/{uid:int}", async (HttpContext c, int uid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                var u = MijnUitnodiging(c, x => I(x["Id"]) == uid);
                if (u == null) return NotFound("Uitnodiging bestaat niet");
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldige uitnodiging");
                var oa = Find("ouderavonden", I(u["_ouderavond"]));
                if (D(oa["EindeInschrijven"]) < DateTime.UtcNow) return Bad("De inschrijftermijn is verlopen");
                bool af = B(G(body, "IsAfgemeld"));
                u["IsAfgemeld"] = af;
                if (af && I(u["IdInschrijving"]) != 0)
                {
                    var ins = All("ouderavondInschrijvingen").FirstOrDefault(x => I(x["Id"]) == I(u["IdInschrijving"]));
                    if (ins != null) A("ouderavondInschrijvingen").Remove(ins);
                    u["IdInschrijving"] = 0;
                }
                return Ok(UitnodigingOut(u));
            });
            api.MapPost("/api/ouderavonden/{oaid:int}/inschrijvingen", async (HttpContext c, int oaid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                var u = MijnUitnodiging(c, x => I(x["_ouderavond"]) == oaid);
                if (u == null) return NotFound("Geen uitnodiging voor deze ouderavond");
                if (I(u["IdInschrijving"]) != 0) return Bad("Er is al een inschrijving; wijzig die met PUT");
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldige inschrijving");
                return Inschrijven(c, Find("ouderavonden", oaid), u, body, null);
            });
            api.MapPut("/api/ouderavonden/inschrijvingen/{iid:int}", async (HttpContext c, int iid) =>
            {
                if (AlleenOuder(c) is IResult e) return e;
                var ins = All("ouderavondInschrijvingen").FirstOrDefault(x => I(x["Id"]) == iid && I(x["IdPersoon"]) == MeId(c));
                if (ins == null) return NotFound("Inschrijving bestaat niet");
                var u = MijnUitnodiging(c, x => I(x["IdInschrijving"]) == iid);
                var body = await Body(c);
                if (body is not JsonObject) return Bad("Ongeldige inschrijving");
                return Inschrijven(c, Find("ouderavonden", I(ins["IdOuderavond"])), u, body, ins);
            });
        }

        // ---------- 3.12 toestemmingen ----------
        /// <summary>Who answers for a pupil: the pupil from 16, the parent before that.</summary>
        static bool MagToestemmingGeven(JsonObject me, JsonObject kind) =>
            I(me["Id"]) == I(kind["Id"]) ? Leeftijd(kind) >= 16 : IsOuder(me) && Kinderen(me).Contains(I(kind["Id"])) && Leeftijd(kind) < 16;

        static IEnumerable<JsonObject> ToestemmingPersonen(JsonObject me) =>
            IsOuder(me) ? Kinderen(me).Select(Persoon).Where(k => k != null && ZichtbaarVoorOuder(k)) : new[] { me };

        static void MapToestemmingen(RouteGroupBuilder api)
        {
            api.MapGet("/api/toestemmingen", (HttpContext c) =>
            {
                var me = Me(c);
                var vragen = All("toestemmingVragen").ToList();
                return Ok(Lijst(ToestemmingPersonen(me).Select(k =>
                {
                    int kid = I(k["Id"]);
                    bool mag = MagToestemmingGeven(me, k);
                    bool zien = mag || IsOuder(me) || Leeftijd(k) >= 16;
                    bool open = vragen.Any(v => !All("toestemmingAntwoorden").Any(a => I(a["_pid"]) == kid && I(a["vraagId"]) == I(v["vraagId"]) && a["Toestemming"] != null));
                    var links = new JsonObject();
                    if (zien) links["antwoorden"] = Link("antwoorden", $"/api/toestemmingen/personen/{kid}/antwoorden");
                    if (mag) links["antwoordenOpslaan"] = Link("antwoordenOpslaan", $"/api/toestemmingen/personen/{kid}/antwoorden");
                    return (JsonNode)new JsonObject
                    {
                        ["persoonId"] = kid, ["Enabled"] = zien,
                        ["Controle"] = new JsonObject { ["moetInvullen"] = mag && open, ["Reden"] = mag && open ? "Er zijn nog toestemmingsvragen die niet zijn beantwoord" : null },
                        ["Links"] = links
                    };
                })));
            });
            api.MapGet("/api/toestemmingen/personen/{pid:int}/antwoorden", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var k = Persoon(pid);
                if (S(k["_rol"]) != "Leerling") return NotFound("Geen leerling");
                if (pid == MeId(c) && Leeftijd(k) < 16) return Forbidden("Toestemmingen worden door de ouders gegeven");
                return Ok(Lijst(All("toestemmingVragen").OrderBy(v => I(v["Volgnummer"])).Select(v =>
                {
                    var o = (JsonObject)Out(v);
                    var a = All("toestemmingAntwoorden").FirstOrDefault(x => I(x["_pid"]) == pid && I(x["vraagId"]) == I(v["vraagId"]));
                    o["Toestemming"] = a?["Toestemming"]?.DeepClone();
                    o["DatumAangepast"] = a?["DatumAangepast"]?.DeepClone();
                    return (JsonNode)o;
                })));
            });
            api.MapPost("/api/toestemmingen/personen/{pid:int}/antwoorden", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                if (!MagToestemmingGeven(Me(c), Persoon(pid))) return Forbidden("U mag voor deze leerling geen toestemming geven");
                if (await Body(c) is not JsonArray arr) return Bad("Een lijst met antwoorden wordt verwacht");
                var nieuw = new List<(int vraag, bool? ja)>();
                foreach (var x in arr)
                {
                    int vraag = I(G(x, "vraagId"));
                    if (Find("toestemmingVragen", vraag, "vraagId") == null) return Bad("Onbekende vraag: " + vraag);
                    var t = G(x, "toestemming");
                    nieuw.Add((vraag, t == null ? null : B(t)));
                }
                foreach (var (vraag, ja) in nieuw)
                {
                    var a = All("toestemmingAntwoorden").FirstOrDefault(y => I(y["_pid"]) == pid && I(y["vraagId"]) == vraag);
                    if (a == null) { a = new JsonObject { ["_pid"] = pid, ["vraagId"] = vraag }; A("toestemmingAntwoorden").Add(a); }
                    a["Toestemming"] = ja; a["DatumAangepast"] = Iso(DateTime.UtcNow);
                }
                return Results.NoContent();
            });
        }
    }
}
