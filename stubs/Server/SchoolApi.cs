// Stand-in for the school's Magister server (the school host's /api): shared helpers, account and
// bootstrap, agenda and keuzewerktijd, cijfers, absenties and ziekmelden, persoonlijke gegevens.
using System;
using System.Collections.Generic;
using System.Globalization;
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
        // ---------- helpers ----------
        public static JsonObject Me(HttpContext c) => (JsonObject)c.Items["user"];
        public static int MeId(HttpContext c) => I(Me(c)["Id"]);
        public static bool IsOuder(JsonObject u) => S(u["_rol"]) == "Ouder";
        public static IEnumerable<int> Kinderen(JsonObject u) => ((JsonArray)u["_kinderen"] ?? new JsonArray()).Select(x => I(x));
        public static int Leeftijd(JsonObject p)
        {
            var g = D(p["Geboortedatum"]).ToLocalTime().Date;
            var t = DateTime.Today;
            int a = t.Year - g.Year;
            if (g > t.AddYears(-a)) a--;
            return a;
        }
        public static bool ZichtbaarVoorOuder(JsonObject kind) => !(Leeftijd(kind) >= 18 && kind["_oudersMogenGegevensZien"] != null && !B(kind["_oudersMogenGegevensZien"]));

        public static bool Heeft(JsonObject u, string priv, string access)
        {
            var privs = (JsonArray)Root["groepPrivileges"][S(u["_rol"])];
            return privs != null && privs.OfType<JsonObject>().Any(p => string.Equals(S(p["Naam"]), priv, StringComparison.OrdinalIgnoreCase)
                && ((JsonArray)p["AccessType"]).Any(a => S(a) == access));
        }

        public static IResult Fout(int status, string msg, string fouttype = null) => Auth.Json(new JsonObject
        {
            ["Message"] = msg, ["Fouttype"] = fouttype, ["Omschrijving"] = msg
        }, status);
        public static IResult Forbidden(string msg) => Fout(403, msg, "OnvoldoendePrivileges");
        public static IResult NotFound(string msg) => Fout(404, msg, "NietGevonden");
        public static IResult Bad(string msg) => Auth.Json(new JsonObject { ["Message"] = msg, ["Omschrijving"] = msg, ["Meldingen"] = new JsonArray(msg) }, 400);
        public static IResult Unauthorized(HttpContext c)
        {
            c.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
            return Auth.Json(new JsonObject { ["Message"] = "Ongeldig of verlopen token", ["Fouttype"] = "OngeldigToken" }, 401);
        }
        public static IResult Ok(JsonNode n) => Auth.Json(n);
        public static IResult Created(string location, JsonNode n)
        {
            return new CreatedResult(location, n);
        }
        class CreatedResult : IResult
        {
            readonly string loc; readonly JsonNode n;
            public CreatedResult(string loc, JsonNode n) { this.loc = loc; this.n = n; }
            public Task ExecuteAsync(HttpContext c) { c.Response.Headers.Location = loc; return Auth.Json(n, 201).ExecuteAsync(c); }
        }

        /// <summary>null when the signed-in person may see person pid (self, own visible child, or a pupil the teacher teaches) and has the privilege; else 403/404.</summary>
        public static IResult Toegang(HttpContext c, int pid, string priv = null, string access = "Read")
        {
            var me = Me(c);
            var p = Persoon(pid);
            if (p == null) return NotFound($"Persoon {pid} bestaat niet");
            if (pid != I(me["Id"]) && !Docent.Leerlingen(I(me["Id"])).Contains(pid))
            {
                if (!Kinderen(me).Contains(pid)) return Forbidden("Geen toegang tot de gegevens van deze persoon");
                if (!ZichtbaarVoorOuder(p)) return Forbidden("De leerling heeft ouders geen toegang tot zijn of haar gegevens gegeven");
            }
            if (priv != null && !Heeft(me, priv, access)) return Forbidden($"Onvoldoende rechten: {priv} ({access})");
            return null;
        }

        public static JsonObject Lijst(IEnumerable<JsonNode> items, int? total = null)
        {
            var arr = new JsonArray(items.ToArray());
            return new JsonObject { ["Items"] = arr, ["TotalCount"] = total ?? arr.Count };
        }
        public static JsonObject ZenLijst(IEnumerable<JsonNode> items, int total, string self)
        {
            return new JsonObject { ["items"] = new JsonArray(items.ToArray()), ["links"] = new JsonObject { ["self"] = new JsonObject { ["href"] = self } }, ["totalCount"] = total };
        }
        public static JsonObject Link(string rel, string href) => new JsonObject { ["Rel"] = rel, ["Href"] = href };
        public static JsonObject ZenLink(string rel, string href) => new JsonObject { ["href"] = href, ["rel"] = rel };

        public static async Task<JsonNode> Body(HttpContext c)
        {
            using var r = new StreamReader(c.Request.Body);
            var s = await r.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(s)) return null;
            try { return JsonNode.Parse(s); } catch { return null; }
        }

        /// <summary>Parses a query date: "yyyy-MM-dd" (local day start), "yyyy-MM-dd HH:mm" / ISO (UTC unless local).</summary>
        public static DateTime? Tijd(string s, bool utc = false)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim().Replace('+', ' ');
            if (DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                return utc ? DateTime.SpecifyKind(d, DateTimeKind.Utc) : DateTime.SpecifyKind(d, DateTimeKind.Local).ToUniversalTime();
            if (DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return utc ? DateTime.SpecifyKind(d, DateTimeKind.Utc) : DateTime.SpecifyKind(d, DateTimeKind.Local).ToUniversalTime();
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | (utc ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal), out d))
                return d;
            return null;
        }
        internal static int? Int(string s) => int.TryParse(s, out var i) ? i : null;

        public static JsonObject BijlageOut(JsonObject b)
        {
            var o = (JsonObject)Out(b);
            var href = "/api/bijlagen/" + I(b["Id"]);
            if (o["BronSoort"] == null) o["BronSoort"] = 1;
            o["Grootte"] = Bestanden.TryGetValue(I(b["Id"]), out var f) ? f.Inhoud.Length : 0;
            o["Links"] = new JsonArray(Link("Self", href), Link("Contents", href));
            return o;
        }
        static JsonArray BijlagenOut(JsonNode arr) => new JsonArray(((JsonArray)arr ?? new JsonArray()).OfType<JsonObject>().Select(b => (JsonNode)BijlageOut(b)).ToArray());

        public static JsonObject PersoonOut(JsonObject p)
        {
            var o = (JsonObject)Out(p);
            o.Remove("UuId");
            return o;
        }

        public static IResult Scholen(HttpContext c)
        {
            string f = c.Request.Query["filter"];
            var s = School;
            var list = new JsonArray();
            if (string.IsNullOrEmpty(f) || S(s["naam"]).Contains(f, StringComparison.OrdinalIgnoreCase))
                list.Add(new JsonObject { ["Id"] = S(s["tenantId"]), ["Name"] = S(s["naam"]), ["Url"] = "https://" + S(s["host"]) });
            return Ok(list);
        }

        // ---------- mapping ----------
        public static void Map(IEndpointRouteBuilder app, string host)
        {
            var open = app.MapGroup("").RequireHost(host);
            open.MapGet("/api/versie", () => Ok(Out(Root["versie"])));
            open.MapGet("/api/schools", (HttpContext c) => Scholen(c));

            var api = open.MapGroup("").AddEndpointFilter(Aangemeld);
            MapAccount(api);
            MapAgenda(api);
            MapCijfers(api);
            MapAbsenties(api);
            MapGegevens(api);
            MapBerichten(api);
            MapZen(api);
            MapLeren(api);
            MapOuderavonden(api);
            MapToestemmingen(api);
        }

        /// <summary>Lets a request through only with a valid access token; its person becomes Me.</summary>
        public static async ValueTask<object> Aangemeld(EndpointFilterInvocationContext ctx, EndpointFilterDelegate next)
        {
            var u = Auth.User(ctx.HttpContext);
            if (u == null) return Unauthorized(ctx.HttpContext);
            ctx.HttpContext.Items["user"] = u;
            return await next(ctx);
        }

        // ---------- 3.1 account, bootstrap, push ----------
        static void MapAccount(RouteGroupBuilder api)
        {
            api.MapGet("/api/account", (HttpContext c) =>
            {
                var me = Me(c);
                var privs = (JsonArray)Out(Root["groepPrivileges"][S(me["_rol"])]);
                var groepen = new JsonArray(new JsonObject { ["Naam"] = S(me["_rol"]), ["Privileges"] = privs });
                // a teacher's rights over his pupils come in a second group, named after them
                if (Root["groepPrivileges"][S(me["_rol"]) + "Leerling"] is JsonArray leerlingPrivs)
                    groepen.Add(new JsonObject { ["Naam"] = "Leerling", ["Privileges"] = Out(leerlingPrivs) });
                return Ok(new JsonObject
                {
                    ["UuId"] = S(me["UuId"]),
                    ["Persoon"] = PersoonOut(me),
                    ["Groep"] = groepen
                });
            });

            api.MapGet("/api/personen/{pid:int}/kinderen", (HttpContext c, int pid) =>
            {
                if (Persoon(pid) == null) return NotFound("Persoon bestaat niet");
                if (pid != MeId(c) || !IsOuder(Me(c))) return Forbidden("Alleen een ouder kan zijn kinderen opvragen");
                return Ok(Lijst(Kinderen(Me(c)).Select(Persoon).Where(k => k != null).Select(k =>
                {
                    var o = PersoonOut(k);
                    o["ZichtbaarVoorOuder"] = ZichtbaarVoorOuder(k);
                    return (JsonNode)o;
                })));
            });

            api.MapGet("/api/leerlingen/{pid:int}/foto", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var p = Persoon(pid);
                if (p["_foto"] == null) return NotFound("Geen foto");
                return Results.File(Png(S(p["_foto"]), 96), "image/png");
            });

            api.MapPut("/api/m6app/notifications/installations/{id}", async (HttpContext c, string id) =>
            {
                var b = await Body(c);
                if (b is not JsonObject) return Bad("Body ontbreekt");
                var inst = A("installaties");
                var old = All("installaties").FirstOrDefault(x => S(x["installationid"]) == id);
                if (old != null && I(old["_pid"]) != MeId(c)) return Forbidden("Installatie hoort bij een ander account");
                if (old != null) inst.Remove(old);
                var n = new JsonObject { ["_pid"] = MeId(c), ["installationid"] = id, ["handle"] = S(G(b, "handle")), ["platform"] = S(G(b, "platform")) };
                inst.Add(n);
                return Ok(Out(n));
            });
            api.MapDelete("/api/m6app/notifications/installations/{id}", (HttpContext c, string id) =>
            {
                var old = All("installaties").FirstOrDefault(x => S(x["installationid"]) == id);
                if (old != null && I(old["_pid"]) != MeId(c)) return NotFound("Onbekende installatie");
                if (old != null) A("installaties").Remove(old);
                return Results.NoContent();
            });

            api.MapGet("/api/features", () => Ok(Out(Root["features"])));
            api.MapGet("/api/m6/scherminstellingen", (HttpContext c) => Ok(ZenLijst(new JsonNode[]
            {
                new JsonObject { ["rol"] = S(Me(c)["_rol"]), ["instellingen"] = Root["scherminstellingen"]?[S(Me(c)["_rol"])]?.DeepClone() ?? new JsonObject { ["overnemenVerantwoordingRegistraties"] = false } }
            }, 1, "/api/m6/scherminstellingen")));
        }

        // ---------- 3.2 agenda ----------
        static bool Persoonlijk(JsonObject a) => I(a["Type"]) is 1 or 16;

        public static JsonObject AfspraakOut(JsonObject a)
        {
            var o = (JsonObject)Out(a);
            o["Bijlagen"] = BijlagenOut(a["Bijlagen"]);
            o["HeeftBijlagen"] = ((JsonArray)o["Bijlagen"]).Count > 0;
            return o;
        }

        static void MapAgenda(RouteGroupBuilder api)
        {
            api.MapGet("/api/personen/{pid:int}/afspraken", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Afspraken") is IResult e) return e;
                var van = Tijd(c.Request.Query["van"]);
                var tot = Tijd(c.Request.Query["tot"]);
                if (van == null || tot == null) return Bad("Parameters van en tot (yyyy-MM-dd) zijn verplicht");
                var eind = tot.Value.AddDays(1);
                var items = All("afspraken").Where(a => I(a["_pid"]) == pid && D(a["Start"]) < eind && D(a["Einde"]) > van.Value)
                    .OrderBy(a => D(a["Start"])).Select(a => (JsonNode)AfspraakOut(a));
                return Ok(Lijst(items));
            });

            api.MapGet("/api/personen/{pid:int}/afspraken/{aid:int}", (HttpContext c, int pid, int aid) =>
            {
                if (Toegang(c, pid, "Afspraken") is IResult e) return e;
                var a = All("afspraken").FirstOrDefault(x => I(x["Id"]) == aid && I(x["_pid"]) == pid)
                    // an enrolled keuzewerktijd keuze is the afspraak of its slot: the app fetches it by the keuze's id after enrolling
                    ?? All("keuzewerktijd").Where(k => I(k["_pid"]) == pid && ((JsonArray)k["Keuzes"]).Any(x => I(x["Id"]) == aid && I(x["Status"]) > 0))
                        .Select(k => Find("afspraken", I(k["_afspraakId"]))).FirstOrDefault();
                return a == null ? NotFound("Afspraak bestaat niet") : Ok(AfspraakOut(a));
            });

            api.MapPost("/api/personen/{pid:int}/afspraken", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Afspraken", "Create") is IResult e) return e;
                var b = await Body(c);
                if (b is not JsonObject) return Bad("Ongeldige afspraak");
                int type = G(b, "Type") == null ? 1 : I(G(b, "Type"));
                if (type is not (1 or 16)) return Bad("Alleen persoonlijke afspraken (Type 1) of planning (Type 16) kunnen worden aangemaakt");
                var start = D(G(b, "Start")); var einde = D(G(b, "Einde"));
                if (start == DateTime.MinValue || einde == DateTime.MinValue || einde < start) return Bad("Start en Einde zijn verplicht en Einde ligt niet voor Start");
                if (string.IsNullOrWhiteSpace(S(G(b, "Omschrijving")))) return Bad("Omschrijving is verplicht");
                var a = new JsonObject
                {
                    ["_pid"] = pid, ["Id"] = NewId(), ["Type"] = type, ["Subtype"] = I(G(b, "Subtype")), ["Status"] = G(b, "Status") == null || I(G(b, "Status")) == 0 ? 2 : I(G(b, "Status")),
                    ["InfoType"] = I(G(b, "InfoType")), ["WeergaveType"] = G(b, "WeergaveType") == null || I(G(b, "WeergaveType")) == 0 ? 3 : I(G(b, "WeergaveType")),
                    ["Start"] = Iso(start), ["Einde"] = Iso(einde), ["LesuurVan"] = null, ["LesuurTotMet"] = null,
                    ["Omschrijving"] = S(G(b, "Omschrijving")), ["Lokatie"] = S(G(b, "Lokatie")), ["Inhoud"] = S(G(b, "Inhoud")), ["Aantekening"] = S(G(b, "Aantekening")),
                    ["Afgerond"] = B(G(b, "Afgerond")), ["DuurtHeleDag"] = B(G(b, "DuurtHeleDag")),
                    ["Vakken"] = new JsonArray(), ["Docenten"] = new JsonArray(), ["Lokalen"] = new JsonArray(), ["Bijlagen"] = new JsonArray(),
                    ["OpdrachtId"] = 0, ["IsOnlineDeelname"] = false
                };
                A("afspraken").Add(a);
                return Created($"/api/personen/{pid}/afspraken/{I(a["Id"])}", AfspraakOut(a));
            });

            api.MapPut("/api/personen/{pid:int}/afspraken/{aid:int}", async (HttpContext c, int pid, int aid) =>
            {
                if (Toegang(c, pid, "Afspraken", "Update") is IResult e) return e;
                var a = All("afspraken").FirstOrDefault(x => I(x["Id"]) == aid && I(x["_pid"]) == pid);
                if (a == null) return NotFound("Afspraak bestaat niet");
                var b = await Body(c);
                if (b is not JsonObject) return Bad("Ongeldige afspraak");
                if (G(b, "Afgerond") != null) a["Afgerond"] = B(G(b, "Afgerond"));
                if (G(b, "Aantekening") != null) a["Aantekening"] = S(G(b, "Aantekening"));
                if (Persoonlijk(a))
                {
                    var start = D(G(b, "Start")); var einde = D(G(b, "Einde"));
                    if (start != DateTime.MinValue && einde != DateTime.MinValue)
                    {
                        if (einde < start) return Bad("Einde ligt voor Start");
                        a["Start"] = Iso(start); a["Einde"] = Iso(einde);
                    }
                    foreach (var f in new[] { "Omschrijving", "Lokatie", "Inhoud" })
                        if (G(b, f) != null) a[f] = S(G(b, f));
                    foreach (var f in new[] { "InfoType", "WeergaveType", "Subtype" })
                        if (G(b, f) != null) a[f] = I(G(b, f));
                    if (G(b, "DuurtHeleDag") != null) a["DuurtHeleDag"] = B(G(b, "DuurtHeleDag"));
                }
                return Ok(AfspraakOut(a));
            });

            api.MapDelete("/api/personen/{pid:int}/afspraken/{aid:int}", (HttpContext c, int pid, int aid) =>
            {
                if (Toegang(c, pid, "Afspraken", "Delete") is IResult e) return e;
                var a = All("afspraken").FirstOrDefault(x => I(x["Id"]) == aid && I(x["_pid"]) == pid);
                if (a == null) return NotFound("Afspraak bestaat niet");
                if (!Persoonlijk(a)) return Forbidden("Alleen eigen afspraken kunnen worden verwijderd");
                A("afspraken").Remove(a);
                return Results.NoContent();
            });

            api.MapGet("/api/leerlingen/{pid:int}/verantwoordingen/terugkommaatregelen", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Terugkommaatregelen") is IResult e) return e;
                var van = Tijd(c.Request.Query["begin"]) ?? DateTime.MinValue;
                var tot = (Tijd(c.Request.Query["einde"]) ?? DateTime.MaxValue.AddDays(-2)).AddDays(1);
                return Ok(Lijst(All("terugkommaatregelen").Where(t => I(t["_pid"]) == pid && D(t["Begin"]) < tot && D(t["Einde"]) > van)
                    .OrderBy(t => D(t["Begin"])).Select(Out)));
            });

            // keuzewerktijd
            api.MapGet("/api/leerlingen/{pid:int}/keuzewerktijd/keuzes", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Keuzewerktijd") is IResult e) return e;
                var van = Tijd(c.Request.Query["van"], true) ?? DateTime.MinValue;
                var tot = Tijd(c.Request.Query["tot"], true) ?? DateTime.MaxValue;
                return Ok(Lijst(All("keuzewerktijd").Where(k => I(k["_pid"]) == pid && D(k["Begin"]) < tot && D(k["Einde"]) > van)
                    .OrderBy(k => D(k["Begin"])).Select(k =>
                    {
                        var o = (JsonObject)Out(k);
                        o["MagInschrijven"] = MagInschrijven(c, k);
                        return (JsonNode)o;
                    })));
            });

            api.MapPost("/api/leerlingen/{pid:int}/keuzewerktijd/inschrijvingen", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Keuzewerktijd") is IResult e) return e;
                var b = await Body(c);
                int kid = I(G(b, "Id"));
                var slot = All("keuzewerktijd").FirstOrDefault(k => I(k["_pid"]) == pid && ((JsonArray)k["Keuzes"]).Any(x => I(x["Id"]) == kid));
                if (slot == null) return NotFound("Onbekende keuze");
                if (!MagInschrijven(c, slot)) return Forbidden("Inschrijven is niet (meer) mogelijk");
                var keuzes = ((JsonArray)slot["Keuzes"]).OfType<JsonObject>().ToList();
                if (keuzes.Any(x => I(x["Status"]) == 2)) return Forbidden("De leerling is verplicht ingeschreven voor een andere keuze");
                var keuze = keuzes.First(x => I(x["Id"]) == kid);
                if (I(keuze["Status"]) == 1) return Ok(Out(keuze));
                if (keuze["MaxDeelnemers"] != null && I(keuze["AantalDeelnemers"]) >= I(keuze["MaxDeelnemers"])) return Bad("Deze keuze is vol");
                foreach (var x in keuzes.Where(x => I(x["Status"]) == 1)) { x["Status"] = 0; x["AantalDeelnemers"] = I(x["AantalDeelnemers"]) - 1; }
                keuze["Status"] = 1; keuze["AantalDeelnemers"] = I(keuze["AantalDeelnemers"]) + 1;
                var afspraak = Find("afspraken", I(slot["_afspraakId"]));
                if (afspraak != null)
                {
                    afspraak["Omschrijving"] = "KWT - " + S(keuze["Omschrijving"]);
                    afspraak["Lokatie"] = string.Join(", ", ((JsonArray)keuze["Lokalen"] ?? new JsonArray()).Select(l => S(l["Naam"])));
                    afspraak["Inhoud"] = S(keuze["Inhoud"]);
                    afspraak["Docenten"] = keuze["Docenten"]?.DeepClone() ?? new JsonArray();
                }
                return Created($"/api/leerlingen/{pid}/keuzewerktijd/inschrijvingen/{kid}", Out(keuze));
            });

            api.MapDelete("/api/leerlingen/{pid:int}/keuzewerktijd/inschrijvingen/{kid:int}", (HttpContext c, int pid, int kid) =>
            {
                if (Toegang(c, pid, "Keuzewerktijd") is IResult e) return e;
                var slot = All("keuzewerktijd").FirstOrDefault(k => I(k["_pid"]) == pid && ((JsonArray)k["Keuzes"]).Any(x => I(x["Id"]) == kid && I(x["Status"]) > 0));
                if (slot == null) return NotFound("Geen inschrijving voor deze keuze");
                var keuze = ((JsonArray)slot["Keuzes"]).OfType<JsonObject>().First(x => I(x["Id"]) == kid);
                if (I(keuze["Status"]) == 2) return Forbidden("Een verplichte inschrijving kan niet worden verwijderd");
                if (!MagInschrijven(c, slot)) return Forbidden("Uitschrijven is niet meer mogelijk");
                keuze["Status"] = 0; keuze["AantalDeelnemers"] = I(keuze["AantalDeelnemers"]) - 1;
                var afspraak = Find("afspraken", I(slot["_afspraakId"]));
                if (afspraak != null)
                {
                    afspraak["Omschrijving"] = S(slot["_omschrijving"]); afspraak["Lokatie"] = ""; afspraak["Inhoud"] = null; afspraak["Docenten"] = new JsonArray();
                }
                return Results.NoContent();
            });
        }

        static bool MagInschrijven(HttpContext c, JsonObject slot) =>
            B(slot["_open"]) && D(slot["Begin"]) > DateTime.UtcNow && Heeft(Me(c), "Keuzewerktijd", "Create");

        // ---------- 3.3 cijfers ----------
        static JsonObject Aanmelding(int pid, int aid) => All("aanmeldingen").FirstOrDefault(a => I(a["Id"]) == aid && I(a["_pid"]) == pid);
        static double? Getal(string s) => double.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
        static string Cijfer(double d) => d.ToString("0.0", CultureInfo.GetCultureInfo("nl-NL"));
        static bool Voldoende(string s) => Getal(s) is double d ? d >= 5.5 : !(s ?? "").Equals("O", StringComparison.OrdinalIgnoreCase) && !(s ?? "").Equals("ond", StringComparison.OrdinalIgnoreCase);
        static int GemKolomId(int periode, int vak) => 900000 + periode * 1000 + vak;

        /// <summary>Every column of an aanmelding: the entered grades, plus one computed average per subject and period.</summary>
        static List<JsonObject> Kolommen(JsonObject aanm)
        {
            int pid = I(aanm["_pid"]), aid = I(aanm["Id"]);
            var res = new List<JsonObject>();
            var grades = All("cijfers").Where(x => I(x["_pid"]) == pid && I(x["_aanmelding"]) == aid).ToList();
            foreach (var g in grades)
                res.Add(new JsonObject
                {
                    ["kolom"] = I(g["kolom"]), ["periode"] = I(g["periode"]), ["vak"] = I(g["vak"]), ["naam"] = S(g["naam"]), ["kop"] = S(g["kop"]),
                    ["omschrijving"] = S(g["omschrijving"]), ["cijfer"] = S(g["cijfer"]), ["weging"] = g["weging"]?.GetValue<double>() ?? 1,
                    ["op"] = S(g["op"]), ["docent"] = I(g["docent"]), ["soort"] = 1, ["pta"] = B(g["pta"]), ["herkansing"] = B(g["herkansing"]),
                    ["teltMee"] = g["teltMee"] == null || B(g["teltMee"]), ["inhalen"] = B(g["inhalen"]), ["vrijstelling"] = B(g["vrijstelling"])
                });
            foreach (var grp in res.ToList().GroupBy(x => (I(x["periode"]), I(x["vak"]))))
            {
                var tel = grp.Where(x => B(x["teltMee"]) && Getal(S(x["cijfer"])) != null).ToList();
                if (tel.Count == 0) continue;
                double w = tel.Sum(x => x["weging"].GetValue<double>());
                double avg = w == 0 ? 0 : tel.Sum(x => Getal(S(x["cijfer"])).Value * x["weging"].GetValue<double>()) / w;
                res.Add(new JsonObject
                {
                    ["kolom"] = GemKolomId(grp.Key.Item1, grp.Key.Item2), ["periode"] = grp.Key.Item1, ["vak"] = grp.Key.Item2,
                    ["naam"] = "GEM", ["kop"] = "Gem", ["omschrijving"] = "Gemiddelde", ["cijfer"] = Cijfer(Math.Round(avg, 1)), ["weging"] = 0d,
                    ["op"] = tel.Max(x => S(x["op"])), ["docent"] = I(tel[0]["docent"]), ["soort"] = 2, ["pta"] = false, ["herkansing"] = false,
                    ["teltMee"] = false, ["inhalen"] = false, ["vrijstelling"] = false,
                    ["onderliggend"] = new JsonArray(grp.Select(x => (JsonNode)I(x["kolom"])).ToArray())
                });
            }
            return res;
        }

        static JsonObject Periode(JsonObject aanm, int id) => ((JsonArray)aanm["_perioden"]).OfType<JsonObject>().FirstOrDefault(p => I(p["Id"]) == id);

        static JsonObject CijferOut(JsonObject aanm, JsonObject k)
        {
            var vak = Find("vakken", I(k["vak"]));
            var per = Periode(aanm, I(k["periode"]));
            var doc = Medewerker(I(k["docent"]));
            return new JsonObject
            {
                ["CijferId"] = I(k["kolom"]) * 10 + 1, ["CijferStr"] = S(k["cijfer"]), ["IsVoldoende"] = Voldoende(S(k["cijfer"])),
                ["IngevoerdDoor"] = S(doc?["Naam"]), ["DatumIngevoerd"] = S(k["op"]),
                ["CijferPeriode"] = new JsonObject { ["Id"] = I(per["Id"]), ["Naam"] = S(per["Naam"]), ["Omschrijving"] = S(per["Omschrijving"]), ["VolgNummer"] = I(per["VolgNummer"]), ["Start"] = S(per["Start"]), ["Einde"] = S(per["Einde"]) },
                ["Vak"] = new JsonObject { ["Id"] = I(vak["Id"]), ["Afkorting"] = S(vak["Afkorting"]), ["Omschrijving"] = S(vak["Omschrijving"]), ["Volgnr"] = I(vak["Volgnr"]) },
                ["Inhalen"] = B(k["inhalen"]), ["Vrijstelling"] = B(k["vrijstelling"]), ["TeltMee"] = B(k["teltMee"]),
                ["CijferKolom"] = new JsonObject
                {
                    ["Id"] = I(k["kolom"]), ["KolomNaam"] = S(k["naam"]), ["KolomNummer"] = (I(k["kolom"]) % 1000).ToString(CultureInfo.InvariantCulture),
                    ["KolomVolgNummer"] = (I(k["kolom"]) % 1000).ToString(CultureInfo.InvariantCulture), ["KolomKop"] = S(k["kop"]), ["KolomOmschrijving"] = S(k["omschrijving"]),
                    ["KolomSoort"] = I(k["soort"]), ["IsHerkansingKolom"] = B(k["herkansing"]), ["IsDocentKolom"] = false,
                    ["HeeftOnderliggendeKolommen"] = k["onderliggend"] != null, ["IsPTAKolom"] = B(k["pta"])
                },
                ["CijferKolomIdEloOpdracht"] = 0, ["Docent"] = S(doc?["Docentcode"]), ["VakOntheffing"] = false, ["VakVrijstelling"] = false
            };
        }

        static void MapCijfers(RouteGroupBuilder api)
        {
            api.MapGet("/api/personen/{pid:int}/cijfers/laatste", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Cijfers") is IResult e) return e;
                int top = Int(c.Request.Query["top"]) ?? 25, skip = Int(c.Request.Query["skip"]) ?? 0;
                var all = All("aanmeldingen").Where(a => I(a["_pid"]) == pid)
                    .SelectMany(a => Kolommen(a).Where(k => I(k["soort"]) == 1).Select(k => (a, k)))
                    .OrderByDescending(x => S(x.k["op"])).ToList();
                var items = all.Skip(skip).Take(top).Select(x =>
                {
                    var vak = Find("vakken", I(x.k["vak"]));
                    return (JsonNode)new JsonObject
                    {
                        ["KolomId"] = I(x.k["kolom"]), ["Omschrijving"] = S(x.k["omschrijving"]), ["IngevoerdOp"] = S(x.k["op"]),
                        ["Vak"] = new JsonObject { ["Code"] = S(vak["Afkorting"]), ["Omschrijving"] = S(vak["Omschrijving"]) },
                        ["Waarde"] = S(x.k["cijfer"]), ["Weegfactor"] = x.k["weging"].GetValue<double>(), ["IsVoldoende"] = Voldoende(S(x.k["cijfer"])),
                        ["TeltMee"] = B(x.k["teltMee"]), ["MoetInhalen"] = B(x.k["inhalen"]), ["HeeftVrijstelling"] = B(x.k["vrijstelling"]), ["BehaaldOp"] = S(x.k["op"])
                    };
                });
                var hoofd = All("aanmeldingen").FirstOrDefault(a => I(a["_pid"]) == pid && B(a["IsHoofdAanmelding"]));
                var basis = $"/api/personen/{pid}/cijfers/laatste?top={top}";
                var r = Lijst(items, all.Count);
                r["Links"] = new JsonObject
                {
                    ["Voortgangscijfers"] = new JsonObject { ["Href"] = hoofd == null ? null : $"/api/personen/{pid}/aanmeldingen/{I(hoofd["Id"])}/cijfers/cijferoverzichtvooraanmelding" },
                    ["First"] = new JsonObject { ["Href"] = basis + "&skip=0" },
                    ["Last"] = new JsonObject { ["Href"] = basis + "&skip=" + Math.Max(0, (all.Count - 1) / Math.Max(1, top) * top) }
                };
                return Ok(r);
            });

            api.MapGet("/api/leerlingen/{pid:int}/aanmeldingen", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var van = Tijd(c.Request.Query["begin"]) ?? DateTime.MinValue;
                var tot = (Tijd(c.Request.Query["einde"]) ?? DateTime.MaxValue.AddDays(-2)).AddDays(1);
                return Ok(Lijst(All("aanmeldingen").Where(a => I(a["_pid"]) == pid && D(a["Begin"]) < tot && D(a["Einde"]) >= van).Select(Out)));
            });

            api.MapGet("/api/personen/{pid:int}/aanmeldingen/{aid:int}/vakken", (HttpContext c, int pid, int aid) =>
            {
                if (Toegang(c, pid, "Cijfers") is IResult e) return e;
                var a = Aanmelding(pid, aid);
                if (a == null) return NotFound("Aanmelding bestaat niet");
                return Ok(new JsonArray(((JsonArray)a["_vakken"]).OfType<JsonObject>().Select(v =>
                {
                    var vak = Find("vakken", I(v["vak"]));
                    var doc = Medewerker(I(v["docent"]));
                    return (JsonNode)new JsonObject
                    {
                        ["id"] = aid * 100 + I(vak["Id"]), ["studieVakId"] = I(vak["Id"]), ["studieId"] = I(a["Studie"]["Id"]), ["afkorting"] = S(vak["Afkorting"]),
                        ["omschrijving"] = S(vak["Omschrijving"]), ["vrijstelling"] = false, ["HeeftOntheffing"] = false, ["volgnr"] = I(vak["Volgnr"]),
                        ["docent"] = S(doc?["Naam"]), ["begindatum"] = S(a["Begin"]), ["einddatum"] = S(a["Einde"]), ["hogerNiveau"] = false
                    };
                }).ToArray()));
            });

            api.MapGet("/api/personen/{pid:int}/aanmeldingen/{aid:int}/cijfers/cijferoverzichtvooraanmelding", (HttpContext c, int pid, int aid) =>
            {
                if (Toegang(c, pid, "Cijfers") is IResult e) return e;
                var a = Aanmelding(pid, aid);
                if (a == null) return NotFound("Aanmelding bestaat niet");
                bool actief = B(JsonValue.Create((string)c.Request.Query["actievePerioden"]));
                bool berekend = B(JsonValue.Create((string)c.Request.Query["alleenBerekendeKolommen"]));
                bool pta = B(JsonValue.Create((string)c.Request.Query["alleenPTAKolommen"]));
                var now = DateTime.UtcNow;
                var items = Kolommen(a).Where(k =>
                {
                    var per = Periode(a, I(k["periode"]));
                    if (actief && !(D(per["Start"]) <= now && now <= D(per["Einde"]))) return false;
                    if (berekend && I(k["soort"]) != 2) return false;
                    if (pta && !B(k["pta"])) return false;
                    return true;
                }).OrderBy(k => I(k["vak"])).ThenBy(k => I(k["periode"])).ThenBy(k => I(k["kolom"])).Select(k => (JsonNode)CijferOut(a, k));
                return Ok(Lijst(items));
            });

            api.MapGet("/api/personen/{pid:int}/aanmeldingen/{aid:int}/cijfers/extracijferkolominfo/{kid:int}", (HttpContext c, int pid, int aid, int kid) =>
            {
                if (Toegang(c, pid, "Cijfers") is IResult e) return e;
                var a = Aanmelding(pid, aid);
                var k = a == null ? null : Kolommen(a).FirstOrDefault(x => I(x["kolom"]) == kid);
                if (k == null) return NotFound("Kolom bestaat niet");
                return Ok(new JsonObject
                {
                    ["KolomSoortKolom"] = I(k["soort"]), ["KolomNaam"] = S(k["naam"]), ["KolomKopNaam"] = S(k["kop"]), ["KolomNiveau"] = S(a["Studie"]["Code"]),
                    ["KolomOmschrijving"] = S(k["omschrijving"]), ["Weging"] = k["weging"].GetValue<double>(),
                    ["WerkInformatieDatumIngevoerd"] = S(k["op"]), ["WerkInformatieOmschrijving"] = S(k["omschrijving"])
                });
            });

            api.MapGet("/api/personen/{pid:int}/cijfers/gerelateerdekolommen/{kid:int}", (HttpContext c, int pid, int kid) =>
            {
                if (Toegang(c, pid, "Cijfers") is IResult e) return e;
                foreach (var a in All("aanmeldingen").Where(x => I(x["_pid"]) == pid))
                {
                    var ks = Kolommen(a);
                    var k = ks.FirstOrDefault(x => I(x["kolom"]) == kid);
                    if (k == null) continue;
                    var ids = k["onderliggend"] is JsonArray ond ? ond.Select(x => I(x)).ToList() : new List<int> { kid };
                    return Ok(Lijst(ks.Where(x => ids.Contains(I(x["kolom"]))).Select(x =>
                    {
                        var vak = Find("vakken", I(x["vak"]));
                        var per = Periode(a, I(x["periode"]));
                        return (JsonNode)new JsonObject
                        {
                            ["Lesperiode"] = S(a["Lesperiode"]["Code"]), ["Studie"] = S(a["Studie"]["Code"]), ["Kolomnaam"] = S(x["naam"]), ["Kolomnr"] = I(x["kolom"]) % 1000,
                            ["Cijferperiode"] = S(per["Naam"]), ["TypeWeegfactor"] = "Weegfactor", ["Groep"] = S(a["Groep"]["Omschrijving"]), ["Weegfactor"] = x["weging"].GetValue<double>(),
                            ["Cijfer"] = S(x["cijfer"]), ["TeltMee"] = B(x["teltMee"]), ["CVak"] = S(vak["Afkorting"]), ["VolgNr"] = I(x["kolom"]) % 1000,
                            ["SoortKolom"] = I(x["soort"]), ["IsGeblokkeerd"] = false, ["Kolomkop"] = S(x["kop"]), ["IsVoldoende"] = Voldoende(S(x["cijfer"]))
                        };
                    })));
                }
                return NotFound("Kolom bestaat niet");
            });

            api.MapGet("/api/personen/{pid:int}/aanmeldingen/{aid:int}/cijfers/cijferperiodenvooraanmelding", (HttpContext c, int pid, int aid) =>
            {
                if (Toegang(c, pid, "Cijfers") is IResult e) return e;
                var a = Aanmelding(pid, aid);
                if (a == null) return NotFound("Aanmelding bestaat niet");
                return Ok(Lijst(((JsonArray)a["_perioden"]).Select(Out)));
            });
        }

        // ---------- 3.6 absenties ----------
        static void MapAbsenties(RouteGroupBuilder api)
        {
            api.MapGet("/api/personen/{pid:int}/absenties", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Absenties") is IResult e) return e;
                var van = Tijd(c.Request.Query["van"]) ?? DateTime.MinValue;
                var tot = (Tijd(c.Request.Query["tot"]) ?? DateTime.MaxValue.AddDays(-2)).AddDays(1);
                var items = All("absenties").Where(a => I(a["_pid"]) == pid && D(a["Start"]) < tot && D(a["Eind"]) > van).OrderBy(a => D(a["Start"])).Select(a =>
                {
                    var o = (JsonObject)Out(a);
                    var af = Find("afspraken", I(a["AfspraakId"]));
                    o["Afspraak"] = af == null ? null : AfspraakOut(af);
                    return (JsonNode)o;
                });
                var r = Lijst(items);
                r["Links"] = new JsonArray(Link("absentiemeldingen", $"/api/leerlingen/{pid}/absentiemeldingen"));
                return Ok(r);
            });

            api.MapPost("/api/leerlingen/{pid:int}/absentiemeldingen", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "Absenties", "Create") is IResult e) return e;
                var b = await Body(c);
                var begin = D(G(b, "Begin")); var einde = D(G(b, "Einde"));
                string tel = S(School["telefoon"]);
                IResult Weiger(string reden) => Auth.Json(new JsonObject
                {
                    ["Omschrijving"] = $"De ziekmelding kon niet worden verwerkt: {reden} Neem telefonisch contact op met de school: {tel}",
                    ["Meldingen"] = new JsonArray(reden)
                }, 400);
                if (begin == DateTime.MinValue || einde == DateTime.MinValue || einde <= begin) return Weiger("begin en einde ontbreken of het einde ligt voor het begin.");
                if (begin.ToLocalTime().Date != DateTime.Today && begin.ToLocalTime().Date != DateTime.Today.AddDays(1)) return Weiger("een ziekmelding kan alleen voor vandaag of morgen worden gedaan.");
                if (All("absenties").Any(a => I(a["_pid"]) == pid && I(a["VerantwoordingType"]) == 3 && D(a["Start"]) < einde && D(a["Eind"]) > begin))
                    return Weiger("de leerling is voor deze periode al ziek gemeld.");
                var lessen = All("afspraken").Where(a => I(a["_pid"]) == pid && I(a["Type"]) == 13 && D(a["Start"]) < einde && D(a["Einde"]) > begin).ToList();
                var nieuw = new List<JsonObject>();
                string opm = S(G(b, "Opmerking"));
                if (lessen.Count == 0)
                    nieuw.Add(new JsonObject { ["Start"] = Iso(begin), ["Eind"] = Iso(einde), ["Lesuur"] = 0, ["AfspraakId"] = 0 });
                foreach (var l in lessen)
                    nieuw.Add(new JsonObject { ["Start"] = S(l["Start"]), ["Eind"] = S(l["Einde"]), ["Lesuur"] = I(l["LesuurVan"]), ["AfspraakId"] = I(l["Id"]) });
                foreach (var n in nieuw)
                {
                    n["_pid"] = pid; n["Id"] = NewId(); n["Geoorloofd"] = true; n["Omschrijving"] = "Ziek" + (string.IsNullOrEmpty(opm) ? "" : " (" + opm + ")");
                    n["VerantwoordingType"] = 3; n["Code"] = "Z";
                    A("absenties").Add(n);
                }
                return Created($"/api/personen/{pid}/absenties", Lijst(nieuw.Select(Out)));
            });
        }

        // ---------- 3.10 persoonlijke gegevens / opleiding ----------
        static void MapGegevens(RouteGroupBuilder api)
        {
            api.MapGet("/api/personen/{pid:int}/profiel", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                return Ok(Out(Persoon(pid)["_profiel"] ?? new JsonObject()));
            });
            api.MapPut("/api/personen/{pid:int}/profiel", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                if (pid != MeId(c)) return Forbidden("Alleen de eigen gegevens kunnen worden gewijzigd");
                var b = await Body(c);
                if (b is not JsonObject) return Bad("Ongeldige gegevens");
                var p = Persoon(pid);
                var prof = p["_profiel"] as JsonObject ?? new JsonObject();
                p["_profiel"] = prof;
                var velden = new[] { ("EmailAdres", "ProfielEmail"), ("EmailAdresPrive", "privemail"), ("Mobiel", "ProfielMobiel") };
                foreach (var (veld, priv) in velden)
                {
                    var v = G(b, veld);
                    if (v == null || S(v) == S(prof[veld])) continue;
                    if (!Heeft(Me(c), priv, "Update")) return Forbidden($"Geen recht om {veld} te wijzigen");
                    if (veld.StartsWith("Email") && !string.IsNullOrEmpty(S(v)) && !S(v).Contains('@')) return Bad($"{veld} is geen geldig e-mailadres");
                    prof[veld] = S(v);
                }
                return Ok(Out(prof));
            });
            api.MapGet("/api/personen/{pid:int}/adresprofiel", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var a = Persoon(pid)["_adres"];
                return a == null ? NotFound("Geen adres bekend") : Ok(Out(a));
            });
            api.MapGet("/api/personen/{pid:int}/adressen", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var a = Persoon(pid)["_adres"];
                var items = new JsonArray();
                if (a != null)
                    items.Add(new JsonObject { ["straat"] = S(a["Straatnaam"]), ["huisnummer"] = S(a["Huisnummer"]), ["toevoeging"] = S(a["Toevoeging"]), ["postcode"] = S(a["Postcode"]), ["plaats"] = S(a["Woonplaats"]) });
                return Ok(new JsonObject { ["items"] = items, ["totalCount"] = items.Count });
            });
            api.MapGet("/api/leerlingen/{pid:int}/autorisatie", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var p = Persoon(pid);
                if (S(p["_rol"]) != "Leerling") return NotFound("Geen leerling");
                return Ok(new JsonObject { ["oudersMogenGegevensZien"] = p["_oudersMogenGegevensZien"] == null || B(p["_oudersMogenGegevensZien"]) });
            });
            api.MapPut("/api/leerlingen/{pid:int}/autorisatie", async (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid, "LeerlingAutorisatie", "Update") is IResult e) return e;
                var p = Persoon(pid);
                if (pid != MeId(c)) return Forbidden("Alleen de leerling zelf kan dit wijzigen");
                if (Leeftijd(p) < 18) return Forbidden("Alleen een leerling van 18 jaar of ouder kan dit wijzigen");
                var b = await Body(c);
                if (G(b, "oudersMogenGegevensZien") == null) return Bad("oudersMogenGegevensZien ontbreekt");
                p["_oudersMogenGegevensZien"] = B(G(b, "oudersMogenGegevensZien"));
                return Ok(new JsonObject { ["oudersMogenGegevensZien"] = B(p["_oudersMogenGegevensZien"]) });
            });
            api.MapGet("/api/personen/{pid:int}/opleidinggegevensprofiel", (HttpContext c, int pid) =>
            {
                if (Toegang(c, pid) is IResult e) return e;
                var a = All("aanmeldingen").Where(x => I(x["_pid"]) == pid).OrderByDescending(x => B(x["IsHoofdAanmelding"])).ThenByDescending(x => D(x["Begin"])).FirstOrDefault();
                if (a == null) return NotFound("Geen opleiding bekend");
                return Ok(new JsonObject
                {
                    ["StamNr"] = S(a["_stamNr"]), ["ExamenNr"] = S(a["_examenNr"]), ["Klas"] = S(a["Groep"]["Omschrijving"]), ["Studie"] = S(a["Studie"]["Code"]),
                    ["Profielen"] = string.Join(", ", ((JsonArray)a["Profielen"]).Select(x => S(x["code"])))
                });
            });
            api.MapGet("/api/groepen/{gid:int}/mentoren", (HttpContext c, int gid) =>
            {
                var g = Find("groepen", gid);
                if (g == null) return NotFound("Groep bestaat niet");
                var mijn = new[] { MeId(c) }.Concat(Kinderen(Me(c)));
                if (!All("aanmeldingen").Any(a => mijn.Contains(I(a["_pid"])) && I(a["Groep"]["Id"]) == gid)) return Forbidden("Geen toegang tot deze groep");
                return Ok(Lijst(((JsonArray)g["_mentoren"]).Select(m => Medewerker(I(m))).Where(m => m != null)
                    .Select(m => (JsonNode)new JsonObject { ["naam"] = S(m["Naam"]), ["code"] = S(m["Docentcode"]) })));
            });
            api.MapGet("/api/aanmeldingen/{aid:int}/mentor", (HttpContext c, int aid) =>
            {
                var a = Find("aanmeldingen", aid);
                if (a == null) return NotFound("Aanmelding bestaat niet");
                if (Toegang(c, I(a["_pid"])) is IResult e) return e;
                var m = Medewerker(I(a["_mentor"]));
                return m == null ? NotFound("Geen persoonlijke mentor") : Ok(new JsonObject { ["naam"] = S(m["Naam"]), ["code"] = S(m["Docentcode"]) });
            });
        }
    }
}
