// Part of the stand-in for the company's backend: InvokeApi (seed packets, LR / indent browse, graph and save,
// lookups, new party), sticker print data, and GetReportData (booking, delivery, pending, outstanding reports).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    /// <summary>
    /// Serves entries kept in the Store's "Lrs" table as {Kind, lrHead, lrCharges, lrDetails}
    /// objects, with Kind "LR" or "Indent"; reports also read "Pods". Handlers are registered
    /// through the Api helper a, except the report route, which goes straight on app.
    /// </summary>
    static class Booking
    {
        public static void Map(WebApplication app, Store s, Api a)
        {
            // Component 3 works on indents and 11 on LRs, with the same contexts; 12 is a lookup
            // whatever its context. For example, component 3 with context 16 saves an indent, and
            // component 12 with context 0 runs Lookup, not Seed.
            a.W("InvokeApi", r =>
            {
                int comp = (int)L(r.Body, "component"), ctx = (int)L(r.Body, "context");
                bool indent = comp == 3;
                if (comp != 3 && comp != 11 && comp != 12) return Fail("Unknown component " + comp);
                // The cast to object lets a null from Graph, for an unknown HeaderRowId, fall
                // through to the failure.
                return (comp == 12 ? -1 : ctx) switch
                {
                    -1 => Lookup(s, r.P),
                    0 => Seed(s, indent),
                    1 => Browse(s, r, indent),
                    2 => (object)Graph(s.Lr(r["HeaderRowId"])) ?? Fail("No such entry"),
                    16 => Save(s, r, indent),
                    17 => CreateParty(s, r.P),
                    _ => Fail("Unknown context " + ctx)
                };
            });
            a.B("GetPrintLrData", r =>
            {
                // The entry is found by its number (Lrid), not its RowId; an unknown number gives
                // IsValid false with the asked number echoed back.
                var lr = s.LrByNo(r["Lrid"]);
                if (lr == null) return new JObject { ["IsValid"] = false, ["Lrid"] = r["Lrid"] };
                var h = H(lr);
                return new JObject
                {
                    ["IsValid"] = true, ["ClientCode"] = r.Client, ["Lrid"] = h["LrId"], ["Qty"] = L(h, "TotalQty"), ["Weight"] = L(h, "TotalWeight"),
                    ["Consignor"] = Text(h, "Consignor"), ["Consignee"] = Text(h, "Consignee"), ["FromBranch"] = Text(h, "FromBranch"),
                    ["ToBranch"] = Text(h, "ToBranch"), ["Invoice"] = S(h, "InvoiceNumber")
                };
            });
            a.W("GetReportData", r =>
            {
                // Report gives null only for an unknown Type, which becomes an error; known types
                // are paged by PageNo.
                var rows = Report(s, r["Type"], r["FromBranch"], D(r["FromDate"]), D(r["ToDate"]), r["Lr_id"]);
                return rows == null ? Fail("Unknown report " + r["Type"]) : Page(rows, r.N("PageNo"), "Totalcount");
            });
            // the report links of AppVariables (the app opens them in a browser): the same rows, all pages
            app.MapGet("api/Reports/{type}", (HttpContext c, string type) =>
            {
                // Report is lazy, so the JArray is built inside the lock and the query runs while
                // the store is held; an unknown type gives an empty array here, not an error.
                lock (s)
                    return Json(c, new JArray(Report(s, type, c.Request.Query["Branch"], D(c.Request.Query["FromDate"]), D(c.Request.Query["ToDate"]), null)
                        ?? Enumerable.Empty<JObject>()));
            });
        }

        // ---- InvokeApi 11/0, 3/0: the seed packets (§5 of the contract) ----
        static JToken[] Seed(Store s, bool indent)
        {
            var kind = indent ? "Indent" : "LR";
            // The packets are cloned so the per-request prefix, number hint and rewritten links
            // never reach the stored copies.
            var gc = (JObject)s.Db["GcId"].DeepClone();
            gc["AlfaCode"] = s.Prefix(kind);
            gc["NextGcIdHint"] = s.NextNo(kind);
            var av = (JObject)s.Db["AppVariables"].DeepClone();
            // The "[Server]" marker in each string is replaced by the server's base URL, so the
            // report links lead to the route above.
            foreach (var p in av.Properties().Where(p => p.Value.Type == JTokenType.String))
                p.Value = ((string)p.Value).Replace("[Server]", s.BaseUrl());
            // The reply is positional: nine packets in this order, the second an empty array.
            return new[] { s.Db["ListData"], new JArray(), s.Db["Template"], av, s.Db["ChargeTemplate"], gc, s.Db["WeightMaster"], s.Db["GstTaxDetails"], s.Db["DDCRate"] };
        }

        // ---- InvokeApi 11/1, 3/1: LRs or indents LIKE LrId, 10 a page ----
        static JArray Browse(Store s, Req r, bool indent)
        {
            // With Type "InitialBooking" only entries whose status text is InitialBooking are
            // listed; any other Type lists every entry of the kind.
            var initial = r["Type"] == "InitialBooking";
            // LrId is matched as a Like pattern, and the highest RowId comes first, so page 1
            // holds the latest matches.
            var rows = s.Rows("Lrs").Where(l => S(l, "Kind") == (indent ? "Indent" : "LR") && Like(S(H(l), "LrId"), r["LrId"])
                    && (!initial || Text(H(l), "OperationalStatus") == "InitialBooking"))
                .OrderByDescending(l => L(H(l), "RowId")).Select(l =>
                {
                    var h = H(l);
                    return new JObject
                    {
                        ["RowId"] = h["RowId"], ["LrId"] = h["LrId"], ["CreatedDate"] = h["CreationDate"], ["Consignor"] = Text(h, "Consignor"),
                        ["Consignee"] = Text(h, "Consignee"), ["LrOpsStatus"] = Text(h, "OperationalStatus"), ["ToBranch"] = Text(h, "ToBranch"),
                        ["lr_total_qty"] = S(h, "TotalQty"), ["lr_total_weight"] = S(h, "TotalWeight"), ["invoice_no"] = S(h, "InvoiceNumber") ?? S(h, "InvoiceNo")
                    };
                });
            return Page(rows, r.N("PageNo"));
        }

        // ---- InvokeApi 11/2, 3/2: the graph as saved; every reference of the head is an object, unset ones {Code:"-1"},
        // but for the optional vehicle type and transport mode, which the LR and indent pages take as unset only when null ----
        static readonly string[] Refs = ("FranchiseAgent ChallanId UserCreated CollectionType Consignor Consignee BillingParty FromBranch ToBranch DeliveryArea "
            + "CollectionArea CreatedByBranch ChargeTmpl TaxTmpl VehicleType DeliveryType OperationalStatus LrType CurrentBranch PaymentType CreatedForAccount "
            + "Route BillingStatus CreatedForBusDept CollectionStatus CollectionAddress DeliveryAddress LrState BillingStationBranch ServiceTaxPayableBy InsuranceBy "
            + "InsuranceCompany Contact VehicleNo PayableBy GowdownBranch CCType ToCity City ReceiptMode TransportMode ModificationReason AddressCountry AddressState "
            + "AddressDistrict AddressCity Vendor NewVehicleType TransportVendor PickupCity DropCity SubDivision").Split(' ');
        static JObject Graph(JObject lr)
        {
            if (lr == null) return null;
            var h = (JObject)lr["lrHead"].DeepClone();
            // A reference that is missing, null or stored as a plain value becomes the {Code:"-1"}
            // placeholder.
            foreach (var k in Refs.Where(k => G(h, k) is not JObject)) h[k] = Ref("-1", null);
            // This runs after the placeholders are set, so a vehicle type or transport mode whose
            // code Has rejects ends as null instead.
            foreach (var k in new[] { "VehicleType", "TransportMode" }.Where(k => !Has(Code(h, k)))) h[k] = null;
            // Charges and details are cloned too, so the caller can change the graph without
            // touching the store.
            return new JObject
            {
                ["ReadOnly"] = false, ["LockedByUserId"] = null, ["CargoData"] = null, ["Issaved"] = true,
                ["lrHead"] = h, ["lrCharges"] = lr["lrCharges"].DeepClone(), ["lrDetails"] = lr["lrDetails"].DeepClone()
            };
        }

        // ---- InvokeApi 11/16, 3/16: insert or update, numbering new entries ----
        static object Save(Store s, Req r, bool indent)
        {
            // h is the sent head itself: a new entry stores it as is, and an update copies fields
            // from it.
            if (G(r.P, "lrHead") is not JObject h) return Fail("No lrHead in the entry");
            // The nested lists are stripped from the head so they are never stored inside it; Rows
            // applies them below.
            foreach (var k in new[] { "lrHead", "lrCharges", "lrDetails" }) h.Remove(k);
            var kind = indent ? "Indent" : "LR";
            var cargo = S(r.P, "CargoData");
            // The scheme comes from the sent CargoData (a JSON string) when present, else from the
            // stored GcId packet; scheme 1 always takes the server's next number.
            var scheme = L(cargo != null ? Parse(cargo) : s.Db["GcId"], "GcIdScheme");
            var session = G(r.Body, "ClientSessionInfo");
            var lr = s.Lr(S(h, "RowId"));
            // A positive RowId must exist; zero or missing means a new entry.
            if (lr == null && L(h, "RowId") > 0) return Fail("No entry with RowId " + S(h, "RowId"));
            JObject fromIndent = null;
            // On a kind mismatch, the indent page may not save over an LR, while the LR page
            // saving an unbooked indent makes a new LR linked to it. For example, saving indent
            // I-5's RowId from the LR page gives a new LR with IndentId "I-5".
            if (lr != null && S(lr, "Kind") != kind)
            {
                if (indent) return Fail("Entry " + S(H(lr), "LrId") + " is not an indent");
                if (Text(H(lr), "OperationalStatus") == "Booking") return Fail("Indent " + S(H(lr), "LrId") + " is already booked");
                // an indent turned into a consignment note ("Generate CN"): a new LR, the indent goes to "Booking"
                fromIndent = lr;
                h["IndentRowId"] = H(lr)["RowId"];
                h["IndentId"] = H(lr)["LrId"];
                lr = null;
            }
            bool isNew = lr == null;
            var status = Text(h, "OperationalStatus");
            if (isNew)
            {
                var no = S(h, "LrId");
                // Example: with scheme 0 and a typed "A100" already in use, the save fails; with
                // scheme 1 or a blank number, any typed value is ignored.
                if (scheme == 1 || string.IsNullOrWhiteSpace(no)) no = s.NextNo(kind);
                else if (s.NoUsed(kind, no)) return Fail("GC No " + no + " already exists");
                h["LrId"] = no;
                // LRs and indents share RowIds: one more than the largest stored, so the first
                // entry gets 1001.
                h["RowId"] = s.Rows("Lrs").Select(l => L(H(l), "RowId")).DefaultIfEmpty(1000).Max() + 1;
                var now = Iso(DateTime.Now);
                // A missing or unparsable date becomes now.
                if (D(S(h, "CreationDate")) == null) h["CreationDate"] = now;
                if (D(S(h, "EntryDate")) == null) h["EntryDate"] = now;
                if (!Has(Code(h, "FromBranch")) && Has(S(session, "LoginBranchRowId")))
                    h["FromBranch"] = Ref(S(session, "LoginBranchRowId"), s.BranchName(S(session, "LoginBranchRowId")));
                lr = new JObject { ["Kind"] = kind, ["lrHead"] = h, ["lrCharges"] = new JArray(), ["lrDetails"] = new JArray() };
                // The stored entry holds h itself, so later writes to h and head change the stored
                // entry.
                s.T("Lrs").Add(lr);
                if (!indent)
                {
                    var from = Code(h, "FromBranch");
                    // An LR booked to its own branch starts as Arrived, else Booked, and At
                    // records where it is; indents get no stage.
                    lr["Stage"] = from != null && from == Code(h, "ToBranch") ? "Arrived" : "Booked";
                    lr["At"] = from;
                }
                // Example: an LR with status "Booking" made from indent I-5 logs "Booked from
                // indent I-5"; status "Hold" without an indent logs "Booked (Hold)"; an indent
                // without status logs "Indent Received".
                s.Event(lr, indent ? status ?? "Indent Received" : "Booked" + (status != null && status != "Booking" ? " (" + status + ")" : "") + (fromIndent != null ? " from indent " + S(H(fromIndent), "LrId") : ""),
                    Code(h, "FromBranch"), null, no);
                if (fromIndent != null)
                {
                    H(fromIndent)["OperationalStatus"] = s.Option("LR_OPS_STATUS", "Booking");
                    s.Event(fromIndent, "Booked as " + no, Code(H(fromIndent), "FromBranch"), null, no);
                }
            }
            else
            {
                var old = H(lr);
                // On update, only a changed status text is logged, at the stored FromBranch.
                if (status != null && status != Text(old, "OperationalStatus")) s.Event(lr, status, Code(old, "FromBranch"), null);
                // only what was sent: nulls and unset references ({Code:"-1", Text:null}) keep the stored value
                // an LR's indent link is set when it is made from an indent; the LR page sends its own RowId there on an update
                foreach (var p in h.Properties().Where(p => p.Value.Type != JTokenType.Null && p.Name != "RowId" && p.Name != "CreationDate"
                    && !(kind == "LR" && p.Name is "IndentRowId" or "IndentId")
                    && !(p.Value is JObject o && !Has(S(o, "Code")) && S(o, "Text") == null)))
                    if (!(p.Name == "LrId" && string.IsNullOrWhiteSpace((string)p.Value))) old[p.Name] = p.Value;
            }
            // Rows run before the totals so the sums below see the new rows.
            Rows(s, lr, "lrCharges", G(r.P, "lrCharges"));
            Rows(s, lr, "lrDetails", G(r.P, "lrDetails"));
            // totals the app did not send are worked out from the stored rows
            var head = H(lr);
            // Sent checks what the app sent (h), not the stored head.
            bool Sent(string k) => G(h, k) is JToken v && v.Type != JTokenType.Null;
            // A total is recomputed only when it was not sent and the rows could have changed;
            // detail rows with ItemQty 2 and 3 give TotalQty 5.
            if (!Sent("TotalQty") && (isNew || G(r.P, "lrDetails") is JArray)) head["TotalQty"] = lr["lrDetails"].Sum(d => Num(d, "ItemQty"));
            if (!Sent("TotalWeight") && (isNew || G(r.P, "lrDetails") is JArray)) head["TotalWeight"] = lr["lrDetails"].Sum(d => Num(d, "ItemActualWeight"));
            // GrandTotal is tested by value, so a sent 0 is also replaced by the sum of charge
            // Amounts.
            if (Num(h, "GrandTotal") == 0 && (isNew || G(r.P, "lrCharges") is JArray)) head["GrandTotal"] = lr["lrCharges"].Sum(c => Num(c, "Amount"));
            s.Normalise(lr);
            return new JObject
            {
                ["SavedGcId"] = head["LrId"], ["SavedRowId"] = S(head, "RowId"), ["NextGcIdHint"] = s.NextNo(kind),
                ["SaveMsg"] = (isNew ? "Saved " : "Updated ") + S(head, "LrId"), ["IsLrEntryPrintable"] = "true"
            };
        }

        /// <summary>Applies sent charge or item rows by their DataState.DBAction: -1 deletes, others insert (new RowId) or replace.</summary>
        static void Rows(Store s, JObject lr, string key, JToken sent)
        {
            // Anything other than an array leaves the stored rows unchanged.
            if (sent is not JArray rows) return;
            var have = (JArray)lr[key];
            // New ids are one more than the largest for this key across every entry, so they are
            // unique in the store, not only in this entry.
            long next = s.Rows("Lrs").SelectMany(l => l[key] ?? new JArray()).Select(x => L(x, "RowId")).DefaultIfEmpty(0).Max() + 1;
            foreach (var row in rows.OfType<JObject>())
            {
                var id = L(row, "RowId");
                // Rows are matched only within this entry; a positive RowId not found here is
                // added with a fresh id.
                var old = id > 0 ? have.FirstOrDefault(x => L(x, "RowId") == id) : null;
                // DBAction -1 removes a matched row; one with no match is simply dropped.
                if (L(G(row, "DataState"), "DBAction") == -1) { old?.Remove(); continue; }
                // The whole row is swapped, so fields the app leaves out are lost. Example: with
                // rows 7 and 8 stored, {RowId:8} replaces 8 and {RowId:0} gets the next id.
                if (old != null) old.Replace(row);
                else { row["RowId"] = next++; have.Add(row); }
            }
        }

        // ---- InvokeApi 11/17, 3/17: a new business customer that later lookups find ----
        static object CreateParty(Store s, JToken b)
        {
            var name = S(b, "PartyName")?.Trim();
            if (string.IsNullOrEmpty(name)) return Fail("Party name is required");
            // The city falls back to the district code, and the branch to that city's branch when
            // no PartyBranch is given.
            var city = Has(Code(b, "AddressCity")) ? Code(b, "AddressCity") : Code(b, "AddressDistrict");
            var branch = Has(Code(b, "PartyBranch")) ? Code(b, "PartyBranch") : S(s.Find("Cities", "RowId", city), "Branch");
            var p = new JObject
            {
                ["RowId"] = s.NextId("Parties", "RowId"), ["PartyName"] = name, ["PartyGstNo"] = S(b, "PartyGstNo"),
                ["AddressLine1"] = S(b, "AddressLine1"), ["AddressLine2"] = S(b, "AddressLine2"), ["AddressPincode"] = S(b, "AddressPincode"),
                ["CellNo"] = S(b, "CellNo"), ["EmailId"] = S(b, "EmailId"), ["State"] = Code(b, "AddressState"), ["City"] = city, ["Branch"] = branch
            };
            // The stored object itself is the reply.
            s.T("Parties").Add(p);
            return p;
        }

        // ---- InvokeApi 12/0: lookups ----
        static JObject Lookup(Store s, JToken q)
        {
            var form = G(q, "LookupForm");
            var input = S(form, "UserInputText");
            // Each Parm property holds "name:value"; "nToCityRowId: 12" becomes nToCityRowId →
            // "12". Values without exactly one colon are ignored.
            var parm = (form as JObject)?.Properties().Where(p => p.Name.StartsWith("Parm", StringComparison.OrdinalIgnoreCase))
                .Select(p => ((string)p.Value ?? "").Split(':')).Where(x => x.Length == 2).ToDictionary(x => x[0].Trim(), x => x[1].Trim());
            // ExcludeRowIds is a comma-separated list of codes left out of the hits.
            var exclude = (S(q, "ExcludeRowIds") ?? "").Split(',');
            JObject City(string id) => s.Find("Cities", "RowId", id);
            JObject Row(object code, object text, string branch, object city = null) => new JObject
            {
                ["Code"] = code?.ToString(), ["Text"] = text?.ToString(), ["City"] = city?.ToString(), ["BranchRowId"] = branch, ["BranchName"] = s.BranchName(branch)
            };
            // An unknown object name gives no rows; bus_cust is limited to the city in
            // nToCityRowId when that parm has a value.
            IEnumerable<JObject> rows = S(q, "LookupObjectName") switch
            {
                "vehicle_master" => s.Rows("Vehicles").Select(v => Row(v["RowId"], v["Text"], null)),
                "branch" => s.Rows("Branches").Select(b => Row(b["Id"], b["Name"], S(b, "Id"), S(City(S(b, "City")), "Text"))),
                "area" => s.Rows("Areas").Select(x => Row(x["RowId"], x["Text"], S(City(S(x, "City")), "Branch"), S(City(S(x, "City")), "Text"))),
                "city" => s.Rows("Cities").Select(x => Row(x["RowId"], x["Text"], S(x, "Branch"), x["Text"])),
                "district" => s.Rows("Districts").Select(x => Row(x["RowId"], x["Text"], S(x, "Branch"))),
                "bus_cust" => s.Rows("Parties")
                    .Where(p => parm == null || !parm.TryGetValue("nToCityRowId", out var c) || !Has(c) || S(p, "City") == c)
                    .Select(p => Row(p["RowId"], p["PartyName"], S(p, "Branch"), S(City(S(p, "City")), "Text"))),
                _ => Enumerable.Empty<JObject>()
            };
            // key drops spaces and % signs and only ranks the hits: those starting with it first,
            // then alphabetical, so with input "pu%" a hit "Pune" comes before "Anandpur".
            var key = (input ?? "").Trim().Trim('%');
            var hits = rows.Where(x => !exclude.Contains(S(x, "Code")) && Like(S(x, "Text"), input))
                .OrderBy(x => (S(x, "Text") ?? "").StartsWith(key, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(x => S(x, "Text")).ToList();
            // Pages are 10 rows, page at least 1; NoOfPages rounds up, so 23 hits give 3 pages,
            // and a page past the end gives empty LookupData.
            int size = 10, page = (int)Math.Max(1, L(q, "RequestedPageNo"));
            var data = hits.Skip((page - 1) * size).Take(size).ToList();
            return new JObject
            {
                ["LookupData"] = new JArray(data), ["ActualPageNo"] = page, ["PageSize"] = size, ["ReturnedRecords"] = data.Count,
                ["TotalRecords"] = hits.Count, ["NoOfPages"] = (hits.Count + size - 1) / size
            };
        }

        // ---- GetReportData: computed from the stored LRs and PODs; null for an unknown type ----
        public static IEnumerable<JObject> Report(Store s, string type, string branch, DateTime? from, DateTime? to, string lrId)
        {
            // An empty branch matches every branch.
            bool At(string code) => string.IsNullOrEmpty(branch) || code == branch;
            // Only LRs, never indents, newest CreationDate first by string order.
            var lrs = s.Rows("Lrs").Where(l => S(l, "Kind") == "LR" && Like(S(H(l), "LrId"), lrId)).OrderByDescending(l => S(H(l), "CreationDate"));
            JObject Row(JObject l, JObject pod = null)
            {
                var h = H(l);
                return new JObject
                {
                    ["Lr_id"] = h["LrId"], ["CreationDate"] = h["CreationDate"], ["Consignor"] = Text(h, "Consignor"), ["Consignee"] = Text(h, "Consignee"),
                    ["FromBranch"] = Text(h, "FromBranch"), ["ToBranch"] = Text(h, "ToBranch"), ["Quantity"] = S(h, "TotalQty"), ["Weight"] = S(h, "TotalWeight"),
                    ["Amount"] = S(h, "GrandTotal"), ["PayType"] = Text(h, "PaymentType"), ["DocStatus"] = StageText(l),
                    ["DeliveryDate"] = pod?["Delivery_date"], ["ReceiverName"] = pod?["Receiver"]
                };
            }
            switch (type)
            {
                case "BookingReport":
                    return lrs.Where(l => At(Code(H(l), "FromBranch")) && InRange(S(H(l), "CreationDate"), from, to)).Select(l => Row(l));
                case "DeliveryReport":
                    // Delivered PODs in the delivery-date range, each joined to its LR by LrRowid;
                    // the POD's branch counts, else the LR's destination.
                    return s.Rows("Pods").Where(p => S(p, "Status") == "Delivered" && InRange(S(p, "Delivery_date"), from, to))
                        .Select(p => (pod: p, lr: s.Lr(S(p, "LrRowid"))))
                        .Where(x => x.lr != null && Like(S(H(x.lr), "LrId"), lrId) && At(S(x.pod, "Branch") ?? Code(H(x.lr), "ToBranch")))
                        .OrderByDescending(x => S(x.pod, "Delivery_date")).Select(x => Row(x.lr, x.pod));
                case "DeliveryPendingReport":
                    // Open LRs for the destination branch.
                    return lrs.Where(l => Open(l) && At(Code(H(l), "ToBranch")) && InRange(S(H(l), "CreationDate"), from, to)).Select(l => Row(l));
                case "OutstandingReport":
                    // To Pay or TBB LRs touching the branch at either end; the due is GrandTotal
                    // less PaidAmount over all PODs of the LR, whatever their status. Example:
                    // 1500 with 499.5 paid gives Amount "1000.5"; fully paid LRs are left out.
                    return lrs.Where(l => (At(Code(H(l), "FromBranch")) || At(Code(H(l), "ToBranch"))) && Text(H(l), "PaymentType") is "To Pay" or "TBB"
                            && InRange(S(H(l), "CreationDate"), from, to))
                        .Select(l => (l, due: Num(H(l), "GrandTotal") - s.Rows("Pods").Where(p => S(p, "LrRowid") == S(H(l), "RowId")).Sum(p => Num(p, "PaidAmount"))))
                        .Where(x => x.due > 0).Select(x => { var row = Row(x.l); row["Amount"] = x.due.ToString("0.##"); return row; });
            }
            // GetReportData turns this into an error, the report route into an empty list.
            return null;
        }
    }
}
