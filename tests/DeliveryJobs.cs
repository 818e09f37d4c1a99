// J18-J22: delivery list, POD entry, delivery reports, dispatch scans, the customer's POD download.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test signs in through the fixture, drives the app with step strings passed to Do and
    /// checks the screen text Do returns. Some tests also call the server over HTTP, either to
    /// change data behind the app's back or to fetch a URL the app opened.
    /// </summary>
    public class DeliveryJobs : AppFixture
    {
        // the seed at PUNE (agent's branch): DM000106 (row 1, out with driver 9876500001) and DM000101 (row 2) are due;
        // DM000102 was delivered three days ago; DM000107 is booked for PUNE
        string Photo(string name, string text)
        {
            // The file's text is what later comes back from the server as the picture, so J19
            // reads "front" back from the POD image endpoint and J22 reads "one" and "two" out of
            // the zip.
            var path = Path.Combine(DataDir, name);
            File.WriteAllText(path, text);
            // The returned string is itself a step, passed to Do right after answering the photo
            // prompt, so the picker receives this path.
            return "photo " + path;
        }

        /// <summary>
        /// Blocks on the request so the facts stay plain void methods. It returns the response
        /// unchecked, so callers assert on StatusCode, headers or content themselves.
        /// </summary>
        static HttpResponseMessage Get(Uri uri) => new HttpClient().GetAsync(uri).GetAwaiter().GetResult();

        [Fact]
        public void J18_delivery_list_searches_and_scans_an_LR()
        {
            SignIn("agent", "agent123");
            var list = Do("tap DeliveryEntry");
            // Rows print as a number plus a four-space indent and come in seed order, so row 1
            // must be DM000106 and row 2 DM000101.
            Assert.Contains("list LRList (2 rows)\n    1.  GC No. DM000106", list);
            Assert.Contains("toolbar [Count :2]", list);
            // Scanning only fills SearchText. The list stays at two rows until LRSearch is tapped,
            // and cancel then brings both rows back.
            Do("tap LRScan");
            Assert.Contains("[ZXingScannerPage]", Phone.Screen());
            Assert.Contains("SearchText: \"DM000101\"", Do("scan DM000101"));
            list = Do("tap LRSearch");
            Assert.Contains("list LRList (1 rows)\n    1.  GC No. DM000101", list);
            // The toolbar counter follows the filtered rows, dropping from 2 to 1, rather than
            // keeping the branch total.
            Assert.Contains("toolbar [Count :1]", list);
            Assert.Contains("list LRList (2 rows)", Do("tap cancel"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J18_scanner_reading_the_LR_twice_closes_only_itself()
        {
            SignIn("agent", "agent123");
            Do("tap DeliveryEntry", "tap LRScan");
            // The scanner may read the same code twice. The test expects that to pop only the
            // scanner, landing on DeliveryPage with the code in the search box, not a page further
            // back.
            var page = ScanTwice("DM000101");
            Assert.Contains("[DeliveryPage]", page);
            Assert.Contains("SearchText: \"DM000101\"", page);
            Assert.Contains("list LRList (1 rows)\n    1.  GC No. DM000101", Do("tap LRSearch"));
        }

        [Fact]
        public void J18_search_finds_only_the_branch_s_LRs_and_a_driver_sees_his_own()
        {
            SignIn("agent", "agent123");
            // DM000103 is not among the LRs due at the agent's branch, so the search gives the
            // status line, zero rows and a zero counter together.
            var list = Do("tap DeliveryEntry", "type SearchText DM000103", "tap LRSearch");
            Assert.Contains("status: No data found!!", list);
            Assert.Contains("list LRList (0 rows)", list);
            Assert.Contains("toolbar [Count :0]", list);

            // Logs out and signs in again as the driver by mobile number. His list holds only
            // DM000106, the LR out with him, not the branch's second due LR.
            Do("back", "tap Menu", "menu Logout", "tap DriverLogin", "type txtdriverMobile 9876500001", "tap btnloginin");
            list = Do("tap DriverDeliveryEntry");
            Assert.Contains("list LRList (1 rows)\n    1.  GC No. DM000106", list);
            // his last LR delivered: the list empties
            Do("item LRList 1", "tap RadioButton#1", "tap Photo", "answer Take Photo", Photo("d.jpg", "pod"), "tap Save");
            // Answering the success alert returns to the list, which reloads with no rows and a
            // zero counter and shows the empty message.
            list = Do("answer Ok");
            Assert.Contains("list LRList (0 rows)", list);
            Assert.Contains("toolbar [Count :0]", list);
            Assert.Contains("No Data Found!!", list);
        }

        [Fact]
        public void J19_delivered_POD_with_photos_is_saved_and_leaves_the_list()
        {
            SignIn("agent", "agent123");
            // Row 2 is DM000101. The amount entry stays hidden until a Cash pay type is picked.
            var pod = Do("tap DeliveryEntry", "item LRList 2");
            Assert.Contains("[DeliveryDetailPage]", pod);
            Assert.Contains("GCNo: DM000101", pod);
            Assert.DoesNotContain("Entry Amount", pod);
            Do("tap RadioButton#1", "type ReceiverName Suresh Patil", "type MobileNo 9822011111", "type Remark Sealed");
            Assert.Contains("Entry Amount", Do("pick PayType Cash"));
            // The amount 1500 and the photo whose text is "front" go with the delivered POD.
            Do("type Amount 1500", "tap Photo", "answer Take Photo", Photo("a.jpg", "front"));
            var saved = Do("tap Save");
            Assert.Contains("POD Id: 2 Data Saved Successfully!!", saved);
            var list = Do("answer Ok");
            // The delivered LR leaves the list, leaving DM000106 alone with the counter at 1.
            Assert.Contains("list LRList (1 rows)\n    1.  GC No. DM000106", list);
            Assert.Contains("toolbar [Count :1]", list);
            // the picture went to the POD server under the LR
            var pic = Get(new Uri(ServerUrl + "API/PODImage?Lrid=DM000101&ClientName=Demo%20Roadways"));
            Assert.Equal("front", pic.Content.ReadAsStringAsync().Result);
            Assert.Equal("image/jpeg", pic.Content.Headers.ContentType.MediaType);
            // receiver and delivery date reach the delivery report
            var report = Do("back", "tap Reports", "tap Deliveryreport");
            // Booking date nine days back and delivery date today, both as dd/MM/yy. The spacing
            // and dashes must match the report row exactly.
            Assert.Contains("Doc No. DM000101 | Date - " + DateTime.Today.AddDays(-9).ToString("dd/MM/yy") + " | Del.Date -"
                + DateTime.Today.ToString("dd/MM/yy") + " |  Receiver -Suresh Patil", report);
        }

        [Fact]
        public void J19_POD_checks_date_photo_and_reason_and_records_a_return()
        {
            SignIn("agent", "agent123");
            Do("tap DeliveryEntry", "item LRList 2");
            // Saving before choosing delivered or returned raises no alert at all.
            Assert.DoesNotContain("! alert", Do("tap Save"));
            Do("tap RadioButton#1");
            // Choosing delivered without a photo is refused first.
            Assert.Contains("Please Upload Image!!", Do("tap Save"));
            // Dates are typed as yyyy-MM-dd. A delivery date of tomorrow is refused.
            Do("answer Ok", "date ReportingDate " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Contains("Please select proper delivery date!!", Do("tap Save"));
            // Switching the pay type away from Cash hides the amount. Coming back to Cash shows it
            // empty, so the 700 typed earlier does not survive the switch.
            var form = Do("answer Ok", "pick PayType Cash", "type Amount 700", "pick PayType UPI");
            Assert.DoesNotContain("Entry Amount", form);
            Assert.Contains("Entry Amount: \"\"", Do("pick PayType Cash"));

            // changing the choice to Returned: the reason is required, then the LR is returned with it
            Do("tap RadioButton#2");
            // Returned needs a reason before anything is saved.
            Assert.Contains("Please Select Return Reason!!", Do("tap Save"));
            Do("answer Ok", "pick Reasons Refused by consignee", "type Remarks Shop closed");
            Assert.Contains("Data Saved", Do("tap Save"));
            // The returned LR leaves the delivery list just as a delivered one does.
            Assert.DoesNotContain("DM000101", Do("answer Ok"));
            // Tracking shows the return with its reason, and no Delivered stage is recorded.
            var track = Do("back", "tap TrackLr", "type SearchText DM000101", "tap Track");
            Assert.Contains("Returned: Refused by consignee", track);
            Assert.DoesNotContain("Delivered", track);
        }

        [Fact]
        public void J19_POD_the_server_refuses_is_not_shown_as_saved()
        {
            SignIn("agent", "agent123");
            // The photo is attached before the server changes, so only the server can refuse this
            // save.
            Do("tap DeliveryEntry", "item LRList 2", "tap RadioButton#1", "tap Photo", "answer Take Photo", Photo("a.jpg", "front"));
            // meanwhile DM000101 is returned from another phone
            var pod = new JObject { ["Lrid"] = "DM000101", ["Status"] = "Returned", ["IsPODCreated"] = "0", ["Return_Reson"] = "Refused by consignee", ["ClientCode"] = "DEMO" };
            new HttpClient().PostAsync(ServerUrl + "api/App/SaveDeliveryData", new StringContent(pod.ToString(), System.Text.Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
            // The app shows two alerts, "Failed to save!" and then "Failed to Save". After both it
            // stays on the detail page instead of returning to the list.
            Assert.Contains("Failed to save!", Do("tap Save"));
            var page = Do("answer Okay");
            Assert.DoesNotContain("Data Saved Successfully", page);
            Assert.Contains("! alert: Message - Failed to Save", page);
            Assert.Contains("[DeliveryDetailPage]", Do("answer Ok"));
        }

        [Fact]
        public void J20_delivery_reports_list_link_a_PDF_and_open_tracking()
        {
            SignIn("agent", "agent123");
            var report = Do("tap Reports", "tap Deliveryreport");
            Assert.Contains("== Delivery Report [DeliveryReport]", report);
            // Only DM000102 has been delivered at this branch.
            Assert.Contains("list DeliveryReportList (1 rows)\n    1.  Doc No. DM000102", report);
            Assert.Contains("Receiver -R. Joshi", report);
            report = Do("back", "tap Deliverypendingreport");
            Assert.Contains("== Delivery Pending Report [DeliveryReport]", report);
            // Pending holds the two due LRs plus DM000107, which is booked for PUNE but not yet
            // out for delivery.
            Assert.Contains("list DeliveryReportList (3 rows)", report);
            Assert.Contains("toolbar [Count :3]", report);
            // Row 2 opens tracking with that row's LR already in the search box.
            Assert.Contains("[TrackingPage]", Do("item DeliveryReportList 2"));
            Assert.Contains("SearchText: \"DM000101\"", Phone.Screen());
            var after = Do("back", "tap downloaddoc");
            var from = DateTime.Today.AddMonths(-1).ToString("dd/MM/yyyy");
            // The PDF link spans one month back to today, in dd/MM/yyyy. Branch=2 is PUNE, the
            // code FinanceNoLrs also gives PUNE.
            Assert.Contains("opened: " + ServerUrl + "api/Reports/DeliveryPendingReport?FromDate=" + from + "&ToDate=" + DateTime.Today.ToString("dd/MM/yyyy"), after);
            Assert.Contains("PDF downloaded sucessfully!", after);
            Assert.Contains("&Branch=2", after);
            // Fetches the last URL the app opened, to show the server answers it.
            Assert.Equal(HttpStatusCode.OK, Get(Device.OpenedUris.Last()).StatusCode);
        }

        [Fact]
        public void J20_report_list_follows_search_clear_filter_and_refresh()
        {
            SignIn("agent", "agent123");
            // A partial number such as "106" matches DM000106.
            var r = Do("tap Reports", "tap Deliverypendingreport", "type SearchText 106", "tap lrSearch");
            Assert.Contains("list DeliveryReportList (1 rows)\n    1.  Doc No. DM000106", r);
            // Pull-to-refresh drops the search and reloads all three rows.
            Assert.Contains("list DeliveryReportList (3 rows)", Do("refresh DeliveryReportList"));
            Do("tap lrSearch");
            Assert.Contains("list DeliveryReportList (3 rows)", Do("tap cancel"));
            // booked two days ago or later: only DM000107
            r = Do("date txtFromDate " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), "tap Filter");
            Assert.Contains("list DeliveryReportList (1 rows)\n    1.  Doc No. DM000107", r);
            Assert.Contains("toolbar [Count :1]", r);
            // A to date three days back falls before the from date set above. The range is empty,
            // so rows and counter both go to zero.
            r = Do("date txtToDate " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), "tap Filter");
            Assert.Contains("list DeliveryReportList (0 rows)", r);
            Assert.Contains("toolbar [Count :0]", r);
        }

        [Fact]
        public void J20_report_empties_on_an_empty_reload_and_a_failed_search_lifts_the_overlay()
        {
            SignIn("agent", "agent123");
            Do("tap Reports", "tap Deliverypendingreport");
            // Sets an inverted range, then reloads by pull instead of Filter. The alert must
            // appear, and once answered the list and counter must be empty rather than keep the
            // old rows.
            var r = Do("date txtFromDate " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), "date txtToDate " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), "refresh DeliveryReportList");
            Assert.Contains("No Data Found!!", r);
            r = Do("answer OK");
            Assert.Contains("list DeliveryReportList (0 rows)", r);
            Assert.Contains("toolbar [Count :0]", r);
            Offline();
            // With the server gone the search fails. After its alert is answered, the busy overlay
            // must no longer be on screen.
            Assert.DoesNotContain("(overlay:", Do("type SearchText 106", "tap lrSearch", "answer Ok"));
        }

        [Fact]
        public void J21_dispatch_looks_up_vehicle_and_branch_and_keeps_a_removed_scan_out()
        {
            SignIn("agent", "agent123");
            var page = Do("tap Dispatch", "type VehicleNo MH1");
            // Suggestions are vehicles starting with the typed text, in order, and picking the
            // second fills MH15EF9012.
            Assert.Contains("suggestions: 1. MH12CD5678  2. MH15EF9012", page);
            Assert.Contains("VehicleNo: \"MH15EF9012\"", Do("suggest VehicleNo 2"));
            Assert.Contains("ToBranch: \"NASHIK\"", Do("type ToBranch NAS", "suggest ToBranch 1"));
            page = Do("scan DM000103", "scan DM000104", "scan DM000105");
            // The result line names only the latest scan.
            Assert.Contains("scanResultText: Scanned LrId : DM000105", page);
            Assert.Contains("list ScanLrList (3 rows)", page);
            // MenuItem#2 removes the second row, DM000104, and the remaining rows renumber.
            Assert.Contains("list ScanLrList (2 rows)\n    1.  LrId: DM000103\n    2.  LrId: DM000105\n", Do("tap MenuItem#2"));
            // A new scan appends DM000107, and the removed DM000104 does not come back with it.
            Assert.Contains("list ScanLrList (3 rows)\n    1.  LrId: DM000103\n    2.  LrId: DM000105\n    3.  LrId: DM000107\n", Do("scan DM000107"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J22_customer_downloads_the_POD_pictures_of_an_LR()
        {
            SignIn("agent", "agent123");
            // Two pictures, the second from the gallery, are saved on one delivered POD before
            // logging out for the customer.
            Do("tap DeliveryEntry", "item LRList 2", "tap RadioButton#1", "tap Photo", "answer Take Photo", Photo("1.jpg", "one"),
                "tap Photo 2", "answer Choose from Gallary", Photo("2.jpg", "two"), "tap Save", "answer Ok", "tap Menu", "menu Logout");
            Assert.Contains("Tile Download", Do("type txtUsername customer", "type txtPassword cust123", "tap btnsignin", "tap BtnContinue"));
            // Downloading with an empty LR number is refused before any URL is opened.
            Assert.Contains("Please enter LR No", Do("tap Download", "tap BtnDownload"));
            var page = Do("answer Okay", "type txtLrNo DM000101", "tap BtnDownload");
            // The app opens the URL with a raw space. Uri escapes it when Get sends it, matching
            // the escaped form used in J19.
            Assert.Contains("opened: " + ServerUrl + "API/PODImage?Lrid=DM000101&ClientName=Demo Roadways", page);
            var got = Get(Device.OpenedUris.Last());
            Assert.Equal("application/zip", got.Content.Headers.ContentType.MediaType);
            // The zip holds one entry per picture, in the order they were taken, and each entry's
            // text is the photo file's text.
            using (var zip = new ZipArchive(got.Content.ReadAsStreamAsync().Result))
                Assert.Equal(new[] { "one", "two" }, zip.Entries.Select(e => new StreamReader(e.Open()).ReadToEnd()));
            // delivered without pictures, or never delivered: nothing to download
            Do("type txtLrNo DM000102", "tap BtnDownload");
            // The app still opens the URL; the server answers 404.
            Assert.Equal(HttpStatusCode.NotFound, Get(Device.OpenedUris.Last()).StatusCode);
        }
    }

    /// <summary>
    /// Runs against a seed with twelve extra LRs at PUNE, enough to need a second page of ten.
    /// </summary>
    public class DeliveryPaging : AppFixture
    {
        // twelve more LRs arrived at PUNE, booked 20..9 days ago
        protected override void EditSeed(JObject seed)
        {
            var lrs = (JArray)seed["Lrs"];
            // DM000101 is the template, so every copy matches it in all fields except the two set
            // below.
            var model = lrs.First(l => (string)l["lrHead"]["LrId"] == "DM000101");
            for (int i = 0; i < 12; i++)
            {
                // DeepClone keeps edits off the template, which stays in the list.
                var lr = model.DeepClone();
                lr["lrHead"]["RowId"] = 2000 + i;
                // LrIds run from DM000900 (i = 0) to DM000911 (i = 11), each padded to six digits.
                // RowIds run from 2000 to 2011.
                lr["lrHead"]["LrId"] = "DM" + (900 + i).ToString("000000");
                lrs.Add(lr);
            }
        }

        [Fact]
        public void J18_delivery_list_pages_by_ten_and_refreshes()
        {
            SignIn("agent", "agent123");
            var list = Do("tap DeliveryEntry");
            // The first page of ten starts with DM000911, the last one added. The counter shows
            // the total of 14 (12 copies plus 2 due), not the page size.
            Assert.Contains("list LRList (10 rows)\n    1.  GC No. DM000911", list);
            Assert.Contains("toolbar [Count :14]", list);
            list = Do("scroll LRList");
            // Scrolling loads the remaining four, ending with DM000101. A second scroll adds
            // nothing, and a refresh goes back to the first page of ten.
            Assert.Contains("list LRList (14 rows)", list);
            Assert.Contains("14.  GC No. DM000101", list);
            Assert.Contains("list LRList (14 rows)", Do("scroll LRList"));
            Assert.Contains("list LRList (10 rows)", Do("refresh LRList"));
        }

        [Fact]
        public void J20_next_report_page_stops_quietly_when_the_server_is_gone()
        {
            SignIn("agent", "agent123");
            Assert.Contains("list DeliveryReportList (10 rows)", Do("tap Reports", "tap Deliverypendingreport"));
            Offline();
            // The failed next-page load ends with one alert. The ten rows already shown stay, and
            // no error line is rendered.
            var list = Do("scroll DeliveryReportList", "answer Ok");
            Assert.Contains("list DeliveryReportList (10 rows)", list);
            Assert.DoesNotContain("  !! ", list);
        }
    }
}
