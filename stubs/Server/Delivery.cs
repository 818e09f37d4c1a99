// Part of the stand-in for the company's backend: LRs pending delivery, POD pictures and POD entries.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    static class Delivery
    {
        public static void Map(WebApplication app, Store s, Api a)
        {
            // at the branch: arrived (LAR) or out with a tempo; for a driver: out on his tempo sheets
            a.W("GetDeliveryLrData", r =>
            {
                bool driver = r["Type"] == "DriverLogin";
                string mobile = r["Contactno"], branch = r["SelectedBranch"];
                var rows = s.Rows("Lrs").Where(l => Open(l) && S(l, "Stage") is "Arrived" or "OutForDelivery" && Like(S(H(l), "LrId"), r["LrId"])
                        && (driver ? S(l, "Stage") == "OutForDelivery" && !string.IsNullOrEmpty(mobile) && S(l, "Driver") == mobile
                                   : string.IsNullOrEmpty(branch) || S(l, "At") == branch))
                    .OrderByDescending(l => L(H(l), "RowId")).Select(l =>
                    {
                        var h = H(l);
                        return new JObject
                        {
                            ["PODRowId"] = h["RowId"], ["LrId"] = h["LrId"], ["CreationDate"] = h["CreationDate"], ["ReportingDate"] = l["ArrivedOn"] ?? h["CreationDate"],
                            ["Consignor"] = Text(h, "Consignor"), ["Consignee"] = Text(h, "Consignee"), ["CompanyRowid"] = Code(h, "CreatedForAccount"),
                            ["DelAt"] = Text(h, "DeliveryArea") ?? Text(h, "ToCity") ?? Text(h, "ToBranch"), ["PodStatus"] = StageText(l)
                        };
                    });
                return Page(rows, r.N("pageno"));
            });
            app.MapPost("API/PODImage", async (HttpContext c) =>
            {
                string lrid = c.Request.Query["Lrid"], client = c.Request.Query["ClientName"];
                var files = new List<(string, byte[])>();
                if (c.Request.HasFormContentType)
                    foreach (var f in (await c.Request.ReadFormAsync()).Files)
                    {
                        using var m = new MemoryStream();
                        await f.CopyToAsync(m);
                        files.Add(((f.FileName ?? f.Name).Trim('"'), m.ToArray()));
                    }
                JObject res;
                lock (s)
                {
                    if (s.Find("Clients", "ClientName", client) == null) res = Invalid("Unknown client " + client);
                    else if (s.LrByNo(lrid) == null) res = Invalid("No LR " + lrid);
                    else if (files.Count == 0) res = Invalid("No picture received");
                    else
                    {
                        Keep(s, lrid, files);
                        res = new JObject { ["IsValid"] = true, ["Message"] = files.Count + " picture(s) saved for " + lrid, ["PODRowid"] = 0 };
                    }
                }
                await Json(c, res);
            });
            // the POD picture(s) of an LR, as the Download page opens them: one picture as it is, several in a zip; 404 when none
            app.MapGet("API/PODImage", (HttpContext c) =>
            {
                string lrid = c.Request.Query["Lrid"], client = c.Request.Query["ClientName"];
                List<(string Name, byte[] Data)> files = null;
                lock (s)
                    if (s.Find("Clients", "ClientName", client) != null && s.Images.TryGetValue(lrid ?? "", out var kept)) files = kept.ToList();
                if (files == null || files.Count == 0) return Results.NotFound("No POD picture for LR " + lrid);
                if (files.Count == 1) return Results.File(files[0].Data, Mime(files[0].Name), Path.GetFileName(files[0].Name));
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                    for (int i = 0; i < files.Count; i++)
                        using (var e = archive.CreateEntry(i + 1 + "_" + Path.GetFileName(files[i].Name)).Open()) e.Write(files[i].Data);
                return Results.File(zip.ToArray(), "application/zip", lrid + "_POD.zip");
            });
            a.B("SaveDeliveryData", r => Pod(s, r.P));
            a.B("SaveLRDeliveryData", r =>
            {
                var lrid = S(s.Lr(r["LrHead_Rowid"]) is JObject lr ? H(lr) : null, "LrId") ?? r["Lrid"];
                if (G(r.P, "Images") is JArray imgs && imgs.Count > 0 && s.LrByNo(lrid) != null)
                    Keep(s, lrid, imgs.Select((x, i) => (lrid + "_" + (i + 1) + ".jpg", Convert.FromBase64String((string)x))).ToList());
                var res = Pod(s, r.P);
                return new JObject { ["Status"] = res["IsValid"], ["PODRowid"] = res["PODRowid"] ?? 0, ["Message"] = res["Message"] };
            });
        }

        static string Mime(string name) => name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg";

        static void Keep(Store s, string lrid, List<(string, byte[])> files)
        {
            if (!s.Images.TryGetValue(lrid, out var list)) s.Images[lrid] = list = new List<(string Name, byte[] Data)>();
            list.AddRange(files);
        }

        /// <summary>Creates the POD and closes (Delivered) or returns the LR, which then leaves the pending lists.</summary>
        public static JObject Pod(Store s, JToken p)
        {
            var lr = s.Lr(S(p, "LrHead_Rowid")) ?? s.LrByNo(S(p, "Lrid"));
            var status = S(p, "Status");
            if (lr == null || S(lr, "Kind") != "LR") return Invalid("No LR " + S(p, "Lrid"));
            if (!Open(lr)) return Invalid("LR " + S(H(lr), "LrId") + " is already " + S(lr, "Stage"));
            if (S(lr, "Stage") is not ("Arrived" or "OutForDelivery")) return Invalid("LR " + S(H(lr), "LrId") + " has not arrived for delivery (" + StageText(lr) + ")");
            if (status is not ("Delivered" or "Returned")) return Invalid("Status must be Delivered or Returned");
            var lrid = S(H(lr), "LrId");
            int pictures = s.Images.TryGetValue(lrid, out var list) ? list.Count : 0;
            if (status == "Delivered" && S(p, "IsPODCreated") == "1" && pictures == 0) return Invalid("Upload the POD picture first");
            var pod = new JObject
            {
                ["PODRowid"] = s.NextId("Pods", "PODRowid"), ["LrRowid"] = H(lr)["RowId"], ["Lrid"] = lrid, ["Status"] = status,
                ["Receiver"] = S(p, "Receiver"), ["Rec_Mobile_No"] = S(p, "Rec_Mobile_No"), ["PayType"] = S(p, "PayType"), ["PaidAmount"] = S(p, "PaidAmount"),
                ["Remark"] = S(p, "Remark"), ["Return_Reson"] = S(p, "Return_Reson"),
                ["Delivery_date"] = D(S(p, "Delivery_date")) is DateTime d ? Iso(d) : Iso(DateTime.Now), ["Entry_date"] = Iso(DateTime.Now),
                ["Branch"] = Has(S(p, "Branchid")) ? S(p, "Branchid") : S(lr, "At"), ["User"] = S(p, "Userid"), ["Pictures"] = pictures
            };
            s.T("Pods").Add(pod);
            lr["Stage"] = status;
            s.Event(lr, status == "Delivered" ? "Delivered to " + (S(p, "Receiver") ?? Text(H(lr), "Consignee")) : "Returned: " + S(p, "Return_Reson"),
                S(pod, "Branch"), S(pod, "User"), "POD " + pod["PODRowid"]);
            return new JObject { ["IsValid"] = true, ["Message"] = "POD " + pod["PODRowid"] + " saved", ["PODRowid"] = pod["PODRowid"] };
        }
    }
}
