// Part of the stand-in for the company's backend: tempo sheets (local delivery runs by a driver) and their settlement.
// Tempos: {RowId, TemposheetNo, Branch, Vehicle, DriverName, DriverContact, Date, User};
// TempoLines: {Rowid, Sheet, LrRowid, Lrid, Qty, ScannedQty, Settled (null | Delivered | Returned), ...}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    static class Tempo
    {
        public static void Map(Store s, Api a)
        {
            a.W("GetTemposheetListData", r => Page(s.Rows("Tempos").Where(t => Like(S(t, "TemposheetNo"), r["TemposheetNo"])
                    && (string.IsNullOrEmpty(r["LoginBranch"]) || S(t, "Branch") == r["LoginBranch"]))
                .OrderByDescending(t => L(t, "RowId")).Select(t => Head(s, t)), r.N("PageNo")));
            a.W("GetTemposheetData", r =>
            {
                var t = s.Find("Tempos", "TemposheetNo", r["TemposheetNo"]?.Trim());
                return t == null ? new JArray() : new JArray(Lines(s, t).Select(line =>
                {
                    var row = Head(s, t);
                    var h = s.Lr(S(line, "LrRowid")) is JObject lr ? H(lr) : null;
                    row["Lr_RowIds"] = S(line, "LrRowid");
                    row["Lr_Id"] = line["Lrid"];
                    row["To_Branch_Code"] = Has(Code(h, "ToBranch")) ? Code(h, "ToBranch") : S(t, "Branch");
                    row["To_Branch_Text"] = Text(h, "ToBranch");
                    row["Qty"] = line["Qty"];
                    row["ScannedQty"] = line["ScannedQty"];
                    row["Weight"] = S(h, "TotalWeight");
                    row["Del_Address"] = Address(h);
                    return row;
                }));
            });
            a.W("SaveTemposheetData", r => Save(s, r.P));

            a.W("GetTSListData", r =>
            {
                // a driver sees his own sheets; branch staff (their own mobile is sent too) the sheets of their branches
                var mobile = s.Find("Drivers", "MobileNo", r["Contactno"]) != null ? r["Contactno"] : null;
                var branches = mobile == null ? G(s.Find("Users", "Id", r["LoginId"]), "Branches") as JArray : null;
                return Page(s.Rows("TempoLines").Where(x => S(x, "Settled") == null && Like(S(x, "Lrid"), r["LrNo"])
                        && s.Find("Tempos", "RowId", S(x, "Sheet")) is JObject t && (mobile != null ? S(t, "DriverContact") == mobile
                            : branches == null || branches.Any(b => (string)b == S(t, "Branch"))))
                    .OrderByDescending(x => L(x, "Rowid")).Select(x => Settlement(s, x)), r.N("pageno"));
            });
            a.W("GetTSData", r => new JArray(s.Rows("TempoLines")
                .Where(x => S(x, "Settled") == null && string.Equals(S(x, "Lrid"), r["LrNo"]?.Trim(), StringComparison.OrdinalIgnoreCase))
                .Select(x => Settlement(s, x))));
            a.B("SaveTSData", r => Settle(s, r.P));
        }

        static IEnumerable<JObject> Lines(Store s, JObject t) => s.Rows("TempoLines").Where(x => S(x, "Sheet") == S(t, "RowId"));
        static string Address(JToken h) => Text(h, "DeliveryArea") ?? S(h, "DeliveryAddress_Text") ?? Text(h, "ToCity") ?? Text(h, "ToBranch");

        static JObject Head(Store s, JObject t)
        {
            var lines = Lines(s, t).ToList();
            return new JObject
            {
                ["Row_id"] = t["RowId"], ["TemposheetNo"] = t["TemposheetNo"], ["VehicleNo_Code"] = Code(t, "Vehicle"), ["VehicleNo_Text"] = Text(t, "Vehicle"),
                ["DriverName"] = t["DriverName"], ["DriverContact"] = t["DriverContact"],
                ["From_Branch_Code"] = t["Branch"], ["From_Branch_Text"] = s.BranchName(S(t, "Branch")),
                ["Qty"] = lines.Sum(x => L(x, "Qty")), ["ScannedQty"] = lines.Sum(x => L(x, "ScannedQty")),
                ["Weight"] = lines.Select(x => s.Lr(S(x, "LrRowid"))).Where(l => l != null).Sum(l => Num(H(l), "TotalWeight")).ToString("0.##")
            };
        }

        /// <summary>Stores the sheet (numbering a new one) and puts its LRs out for delivery with its driver.</summary>
        static object Save(Store s, JToken b)
        {
            long rowId = L(b, "Row_id");
            var no = S(b, "TemposheetNo")?.Trim();
            var t = rowId > 0 ? s.Find("Tempos", "RowId", rowId) : Has(no) ? s.Find("Tempos", "TemposheetNo", no) : null;
            if (rowId > 0 && t == null) return Fail("No tempo sheet " + rowId);
            var list = (G(b, "LHSList") as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var ids = (S(b, "Lr_RowIds") ?? "").Split(',').Concat(list.Select(x => S(x, "LrRowid"))).Select(x => x?.Trim())
                .Where(x => !string.IsNullOrEmpty(x)).Distinct().Where(id => s.Lr(id) is JObject lr && S(lr, "Stage") is "Arrived" or "OutForDelivery").ToList();
            if (ids.Count == 0) return Fail("No LR on the tempo sheet has arrived for delivery");
            if (t == null)
            {
                t = new JObject
                {
                    ["RowId"] = s.NextId("Tempos", "RowId"), ["TemposheetNo"] = Has(no) ? no : s.NextNo("Tempo"),
                    ["Branch"] = S(b, "From_Branch_Code"), ["Date"] = Iso(DateTime.Now), ["User"] = S(b, "User")
                };
                s.T("Tempos").Add(t);
            }
            if (Has(S(b, "VehicleNo_Code")) || !string.IsNullOrEmpty(S(b, "VehicleNo_Text")))
                t["Vehicle"] = Ref(S(b, "VehicleNo_Code"), S(b, "VehicleNo_Text") ?? Text(t, "Vehicle"));
            foreach (var k in new[] { "DriverName", "DriverContact" }) if (!string.IsNullOrWhiteSpace(S(b, k))) t[k] = S(b, k).Trim();
            no = S(t, "TemposheetNo");
            // open lines of this sheet that were left out go back to the branch; the LRs leave any other open sheet
            foreach (var x in s.Rows("TempoLines").Where(x => S(x, "Settled") == null && (S(x, "Sheet") == S(t, "RowId")) != ids.Contains(S(x, "LrRowid"))).ToList())
            {
                if (S(x, "Sheet") == S(t, "RowId") && s.Lr(S(x, "LrRowid")) is JObject back) { back["Stage"] = "Arrived"; back["Driver"] = null; }
                x.Remove();
            }
            foreach (var id in ids)
            {
                var lr = s.Lr(id);
                var sent = list.Where(x => S(x, "LrRowid")?.Trim() == id).ToList();
                var qty = sent.Count > 0 ? L(sent[0], "Qty") : L(H(lr), "TotalQty");
                var line = s.Rows("TempoLines").FirstOrDefault(x => S(x, "Sheet") == S(t, "RowId") && S(x, "LrRowid") == id && S(x, "Settled") == null);
                if (line == null)
                {
                    s.T("TempoLines").Add(line = new JObject { ["Rowid"] = s.NextId("TempoLines", "Rowid"), ["Sheet"] = t["RowId"], ["LrRowid"] = H(lr)["RowId"], ["Lrid"] = H(lr)["LrId"] });
                    s.Event(lr, "Out for delivery with " + (S(t, "DriverName") ?? S(t, "DriverContact")) + " (" + Text(t, "Vehicle") + ")", S(t, "Branch"), S(b, "User"), no);
                }
                line["Qty"] = qty;
                line["ScannedQty"] = sent.Count > 0 ? sent.Sum(x => L(x, "ScannedQty")) : qty;
                lr["Stage"] = "OutForDelivery";
                lr["Driver"] = t["DriverContact"];
            }
            var reply = (JObject)b.DeepClone();
            reply["TemposheetNo"] = no;
            reply["Row_id"] = t["RowId"];
            return reply;
        }

        static JObject Settlement(Store s, JObject x)
        {
            var t = s.Find("Tempos", "RowId", S(x, "Sheet"));
            var h = s.Lr(S(x, "LrRowid")) is JObject lr ? H(lr) : null;
            return new JObject
            {
                ["Rowid"] = x["Rowid"], ["TSNo"] = S(t, "TemposheetNo"), ["LrNo"] = x["Lrid"], ["Consignee"] = Text(h, "Consignee"), ["DelAddress"] = Address(h),
                ["TotalQty"] = S(x, "Qty"), ["DelQty"] = S(x, "ScannedQty"), ["TotalWeight"] = S(h, "TotalWeight"), ["Status"] = S(x, "Settled") ?? "Out For Delivery",
                ["From_Branch_Code"] = S(t, "Branch"), ["From_Branch_Text"] = s.BranchName(S(t, "Branch"))
            };
        }

        /// <summary>Settles one LR of a tempo sheet: its POD is made (delivered or returned) and the line closes.</summary>
        static JObject Settle(Store s, JToken b)
        {
            var x = s.Find("TempoLines", "Rowid", L(b, "Rowid"))
                ?? s.Rows("TempoLines").FirstOrDefault(l => S(l, "Settled") == null && string.Equals(S(l, "Lrid"), S(b, "LrNo"), StringComparison.OrdinalIgnoreCase));
            if (x == null) return new JObject { ["Rowid"] = 0, ["Message"] = "No tempo sheet entry for " + S(b, "LrNo") };
            if (S(x, "Settled") != null) return new JObject { ["Rowid"] = 0, ["Message"] = S(x, "Lrid") + " is already settled" };
            var status = S(b, "Status");
            var pod = Delivery.Pod(s, new JObject
            {
                ["LrHead_Rowid"] = S(x, "LrRowid"), ["Status"] = status, ["Receiver"] = S(b, "Consignee"), ["PayType"] = S(b, "PayType"),
                ["PaidAmount"] = S(b, "Amount"), ["Remark"] = S(b, "Remark"), ["Return_Reson"] = status == "Returned" ? S(b, "Remark") : null,
                ["Userid"] = S(b, "Userid"), ["Branchid"] = S(b, "From_Branch_Code"), ["IsPODCreated"] = status == "Delivered" ? "1" : "0"
            });
            if (pod["IsValid"]?.Value<bool>() != true) return new JObject { ["Rowid"] = 0, ["Message"] = pod["Message"] };
            x["Settled"] = status;
            foreach (var k in new[] { "DelQty", "PayType", "Amount", "Remark" }) x[k] = S(b, k);
            x["PODRowid"] = pod["PODRowid"];
            var reply = Settlement(s, x);
            reply["Message"] = "Settled, POD " + pod["PODRowid"];
            return reply;
        }
    }
}
