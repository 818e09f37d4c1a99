// Part of the stand-in for the company's backend: vehicle transactions (master account), petty cash vouchers,
// pending payments and the LR status chart (the outstanding report is with the other reports in Booking.cs).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    static class Finance
    {
        const string New = "268436118", Approved = "268436119", Rejected = "268436120", Closed = "268436121";
        static readonly string[] Refs = { "VehicleNo", "VehicleType", "From_loc", "To_loc", "Status" };
        static readonly string[] Fields = { "Freight", "Cash_adv", "Diesel_adv", "Toll_amount" };

        public static void Map(Store s, Api a)
        {
            a.W("GetTransListData", r =>
            {
                var b = r.P;
                string status = Code(b, "Status"), vehicle = Text(b, "VehicleNo");
                var viewer = s.User(r["User"] ?? r["Created_by"]);
                bool own = S(viewer, "UserType") is "Data Entry" or "DATAENTRY";   // data entry sees its own entries
                var date = D(r["DateTime"]);
                return Page(s.Rows("Transactions").Where(t => (!Has(status) || Code(t, "Status") == status) && (!own || S(t, "Created_by") == S(viewer, "Id"))
                        && Like(Text(t, "VehicleNo"), vehicle) && (date == null || D(S(t, "DateTime"))?.Date == date.Value.Date))
                    .OrderByDescending(t => L(t, "Rowid")).Select(Flat), r.N("PageNo"));
            });
            a.B("SaveMasterAccountRequest", r =>
            {
                var b = r.P;
                string type = r["Type"], to = Code(b, "Status");
                JObject t;
                if (type == "Insert")
                {
                    if (string.IsNullOrWhiteSpace(Text(b, "VehicleNo"))) return Invalid("Vehicle No is required");
                    t = new JObject { ["Rowid"] = s.NextId("Transactions", "Rowid"), ["Created_by"] = r["Created_by"], ["Status"] = Status(s, New) };
                    s.T("Transactions").Add(t);
                }
                else if (type == "Update")
                {
                    t = s.Find("Transactions", "Rowid", r.N("Rowid"));
                    if (t == null) return Invalid("No transaction " + r["Rowid"]);
                    var from = Code(t, "Status");
                    bool ok = !Has(to) || to == from || to switch
                    {
                        New => from == Rejected, Approved => from == New, Rejected => from is New or Approved, Closed => from == Approved, _ => false
                    };
                    if (!ok) return Invalid("A " + Text(t, "Status") + " entry cannot become " + (Text(b, "Status") ?? to));
                }
                else return Invalid("Type must be Insert or Update");
                foreach (var k in Refs.Where(k => k != "Status" && (Has(Code(b, k)) || !string.IsNullOrEmpty(Text(b, k))))) t[k] = Ref(Code(b, k), Text(b, k));
                foreach (var k in Fields.Where(k => S(b, k) != null)) t[k] = S(b, k);
                t["DateTime"] = Iso(D(r["DateTime"]) ?? D(S(t, "DateTime")) ?? DateTime.Now);
                if (Has(to)) t["Status"] = Status(s, to);
                var o = Flat(t);
                o["Message"] = "Record No-" + t["Rowid"] + " " + Text(t, "Status");
                return o;
            });

            a.W("GetPettyCashApproverData", r =>
            {
                DateTime? from = D(r["FromDate"]), to = D(r["ToDate"]);
                string branch = r["BranchId"], status = r["TabChoice"] == "PENDING_FOR_APPROVE" ? "PENDING" : null;
                var vouchers = s.Rows("Vouchers").Where(v => (status == null || S(v, "Status") == status) && InRange(S(v, "VoucherDate"), from, to)
                    && (string.IsNullOrEmpty(branch) || S(v, "Branch") == branch)).OrderByDescending(v => S(v, "VoucherDate")).ToList();
                var rows = new JArray();
                foreach (var v in vouchers.Skip((int)Math.Max(0, r.N("PageNo")) * 25).Take(25))
                    foreach (var c in v["Charges"])
                    {
                        var row = Voucher(v);
                        row["TotalCount"] = vouchers.Count;
                        row["ChargeHead"] = c["Head"];
                        row["ChargeAmount"] = S(c, "Amount");
                        rows.Add(row);
                    }
                return rows;
            });
            a.W("SavePettyCashApprovalData", r =>
            {
                var v = s.Find("Vouchers", "Id", r["Id"]);
                var opr = r["Opr"];
                if (v == null) return Fail("No voucher " + r["Id"]);
                if (S(v, "Status") != "PENDING") return Fail(S(v, "DocketNo") + " is already " + S(v, "Status"));
                if (opr == "REJECT" && string.IsNullOrWhiteSpace(r["Condition"])) return Fail("Give the reason for rejecting");
                if (opr is not ("APPROVE" or "REJECT")) return Fail("Opr must be APPROVE or REJECT");
                v["Status"] = opr == "APPROVE" ? "APPROVED" : "REJECTED";
                v["Reason"] = r["Condition"];
                v["By"] = r["CreatedUserId"];
                return Voucher(v);
            });

            a.W("GetPendingData", r =>
            {
                if (r["Type"] == "Update")
                {
                    var p = s.Find("Payments", "Id", r.N("Id"));
                    if (p == null || S(p, "Status") != "Pending") return Fail("No pending payment " + r["Id"]);
                    if (r["Status"] is not ("Accept" or "Reject")) return Fail("Status must be Accept or Reject");
                    p["Status"] = r["Status"] + "ed";
                    return new JArray(p.DeepClone());
                }
                return Page(s.Rows("Payments").Where(p => S(p, "Status") == "Pending" && Like(S(p, "Branch"), r["Branch"]))
                    .OrderByDescending(p => S(p, "Date")).Select(p => (JObject)p.DeepClone()), r.N("PageNo"));
            });

            a.W("GetChartData", r =>
            {
                DateTime? from = D(r["@FromDate"]), to = D(r["@ToDate"]);
                string[] order = { "Booked", "In Transit", "Arrived", "Out For Delivery", "Delivered", "Returned" };
                return new JArray(s.Rows("Lrs").Where(l => S(l, "Kind") == "LR" && InRange(S(H(l), "CreationDate"), from, to))
                    .GroupBy(StageText).OrderBy(g => Array.IndexOf(order, g.Key))
                    .Select(g => new JObject { ["Status"] = g.Key, ["TotalCount"] = g.Count(), ["RecordCount"] = g.Count() }));
            });
        }

        static JObject Status(Store s, string code) => Ref(code, S(s.Db["TransStatus"], code));

        /// <summary>A stored transaction as MasterAccountResponse: references flattened to X_Code / X_Text.</summary>
        static JObject Flat(JObject t)
        {
            var o = new JObject { ["IsValid"] = true, ["Message"] = "", ["Rowid"] = t["Rowid"], ["MasterAccountRowid"] = t["Rowid"] };
            foreach (var k in Refs) { o[k + "_Code"] = Code(t, k); o[k + "_Text"] = Text(t, k); }
            foreach (var k in Fields.Append("DateTime").Append("Created_by")) o[k] = t[k];
            return o;
        }

        static JObject Voucher(JObject v) => new JObject
        {
            ["Id"] = v["Id"], ["DocketNo"] = v["DocketNo"], ["VoucherDate"] = v["VoucherDate"], ["Customer"] = v["Customer"], ["Remark"] = v["Remark"],
            ["Status"] = v["Status"], ["PettyCashPerson"] = v["PettyCashPerson"], ["Branch"] = v["Branch"],
            ["TotalAmount"] = v["Charges"].Sum(c => Num(c, "Amount")).ToString("0.##")
        };
    }
}
