// Stand-in for the school's Magister server and the OpenID Connect sign-in server:
// the in-memory data store, loaded from data.json and changed by the requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Magister.StubServer
{
    /// <summary>An attachment (file) somewhere in the data, with the persons allowed to download it.</summary>
    public class Bestand
    {
        public JsonObject Node;
        public HashSet<int> Eigenaren = new HashSet<int>();
        public byte[] Inhoud;
    }

    public static class Db
    {
        public static JsonObject Root;
        public static readonly Dictionary<int, Bestand> Bestanden = new Dictionary<int, Bestand>();
        static int nextId = 500000;
        public static DateTime Vandaag;   // local date of load
        public static DateTime Maandag;   // local monday of the current week

        public static int NewId() => ++nextId;

        // ---------- loading ----------
        public static void Load(string path)
        {
            Vandaag = DateTime.Today;
            Maandag = Vandaag.AddDays(-(((int)Vandaag.DayOfWeek + 6) % 7));
            Root = (JsonObject)JsonNode.Parse(File.ReadAllText(path));
            ResolveDates(Root);
            ExpandRooster();
            KoppelAbsenties();
            MaakSysteemMappen();
            foreach (var kv in Root)
            {
                if (kv.Value is JsonArray arr)
                    foreach (var item in arr.OfType<JsonObject>())
                        IndexBestanden(item, Owners(item));
            }
        }

        /// <summary>"@d+3 08:30" = today+3 days at 08:30 local; "@w+2 10:30" = monday of this week +2 days; "@h-5" = now -5 hours. Emitted as UTC ISO-8601 with Z.</summary>
        public static string Relative(string s)
        {
            var parts = s.Substring(1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            char kind = parts[0][0];
            double n = parts[0].Length > 1 ? double.Parse(parts[0].Substring(1), CultureInfo.InvariantCulture) : 0;
            DateTime local;
            if (kind == 'h')
            {
                var now = DateTime.Now;
                local = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Local).AddHours(n);
            }
            else
            {
                local = (kind == 'w' ? Maandag : Vandaag).AddDays(n);
                if (parts.Length > 1) local = local.Add(TimeSpan.Parse(parts[1], CultureInfo.InvariantCulture));
                local = DateTime.SpecifyKind(local, DateTimeKind.Local);
            }
            return Iso(local.ToUniversalTime());
        }

        static readonly System.Text.RegularExpressions.Regex RelRx = new System.Text.RegularExpressions.Regex(@"^@[dwh]([+-]\d+(\.\d+)?)?( \d{1,2}:\d{2})?$");

        static void ResolveDates(JsonNode node)
        {
            if (node is JsonObject o)
            {
                foreach (var key in o.Select(k => k.Key).ToList())
                {
                    var v = o[key];
                    if (v is JsonValue jv && jv.TryGetValue(out string s) && RelRx.IsMatch(s))
                        o[key] = Relative(s);
                    else if (v != null) ResolveDates(v);
                }
            }
            else if (node is JsonArray a)
            {
                for (int i = 0; i < a.Count; i++)
                {
                    if (a[i] is JsonValue jv && jv.TryGetValue(out string s) && RelRx.IsMatch(s))
                        a[i] = Relative(s);
                    else if (a[i] != null) ResolveDates(a[i]);
                }
            }
        }

        /// <summary>Turns the weekly timetable ("rooster") into lesson appointments for the configured weeks, then applies the changes ("roosterWijzigingen").</summary>
        static void ExpandRooster()
        {
            var afspraken = A("afspraken");
            var uren = All("lesuren").ToDictionary(u => I(u["uur"]));
            int id = 10000;
            foreach (var r in All("rooster"))
            {
                int pid = I(r["_pid"]);
                var weken = (JsonArray)r["weken"];
                for (int w = I(weken[0]); w <= I(weken[1]); w++)
                    foreach (var les in ((JsonArray)r["lessen"]).OfType<JsonObject>())
                    {
                        var vak = Find("vakken", I(les["vak"]));
                        var doc = Find("medewerkers", I(les["docent"]));
                        var uur = uren[I(les["uur"])];
                        var dag = Maandag.AddDays(w * 7 + I(les["dag"]));
                        var a = new JsonObject
                        {
                            ["_pid"] = pid, ["_week"] = w, ["_dag"] = I(les["dag"]), ["_klas"] = S(r["klas"]),
                            ["Id"] = ++id, ["Type"] = 13, ["Subtype"] = 1, ["Status"] = 1, ["InfoType"] = 0, ["WeergaveType"] = 1,
                            ["Start"] = Iso(Local(dag, S(uur["van"]))), ["Einde"] = Iso(Local(dag, S(uur["tot"]))),
                            ["LesuurVan"] = I(uur["uur"]), ["LesuurTotMet"] = I(uur["uur"]),
                            ["Omschrijving"] = $"{S(vak["Afkorting"])} - {S(doc["Docentcode"])} - {S(r["klas"])}",
                            ["Lokatie"] = S(les["lokaal"]), ["Inhoud"] = null, ["Aantekening"] = null, ["Afgerond"] = false, ["DuurtHeleDag"] = false,
                            ["Vakken"] = new JsonArray(new JsonObject { ["Id"] = I(vak["Id"]), ["Naam"] = S(vak["Omschrijving"]) }),
                            ["Docenten"] = new JsonArray(new JsonObject { ["Id"] = I(doc["Id"]), ["Naam"] = S(doc["Naam"]), ["Docentcode"] = S(doc["Docentcode"]) }),
                            ["Lokalen"] = new JsonArray(new JsonObject { ["Naam"] = S(les["lokaal"]) }),
                            ["Bijlagen"] = new JsonArray(), ["OpdrachtId"] = 0, ["IsOnlineDeelname"] = false
                        };
                        afspraken.Add(a);
                    }
            }
            foreach (var wz in All("roosterWijzigingen"))
            {
                var les = All("afspraken").FirstOrDefault(a => a["_week"] != null && I(a["_pid"]) == I(wz["_pid"]) && I(a["_week"]) == I(wz["week"])
                                                              && I(a["_dag"]) == I(wz["dag"]) && I(a["LesuurVan"]) == I(wz["uur"]));
                if (les == null) continue;
                les["_oud"] ??= Out(les); // the lesson as the timetable had it (a teacher's schedule changes compare with it)
                foreach (var kv in wz)
                {
                    if (kv.Key is "_pid" or "week" or "dag" or "uur") continue;
                    if (kv.Key == "naarUur")
                    {
                        var uur = uren[I(kv.Value)];
                        var dag = Maandag.AddDays(I(wz["week"]) * 7 + I(wz["dag"]));
                        les["Start"] = Iso(Local(dag, S(uur["van"]))); les["Einde"] = Iso(Local(dag, S(uur["tot"])));
                        les["LesuurVan"] = I(kv.Value); les["LesuurTotMet"] = I(kv.Value);
                        continue;
                    }
                    les[kv.Key] = kv.Value?.DeepClone();
                }
            }
        }

        /// <summary>Absences that name a lesson as [week, dag, uur] get its id and times.</summary>
        static void KoppelAbsenties()
        {
            foreach (var ab in All("absenties").Where(x => x["_les"] is JsonArray))
            {
                var l = (JsonArray)ab["_les"];
                var les = All("afspraken").FirstOrDefault(a => a["_week"] != null && I(a["_pid"]) == I(ab["_pid"]) && I(a["_week"]) == I(l[0]) && I(a["_dag"]) == I(l[1]) && I(a["LesuurVan"]) == I(l[2]));
                if (les == null) continue;
                ab["AfspraakId"] = I(les["Id"]); ab["Start"] = S(les["Start"]); ab["Eind"] = S(les["Einde"]); ab["Lesuur"] = I(les["LesuurVan"]);
            }
        }

        static void MaakSysteemMappen()
        {
            var mappen = A("mappen");
            foreach (var p in All("personen").Where(p => p["_login"] != null))
            {
                int pid = I(p["Id"]);
                var sys = new[] { (1, "Postvak IN"), (2, "Verzonden items"), (3, "Verwijderde items"), (4, "Mededelingen") };
                foreach (var (mid, naam) in sys)
                    if (!All("mappen").Any(m => I(m["_pid"]) == pid && I(m["Id"]) == mid))
                        mappen.Add(new JsonObject { ["_pid"] = pid, ["Id"] = mid, ["Naam"] = naam, ["ParentId"] = 0 });
            }
        }

        static IEnumerable<int> Owners(JsonObject item)
        {
            if (item["_pid"] != null) yield return I(item["_pid"]);
            if (item["_pids"] is JsonArray ps) foreach (var p in ps) yield return I(p);
        }

        static void IndexBestanden(JsonNode node, IEnumerable<int> owners)
        {
            if (node is JsonObject o)
            {
                if (o["_inhoud"] != null || o["_png"] != null) Register(o, owners);
                foreach (var kv in o) if (kv.Value != null) IndexBestanden(kv.Value, owners);
            }
            else if (node is JsonArray a)
                foreach (var x in a) if (x != null) IndexBestanden(x, owners);
        }

        public static Bestand Register(JsonObject o, IEnumerable<int> owners)
        {
            int id = I(o["Id"]);
            if (!Bestanden.TryGetValue(id, out var b))
            {
                byte[] bytes = o["_png"] != null ? Png(S(o["_png"]), 48) : Encoding.UTF8.GetBytes(S(o["_inhoud"]) ?? "");
                b = new Bestand { Node = o, Inhoud = bytes };
                Bestanden[id] = b;
            }
            foreach (var p in owners) b.Eigenaren.Add(p);
            o["Grootte"] = b.Inhoud.Length;
            return b;
        }

        // ---------- access helpers ----------
        public static JsonArray A(string name)
        {
            if (Root[name] is not JsonArray a) { a = new JsonArray(); Root[name] = a; }
            return a;
        }
        public static IEnumerable<JsonObject> All(string name) => A(name).OfType<JsonObject>();
        public static JsonObject Find(string name, int id, string idField = "Id") => All(name).FirstOrDefault(o => I(o[idField]) == id);
        public static JsonObject Persoon(int id) => Find("personen", id);
        public static JsonObject Medewerker(int id) => Find("medewerkers", id);
        public static JsonObject School => (JsonObject)Root["school"];

        public static int I(JsonNode n)
        {
            if (n == null) return 0;
            if (n is JsonValue v)
            {
                if (v.TryGetValue(out int i)) return i;
                if (v.TryGetValue(out long l)) return (int)l;
                if (v.TryGetValue(out double d)) return (int)d;
                if (v.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
            }
            return 0;
        }
        public static string S(JsonNode n)
        {
            if (n == null) return null;
            if (n is JsonValue v && v.TryGetValue(out string s)) return s;
            return n.ToJsonString();
        }
        public static bool B(JsonNode n) => n is JsonValue v && ((v.TryGetValue(out bool b) && b) || (v.TryGetValue(out string s) && s.Equals("true", StringComparison.OrdinalIgnoreCase)));
        public static DateTime D(JsonNode n)
        {
            var s = S(n);
            if (string.IsNullOrEmpty(s)) return DateTime.MinValue;
            return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
        public static string Iso(DateTime utc) => utc.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        public static DateTime Local(DateTime day, string hhmm) =>
            DateTime.SpecifyKind(day.Date.Add(TimeSpan.Parse(hhmm, CultureInfo.InvariantCulture)), DateTimeKind.Local).ToUniversalTime();

        /// <summary>Deep copy without the internal fields (names starting with '_').</summary>
        public static JsonNode Out(JsonNode n)
        {
            if (n is JsonObject o)
            {
                var r = new JsonObject();
                foreach (var kv in o) if (!kv.Key.StartsWith("_")) r[kv.Key] = Out(kv.Value);
                return r;
            }
            if (n is JsonArray a) return new JsonArray(a.Select(Out).ToArray());
            return n?.DeepClone();
        }

        /// <summary>Case-insensitive property read from a request body.</summary>
        public static JsonNode G(JsonNode o, string name)
        {
            if (o is not JsonObject obj) return null;
            foreach (var kv in obj) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }

        public static string Naam(JsonObject p) =>
            string.Join(" ", new[] { S(p["Roepnaam"]), S(p["Tussenvoegsel"]), S(p["Achternaam"]) }.Where(x => !string.IsNullOrEmpty(x)));

        public static string Tekst(string html) =>
            System.Text.RegularExpressions.Regex.Replace(html ?? "", "<[^>]+>", " ").Replace("&nbsp;", " ").Trim();

        // ---------- a small PNG (solid colour square) for photos and image attachments ----------
        public static byte[] Png(string hex, int size)
        {
            hex = (hex ?? "7f7fbf").TrimStart('#');
            byte r = Convert.ToByte(hex.Substring(0, 2), 16), g = Convert.ToByte(hex.Substring(2, 2), 16), b = Convert.ToByte(hex.Substring(4, 2), 16);
            var raw = new MemoryStream();
            for (int y = 0; y < size; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < size; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            ihdr[0] = 0; ihdr[1] = 0; ihdr[2] = (byte)(size >> 8); ihdr[3] = (byte)size;
            ihdr[4] = 0; ihdr[5] = 0; ihdr[6] = (byte)(size >> 8); ihdr[7] = (byte)size;
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var t = Encoding.ASCII.GetBytes(type);
            s.Write(BE((uint)data.Length));
            s.Write(t); s.Write(data);
            uint c = 0xFFFFFFFF;
            foreach (var by in t.Concat(data))
            {
                c ^= by;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            s.Write(BE(~c));
        }
        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }
}
