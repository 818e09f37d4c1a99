// Part of the stand-in for the company's backend: the in-memory tables loaded from seed.json, and the helpers every
// area uses (case-insensitive reads, LIKE, paging by 10, wrapped replies, document numbering, LR state and history).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Store
    {
        public readonly JObject Db;
        public Func<string> BaseUrl = () => "http://127.0.0.1:5080/";
        /// <summary>POD pictures received, by LR number.</summary>
        public readonly Dictionary<string, List<(string Name, byte[] Data)>> Images = new(StringComparer.OrdinalIgnoreCase);

        public Store(string seedJson)
        {
            Db = (JObject)Parse(seedJson);
            // "today", "today-3", "today+1" in the seed are dates relative to the start of the server
            foreach (var v in Db.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var m = Regex.Match((string)v, @"^today([+-]\d+)?$");
                if (m.Success) v.Value = Iso(DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).AddHours(10));
            }
            foreach (var lr in Rows("Lrs")) Normalise(lr);
        }

        public JArray T(string name) => (JArray)(Db[name] ??= new JArray());
        public IEnumerable<JObject> Rows(string name) => T(name).Cast<JObject>();
        public JObject Find(string table, string key, object value) =>
            value == null ? null : Rows(table).FirstOrDefault(r => string.Equals(S(r, key), value.ToString(), StringComparison.OrdinalIgnoreCase));
        public long NextId(string table, string key) => Rows(table).Select(r => L(r, key)).DefaultIfEmpty(0).Max() + 1;

        public JObject Client(string code) => Find("Clients", "ClientCode", code);
        public JObject Branch(object id) => Find("Branches", "Id", id);
        public string BranchName(object id) => S(Branch(id), "Name");
        public JObject User(object id) => Find("Users", "Id", id) ?? Find("Drivers", "Id", id);
        public string UserName(object id) => S(User(id), "Username") ?? S(User(id), "Name") ?? id?.ToString();

        /// <summary>The option of a seed list (ListData) with that text, as an ObjectReference.</summary>
        public JObject Option(string list, string text) =>
            (JObject)Rows("ListData").Where(l => S(l, "ListName") == list).SelectMany(l => l["ListOptions"])
                .FirstOrDefault(o => S(o, "Text") == text)?.DeepClone();

        // ---- reading JSON ----
        public static JToken Parse(string s)
        {
            using var r = new JsonTextReader(new StringReader(s)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(r);
        }
        public static JToken G(JToken o, string key) => o is JObject j ? j.GetValue(key, StringComparison.OrdinalIgnoreCase) : null;
        public static string S(JToken o, string key)
        {
            var v = G(o, key);
            if (v == null || v.Type == JTokenType.Null) return null;
            return v is JValue ? (string)v : v.ToString(Formatting.None);
        }
        public static double Num(JToken o, string key) =>
            double.TryParse(S(o, key), NumberStyles.Any, CultureInfo.InvariantCulture, out var d) ? d : 0;
        public static long L(JToken o, string key) => (long)Math.Round(Num(o, key));
        public static string Code(JToken o, string key) => S(G(o, key), "Code");
        public static string Text(JToken o, string key) => S(G(o, key), "Text");
        /// <summary>An ObjectReference code that names something (not null, empty, "0" or the default "-1").</summary>
        public static bool Has(string code) => !string.IsNullOrWhiteSpace(code) && code != "-1" && code != "0";
        public static JObject Ref(object code, object text) => new JObject { ["Code"] = code?.ToString(), ["Text"] = text?.ToString() };

        // ---- dates ----
        public static string Iso(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        /// <summary>Reads ISO, "yyyy/MM/dd" and culture-formatted dates; null, empty and DateTime.MinValue mean no date.</summary>
        public static DateTime? D(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim().TrimEnd('Z');
            string[] f = { "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", "yyyy/MM/dd", "yyyy-MM-dd", "dd/MM/yyyy" };
            if (DateTime.TryParseExact(s, f, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                return d.Year < 1900 ? null : d;
            return null;
        }
        public static bool InRange(string date, DateTime? from, DateTime? to)
        {
            var d = D(date);
            return (from == null || d >= from.Value.Date) && (to == null || d < to.Value.Date.AddDays(1));
        }

        // ---- lists ----
        /// <summary>SQL LIKE as the app uses it: "%" and "" match all, "%" inside is a wildcard, otherwise "contains", any case.</summary>
        public static bool Like(string value, string pattern)
        {
            var p = (pattern ?? "").Trim().Trim('%');
            if (p == "") return true;
            return Regex.IsMatch(value ?? "", string.Join(".*", p.Split('%').Select(Regex.Escape)), RegexOptions.IgnoreCase);
        }
        /// <summary>Page <paramref name="page"/> (0-based) of the rows; every row carries the filtered total.</summary>
        public static JArray Page(IEnumerable<JObject> rows, long page, string totalKey = "TotalCount", int size = 10)
        {
            var all = rows.ToList();
            var a = new JArray();
            foreach (var r in all.Skip((int)Math.Max(page, 0) * size).Take(size)) { r[totalKey] = all.Count; a.Add(r); }
            return a;
        }

        // ---- replies ----
        public static string Wrap(params JToken[] packets) => new JObject
        {
            ["Result"] = 1, ["ErrorMsg"] = "", ["dataOutPacket"] = new JArray(packets.Select(p => (object)p.ToString(Formatting.None)))
        }.ToString(Formatting.None);
        public static string Fail(string msg) =>
            new JObject { ["Result"] = 0, ["ErrorMsg"] = msg, ["dataOutPacket"] = new JArray() }.ToString(Formatting.None);
        public static JObject Invalid(string msg) => new JObject { ["IsValid"] = false, ["Message"] = msg };
        public static string Refuse(bool wrap, string msg) => wrap ? Fail(msg) : Invalid(msg).ToString(Formatting.None);
        public static Task Json(HttpContext c, object body)
        {
            c.Response.ContentType = "application/json; charset=utf-8";
            return c.Response.WriteAsync(body as string ?? JsonConvert.SerializeObject(body));
        }

        // ---- document numbers: prefix + counter, zero-padded to GcId.GcIdLength ----
        public string Prefix(string kind) => kind == "LR" ? S(Db["GcId"], "AlfaCode") : S(Db["Prefixes"], kind);
        IEnumerable<string> Used(string kind) => kind switch
        {
            "LR" or "Indent" => Rows("Lrs").Where(l => S(l, "Kind") == kind).Select(l => S(l["lrHead"], "LrId")),
            "LHS" => Rows("Sheets").Select(x => S(x, "LHSNo")),
            "LAR" => Rows("Lars").Select(x => S(x, "LARNo")),
            _ => Rows("Tempos").Select(x => S(x, "TemposheetNo"))
        };
        /// <summary>The next free number of that kind (LR, Indent, LHS, LAR, Tempo).</summary>
        public string NextNo(string kind)
        {
            var p = Prefix(kind) ?? "";
            long max = Used(kind).Where(u => u != null && u.StartsWith(p, StringComparison.OrdinalIgnoreCase))
                .Select(u => long.TryParse(u.Substring(p.Length), out var n) ? n : 0).DefaultIfEmpty(0).Max();
            return p + (max + 1).ToString().PadLeft(Math.Max((int)L(Db["GcId"], "GcIdLength") - p.Length, 1), '0');
        }
        public bool NoUsed(string kind, string no) => Used(kind).Any(u => string.Equals(u, no, StringComparison.OrdinalIgnoreCase));

        // ---- LRs: {Kind: LR|Indent, lrHead, lrCharges, lrDetails, Stage, At (branch id), Driver (mobile)} ----
        public static JObject H(JObject lr) => (JObject)lr["lrHead"];
        public JObject Lr(object rowId) => rowId == null ? null : Rows("Lrs").FirstOrDefault(l => S(H(l), "RowId") == rowId.ToString().Trim());
        public JObject LrByNo(string no) => string.IsNullOrWhiteSpace(no) ? null
            : Rows("Lrs").FirstOrDefault(l => S(l, "Kind") == "LR" && string.Equals(S(H(l), "LrId"), no.Trim(), StringComparison.OrdinalIgnoreCase));
        public static bool Open(JObject lr) => S(lr, "Kind") == "LR" && S(lr, "Stage") != "Delivered" && S(lr, "Stage") != "Returned";
        public static string StageText(JObject lr) => S(lr, "Kind") == "Indent" ? Text(H(lr), "OperationalStatus")
            : Regex.Replace(S(lr, "Stage") ?? "", "(?<=[a-z])(?=[A-Z])", " ");

        /// <summary>Adds a line to the LR's history (what tracking shows).</summary>
        public void Event(JObject lr, string status, object branch, object user, string reference = null) => T("Events").Add(new JObject
        {
            ["Lr"] = L(H(lr), "RowId"), ["Date"] = Iso(DateTime.Now), ["Status"] = status,
            ["Branch"] = branch?.ToString(), ["By"] = user?.ToString(), ["Ref"] = reference
        });

        /// <summary>Gives every row of a stored LR what the app's readers expect: DataState, parent id, charge owners.</summary>
        public void Normalise(JObject lr)
        {
            var h = H(lr);
            foreach (var key in new[] { "lrCharges", "lrDetails" })
            {
                if (lr[key] is not JArray) lr[key] = new JArray();
                foreach (JObject row in lr[key])
                {
                    row["ParentRowId"] = h["RowId"];
                    row["DataState"] = NewState(0);
                    if (key == "lrCharges")
                    {
                        var t = Db.SelectToken("Template.lrHead.lrCharges[0]");
                        if (row["ChargeBusinessProcess"] is not JObject) row["ChargeBusinessProcess"] = t?["ChargeBusinessProcess"]?.DeepClone();
                        if (row["BusinessProcessOwner"] is not JObject) row["BusinessProcessOwner"] = t?["BusinessProcessOwner"]?.DeepClone();
                    }
                }
            }
            h["DataState"] = NewState(0);
        }
        public static JObject NewState(int action) => new JObject { ["DBAction"] = action, ["Valid"] = true, ["Filtered"] = false };
    }
}
