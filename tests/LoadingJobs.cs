// J23-J25: LHS (GDM) loading, LAR unloading, gate keeper; then the rules they rest on (sticker scans, grouping and
// status per LR, branch check, removal, update mode, direct-delivery ticks).
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every fact runs on the seed as changed by EditSeed, so the open sheet GD000002 carries two
    /// LRs.
    /// </summary>
    public class LoadingJobs : AppFixture
    {
        // a second LR on the seed's open sheet GD000002 (MUMBAI -> NASHIK), so an unloading has two LRs
        protected override void EditSeed(JObject seed)
        {
            // DeepClone makes a separate copy of LR 1003. Setting the copy's RowId, LrId and
            // TotalQty therefore leaves the original entry as it was.
            var lr = (JObject)seed["Lrs"].First(l => (int)l["lrHead"]["RowId"] == 1003).DeepClone();
            lr["lrHead"]["RowId"] = 1008;
            lr["lrHead"]["LrId"] = "DM000108";
            lr["lrHead"]["TotalQty"] = 2;
            ((JArray)seed["Lrs"]).Add(lr);
            ((JArray)seed["Sheets"][1]["Lrs"]).Add(new JObject { ["LrRowid"] = 1008, ["Lrid"] = "DM000108", ["Qty"] = 2, ["ScannedQty"] = 2 });
        }

        // the QR sticker of one package: an LHS row as LHSPage / LARUnlodingPage parse it
        static string Scan(string lr, int item, int qty, int toBranch) =>
            "scan {\"Itemid\":\"" + item + "\",\"Lrid\":\"" + lr + "\",\"LrRowid\":\"" + (900 + int.Parse(lr.Substring(2))) + "\",\"Qty\":" + qty + ",\"GDMToBranch\":\"" + toBranch + "\"}";

        /// <summary>
        /// Range takes a start and a count, so from 1 to 2 gives items 1 and 2. Scan derives
        /// LrRowid from the LR number: for "DM000107", Substring(2) is "000107", so the row id is
        /// 900 + 107 = 1007. The same rule gives 1008 for the DM000108 added in EditSeed.
        /// </summary>
        static string[] Scans(string lr, int from, int to, int qty, int toBranch) =>
            Enumerable.Range(from, to - from + 1).Select(i => Scan(lr, i, qty, toBranch)).ToArray();

        /// <summary>
        /// The first suggestion is picked from partial text: "MH0" and "PUN" give MH04AB1234 bound
        /// for PUNE, and "MH3" and "NAG" give MH31GH3456 for NAGPUR.
        /// </summary>
        string NewSheet(string vehicle, string branch) =>
            Do("tap LHS", "tap BtnNewLrEntry", "type VehicleNo " + vehicle, "suggest VehicleNo 1", "type ToBranch " + branch, "suggest ToBranch 1");

        /// <summary>
        /// Switches the working branch to NASHIK, where sheet GD000002 arrives.
        /// </summary>
        string AtNashik() => Do("tap Menu", "menu WebTrans", "pick BranchPicker NASHIK", "tap BtnContinue");

        /// <summary>
        /// The leading "back" assumes the current page sits one step above home.
        /// </summary>
        string Track(string lr) => Do("back", "tap TrackLr", "type SearchText " + lr, "tap Track");

        [Fact]
        public void J23_new_loading_sheet_from_scanned_stickers()
        {
            SignIn("admin", "admin123");
            var list = Do("tap LHS");
            // Qty 8 is DM000103's 6 packages plus the 2 of DM000108 added in EditSeed.
            Assert.Contains("GDM No. GD000002 | Vehicle No. MH12CD5678 | To Branch -NASHIK | Qty-8", list);
            Assert.Contains("toolbar [Count :2]", list);
            NewSheet("MH0", "PUN");
            Do("tap btnLRScan");
            // Two stickers of an LR whose quantity is 2 make it Complete.
            Do(Scans("DM000107", 1, 2, 2, 2));
            Assert.Contains("Lr No. DM000107 | Lr To Branch - PUNE | Qty -2 | Scanned Qty -2 | Loading Status -Complete", Do("back"));
            // The new sheet is GD000003, the next number after the two seeded sheets.
            Assert.Contains("LHS No-GD000003 saved with 1 LR(s)", Do("tap SaveLrEntry"));
            list = Do("answer Ok");
            Assert.Contains("1. GDM No. GD000003 | Vehicle No. MH04AB1234 | To Branch -PUNE | Qty-2", list);
            Assert.Contains("toolbar [Count :3]", list);
            // Searching part of the number, "0003", finds the new sheet.
            list = Do("type SearchText 0003", "tap MyButton#1");
            Assert.Contains("list LRList (1 rows)\n    1. GDM No. GD000003", list);
            Assert.Contains("Loaded on LHS GD000003 for PUNE", Track("DM000107"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J24_arrived_sheet_is_unloaded_with_direct_delivery()
        {
            SignIn("admin", "admin123");
            AtNashik();
            // The incoming sheet lists the same total of 8 at NASHIK.
            Assert.Contains("LHS No. GD000002 | VehicleNo - MH12CD5678 | To Branch -NASHIK |  Total Qty -8", Do("tap LAR"));
            var page = Do("item LARList 1");
            Assert.Contains("LARNo: \"LA000002\"", page);
            Assert.Contains("LHSNo: \"GD000002\"", page);
            Do("tap btnUnload");
            // Six stickers for DM000103 and two for DM000108 match their quantities. The row shows
            // the sticker's branch value as it is.
            Do(Scans("DM000103", 1, 6, 6, 3));
            Do(Scans("DM000108", 1, 2, 2, 3));
            // CheckUnload ticks direct delivery on each row, shown as [x].
            page = Do("back", "tap CheckUnload 1", "tap CheckUnload 2");
            Assert.Contains("Lr No. DM000103 | Lr To Branch - 3 | Qty -6 | Scanned Qty -6 | Loading Status -Complete | Direct Delivery:  | [x]", page);
            Assert.Contains("Lr No. DM000108 | Lr To Branch - 3 | Qty -2 | Scanned Qty -2 | Loading Status -Complete | Direct Delivery:  | [x]", page);
            Assert.Contains("! alert: Message - LA000002 Saved Sucessfully!", Do("tap SaveLarEntry"));
            var list = Do("answer Ok");
            // Once unloaded, the sheet leaves the arrival list, which is then empty and prompts
            // "No Data Found!!".
            Assert.Contains("list LARList (0 rows)", list);
            Assert.Contains("No Data Found!!", list);
            Do("answer OK");
            Assert.Contains("Arrived at NASHIK (LAR LA000002), direct delivery", Track("DM000103"));
            Assert.Contains("Arrived at NASHIK (LAR LA000002), direct delivery", Track("DM000108"));
            // A direct-delivery LR is then offered on the delivery page.
            Assert.Contains("GC No. DM000103", Do("back", "tap DeliveryEntry"));
        }

        [Fact]
        public void J25_gate_keeper_parks_a_vehicle()
        {
            SignIn("admin", "admin123");
            // A vehicle number typed in lower case is found and reported in upper case.
            Assert.Contains("Vehicle No-MH12CD5678 Parked Sucessfully!", Do("tap GateKeeper", "type txtVehicleNo mh12cd5678", "tap btnPark"));
            Assert.Contains("[HomePage]", Do("answer Ok"));
            // After the first park the form comes back empty, and parking again ends in "Failed to
            // Update".
            Do("tap GateKeeper", "tap btnPark");
            Assert.Contains("Failed to Update", Do("answer Okay"));
        }

        [Fact]
        public void LHS_scans_are_checked_and_grouped_per_LR()
        {
            SignIn("admin", "admin123");
            Assert.Contains("Please Enter Vehicle No!!", Do("tap LHS", "tap BtnNewLrEntry", "tap SaveLrEntry"));
            Do("answer Ok", "back", "back");
            NewSheet("MH3", "NAG");
            Do("tap btnLRScan");
            // A bare LR number is not a sticker and is refused.
            Assert.Contains("Please scan proper LR sticker!", Do("scan DM000104"));
            // This sticker's branch does not match the NAGPUR sheet, so it is refused.
            Assert.Contains("Please select correct branch!", Do("answer OK", Scan("DM000107", 1, 2, 2)));
            // Two different items of one LR are grouped under a single row, scanned 2 of 8 and so
            // Partial. Scanning the same item again is refused.
            Do("answer OK", Scan("DM000104", 1, 8, 4), Scan("DM000104", 2, 8, 4));
            Assert.Contains("Ops! Already added!", Do(Scan("DM000104", 2, 8, 4)));
            var page = Do("answer OK", "back");
            Assert.Contains("list LHSListData (1 rows)", page);
            Assert.Contains("Lr No. DM000104 | Lr To Branch - NAGPUR | Qty -8 | Scanned Qty -2 | Loading Status -Partial", page);
            // Saving with unscanned packages warns first, and answering the warning saves anyway.
            Assert.Contains("Please Scan All QRCode!!", Do("tap SaveLrEntry"));
            Assert.Contains("LHS No-GD000003 saved with 1 LR(s)", Do("answer Ok"));
            Assert.Contains("GDM No. GD000003 | Vehicle No. MH31GH3456 | To Branch -NAGPUR | Qty-8", Do("answer Ok"));
        }

        [Fact]
        public void LHS_removed_LR_is_neither_rescanned_nor_saved()
        {
            SignIn("admin", "admin123");
            NewSheet("MH3", "NAG");
            // A sheet with no LRs fails to save.
            Assert.Contains("Failed to Save", Do("tap SaveLrEntry"));
            Do("answer Ok", "tap btnLRScan", Scan("DM000104", 1, 8, 4), "back");
            // Tapping the LR row removes it, leaving the list empty.
            Assert.Contains("list LHSListData (0 rows)", Do("tap LHSItem 1"));
            Do("tap btnLRScan", Scan("DM000104", 2, 8, 4));
            // Rescanning brings the LR back counting only the new sticker, so it shows 1 of 8.
            Assert.Contains("Qty -8 | Scanned Qty -1 | Loading Status -Partial", Do("back"));
            Do("tap LHSItem 1");
            // With the row removed again the sheet is empty, so the save fails and the sheet count
            // stays at 2.
            Assert.Contains("Failed to Save", Do("tap SaveLrEntry"));
            Assert.Contains("toolbar [Count :2]", Do("answer Ok", "back"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void LHS_update_keeps_the_sheet_branch_vehicle_and_earlier_scans()
        {
            SignIn("admin", "admin123");
            NewSheet("MH3", "PUN");
            Do("tap btnLRScan", Scan("DM000104", 1, 8, 2), Scan("DM000104", 2, 8, 2), "back", "tap SaveLrEntry", "answer Ok", "answer Ok");
            // Reopening the saved sheet gives update mode, with its branch kept.
            var page = Do("item LRList 1");
            Assert.Contains("toolbar [Update]", page);
            Assert.Contains("ToBranch: \"PUNE\"", page);
            Do("tap btnLRScan", Scan("DM000104", 3, 8, 2));
            // The new scan adds to the two saved ones, giving 3 of 8.
            Assert.Contains("Qty -8 | Scanned Qty -3 | Loading Status -Partial", Do("back"));
            // The save warns about the partial load first, then saves under the same GD000003, so
            // the count stays at 3.
            Assert.Contains("LHS No-GD000003 saved with 1 LR(s)", Do("tap SaveLrEntry", "answer Ok"));
            var list = Do("answer Ok");
            Assert.Contains("GDM No. GD000003 | Vehicle No. MH31GH3456 | To Branch -PUNE", list);
            Assert.Contains("toolbar [Count :3]", list);
            Assert.Contains("Scanned Qty -3", Do("item LRList 1"));
        }

        [Fact]
        public void LAR_counts_scans_keeps_ticks_and_drops_removed_LRs()
        {
            SignIn("admin", "admin123");
            AtNashik();
            Do("tap LAR", "item LARList 1", "tap btnUnload");
            // A bare LR number is refused on unloading too.
            Assert.Contains("Please scan correct LR!", Do("scan DM000103"));
            Do("answer OK");
            Do(Scans("DM000103", 1, 5, 6, 3));
            // Tapping LARItem 2 removes DM000108's row, so only the sticker scanned after it
            // counts, giving 1 of 2.
            Do(Scan("DM000108", 1, 2, 3), "back", "tap LARItem 2", "tap btnUnload", Scan("DM000108", 2, 2, 3));
            Assert.Contains("Lr No. DM000108 | Lr To Branch - 3 | Qty -2 | Scanned Qty -1", Do("back"));
            // Tapping LARItem 2 again removes DM000108, leaving one row, and DM000103 gets the
            // direct-delivery tick.
            var page = Do("tap LARItem 2", "tap CheckUnload 1");
            Assert.Contains("list LARListData (1 rows)", page);
            Assert.Contains("Qty -6 | Scanned Qty -5 | Loading Status -Partial | Direct Delivery:  | [x]", page);
            // DM000103 has 5 of its 6 packages scanned, so the save warns first; answering saves
            // anyway.
            Assert.Contains("Please scan allDM000103 Qty!", Do("tap SaveLarEntry"));
            Assert.Contains("LA000002 Saved Sucessfully!", Do("answer Ok"));
            Do("answer Ok", "answer OK");
            Assert.Contains("Arrived at NASHIK (LAR LA000002), direct delivery", Track("DM000103"));
            // DM000108 was removed before the save, so its tracking shows no arrival.
            Assert.DoesNotContain("Arrived", Track("DM000108"));
        }

        [Fact]
        public void LAR_refuses_an_over_scanned_LR_and_pads_a_typed_LAR_no()
        {
            SignIn("admin", "admin123");
            AtNashik();
            // The typed LAR number "0005" is shown back as "DM000005" before saving.
            Do("tap LAR", "item LARList 1", "type LARNo 0005", "tap btnUnload");
            Do(Scans("DM000103", 1, 6, 6, 3));
            // Three stickers against a quantity of 2 are refused at save, and nothing is saved.
            Do(Scans("DM000108", 1, 3, 2, 3));
            Assert.Contains("Exceeds the scan DM000108 Qty!", Do("back", "tap SaveLarEntry"));
            Assert.DoesNotContain("Saved", Do("answer Ok"));
            // Removing the row and scanning exactly two stickers lets the save go through.
            Do("tap LARItem 2", "tap btnUnload");
            Do(Scans("DM000108", 1, 2, 2, 3));
            Assert.Contains("LARNo: \"DM000005\"", Do("back"));
            Assert.Contains("DM000005 Saved Sucessfully!", Do("tap SaveLarEntry"));
        }

        [Fact]
        public void LHS_list_search_and_open_without_a_server_leave_no_overlay()
        {
            SignIn("admin", "admin123");
            Do("tap LHS");
            Offline();
            // While offline, a failed search and a failed open each show Error!, and closing it
            // must leave the list page with no overlay.
            Assert.Contains("Error!", Do("type SearchText 0001", "tap MyButton#1"));
            Assert.DoesNotContain("(overlay:", Do("answer Okay"));
            Assert.Contains("Error!", Do("item LRList 1"));
            var page = Do("answer Okay");
            Assert.DoesNotContain("(overlay:", page);
            Assert.Contains("LHSLoadingListPage", page);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void LAR_open_without_a_server_leaves_no_overlay()
        {
            SignIn("admin", "admin123");
            AtNashik();
            Do("tap LAR");
            Offline();
            Assert.Contains("Error!", Do("item LARList 1"));
            var page = Do("answer Okay");
            Assert.DoesNotContain("(overlay:", page);
            Assert.Contains("LARUnlodingListPage", page);
            Assert.Empty(Phone.Errors);
        }

        // the server fails to give a new LAR no. (its LAR table is broken: GetLARNo answers 500)
        public class LarNoFails : AppFixture
        {
            /// <summary>
            /// Replacing Lars with an empty object is what makes the LAR number request fail.
            /// </summary>
            protected override void EditSeed(JObject seed) => seed["Lars"] = new JObject();

            [Fact]
            public void LAR_page_says_the_LAR_no_request_failed_and_leaves_no_overlay()
            {
                SignIn("admin", "admin123");
                // These are AtNashik's steps written out, because this nested class derives from
                // AppFixture and cannot call LoadingJobs' instance helpers.
                Do("tap Menu", "menu WebTrans", "pick BranchPicker NASHIK", "tap BtnContinue");
                Assert.Contains("Error!", Do("tap LAR", "item LARList 1"));
                var page = Do("answer Okay");
                Assert.DoesNotContain("(overlay:", page);
                // The page still loads the sheet's LHS number even though the LAR number request
                // failed.
                Assert.Contains("LHSNo: \"GD000002\"", page);
            }
        }
    }
}
