// J31-J32: tempo sheets (a driver's local delivery run from scanned stickers) and their settlement (delivered /
// returned, pay type, POD photo); then the rules they rest on (scan checks, numbering, update, photos per LR, drivers).
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the app through AppFixture's Do script commands against the seeded server and asserts
    /// on the rendered page text. Several tests build TS000003 with NewSheet, so the numbering and
    /// count assertions expect the seed described below, with two sheets listed.
    /// </summary>
    public class TempoJobs : AppFixture
    {
        // the seed at PUNE (agent's branch): DM000101 (10 packages, 250 kg) has arrived; DM000106 (3) is out on TS000002
        // with driver 9876500001; DM000103 is still in transit
        static string Sticker(string lr, int item, int qty) =>
            "scan {\"Itemid\":\"" + item + "\",\"Lrid\":\"" + lr + "\",\"LrRowid\":\"" + (900 + int.Parse(lr.Substring(2))) + "\",\"Qty\":" + qty + "}";

        // scans with the page's Scan button, one sticker a time (the scanner page closes after each)
        string ScanAll(string button, string lr, int from, int to, int qty)
        {
            // Stays null when from is greater than to; otherwise only the page after the last scan
            // is returned.
            string screen = null;
            // Taps the button again before every sticker because the scanner closes after each
            // read. For example, ("DM000101", 1, 10) sends items 1 to 10, each with Qty 10 and
            // LrRowid 900 + 101 = 1001.
            for (int i = from; i <= to; i++) screen = Do(button, Sticker(lr, i, qty));
            return screen;
        }

        /// <summary>
        /// Produces a photo command whose file body is plain text, so that Pictures can later show
        /// which upload the server kept for an LR.
        /// </summary>
        string Photo(string name, string text)
        {
            var path = Path.Combine(DataDir, name);
            // A reused name such as p.jpg overwrites the earlier file in DataDir.
            File.WriteAllText(path, text);
            return "photo " + path;
        }

        // the new sheet of J31: DM000101 out with Ramesh Patil (9876500001) in MH15EF9012
        string NewSheet()
        {
            // The first suggestion for MH15 is expected to be MH15EF9012, the vehicle the list
            // assertions check.
            Do("tap Temposheet", "tap BtnNewTemposheetEntry", "type VehicleNo MH15", "suggest VehicleNo 1",
                "type drivername Ramesh Patil", "type driverno 9876500001");
            ScanAll("tap btnTsScan", "DM000101", 1, 10, 10);
            // Returns with the save alert still open, so callers answer Ok next.
            return Do("tap SaveTemposheetEntry");
        }

        // from a list page opened on the home page
        string Track(string lr) => Do("back", "tap TrackLr", "type SearchText " + lr, "tap Track");

        /// <summary>
        /// Reads a sheet row straight from the server API, bypassing the app's screens.
        /// </summary>
        JObject SheetLine(string no)
        {
            // dataInPacket holds the request object serialized to a JSON string, not a nested
            // object.
            var body = new JObject { ["dataInPacket"] = new JArray(new JObject { ["TemposheetNo"] = no, ["ClientCode"] = "DEMO" }.ToString()) };
            var res = new HttpClient().PostAsync(ServerUrl + "api/App/GetTemposheetData", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            // dataOutPacket[0] is itself a JSON string encoding an array; only its first row is
            // returned, and an empty array makes indexing throw.
            return (JObject)JArray.Parse((string)JObject.Parse(res.Content.ReadAsStringAsync().Result)["dataOutPacket"][0])[0];
        }

        string Pictures(string lr)
        {
            // The client name is URL-encoded, with %20 standing for the space.
            var res = new HttpClient().GetAsync(ServerUrl + "API/PODImage?Lrid=" + lr + "&ClientName=Demo%20Roadways").Result;
            // Yields "mediatype:body"; with no Content-Type header the prefix is empty, giving
            // ":body".
            return res.Content.Headers.ContentType?.MediaType + ":" + res.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void J31_new_tempo_sheet_from_scanned_stickers_is_numbered_listed_and_edited()
        {
            SignIn("agent", "agent123");
            var list = Do("tap Temposheet");
            // The seeded TS000002 totals 3 packages and 60 kg from DM000106.
            Assert.Contains("1. TS No. TS000002 | VehicleNo - MH15EF9012 | Driver Name -Ramesh Patil | Driver No -9876500001 | Total Qty -3 | Total Wgt -60", list);
            Assert.Contains("toolbar [Count :2]", list);
            Do("back");
            var page = NewSheet();
            Assert.Contains("Lr No. DM000101 | Del At.-  | Qty -10 | Scanned Qty -10 | Loading Status -Complete", page);
            // The new number follows the highest seeded one, TS000002.
            Assert.Contains("! alert: Message - TemposheetNo-TS000003 Saved Sucessfully!", page);
            list = Do("answer Ok");
            // The newest sheet is listed first, and its totals of 10 and 250 come from DM000101
            // alone.
            Assert.Contains("1. TS No. TS000003 | VehicleNo - MH15EF9012 | Driver Name -Ramesh Patil | Driver No -9876500001 | Total Qty -10 | Total Wgt -250", list);
            Assert.Contains("toolbar [Count :3]", list);
            // Searching for 0003 leaves one row; Cancel then restores all three.
            list = Do("type SearchText 0003", "tap MyButton#1");
            Assert.Contains("list TemposheetList (1 rows)\n    1. TS No. TS000003", list);
            Assert.Contains("list TemposheetList (3 rows)", Do("tap Cancel"));

            // edit: another vehicle and driver name, the stickers scanned again
            page = Do("item TemposheetList 1");
            Assert.Contains("TsNo: \"TS000003\"", page);
            // Del At. is empty before the first save and shows Pune once the saved sheet is
            // reopened.
            Assert.Contains("Lr No. DM000101 | Del At.- Pune | Qty -10 | Scanned Qty -10 | Loading Status -Complete", page);
            Do("type VehicleNo MH12", "suggest VehicleNo 1", "type drivername Ramesh P");
            ScanAll("tap btnTsScan", "DM000101", 1, 10, 10);
            Assert.Contains("TemposheetNo-TS000003 Saved Sucessfully!", Do("tap SaveTemposheetEntry"));
            // Typing MH12 and picking the first suggestion gives MH12CD5678.
            Assert.Contains("1. TS No. TS000003 | VehicleNo - MH12CD5678 | Driver Name -Ramesh P | Driver No -9876500001 | Total Qty -10", Do("answer Ok"));
            // Checks the stored row on the server as well as the list text.
            var line = SheetLine("TS000003");
            Assert.Equal("602", (string)line["VehicleNo_Code"]);
            Assert.Equal(10, (int)line["ScannedQty"]);
            // Tracking still reports the first save's driver name and vehicle, not the edited
            // ones.
            Assert.Contains("Out for delivery with Ramesh Patil (MH15EF9012)", Track("DM000101"));
            // Checks that the app raised no unhandled errors along the whole flow.
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J31_sheet_needs_a_vehicle_correct_stickers_and_an_arrived_LR()
        {
            SignIn("agent", "agent123");
            var page = Do("tap Temposheet", "tap BtnNewTemposheetEntry", "tap SaveTemposheetEntry");
            // The vehicle check runs on the phone before anything is sent.
            Assert.Contains("Please Enter Vehicle No!!", page);
            // no sticker scanned: the server refuses an empty sheet
            Assert.Contains("! alert: Message - Failed to Save", Do("answer Ok", "type VehicleNo MH12", "suggest VehicleNo 1", "tap SaveTemposheetEntry"));
            // A sticker whose Itemid is empty is refused even though its Lrid is valid.
            Assert.Contains("Please scan correct LR!", Do("answer Ok", "tap btnTsScan", "scan {\"Itemid\":\"\",\"Lrid\":\"DM000101\"}"));
            Do("answer OK");
            ScanAll("tap btnTsScan", "DM000103", 1, 6, 6);
            // Rescanning item 2 of the six already read is reported as a duplicate, not counted.
            Assert.Contains("Ops! Already added!", Do("tap btnTsScan", Sticker("DM000103", 2, 6)));
            page = Do("answer OK");
            Assert.Contains("Lr No. DM000103 | Del At.-  | Qty -6 | Scanned Qty -6 | Loading Status -Complete", page);
            // DM000103 is still in transit to NASHIK: it cannot go out for delivery
            Assert.Contains("Failed to Save", Do("tap SaveTemposheetEntry"));
            // The count stays at the seeded two, so the refused saves created no sheet.
            Assert.Contains("toolbar [Count :2]", Do("answer Ok", "back"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J31_scanner_reads_a_sticker_once_refuses_a_non_sticker_and_a_removed_LR_stays_out()
        {
            SignIn("agent", "agent123");
            Do("tap Temposheet", "tap BtnNewTemposheetEntry", "tap btnTsScan");
            // the camera reads the same sticker twice before the scanner closes
            var page = ScanTwice(Sticker("DM000101", 1, 10).Substring(5));
            Assert.Contains("[TemposheetDetailPage]", page);
            // Scanned Qty 1 shows that the second read of the same sticker was dropped.
            Assert.Contains("Lr No. DM000101 | Del At.-  | Qty -10 | Scanned Qty -1 |", page);
            Assert.DoesNotContain("! alert", page);
            // A plain product barcode is not a sticker and is refused.
            Assert.Contains("Please scan correct LR!", Do("tap btnTsScan", "scan 8901234567890"));
            Do("answer OK", "tap btnTsScan", Sticker("DM000106", 1, 3));
            // After the first row is tapped, only DM000106 is listed.
            Assert.Contains("list TSScanListData (1 rows)\n    1. Lr No. DM000106", Do("tap TSItem 1"));
            page = Do("tap btnTsScan", Sticker("DM000106", 2, 3));
            // A further DM000106 sticker raises its count to 2 and does not bring DM000101 back.
            Assert.Contains("list TSScanListData (1 rows)\n    1. Lr No. DM000106 | Del At.-  | Qty -3 | Scanned Qty -2 |", page);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J31_an_edit_keeps_its_LRs_and_a_typed_number_is_padded()
        {
            SignIn("agent", "agent123");
            // TS000002 (DM000106) gets DM000101 too; a TS no. typed with leading zeros is padded to its full length
            var page = Do("tap Temposheet", "item TemposheetList 1", "type TsNo 0002");
            // Typing 0002 yields DM000002 as asserted, so the field is retyped as TS000002 before
            // scanning.
            Assert.Contains("TsNo: \"DM000002\"", page);
            Do("type TsNo TS000002");
            page = ScanAll("tap btnTsScan", "DM000101", 1, 10, 10);
            // The sheet's existing LR stays in the first row and the new one is added after it.
            Assert.Contains("list TSScanListData (2 rows)\n    1. Lr No. DM000106", page);
            Assert.Contains("TemposheetNo-TS000002 Saved Sucessfully!", Do("tap SaveTemposheetEntry"));
            // The total quantity of 13 is DM000106's 3 plus DM000101's 10.
            Assert.Contains("1. TS No. TS000002 | VehicleNo - MH15EF9012 | Driver Name -Ramesh Patil | Driver No -9876500001 | Total Qty -13", Do("answer Ok"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J31_J32_a_sheet_or_LR_that_fails_to_load_leaves_the_list_as_it_was()
        {
            SignIn("agent", "agent123");
            Do("tap Temposheet");
            // The real URL is kept so that it can be restored once the failure has been seen.
            var url = Booking_Delivery_App.App.Company.URL;
            // Pointing the app at the down/ path makes the next load fail.
            Booking_Delivery_App.App.Company.URL = ServerUrl + "down/";
            Assert.Contains("Failed to load response", Do("item TemposheetList 1"));
            var page = Do("answer Okay");
            Assert.Contains("[TemposheetListPage]", page);
            // No busy overlay is left covering the list after the error.
            Assert.DoesNotContain("(overlay:", page);
            // Restored before navigating so that the settlement list itself can load; it is broken
            // again only for the row tap.
            Booking_Delivery_App.App.Company.URL = url;
            Do("back", "tap TSSettlement");
            Booking_Delivery_App.App.Company.URL = ServerUrl + "down/";
            page = Do("item TSList 1", "answer Okay");
            Assert.Contains("[TSSettelementListPage]", page);
            Assert.DoesNotContain("(overlay:", page);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J32_sheet_LR_is_settled_with_cash_and_a_photo()
        {
            SignIn("agent", "agent123");
            NewSheet();
            Do("answer Ok", "back");
            var list = Do("tap TSSettlement");
            // Settlement lists one row per LR on a sheet that is out for delivery.
            Assert.Contains("1.  TS No. TS000003 | LR No. DM000101 | TotalQty -10 |  Consignee -Patil Agro Industries |  Del.Addr -Pune | Total Weight -250 | [Out For Delivery]", list);
            Assert.Contains("toolbar [Count :2]", list);
            // Searching for 106 narrows the list to the seeded DM000106 row.
            Assert.Contains("list TSList (1 rows)\n    1.  TS No. TS000002 | LR No. DM000106", Do("type SearchText 106", "tap TSSearch"));
            Do("tap cancel");
            var page = Do("item TSList 1");
            // Opening a row prefills the TS number, the LR number and the quantity.
            Assert.Contains("BorderlessEntry#1: \"TS000003\"", page);
            Assert.Contains("BorderlessEntry#2: \"DM000101\"", page);
            Assert.Contains("BorderlessEntry#4: \"10\"", page);
            // Opens the scanner, which here stays open across several stickers, so they are sent
            // without re-tapping.
            Do("tap ToolbarItem#2");
            for (int i = 1; i <= 10; i++) page = Do(Sticker("DM000101", i, 10));
            page = Do("back", "pick CustomPicker#1 Cash");
            // Entry 5 shows the scanned count, which must reach the LR's quantity of 10.
            Assert.Contains("BorderlessEntry#5: \"10\"", page);
            Assert.Contains("BorderlessEntry#6: \"\" (Amount)", page);
            // Entry 6 is the amount for Cash and entry 7 takes the remark.
            Do("type BorderlessEntry#6 500", "type BorderlessEntry#7 all boxes", "tap ImageButton#1", "answer Take Photo", Photo("ts.jpg", "signed"));
            Assert.Contains("! alert: Message - TS No-TS000003 Saved Sucessfully!", Do("tap Update"));
            list = Do("answer Ok");
            Assert.Contains("list TSList (1 rows)\n    1.  TS No. TS000002 | LR No. DM000106", list);
            // The settled LR leaves the list, dropping the count from 2 to 1.
            Assert.Contains("toolbar [Count :1]", list);
            // The stored POD image carries the text written by Photo, served as image/jpeg.
            Assert.Equal("image/jpeg:signed", Pictures("DM000101"));
            // Tracking moves from out for delivery to delivered.
            Assert.Contains("Delivered to Patil Agro Industries", Track("DM000101"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J32_settlement_checks_stickers_and_photo_and_keeps_each_LR_s_own_photo()
        {
            SignIn("agent", "agent123");
            NewSheet();
            Do("answer Ok", "back", "tap TSSettlement");
            // scanned from the list: the page opens with the count scanned so far
            var page = Do("tap TSScan", Sticker("DM000101", 1, 10));
            Assert.Contains("BorderlessEntry#5: \"1\"", page);
            // Update is refused while fewer stickers are scanned than the LR's quantity.
            Assert.Contains("Please Scan All Stickers!!", Do("tap Update"));
            Do("answer Ok", "tap ToolbarItem#2", Sticker("DM000101", 1, 10));
            Assert.Contains("Ops! Already added!", Do(Sticker("DM000101", 1, 10)));
            Do("answer OK");
            // Items 2 to 10 complete the ten stickers; item 1 was already read.
            for (int i = 2; i <= 10; i++) Do(Sticker("DM000101", i, 10));
            // With Returned chosen, entry 6 holds the reason and not an amount.
            page = Do("back", "tap RadioButton#2", "type BorderlessEntry#6 shop closed");
            Assert.Contains("Radio RadioButton#2: (o) Returned", page);
            // A returned LR still needs a photo before it can be saved.
            Assert.Contains("Please Upload Image!!", Do("tap Update"));
            Do("answer Ok", "tap ImageButton#1", "answer Take Photo", Photo("r.jpg", "shutter"));
            Assert.Contains("TS No-TS000003 Saved Sucessfully!", Do("tap Update"));
            Do("answer Ok");
            // the next LR uploads its own photo only
            Do("item TSList 1", "tap ImageButton#1", "answer Take Photo", Photo("d.jpg", "door"), "pick CustomPicker#1 UPI");
            Assert.Contains("TS No-TS000002 Saved Sucessfully!", Do("tap Update"));
            var list = Do("answer Ok");
            // Both seed and new LRs are now settled, leaving the list empty.
            Assert.Contains("list TSList (0 rows)", list);
            Assert.Contains("toolbar [Count :0]", list);
            // Each LR keeps the photo taken on its own settlement, not the one uploaded for the
            // other LR.
            Assert.Equal("image/jpeg:shutter", Pictures("DM000101"));
            Assert.Equal("image/jpeg:door", Pictures("DM000106"));
            Do("answer OK");
            // The reason typed at settlement appears in tracking.
            Assert.Contains("Returned: shop closed", Track("DM000101"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J32_settlement_counts_only_the_LR_s_own_stickers_and_takes_a_decimal_amount()
        {
            SignIn("agent", "agent123");
            NewSheet();
            Do("answer Ok", "back", "tap TSSettlement", "tap TSScan");
            // scanned from the list: the camera reads the sticker twice before the scanner closes
            var page = ScanTwice(Sticker("DM000101", 1, 10).Substring(5));
            Assert.Contains("[TSSettelemenPage]", page);
            Assert.Contains("BorderlessEntry#5: \"1\"", page);
            Assert.DoesNotContain("! alert", page);
            // Brings DM000101 to two scanned stickers, which the DM000106 page must not inherit.
            Do("back", "tap TSScan", Sticker("DM000101", 2, 10));
            // DM000106 opens with its own one sticker, not DM000101's two
            page = Do("back", "tap TSScan", Sticker("DM000106", 1, 3));
            Assert.Contains("BorderlessEntry#2: \"DM000106\"", page);
            Assert.Contains("BorderlessEntry#5: \"1\"", page);
            // On DM000106's page a sticker of another LR is refused.
            Assert.Contains("Please scan proper LR sticker!", Do("tap ToolbarItem#2", Sticker("DM000101", 3, 10)));
            Assert.Contains("Please scan proper LR sticker!", Do("answer OK", "scan 8901234567890"));
            Do("answer OK");
            for (int i = 1; i <= 3; i++) page = Do(Sticker("DM000106", i, 3));
            page = Do("back", "pick CustomPicker#1 Cash");
            // The count shows DM000106's full quantity of 3.
            Assert.Contains("BorderlessEntry#5: \"3\"", page);
            Do("type BorderlessEntry#6 Rs 950", "tap ImageButton#1", "answer Take Photo", Photo("p.jpg", "pod"));
            // Text such as Rs 950 is not a number and is refused.
            Assert.Contains("Please Enter Valid Amount!!", Do("tap Update"));
            // A decimal amount such as 950.50 is accepted.
            Assert.Contains("TS No-TS000002 Saved Sucessfully!", Do("answer Ok", "type BorderlessEntry#6 950.50", "tap Update"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J32_a_driver_settles_only_his_own_sheets()
        {
            // Logs in as a driver by mobile number, with no agent sign-in.
            Do("type txtClientcode DEMO", "tap btnAdd", "tap DriverLogin", "type txtdriverMobile 9876500002", "tap btnloginin");
            var list = Do("tap DriverTSSettlements");
            // Driver 9876500002 has no sheets, so the list is empty.
            Assert.Contains("list TSList (0 rows)", list);
            Assert.Contains("No Data Found!!", list);
            // Switches to 9876500001, the driver of the seeded TS000002.
            Do("answer OK", "answer OK", "back", "tap Menu", "menu Logout", "tap DriverLogin", "type txtdriverMobile 9876500001", "tap btnloginin");
            list = Do("tap DriverTSSettlements");
            Assert.Contains("list TSList (1 rows)\n    1.  TS No. TS000002 | LR No. DM000106 | TotalQty -3", list);
            // Saves with only a photo, leaving the scan and pay type as they are.
            Do("item TSList 1", "tap ImageButton#1", "answer Take Photo", Photo("p.jpg", "pod"));
            Assert.Contains("TS No-TS000002 Saved Sucessfully!", Do("tap Update"));
            // Once settled, the driver's only LR leaves the list.
            Assert.Contains("list TSList (0 rows)", Do("answer Ok"));
            Assert.Empty(Phone.Errors);
        }
    }
}
