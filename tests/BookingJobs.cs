// J8-J14: booking entries, LR entry and edit, GC items, new party, quick booking, sticker print, booking report.
using Booking_Delivery_App;
using Booking_Delivery_App.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Booking-screen tests that drive the app with Phone text commands through AppFixture.Do and
    /// assert on the returned screen text. For saved LRs they also query the server's InvokeApi
    /// endpoint directly (Stored) and read the label files the printer writes under DataDir
    /// (Labels). The nested classes derive from AppFixture themselves, so each gets its own server,
    /// phone and seed, changed in its EditSeed override. The seed holds seven LRs, so the first LR
    /// a test saves gets DM000108 and the next DM000109. Each "answer" command dismisses the prompt
    /// opened by the command before it.
    /// </summary>
    public class BookingJobs : AppFixture
    {
        /// <summary>
        /// Each party or place is set by typing a prefix and choosing the first suggestion; J9
        /// later expects these to resolve to the seed's consignor, consignee, Pune and PUNE.
        /// </summary>
        static readonly string[] Parties =
        {
            "type Consignor Sha", "suggest Consignor 1", "type ToCity Pun", "suggest ToCity 1",
            "type Consignee Pat", "suggest Consignee 1", "type ToBranch PUN", "suggest ToBranch 1"
        };

        /// <summary>
        /// One GC item added from the Lr Detail tab, with the confirmation dismissed by "answer
        /// Okay". Weight is typed as both weight and charged weight, so the charged-weight check in
        /// J10 passes. Item(5, 120, "INV-9001", 15000) adds 5 packages, 120 kg and a 15000 invoice.
        /// </summary>
        static string[] Item(int qty, int weight, string invoice, int amount) =>
            new[] { "tab Lr Detail", "tap Add Item", "type Qty " + qty, "type Weight " + weight, "type ChargedWeight " + weight,
                "type InvoiceNo " + invoice, "type InvoiceAmount " + amount, "tap AddItem", "answer Okay" };

        /// <summary>
        /// Opens a new LR from the booking list, fills the parties, then runs the extra commands;
        /// returns the screen after the last one.
        /// </summary>
        string NewLr(params string[] more) =>
            Do(new[] { "tap BookingEntry", "tap BtnNewLrEntry" }.Concat(Parties).Concat(more).ToArray());

        // what the server stored for an LR number: InvokeApi browse (11/1), then the graph (11/2)
        JObject Stored(string no)
        {
            // The packet is serialized on its own and sent as a string inside dataInPacket. The
            // reply's dataOutPacket[0] is itself a JSON string, so it is parsed a second time. The
            // calls block on .Result.
            JToken Invoke(int ctx, object packet)
            {
                var body = JsonConvert.SerializeObject(new { component = 11, context = ctx, dataInPacket = new[] { JsonConvert.SerializeObject(packet) } });
                using var http = new HttpClient();
                var reply = http.PostAsync(ServerUrl + "api/App/InvokeApi", new StringContent(body, Encoding.UTF8, "application/json")).Result;
                return JToken.Parse((string)JObject.Parse(reply.Content.ReadAsStringAsync().Result)["dataOutPacket"][0]);
            }
            // Single fails the test when the browse returns no row, or several rows, for that LR
            // number; the matching row's RowId is the key for the graph request.
            var row = Invoke(1, new { LrId = no, ClientCode = "DEMO", PageNo = "0" }).Single(r => (string)r["LrId"] == no);
            return (JObject)Invoke(2, new { HeaderRowId = (string)row["RowId"], ClientCode = "DEMO" });
        }

        /// <summary>
        /// Sorting by path length before text puts names that differ only by a number in numeric
        /// order (…9 before …10), so the array indexes follow the order the tests expect.
        /// </summary>
        string[] Labels() => Directory.GetFiles(Path.Combine(DataDir, "printer")).OrderBy(f => f.Length).ThenBy(f => f).Select(File.ReadAllText).ToArray();

        /// <summary>
        /// The seed's seven LRs are listed. Searching "103" leaves one. An unknown text gives the
        /// no-data message. The fifth row of the full list is DM000103, with its saved consignee
        /// and payable-by values.
        /// </summary>
        [Fact]
        public void J8_booking_entries_count_search_page_and_open()
        {
            SignIn("admin", "admin123");
            var list = Do("tap BookingEntry");
            Assert.Contains("list LRList (7 rows)", list);
            Assert.Contains("toolbar [Count :7]", list);
            var found = Do("type SearchText 103", "tap MyButton#1");
            Assert.Contains("list LRList (1 rows)", found);
            Assert.Contains("GC No. DM000103", found);
            Assert.Contains("No data found!!", Do("type SearchText ZZZ", "tap MyButton#1"));
            var lr = Do("tap MyButton#2", "item LRList 5");
            Assert.Contains("[LrDetailPage]", lr);
            Assert.Contains("toolbar [Update LR Entry]", lr);
            Assert.Contains("GCNo: \"DM000103\"", lr);
            Assert.Contains("Consignee: \"Kulkarni Pharma\"", lr);
            Assert.Contains("Picker GCPayableBy: Consignor", lr);
        }

        /// <summary>
        /// Gets its own fixture, and through EditSeed a seed with more LRs than one list page
        /// shows.
        /// </summary>
        public class Paging : AppFixture
        {
            // 15 LRs: the seven of the seed and eight more
            protected override void EditSeed(JObject seed)
            {
                var lrs = (JArray)seed["Lrs"];
                for (int i = 8; i <= 15; i++)
                {
                    // Each copy is the seed's fifth LR with new ids. For i = 8 the head gets RowId
                    // 1008 and LrId DM000108, and a charge or detail row 5 becomes 805, so copies
                    // never share a row id.
                    var lr = lrs[4].DeepClone();
                    lr["lrHead"]["RowId"] = 1000 + i;
                    lr["lrHead"]["LrId"] = "DM0001" + i.ToString("00");
                    foreach (var row in lr["lrCharges"].Concat(lr["lrDetails"])) row["RowId"] = (long)row["RowId"] + i * 100;
                    lrs.Add(lr);
                }
            }

            /// <summary>
            /// The first page shows 10 of 15 and one scroll loads the last 5. After a search and a
            /// clear, two scrolls must still end at 15 rows with 15 distinct GC lines, so no page
            /// is loaded twice.
            /// </summary>
            [Fact]
            public void J8_next_page_on_scroll_also_after_a_cleared_search()
            {
                SignIn("admin", "admin123");
                var first = Do("tap BookingEntry");
                Assert.Contains("list LRList (10 rows)", first);
                Assert.Contains("toolbar [Count :15]", first);
                Assert.Contains("list LRList (15 rows)", Do("scroll LRList"));
                var again = Do("type SearchText 103", "tap MyButton#1", "tap MyButton#2", "scroll LRList", "scroll LRList");
                Assert.Contains("list LRList (15 rows)", again);
                Assert.Equal(15, again.Split('\n').Where(l => l.Contains("GC No.")).Distinct().Count());
            }
        }

        [Fact]
        public void J9_new_LR_gets_the_server_number_and_is_updated_in_place()
        {
            SignIn("admin", "admin123");
            // A GC item left in the phone's local table beforehand; the Assert.Empty below shows a
            // saved LR empties that table.
            App.Database.SaveItemsAsync(new GCItemDetail { InvoiceNo = "left over" }).Wait();
            NewLr(new[] { "type BookingLocation And", "suggest BookingLocation 1", "type VehicleNo MH0", "suggest VehicleNo 1",
                "pick GCPayableBy Billing Party", "type BillingParty Meh", "suggest BillingParty 1" }
                .Concat(Item(5, 120, "INV-9001", 15000)).Concat(new[] { "tab Charges", "type lblcharge:1 2500", "type lblcharge:4 100" }).ToArray());
            // Seven seed LRs, so the server hands out DM000108.
            Assert.Contains("GC No-DM000108 Saved Sucessfully!", Do("tap Save Lr Entry"));
            var list = Do("answer Ok");
            Assert.Contains("1.  GC No. DM000108", list);
            Assert.Contains("Count :8", list);
            Assert.Empty(App.Database.GetItemsAsync().Result);

            var h = (JObject)Stored("DM000108")["lrHead"];
            Assert.Equal(new[] { "Sharma Traders", "Patil Agro Industries", "Mehta Electronics", "PUNE", "Pune", "Andheri East", "MH04AB1234", "TBB", "Booking", "MUMBAI" },
                new[] { "Consignor", "Consignee", "BillingParty", "ToBranch", "ToCity", "CollectionArea", "VehicleNo", "PaymentType", "OperationalStatus", "FromBranch" }
                    .Select(k => (string)h[k]["Text"]));
            // 2500 typed into charge 1 plus 100 into charge 4 gives the stored grand total of
            // 2600.
            Assert.Equal(2600, (double)h["GrandTotal"]);

            // edit: the item's qty, one more item, a dearer freight
            var edit = Do(new[] { "item LRList 1", "tab Lr Detail", "item GCList 1", "type Qty 7", "tap AddItem", "answer Okay" }
                .Concat(Item(3, 30, "INV-9002", 5000).Skip(1)).Concat(new[] { "tab GC Detail", "type BillingPartyGst 27AAAPM1234C1Z5", "tab Charges", "type lblcharge:1 3000", "tap Update LR Entry" }).ToArray());
            Assert.Contains("GC No-DM000108 Updated Sucessfully!", edit);
            var lr = Stored("DM000108");
            h = (JObject)lr["lrHead"];
            // Qty 5 edited to 7 plus a new item of 3 gives 10. Weight 120 + 30 = 150. Invoices
            // 15000 + 5000 = 20000. Freight 3000 + 100 gives 3100. Invoice numbers join with a
            // comma. The billing party is kept through the edit.
            Assert.Equal(new object[] { 10.0, 150.0, 20000.0, 3100.0, "INV-9001,INV-9002", "Mehta Electronics" },
                new object[] { (double)h["TotalQty"], (double)h["TotalWeight"], (double)h["InvoiceValue"], (double)h["GrandTotal"], (string)h["InvoiceNumber"], (string)h["BillingParty"]["Text"] });
            Assert.Equal(new[] { 7.0, 3.0 }, lr["lrDetails"].Select(d => (double)d["ItemQty"]));
            Assert.Equal("27AAAPM1234C1Z5", (string)h["BillingPartyGstNo"]);
            // Only the two charges that were given an amount are stored.
            Assert.Equal(2, lr["lrCharges"].Count());
            var reopened = Do("answer Ok", "item LRList 1");
            Assert.Contains("toolbar [Update LR Entry]", reopened);
            Assert.Contains("GCNo: \"DM000108\"", reopened);
        }

        /// <summary>
        /// Save reports the first missing field in order: consignor, consignee, payable by, then
        /// items. A payable-by of Consignee sets the pay-type picker to To Pay.
        /// </summary>
        [Fact]
        public void J9_LR_checks_parties_and_items_and_always_sends_freight()
        {
            SignIn("admin", "admin123");
            Assert.Contains("Please Select Consignor!!", Do("tap BookingEntry", "tap BtnNewLrEntry", "tap Save Lr Entry"));
            Assert.Contains("Please Select Consignee!!", Do("answer Ok", "type Consignor Sha", "suggest Consignor 1", "tap Save Lr Entry"));
            Assert.Contains("Please Select GC Payable by!!", Do("answer Ok", "type Consignee Pat", "suggest Consignee 1", "tap Save Lr Entry"));
            Assert.Contains("Please Add Items", Do("answer Ok", "pick GCPayableBy Consignee", "type BillingPartyGst 27AADCP5566R1Z2", "tap Save Lr Entry"));
            Assert.Contains("Picker PayType: To Pay", Do("answer Okay"));
            Do(Item(2, 50, "A-1", 700).Concat(Item(3, 60, "A-2", 800)).ToArray());
            Assert.Contains("Saved Sucessfully!", Do("tap Save Lr Entry"));
            var lr = Stored("DM000108");
            var h = lr["lrHead"];
            // Qty 2 + 3 = 5, weight 50 + 60 = 110, invoices 700 + 800 = 1500. The billing party
            // follows the consignee. No charge is typed, so the grand total is 0, yet one FREIGHT
            // charge row is still stored (next assert).
            Assert.Equal(new object[] { 5.0, 110.0, 1500.0, "A-1,A-2", "Patil Agro Industries", 0.0 },
                new object[] { (double)h["TotalQty"], (double)h["TotalWeight"], (double)h["InvoiceValue"], (string)h["InvoiceNumber"], (string)h["BillingParty"]["Text"], (double)h["GrandTotal"] });
            Assert.Equal("FREIGHT", (string)lr["lrCharges"].Single()["ChargeHead"]["Text"]);
            Assert.Equal("27AADCP5566R1Z2", (string)h["BillingPartyGstNo"]);
            var reopened = Do("answer Ok", "item LRList 1");
            Assert.DoesNotContain("Picker VehicleType: CONTAINER", reopened);
            Assert.DoesNotContain("Picker TransportMode: AIR", reopened);
        }

        /// <summary>
        /// The billing party chosen after payable-by stays on the GC Detail tab. With the server
        /// unreachable, the save shows an error and no loading overlay is left on the screen.
        /// </summary>
        [Fact]
        public void J9_billing_party_found_after_payable_by_and_a_save_without_network_frees_the_page()
        {
            SignIn("admin", "admin123");
            NewLr(new[] { "pick GCPayableBy Billing Party", "type BillingParty Meh", "suggest BillingParty 1" }.Concat(Item(1, 10, "I-1", 100)).ToArray());
            Assert.Contains("BillingParty: \"Mehta Electronics\"", Do("tab GC Detail"));
            Offline();
            var failed = Do("tap Save Lr Entry", "answer Okay");
            Assert.Contains("Error -", failed);
            Assert.DoesNotContain("(overlay:", failed);
        }

        /// <summary>
        /// The item is added without typing a weight; the LR still saves, reopens, and an update
        /// stores RefNo as the head's FranchiseRefNo.
        /// </summary>
        [Fact]
        public void J9_LR_with_an_item_without_weight_is_updated()
        {
            SignIn("admin", "admin123");
            NewLr("pick GCPayableBy Consignee", "tab Lr Detail", "tap Add Item", "type Qty 4", "type InvoiceNo X-1", "type InvoiceAmount 50", "tap AddItem", "answer Okay");
            Assert.Contains("GC No-DM000108 Updated Sucessfully!", Do("tap Save Lr Entry", "answer Ok", "item LRList 1", "type RefNo R-7", "tap Update LR Entry"));
            Assert.Equal("R-7", (string)Stored("DM000108")["lrHead"]["FranchiseRefNo"]);
        }

        public class HiddenDate : AppFixture
        {
            /// <summary>
            /// Hides the CreatedDate control through its page-config row.
            /// </summary>
            protected override void EditSeed(JObject seed) =>
                seed["PageConfig"].First(p => (string)p["Control_Name"] == "CreatedDate")["Visible"] = false;

            [Fact]
            public void J9_hiding_the_date_keeps_the_GC_no()
            {
                SignIn("admin", "admin123");
                var page = Do("tap BookingEntry", "tap BtnNewLrEntry");
                Assert.Contains("Entry GCNo:", page);
                Assert.DoesNotContain("CreatedDate", page);
            }
        }

        public class ManualNumbers : AppFixture
        {
            /// <summary>
            /// Makes the GC_Check control visible, so the LR number can be entered by hand.
            /// </summary>
            protected override void EditSeed(JObject seed) =>
                seed["PageConfig"].First(p => (string)p["Control_Name"] == "GC_Check")["Visible"] = true;

            [Fact]
            public void J9_numbering_server_next_number_manual_padded_and_unique()
            {
                SignIn("admin", "admin123");
                // steps[0] opens a new LR, [1] ticks manual numbering, [2] types 555, and the rest
                // fill parties, payable-by and one item; the Skip/Take calls below replay parts of
                // it.
                var steps = new[] { "tap BtnNewLrEntry", "tap GC_Check", "type GCNo 555", "type Consignor Sha", "suggest Consignor 1",
                    "type Consignee Pat", "suggest Consignee 1", "pick GCPayableBy Consignee" }.Concat(Item(1, 10, "I-1", 100)).ToArray();
                Assert.Contains("Please Enter GC No!!", Do("tap BookingEntry", "tap BtnNewLrEntry", "tap GC_Check", "tap Save Lr Entry"));
                // A typed 555 is shown padded to DM000555.
                Assert.Contains("GCNo: \"DM000555\"", Do(new[] { "answer Ok" }.Concat(steps.Skip(2).Take(1)).ToArray()));
                Assert.Contains("GC No-DM000555 Saved Sucessfully!", Do(steps.Skip(3).Append("tap Save Lr Entry").ToArray()));
                // After a manual DM000555, the next number the server proposes is DM000556.
                Assert.Contains("GCNo: \"DM000556\"", Do("answer Ok", "tap BtnNewLrEntry"));
                // Entering 555 by hand again is refused by the server on save, then reported as a
                // failed save.
                Assert.Contains("Failed to load response", Do(steps.Skip(1).Append("tap Save Lr Entry").ToArray()));
                Assert.Contains("Failed to Save", Do("answer Okay"));
                // Unticking manual numbering goes back to the server's DM000556. It saves, and the
                // list counts 7 seed LRs plus the 2 new ones.
                Do("answer Ok", "tab GC Detail", "tap GC_Check");
                Assert.Contains("GC No-DM000556 Saved Sucessfully!", Do("tap Save Lr Entry"));
                Assert.Contains("Count :9", Do("answer Ok"));
            }
        }

        /// <summary>
        /// The item form checks quantity, charged weight, invoice number and invoice amount in that
        /// order. A charged weight of 100 below the weight of 120 is refused and an equal one
        /// passes. Opening a listed item shows its saved values for editing, and saving replaces
        /// that row rather than adding one.
        /// </summary>
        [Fact]
        public void J10_gc_item_checks_then_adds_and_edits()
        {
            SignIn("admin", "admin123");
            Do("tap BookingEntry", "tap BtnNewLrEntry", "tab Lr Detail", "tap Add Item");
            Assert.Contains("Please Enter Quantity!!", Do("tap AddItem"));
            Assert.Contains("Please Enter Proper Charged Weight!!", Do("answer Ok", "type Qty 5", "type Weight 120", "type ChargedWeight 100", "tap AddItem"));
            Assert.Contains("Please Enter Invoice No!!", Do("answer Ok", "type ChargedWeight 120", "tap AddItem"));
            Assert.Contains("Please Enter Invoice Amount!!", Do("answer Ok", "type InvoiceNo INV-1", "tap AddItem"));
            var added = Do("answer Ok", "type InvoiceAmount 900", "tap AddItem");
            Assert.Contains("Data successfully saved!!", added);
            Assert.Contains("1. Item Type | ANY | Packing Type | Cartons | Item Qty | 5 | InVoice No | INV-1 | Invoice Value | 900", added);
            Do("answer Okay", "tab GC Detail");
            Assert.Contains("list GCList (2 rows)", Do(Item(3, 30, "INV-2", 400)));
            var form = Do("item GCList 1");
            Assert.Contains("== Edit Item", form);
            Assert.Contains("ChargedWeight: \"120\"", form);
            var edited = Do("pick Itemtype Medicine", "pick Packingtype Bags", "type Qty 8", "type InvoiceAmount 1200", "tap AddItem");
            Assert.Contains("Data successfully updated!!", edited);
            Assert.Contains("1. Item Type | Medicine | Packing Type | Bags | Item Qty | 8 | InVoice No | INV-1 | Invoice Value | 1200", edited);
            Assert.Contains("list GCList (2 rows)", edited);
            Assert.Contains("InVoice No | INV-9 |", Do("answer Okay", "item GCList 2", "type InvoiceNo INV-9", "tap AddItem"));
        }

        /// <summary>
        /// Two items share one invoice number. Editing the second changes only that row: it gets
        /// qty 9 and keeps its own value of 200. Clearing the amount on the first brings the amount
        /// check back.
        /// </summary>
        [Fact]
        public void J10_edit_of_one_of_two_items_on_one_invoice_and_a_cleared_amount()
        {
            SignIn("admin", "admin123");
            Do(new[] { "tap BookingEntry", "tap BtnNewLrEntry" }.Concat(Item(2, 20, "INV-1", 100)).Concat(Item(3, 30, "INV-1", 200)).ToArray());
            var edited = Do("item GCList 2", "type Qty 9", "tap AddItem", "answer Okay");
            Assert.Contains("Item Qty | 2 | InVoice No | INV-1 | Invoice Value | 100", edited);
            Assert.Contains("Item Qty | 9 | InVoice No | INV-1 | Invoice Value | 200", edited);
            Assert.Contains("Please Enter Invoice Amount!!", Do("item GCList 1", "type InvoiceAmount", "tap AddItem"));
        }

        /// <summary>
        /// The new-party form checks name, state and pincode in turn. Once the party is created,
        /// typing its prefix on the LR page offers it as the only suggestion.
        /// </summary>
        [Fact]
        public void J11_new_party_is_checked_created_and_then_found()
        {
            SignIn("admin", "admin123");
            Do("tap BookingEntry", "tap BtnNewLrEntry", "type ToCity Pun", "suggest ToCity 1", "tap BtnNewConsignee");
            Assert.Contains("Please Enter Party Name!!", Do("tap ImageButton#1"));
            Assert.Contains("Please Select State!!", Do("answer Ok", "type BorderlessEntry#1 Gupta Cold Storage", "type BorderlessEntry#6 9822012345", "tap ImageButton#1"));
            Assert.Contains("Please Enter Pincode!!", Do("answer Ok", "pick CustomPicker#2 Maharashtra", "tap ImageButton#1"));
            Assert.Contains("New party created sucessfully!", Do("answer Ok", "type BorderlessEntry#5 411019", "tap ImageButton#1"));
            var page = Do("answer Ok", "tap Button#1", "type Consignee Gup");
            Assert.Contains("[LrDetailPage]", page);
            Assert.Contains("suggestions: 1. Gupta Cold Storage", page);
            Assert.Contains("Consignee: \"Gupta Cold Storage\"", Do("suggest Consignee 1"));
        }

        [Fact]
        public void J12_quick_booking_by_voice_saved_printed_and_updated()
        {
            SignIn("admin", "admin123");
            var list = Do("tap QuickBook");
            Assert.Contains("list LRList (1 rows)", list);
            // A blank LR number is refused.
            var form = Do("tap BtnNewLrEntry", "type LrNo  ", "tap btnSave");
            Assert.Contains("Please Enter LR No!!", form);
            // StartQty opens a speech prompt; each "answer" below is the text heard, which lands
            // in Qty, Weight and InvoiceNo.
            Assert.Contains("! speech:", Do("answer Ok", "type LrNo DM000108", "tap StartQty"));
            var heard = Do("answer 12", "tap StartWeight", "answer 240", "tap StartInvoice", "answer BALE-77", "type ToBranch NAS", "suggest ToBranch 1");
            Assert.Contains("Qty: \"12\"", heard);
            Assert.Contains("Weight: \"240\"", heard);
            Assert.Contains("InvoiceNo: \"BALE-77\"", heard);
            Assert.Contains("GC No-DM000108 Saved Sucessfully!", Do("tap btnSave"));
            Assert.Contains("1.  GC No. DM000108 | CreatedDate - " + DateTime.Today.ToString("dd/MM/yy") + " |  Qty -12 |  Weight -240 | Invoice No -BALE-77 | ToBranch -NASHIK | [InitialBooking]", Do("answer Ok"));

            // No LR number is typed, so the server gives DM000109. Save-and-print writes one label
            // per package: qty 3 gives three files, the last being 3/3.
            Do("tap BtnNewLrEntry", "type Qty 3", "type Weight 45", "type InvoiceNo B-9", "type ToBranch PUN", "suggest ToBranch 1");
            Assert.Contains("GC No-DM000109 Saved Sucessfully!", Do("tap btnSave_print"));
            Do("answer Ok");
            var labels = Labels();
            Assert.Equal(3, labels.Length);
            Assert.Contains("Lr Id: DM000109^FS^FO50,90^FDPkgs.: 3/3^FS^FO50,130^FDFrom: MUMBAI^FS^FO50,170^FDTo: PUNE^FS^FO50,210^FDInvoice: B-9", labels[2]);

            // With three LRs listed, the second row is DM000108, opened for update with its heard
            // qty of 12.
            var edit = Do("item LRList 2");
            Assert.Contains("Button btnSave [Update]", edit);
            Assert.Contains("Qty: \"12\"", edit);
            Assert.Contains("Qty -15", Do("tap StartQty", "answer 15", "tap btnSave", "answer Ok"));   // a later page's mic
            var lr = Stored("DM000108");
            // The update keeps the branch and InitialBooking status. It stores a single charge row
            // and a single detail whose qty is the new 15.
            Assert.Equal(new object[] { 15.0, "NASHIK", "InitialBooking" }, new object[] { (double)lr["lrHead"]["TotalQty"], (string)lr["lrHead"]["ToBranch"]["Text"], (string)lr["lrHead"]["OperationalStatus"]["Text"] });
            Assert.Equal("REGION_TO_BRANCHES", (string)lr["lrCharges"].Single()["ChargeHead"]["Text"]);
            Assert.Equal(15.0, (double)lr["lrDetails"].Single()["ItemQty"]);
        }

        /// <summary>
        /// With the server address dead, both save buttons on a new and on a listed quick LR show
        /// the connection error. After the two prompts are answered, no overlay is left. The list
        /// page opened offline, then searched offline, also ends with no overlay and no validation
        /// prompt.
        /// </summary>
        [Fact]
        public void J12_quick_booking_lets_go_of_the_overlay_when_the_network_drops()
        {
            SignIn("admin", "admin123");
            string url = App.Company.URL;
            Do("tap QuickBook");
            foreach (var form in new[] { "tap BtnNewLrEntry", "item LRList 1" })   // a new quick LR, then the listed one
            {
                Do(form, "type Qty 3", "type Weight 45");
                Offline();
                foreach (var save in new[] { "tap btnSave", "tap btnSave_print" })
                {
                    Assert.Contains("Connection refused", Do(save));
                    Assert.DoesNotContain("(overlay:", Do("answer Okay", "answer Okay"));
                }
                // The address is restored before going back, so the list reloads from the server
                // for the next form.
                App.Company.URL = url;
                Do("back");
            }
            Offline();
            foreach (var steps in new[] { new[] { "item LRList 1", "answer Okay" }, new[] { "type SearchText 107", "tap MyButton#1", "answer Okay" } })
            {
                var list = Do(steps);
                Assert.Contains("[QuickBookingListPage]", list);
                Assert.DoesNotContain("(overlay:", list);
                Assert.DoesNotContain("!!", list);
            }
        }

        [Fact]
        public void J12_a_cleared_quick_booking_search_shows_the_whole_list_again()
        {
            SignIn("admin", "admin123");
            Do("tap QuickBook", "tap BtnNewLrEntry", "type LrNo DM000108", "type Qty 3", "type Weight 45", "type ToBranch PUN", "suggest ToBranch 1", "tap btnSave", "answer Ok");
            Assert.Contains("list LRList (1 rows)", Do("type SearchText 108", "tap MyButton#1"));
            // A whitespace-only search shows the seed's LR and the new one again.
            Assert.Contains("list LRList (2 rows)", Do("type SearchText  ", "tap MyButton#1"));
        }

        [Fact]
        public void J13_sticker_print_of_a_range_all_and_single()
        {
            SignIn("admin", "admin123");
            // CustomPicker#2 is the Bluetooth printer picker (see the comment on J13's second
            // test), shown unselected.
            Assert.Contains("CustomPicker#2: (Select Bluetooth Device)  of ZEBRA-ZD220", Do("tap StickerPrint"));
            Assert.Contains("Please enter device/LrId!", Do("tap PrintDoc"));
            // With both a number and a device given, the check moves on to the print quantity.
            Assert.Contains("Print Qty should not be zero..!", Do("answer Ok", "type GCNo DM009999", "pick CustomPicker#2 ZEBRA-ZD220", "tap PrintDoc"));
            Do("answer Ok", "type GCNo DM000103", "type FromNumber 2", "type ToNumber 4", "tap PrintDoc");
            // DM000103 has six packages; range 2 to 4 prints three labels numbered against the
            // total of 6.
            Assert.Equal(new[] { "2/6", "3/6", "4/6" }, Labels().Select(l => l.Split("Pkgs.: ")[1].Substring(0, 3)));
            Assert.Contains("^FDLr Id: DM000103^FS^FO50,90^FDPkgs.: 2/6^FS^FO50,130^FDFrom: MUMBAI^FS^FO50,170^FDTo: NASHIK^FS^FO50,210^FDInvoice: INV-7790", Labels()[0]);
            Do("tap AllRange", "tap PrintDoc");
            // AllRange adds all six labels to the earlier three; SingleRange then adds a tenth,
            // 1/6.
            Assert.Equal(9, Labels().Length);
            Do("tap SingleRange", "tap PrintDoc");
            Assert.Contains("Pkgs.: 1/6", Labels()[9]);

            // from a row of the booking list, on the USB printer: every package, with the parties
            Do("back", "tap BookingEntry", "tap btnPrint 5", "tap SingleRange", "pick CustomPicker#1 ZEBRA-ZD220", "tap PrintDoc");
            // Skip(10) drops the ten Bluetooth labels printed above.
            var usb = Labels().Skip(10).ToArray();
            Assert.Equal(6, usb.Length);
            Assert.Contains("Consignee: Kulkarni Pharma", usb[5]);
            Assert.Contains("Pkgs.: 6/6", usb[5]);
        }

        [Fact]
        public void J13_sticker_print_reads_each_LR_anew_and_says_when_it_fails()
        {
            SignIn("admin", "admin123");
            string url = App.Company.URL, printer = Path.Combine(DataDir, "printer");
            // over Bluetooth, all the stickers of one LR, then of another with fewer packages
            Do("tap StickerPrint", "pick CustomPicker#2 ZEBRA-ZD220", "tap AllRange", "type GCNo DM000103", "tap PrintDoc", "type GCNo DM000102", "tap PrintDoc");
            // 103 prints six labels and 102 four; the last four show 1/4 to 4/4, so 102's package
            // count was read afresh.
            Assert.Equal(new[] { "1/4", "2/4", "3/4", "4/4" }, Labels().Skip(6).Select(l => l.Split("Pkgs.: ")[1].Substring(0, 3)));
            Offline();
            Assert.Contains("Connection refused", Do("type GCNo DM000104", "tap PrintDoc"));
            // The failed read adds no label to the ten already written.
            Assert.Equal(10, Labels().Length);

            // the USB printer cannot take a label
            App.Company.URL = url;
            Directory.Delete(printer, true);
            // An empty file now sits where the printer folder was, so writing a label fails and
            // the page reports that error.
            File.WriteAllText(printer, "");
            Assert.Contains("printer' already exists", Do("answer Ok", "answer Ok", "pick CustomPicker#1 ZEBRA-ZD220", "tap PrintDoc"));
        }

        [Fact]
        public void J14_booking_report_dates_search_pdf_and_tracking()
        {
            SignIn("admin", "admin123");
            // Six of the seven seed LRs are in the report.
            var report = Do("tap Frame#2", "tap Bookingreport");
            Assert.Contains("[BookingReport]", report);
            Assert.Contains("toolbar [Count :6]", report);
            Assert.Contains("Doc No. DM000103 | Date - " + DateTime.Today.AddDays(-6).ToString("dd/MM/yy") + " | FromBranch -MUMBAI | ToBranch -NASHIK | Consignor -Sharma Traders | Consignee -Kulkarni Pharma | Qty :6 | Wgt.:120 | Amt.:1900 | [In Transit] | [TBB]", report);
            var from = DateTime.Today.AddDays(-5);
            // From six to two days back only DM000104 falls in the range. Search uses MyButton#4.
            var filtered = Do("date DatePicker#1 " + from.ToString("yyyy-MM-dd"), "date DatePicker#2 " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), "tap MyButton#1");
            Assert.Contains("list ListView#1 (1 rows)", filtered);
            Assert.Contains("Doc No. DM000104", filtered);
            var found = Do("type LoginEntry#1 103", "tap MyButton#4");
            Assert.Contains("list ListView#1 (1 rows)", found);
            Assert.Contains("Doc No. DM000103", found);
            Assert.Contains("list ListView#1 (0 rows)", Do("type LoginEntry#1 999", "tap MyButton#4"));
            var track = Do("type LoginEntry#1 103", "tap MyButton#4", "item ListView#1 1");
            Assert.Contains("[TrackingPage]", track);
            Assert.Contains("SearchText: \"DM000103\"", track);
            var pdf = Do("back", "tap MyButton#3");
            Assert.Contains("PDF downloaded sucessfully!", pdf);
            // The PDF request carries the picker dates as dd/MM/yyyy, with User=1 and Branch=1.
            Assert.Contains("opened: " + ServerUrl + "api/Reports/BookingReport?FromDate=" + from.ToString("dd/MM/yyyy") + "&ToDate=" + DateTime.Today.AddDays(-2).ToString("dd/MM/yyyy") + "&User=1&Branch=1", pdf);
        }

        /// <summary>
        /// After a search, pulling to refresh shows all six rows again. Filtering with MyButton#5
        /// and a date range then lists DM000104 first.
        /// </summary>
        [Fact]
        public void J14_filter_and_refresh_after_a_search_show_their_own_rows()
        {
            SignIn("admin", "admin123");
            Do("tap Frame#2", "tap Bookingreport", "type LoginEntry#1 103", "tap MyButton#4");
            Assert.Contains("list ListView#1 (6 rows)", Do("refresh ListView#1"));
            var filtered = Do("tap MyButton#5", "date DatePicker#1 " + DateTime.Today.AddDays(-5).ToString("yyyy-MM-dd"), "date DatePicker#2 " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), "tap MyButton#1");
            Assert.Contains("list ListView#1 (1 rows)\n    1.  Doc No. DM000104", filtered);
        }

        [Fact]
        public void J14_booking_report_empties_on_an_empty_reload_and_a_failed_search_lifts_the_overlay()
        {
            SignIn("admin", "admin123");
            Do("tap Frame#2", "tap Bookingreport");
            // The from date falls after the to date, so the reload finds nothing: a prompt, then
            // an empty list and a count of 0.
            var report = Do("date DatePicker#1 " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), "date DatePicker#2 " + DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), "refresh ListView#1");
            Assert.Contains("No Data Found!!", report);
            report = Do("answer OK");
            Assert.Contains("list ListView#1 (0 rows)", report);
            Assert.Contains("toolbar [Count :0]", report);
            Offline();
            // An offline search, once its error is answered, leaves no overlay.
            Assert.DoesNotContain("(overlay:", Do("type LoginEntry#1 103", "tap MyButton#4", "answer Ok"));
        }
    }
}
