// Part of the stand-in for the company's backend: LHS / GDM loading sheets, LAR unloading and the gate keeper.
// A sheet: {RowId, LHSNo, From, To, Vehicle, Date, User, Status "In Transit"|"Unloaded", LARNo, Lrs:[{LrRowid, Lrid, Qty, ScannedQty}]}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    static class Loading
    {
        public static void Map(Store s, Api a)
        {
            a.W("GetLHSListData", r => Page(s.Rows("Sheets").Where(x => Like(S(x, "LHSNo"), r["GDMNo"]) && At(x, "From", r["LoginBranch"]))
                .OrderByDescending(x => L(x, "RowId")).Select(x => Head(s, x)), r.N("PageNo")));
            a.W("GetLHSDetailData", r => Lines(s, r["LHSNo"], null));
            a.W("GetLARData", r => Lines(s, r["LHSNo"], null));
            a.W("SaveLHSData", r => SaveLhs(s, r.P));

            a.W("GetLARListData", r => Page(s.Rows("Sheets").Where(x => S(x, "Status") == "In Transit" && Like(S(x, "LHSNo"), r["LHSNo"]) && At(x, "To", r["LoginBranch"]))
                .OrderByDescending(x => L(x, "RowId")).Select(x => Head(s, x)), r.N("PageNo")));
            a.W("GetLARDetailData", r => Lines(s, r["LHSNo"], r["LoginBranch"]));
            a.B("GetLARNo", r => new JObject { ["LARNo"] = s.NextNo("LAR"), ["To_Branch_Code"] = r["BranchId"], ["ClientCode"] = r.Client });
            a.W("SaveLARData", r => SaveLar(s, r.P));

            a.W("SaveGateKeeperData", r =>
            {
                var no = r["VehicleNo"]?.Trim().ToUpperInvariant();
                if (string.IsNullOrEmpty(no)) return Fail("Vehicle No is required");
                s.T("GateLog").Add(new JObject
                {
                    ["RowId"] = s.NextId("GateLog", "RowId"), ["VehicleNo"] = no, ["Status"] = Ref(r["Status_Code"], r["Status_Text"]),
                    ["Branch"] = r["BranchId"], ["User"] = r["LoginUserId"], ["Date"] = Iso(DateTime.Now)
                });
                return new JObject { ["VehicleNo"] = no };
            });
        }

        static bool At(JObject sheet, string side, string branch) => string.IsNullOrEmpty(branch) || S(sheet, side) == branch;

        static JObject Head(Store s, JObject x)
        {
            var lrs = x["Lrs"].Select(l => s.Lr(S(l, "LrRowid"))).Where(l => l != null);
            return new JObject
            {
                ["LHSNo"] = x["LHSNo"], ["GDMNo"] = x["LHSNo"], ["GDM_Rowid"] = x["RowId"], ["LARNo"] = x["LARNo"],
                ["VehicleNo_Code"] = Code(x, "Vehicle"), ["VehicleNo_Text"] = Text(x, "Vehicle"),
                ["From_Branch_Code"] = S(x, "From"), ["From_Branch_Text"] = s.BranchName(S(x, "From")),
                ["To_Branch_Code"] = S(x, "To"), ["To_Branch_Text"] = s.BranchName(S(x, "To")), ["Branchlist"] = s.BranchName(S(x, "To")),
                ["Qty"] = x["Lrs"].Sum(l => L(l, "Qty")), ["ScannedQty"] = x["Lrs"].Sum(l => L(l, "ScannedQty")),
                ["Weight"] = lrs.Sum(l => Num(H(l), "TotalWeight")).ToString("0.##"), ["Status_Text"] = x["Status"]
            };
        }

        /// <summary>One row per LR of the sheet, as the LHS update page and the LAR page read them.</summary>
        static JArray Lines(Store s, string no, string toBranch)
        {
            var x = s.Find("Sheets", "LHSNo", no?.Trim());
            if (x == null || !At(x, "To", toBranch)) return new JArray();
            var head = Head(s, x);
            return new JArray(x["Lrs"].Select(line =>
            {
                var h = s.Lr(S(line, "LrRowid")) is JObject lr ? H(lr) : null;
                var row = (JObject)head.DeepClone();
                row["GDMBranch_Code"] = head["To_Branch_Code"];
                row["GDMBranch_Text"] = head["To_Branch_Text"];
                row["Lr_RowIds"] = S(line, "LrRowid");
                row["Lr_Id"] = line["Lrid"];
                row["Qty"] = line["Qty"];
                row["ScannedQty"] = line["ScannedQty"];
                row["Weight"] = S(h, "TotalWeight");
                return row;
            }));
        }

        /// <summary>Creates (or, when its LRs are on an open sheet of the branch, updates) the sheet and puts its LRs in transit.</summary>
        static object SaveLhs(Store s, JToken b)
        {
            if (b is not JObject) return Fail("Nothing to load");
            string from = S(b, "From_Branch_Code"), to = S(b, "To_Branch_Code"), user = S(b, "User");
            if (s.Branch(to) == null) return Fail("Choose the to-branch");
            var list = (G(b, "LHSList") as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var ids = (S(b, "Lr_RowIds") ?? "").Split(',').Concat(list.Select(x => S(x, "LrRowid"))).Select(x => x?.Trim())
                .Where(x => !string.IsNullOrEmpty(x)).Distinct();
            var lines = new JArray();
            foreach (var id in ids)
            {
                var rows = list.Where(x => S(x, "LrRowid")?.Trim() == id).ToList();
                var lr = s.Lr(id) ?? s.LrByNo(rows.Select(x => S(x, "Lrid")).FirstOrDefault());
                // only LRs lying at the loading branch (booked there or unloaded there in transit)
                if (lr == null || !Open(lr) || S(lr, "Stage") == "OutForDelivery" || (S(lr, "At") != null && S(lr, "At") != from)) continue;
                var qty = rows.Count > 0 ? L(rows[0], "Qty") : L(H(lr), "TotalQty");
                lines.Add(new JObject
                {
                    ["LrRowid"] = H(lr)["RowId"], ["Lrid"] = H(lr)["LrId"], ["Qty"] = qty,
                    ["ScannedQty"] = rows.Count > 0 ? rows.Sum(x => L(x, "ScannedQty")) : qty
                });
            }
            if (lines.Count == 0) return Fail("No open LR to load");
            var mine = lines.Select(l => S(l, "LrRowid")).ToList();
            var sheet = Has(S(b, "LHS_NO")) ? s.Find("Sheets", "LHSNo", S(b, "LHS_NO").Trim())
                : s.Rows("Sheets").FirstOrDefault(x => S(x, "Status") == "In Transit" && S(x, "From") == from && x["Lrs"].Any(l => mine.Contains(S(l, "LrRowid"))));
            if (sheet == null)
            {
                sheet = new JObject
                {
                    ["RowId"] = s.NextId("Sheets", "RowId"), ["LHSNo"] = Has(S(b, "LHS_NO")) ? S(b, "LHS_NO").Trim() : s.NextNo("LHS"),
                    ["From"] = from, ["Date"] = Iso(DateTime.Now), ["User"] = user, ["Status"] = "In Transit", ["Lrs"] = new JArray()
                };
                s.T("Sheets").Add(sheet);
            }
            else if (S(sheet, "Status") != "In Transit") return Fail("LHS " + sheet["LHSNo"] + " is already unloaded");
            var no = S(sheet, "LHSNo");
            // LRs left out of an updated sheet stay at the branch; LRs taken from another open sheet leave it
            foreach (var l in sheet["Lrs"].Where(l => !mine.Contains(S(l, "LrRowid"))).Select(l => s.Lr(S(l, "LrRowid"))).Where(l => l != null && Open(l)))
                l["Stage"] = Code(H(l), "ToBranch") == S(l, "At") ? "Arrived" : "Booked";
            foreach (var other in s.Rows("Sheets").Where(x => x != sheet && S(x, "Status") == "In Transit"))
                foreach (var l in other["Lrs"].Where(l => mine.Contains(S(l, "LrRowid"))).ToList()) l.Remove();
            sheet["To"] = to;
            if (Has(S(b, "Vehicle_NO_Code")) || !string.IsNullOrEmpty(S(b, "Vehicle_NO_Text"))) sheet["Vehicle"] = Ref(S(b, "Vehicle_NO_Code"), S(b, "Vehicle_NO_Text"));
            sheet["Lrs"] = lines;
            foreach (var id in mine)
            {
                var lr = s.Lr(id);
                if (S(lr, "Stage") != "InTransit" || S(lr, "Sheet") != no) s.Event(lr, "Loaded on LHS " + no + " for " + s.BranchName(to), from, user, no);
                lr["Stage"] = "InTransit";
                lr["Sheet"] = no;
            }
            var reply = (JObject)b.DeepClone();
            reply["LHS_NO"] = no;
            reply["Message"] = "LHS No-" + no + " saved with " + lines.Count + " LR(s)";
            return reply;
        }

        /// <summary>Records the arrival: the sheets are unloaded and their LRs are at the branch, waiting for delivery.</summary>
        static object SaveLar(Store s, JToken b)
        {
            var ids = (S(b, "GDM_Rowids") ?? "").Split(',').Append(S(b, "GDM_Rowid")).Where(Has).Distinct();
            var sheets = ids.Select(id => s.Find("Sheets", "RowId", id.Trim())).Where(x => x != null).ToList();
            if (sheets.Count == 0 && s.Find("Sheets", "LHSNo", S(b, "LHSNo")?.Trim()) is JObject byNo) sheets.Add(byNo);
            sheets = sheets.Where(x => S(x, "Status") == "In Transit").ToList();
            if (sheets.Count == 0) return Fail("No LHS in transit for " + S(b, "LHSNo"));
            string branch = Has(S(b, "To_Branch_Code")) ? S(b, "To_Branch_Code") : S(sheets[0], "To"), user = S(b, "User");
            var no = S(b, "LARNo")?.Trim();
            if (string.IsNullOrEmpty(no) || s.NoUsed("LAR", no)) no = s.NextNo("LAR");
            var onSheets = sheets.SelectMany(x => x["Lrs"]).Select(l => S(l, "LrRowid")).ToList();
            var lrs = (S(b, "Lr_RowIds") ?? "").Split(',').Concat((G(b, "LARList") as JArray ?? new JArray()).Select(x => S(x, "LrRowid")))
                .Select(x => x?.Trim()).Where(onSheets.Contains).Distinct().ToList();
            if (lrs.Count == 0) lrs = onSheets;
            var direct = (G(b, "DeliveryList") as JArray ?? new JArray()).Select(x => S(x, "LrRowid")?.Trim()).ToList();
            foreach (var id in lrs)
            {
                var lr = s.Lr(id);
                if (lr == null || !Open(lr)) continue;
                // at its destination it waits for delivery; elsewhere it waits for the next loading sheet
                bool home = !Has(Code(H(lr), "ToBranch")) || Code(H(lr), "ToBranch") == branch;
                lr["Stage"] = home ? "Arrived" : "Booked";
                lr["At"] = branch;
                lr["ArrivedOn"] = Iso(DateTime.Now);
                s.Event(lr, (home ? "Arrived at " : "Reached in transit ") + s.BranchName(branch) + " (LAR " + no + ")" + (home && direct.Contains(id) ? ", direct delivery" : ""),
                    branch, user, no);
            }
            foreach (var x in sheets) { x["Status"] = "Unloaded"; x["LARNo"] = no; }
            s.T("Lars").Add(new JObject
            {
                ["RowId"] = s.NextId("Lars", "RowId"), ["LARNo"] = no, ["LHSNo"] = string.Join(",", sheets.Select(x => S(x, "LHSNo"))),
                ["Branch"] = branch, ["Date"] = Iso(DateTime.Now), ["User"] = user, ["Lrs"] = new JArray(lrs), ["Direct"] = new JArray(direct.Where(lrs.Contains))
            });
            var reply = (JObject)b.DeepClone();
            reply["LARNo"] = no;
            return reply;
        }
    }
}
