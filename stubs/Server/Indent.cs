// Part of the stand-in for the company's backend: customers' pickup requests and LR tracking (the indents themselves
// go through InvokeApi component 3, in Booking.cs).
using System.Linq;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    static class Indent
    {
        // the list asks with 268435760 Open / 268435759 Close, the request form saves 268435473 Open / 268435472 Close
        static JObject Status(string code) => code switch
        {
            "268435473" or "268435760" => Ref("268435760", "Open"),
            "268435472" or "268435759" => Ref("268435759", "Close"),
            _ => null
        };

        public static void Map(Store s, Api a)
        {
            a.W("GetPickupRequest", r =>
            {
                var by = r["Created_by"];
                var rows = s.Rows("Pickups").Where(p => Text(p, "Status") == r["Type"] && (string.IsNullOrEmpty(by) || S(p, "Created_by") == by))
                    .OrderByDescending(p => L(p, "Row_id")).Select(p => (JObject)p.DeepClone()).ToList();
                // Type carries the status as the request form saves it (PickupViewModel reads it as the code)
                foreach (var p in rows) { p["Totalcount"] = rows.Count; p["Type"] = Code(p, "Status") == "268435759" ? "268435472" : "268435473"; }
                return new JArray(rows);
            });
            a.B("SavePickupRequest", r =>
            {
                var b = r.P;
                var st = Status(Code(b, "Status") ?? r["Type"]);
                if (st == null) return Invalid("Choose the status (Open or Close)");
                var p = L(b, "Row_id") > 0 ? s.Find("Pickups", "Row_id", L(b, "Row_id")) : null;
                if (L(b, "Row_id") > 0 && p == null) return Invalid("No such pickup request");
                if (p == null)
                {
                    if (string.IsNullOrWhiteSpace(S(b, "Consignee"))) return Invalid("Consignee is required");
                    p = new JObject { ["Row_id"] = s.NextId("Pickups", "Row_id"), ["Created_by"] = S(b, "Created_by"), ["Date"] = Iso(System.DateTime.Now) };
                    s.T("Pickups").Add(p);
                }
                foreach (var k in new[] { "Consignee", "Delivery_location", "Quantity", "Remark" })
                    if (S(b, k) != null) p[k] = S(b, k);
                p["Status"] = st;
                return new JObject { ["IsValid"] = true, ["Message"] = "Pickup request " + p["Row_id"] + " " + st["Text"], ["PickupRowid"] = p["Row_id"] };
            });
            a.W("GetLrTrackingData", r =>
            {
                var lr = s.LrByNo(r["LrId"]);
                if (lr == null) return Fail("No LR " + r["LrId"]);
                return new JArray(s.Rows("Events").Where(e => S(e, "Lr") == S(H(lr), "RowId")).Select(e => new JObject
                {
                    ["IsTrack"] = true, ["TRANS_DATE"] = D(S(e, "Date"))?.ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture), ["TRANS_STATUS"] = e["Status"],
                    ["Branch_City"] = s.BranchName(S(e, "Branch")), ["Agent_Name"] = S(e, "By") == null ? null : s.UserName(S(e, "By")),
                    ["ReferenceNo"] = e["Ref"] ?? H(lr)["LrId"]
                }));
            });
            // may this user see the LR? customers only the LRs they send, receive or pay for
            a.W("GetUserData", r =>
            {
                var lr = s.LrByNo(r["Lr_id"]);
                var u = s.User(r["Userid"]);
                var party = S(u, "PartyNameRowId");
                bool ok = lr != null && u != null && (S(u, "UserType") != "CUSTOMER"
                    || new[] { "Consignor", "Consignee", "BillingParty" }.Any(k => Code(H(lr), k) == party));
                return new JObject { ["IsTrack"] = ok, ["ReferenceNo"] = r["Lr_id"], ["TRANS_STATUS"] = ok ? StageText(lr) : null };
            });
        }
    }
}
