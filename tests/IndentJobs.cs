// J15-J17: indent booking (class PickupPage), customers' pickup requests, LR tracking.
using Booking_Delivery_App;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each fact signs in and drives the app through Do, which runs one or more scripted steps and
    /// returns the screen text that the assertions search. Stored skips the app and reads the
    /// server directly, so a test can check what a save actually wrote.
    /// </summary>
    public class IndentJobs : AppFixture
    {
        // the indent form filled as a user does it, with one GC item (a customer's item page has no invoice no.)
        string[] NewIndent(string consignor, string consignee, string area, string freight, bool invoiceNo = false) => new[]
        {
            "tap BtnNewLrEntry", "type BookingLocation Andh", "suggest BookingLocation 1", "type Consignor " + consignor, "suggest Consignor 1",
            "type Consignee " + consignee, "suggest Consignee 1", "type ToCity " + area, "suggest ToCity 1", "pick VehicleType TATA ACE",
            "pick GCPayableBy Consignor", "type Remark Call before pickup", "type Freight " + freight,
            "tap btnAdd", "type Qty 10", "type Weight 250", "type ChargedWeight 260", "type InvoiceAmount 5000"
        }.Concat(invoiceNo ? new[] { "type InvoiceNo INV-77" } : new string[0]).Concat(new[] { "tap AddItem", "answer Okay", "tap Pickup Done" }).ToArray();

        // what the server stores: an indent or LR graph by its row id
        JObject Stored(long rowId)
        {
            // dataInPacket is an array that holds one JSON text, not an object, so the header row
            // id goes in as a string inside that text. ClientCode DEMO is the same client code the
            // tests register with.
            var body = new JObject { ["component"] = 3, ["context"] = 2, ["dataInPacket"] = new JArray(new JObject { ["HeaderRowId"] = rowId.ToString(), ["ClientCode"] = "DEMO" }.ToString()) };
            // The client is disposed when Stored returns, through the using declaration.
            using var http = new HttpClient();
            // Both .Result calls block the test thread, so Stored returns only after the server
            // has answered and its body has been read. A reply that is not JSON makes
            // JObject.Parse throw, and the test fails there.
            var reply = JObject.Parse(http.PostAsync(ServerUrl + "api/App/InvokeApi", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            // The reply comes back in the same shape as the request: the first element of
            // dataOutPacket is a JSON string. It is parsed again here to give the object whose
            // lrHead, lrDetails and lrCharges the tests index.
            return JObject.Parse((string)reply["dataOutPacket"][0]);
        }

        [Fact]
        public void J15_indent_saved_opened_accepted_and_booked_as_an_LR()
        {
            // The customer starts with two indents in the list, so the new one is numbered
            // IN000003 and the list count becomes 3.
            SignIn("customer", "cust123");
            Do("tap IndentBookingEntry");
            // NewIndent's script ends with "tap Pickup Done", so the text returned here is the
            // save prompt.
            var saved = Do(NewIndent("Sharma", "Patil", "Hadap", "2500"));
            Assert.Contains("GC No-IN000003 Saved Sucessfully!", saved);
            var list = Do("answer Ok");
            // The new indent is listed as item 1 and starts in the Indent Received state.
            Assert.Contains("1.  GC No. IN000003 |", list);
            Assert.Contains("Consignee -Patil Agro Industries | [Indent Received]", list);
            Assert.Contains("Count :3", list);

            // Opening the indent fills the form from the server. ToCity shows the full name picked
            // from the "Hadap" suggestion, and the toolbar offers an update instead of a new save.
            var form = Do("item LRList 1");
            Assert.Contains("Suggest ToCity: \"Hadapsar\"", form);
            Assert.Contains("Entry Remark: \"Call before pickup\"", form);
            Assert.Contains("Entry Freight: \"2500\"", form);
            Assert.Contains("Picker VehicleType: TATA ACE", form);
            Assert.Contains("toolbar [Update LR Entry]", form);
            // A second item is added on the reopened form before Update, so row 2003 ends up with
            // two detail rows: one from the first save and one from this edit.
            Do("tap btnAdd", "type Qty 2", "type Weight 40", "type ChargedWeight 40", "type InvoiceAmount 600", "tap AddItem", "answer Okay");
            Assert.Contains("GC No-IN000003 Updated Sucessfully!", Do("tap Update LR Entry"));
            Assert.Equal(2, Stored(2003)["lrDetails"].Count());

            // Accept saves the indent again under the same GC number, and the list then shows it
            // as Approved.
            Assert.Contains("GC No-IN000003 Saved Sucessfully!", Do("answer Ok", "item LRList 1", "tap Accept"));
            Assert.Contains("[Approved]", Do("answer Ok"));
            // Generate opens an LR entry page from the approved indent, with the indent's
            // consignee carried over. On save the LR gets its own DM number.
            var lr = Do("item LRList 1", "tap Generate");
            Assert.Contains("[LrDetailPage]", lr);
            Assert.Contains("Suggest Consignee: \"Patil Agro Industries\"", lr);
            Assert.Contains("GC No-DM000108 Saved Sucessfully!", Do("tap Save Lr Entry"));
            var booked = Stored(2004);
            // The LR stored at row 2004 keeps the collection area that came from the "Andh"
            // booking location and carries Surface as its transport mode. Both values are read
            // from the Text of each lrHead entry.
            Assert.Equal(new[] { "Andheri East", "Surface" }, new[] { "CollectionArea", "TransportMode" }.Select(k => (string)booked["lrHead"][k]["Text"]));
            Assert.Equal(2, booked["lrDetails"].Count());
            // Back on the list, the indent still appears under its IN number but now shows as
            // Booking.
            Assert.Contains("IN000003 | CreatedDate - ", Do("answer Ok", "back"));
            Assert.Contains("Patil Agro Industries | [Booking]", Phone.Screen());
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J15_each_new_indent_gets_its_own_number_and_keeps_what_was_typed()
        {
            SignIn("customer", "cust123");
            // Pickup Done on an empty form is refused for the missing consignee. Once a consignee
            // is chosen, it is refused again for having no items. Neither attempt uses up a
            // number, because the next save still gets IN000003.
            Assert.Contains("Please Select Consignee!!", Do("tap IndentBookingEntry", "tap BtnNewLrEntry", "tap Pickup Done"));
            Assert.Contains("Please Add Items", Do("answer Ok", "type Consignee Patil", "suggest Consignee 1", "tap Pickup Done"));
            // "back" leaves the unfinished form, and NewIndent then opens a fresh one with its own
            // BtnNewLrEntry tap.
            Do("answer Okay", "back");
            Assert.Contains("GC No-IN000003 Saved", Do(NewIndent("Sharma", "Patil", "Hadap", "2500")));
            Do("answer Ok");
            // An indent saved right after gets the next number, IN000004, and the list count rises
            // to 4.
            Assert.Contains("GC No-IN000004 Saved", Do(NewIndent("Kulkarni", "Deshmukh", "Butib", "1800")));
            var list = Do("answer Ok");
            Assert.Contains("IN000004 | CreatedDate - ", list);
            Assert.Contains("IN000003 | CreatedDate - ", list);
            Assert.Contains("Count :4", list);

            // Row ids follow the indent numbers here: IN000003 is stored at 2003 and IN000004 at
            // 2004.
            var first = (JObject)Stored(2003)["lrHead"];
            Assert.Equal("IN000003", (string)first["LrId"]);
            Assert.Equal(2500, (int)first["Freight"]);
            Assert.Equal("Call before pickup", (string)first["Remarks"]);
            // The typed area "Hadap" resolves to the PUNE branch, while "Butib" gives NAGPUR for
            // the second indent.
            Assert.Equal("PUNE", (string)first["ToBranch"]["Text"]);
            Assert.Equal("Andheri East", (string)first["CollectionArea"]["Text"]);
            // TotalQty 10 is the Qty of the single item that NewIndent adds.
            Assert.Equal(10, (double)first["TotalQty"]);
            var second = Stored(2004);
            Assert.Equal("NAGPUR", (string)second["lrHead"]["ToBranch"]["Text"]);
            Assert.Single(second["lrDetails"]);
            // Assert.Equal compares the two sequences element by element, so the four charge heads
            // must come in exactly this order, FREIGHT first.
            Assert.Equal(new[] { "FREIGHT", "HAMALI", "DOOR DELIVERY", "LR CHARGES" }, second["lrCharges"].Select(c => (string)c["ChargeHead"]["Text"]));
        }

        [Fact]
        public void J15_status_changes_keep_the_indent_and_a_booked_indent_is_booked_once()
        {
            // As admin, list item 2 is IN000001, which is not yet approved; item 1 is IN000002.
            SignIn("admin", "admin123");
            Do("tap IndentBookingEntry", "item LRList 2");
            // Generate is refused until the indent has been approved.
            Assert.Contains("Please approve indent!", Do("tap Generate"));
            Assert.Contains("GC No-IN000001 Saved Sucessfully!", Do("answer Ok", "tap Reject"));
            Assert.Contains("Patil Agro Industries | [Rejected]", Do("answer Ok"));

            // an update changes what was typed and leaves the charge and item rows as they were
            Do("item LRList 1", "type Freight 3100", "type Remark Gate 3 please");
            // IN000002 is already Approved. The update replaces the freight and remark but keeps
            // that status.
            Assert.Contains("GC No-IN000002 Updated Sucessfully!", Do("tap Update LR Entry"));
            Do("answer Ok");
            var indent = Stored(2002);
            Assert.Equal(3100, (int)indent["lrHead"]["Freight"]);
            Assert.Equal("Gate 3 please", (string)indent["lrHead"]["Remarks"]);
            Assert.Equal("Approved", (string)indent["lrHead"]["OperationalStatus"]["Text"]);
            // Assert.Single returns the lone charge row. Its amount is still 1400 after the
            // freight changed to 3100, so the update does not recompute charges.
            var charge = Assert.Single(indent["lrCharges"]);
            Assert.Equal(1400, (double)charge["Amount"]);
            Assert.Single(indent["lrDetails"]);

            Do("item LRList 1", "tap Generate");
            // IN000002 is booked as DM000108, the next LR number after the seeded ones.
            Assert.Contains("GC No-DM000108 Saved", Do("tap Save Lr Entry"));
            // the indent form behind still says "Approved": the server refuses a second LR
            Assert.Contains("Failed to load response", Do("answer Ok", "tap Generate", "tap Save Lr Entry"));
            // After the failure and prompts are closed and two "back" steps reach the list,
            // reopening the indent shows its new state, and Generate is refused with the booking
            // message.
            Assert.Contains("Indent already in booking state!", Do("answer Okay", "answer Ok", "back", "back", "item LRList 1", "tap Generate"));
        }

        [Fact]
        public void J15_an_indent_after_an_LR_item_page_keeps_its_own_items()
        {
            SignIn("admin", "admin123");
            // An ordinary LR's item page is opened and left first. The indent saved after it must
            // still hold only its own single item.
            Do("tap BookingEntry", "item LRList 1", "tab Lr Detail", "tap Add Item", "back", "back", "back", "tap IndentBookingEntry");
            // The true argument adds an invoice number to the item, as an LR item page has one.
            Assert.Contains("GC No-IN000003 Saved Sucessfully!", Do(NewIndent("Sharma", "Patil", "Hadap", "2500", true)));
            Assert.Single(Stored(2003)["lrDetails"]);
        }

        [Fact]
        public void J15_a_cleared_indent_search_shows_the_whole_list_again()
        {
            SignIn("admin", "admin123");
            // Searching IN000001 narrows the admin's two-indent list to one row.
            Assert.Contains("list LRList (1 rows)", Do("tap IndentBookingEntry", "type SearchText IN000001", "tap MyButton#1"));
            // The search text is typed as blank space, and the same search button brings back both
            // rows.
            Assert.Contains("list LRList (2 rows)", Do("type SearchText  ", "tap MyButton#1"));
        }

        [Fact]
        public void J15_indent_list_and_form_let_go_of_the_overlay_when_the_network_drops()
        {
            SignIn("admin", "admin123");
            // The company URL is kept here and written back after each Offline() stretch, so the
            // following steps reach the server again.
            string url = App.Company.URL;
            // SkipLast(1) drops the final "tap Pickup Done", so the form is filled but unsaved
            // when the connection goes.
            Do(new[] { "tap IndentBookingEntry" }.Concat(NewIndent("Sharma", "Patil", "Hadap", "2500", true).SkipLast(1)).ToArray());
            Offline();
            Assert.Contains("Connection refused", Do("tap Pickup Done"));
            // Two answers close both prompts. After that the screen text must carry no "(overlay:"
            // mark.
            Assert.DoesNotContain("(overlay:", Do("answer Okay", "answer Okay"));
            App.Company.URL = url;
            // With the URL restored, list item 2 opens in update mode for the offline saves below.
            Assert.Contains("toolbar [Update LR Entry]", Do("back", "item LRList 2"));
            Offline();
            // Each of the three saves on the opened indent must fail and release the overlay
            // before the next one is tried.
            foreach (var save in new[] { "tap Update LR Entry", "tap Accept", "tap Reject" })
            {
                Assert.Contains("Connection refused", Do(save));
                Assert.DoesNotContain("(overlay:", Do("answer Okay", "answer Okay"));
            }
            App.Company.URL = url;
            Do("back");
            Offline();
            // Opening a list item and running a search while offline must both leave the app on
            // the list page, with no overlay and no "!!" text.
            foreach (var steps in new[] { new[] { "item LRList 1", "answer Okay" }, new[] { "type SearchText IN000001", "tap MyButton#1", "answer Okay" } })
            {
                var list = Do(steps);
                Assert.Contains("[IndentBookingList]", list);
                Assert.DoesNotContain("(overlay:", list);
                Assert.DoesNotContain("!!", list);
            }
        }

        [Fact]
        public void J16_pickup_request_saved_and_listed_open_then_closed()
        {
            SignIn("customer", "cust123");
            var open = Do("tap PickUpRequest");
            // The customer starts with one open pickup request.
            Assert.Contains("list PickupOpenList (1 rows)", open);
            // a request without consignee is refused and the form stays
            Assert.Contains("Failed to Save", Do("tap New Pickup Request", "tap Save Pickup Request", "answer Okay"));
            Do("answer Ok", "type Consignee Deshmukh Textiles", "type DelLocation Butibori, Nagpur", "type Qty 8", "type Remark Ready after 4 pm");
            open = Do("tap Save Pickup Request");
            // The new request is numbered 3 and shown first, with the typed quantity, consignee
            // and delivery location.
            Assert.Contains("1.  No. 3 | Quantity - 8 |  Consignee -Deshmukh Textiles |  Del.Location -Butibori, Nagpur", open);
            Assert.Contains("Count :2", open);

            // Switching the status to Close and saving moves the request out of the open list,
            // which drops back to one row, and into the Close List tab, whose count becomes 2.
            Do("item PickupOpenList 1", "pick statusType Close");
            Assert.Contains("list PickupOpenList (1 rows)", Do("tap Save Pickup Request"));
            var closed = Do("tab Close List");
            Assert.Contains("1.  No. 3 | Quantity - 8 |  Consignee -Deshmukh Textiles", closed);
            Assert.Contains("Count :2", closed);
        }

        [Fact]
        public void J16_menu_and_tile_reach_a_working_form_and_an_edit_keeps_the_status()
        {
            SignIn("customer", "cust123");
            var form = Do("menu Pickup Request");
            Assert.Contains("[PickupPage]", form);
            Assert.Contains("Picker GCType: SPECIALLOAD", form);
            // The menu has already opened the form, so Skip(1) drops NewIndent's "tap
            // BtnNewLrEntry". The request is saved as an indent under the next IN number.
            Assert.Contains("GC No-IN000003 Saved Sucessfully!", Do(NewIndent("Sharma", "Patil", "Hadap", "900").Skip(1).ToArray()));
            // An indent saved from the pickup form starts as Indent Received, the same as one
            // saved from the indent list.
            Assert.Equal("Indent Received", (string)Stored(2003)["lrHead"]["OperationalStatus"]["Text"]);

            // a closed request opens as closed; an edit saves it closed and the tab in view reloads
            Do("answer Ok", "menu Home", "tap PickUpRequest", "tab Close List");
            // A closed request opens with its status picker already on Close.
            Assert.Contains("Picker statusType: Close", Do("item PickupCloseList 1"));
            // Changing only the quantity keeps the request closed, and the Close List in view
            // shows quantity 7 after the save.
            var closed = Do("type Qty 7", "tap Save Pickup Request");
            Assert.Contains("1.  No. 2 | Quantity - 7 |  Consignee -Kulkarni Pharma", closed);
            // Picking Open and saving moves the request back, so the open list then has two rows.
            Do("item PickupCloseList 1", "pick statusType Open", "tap Save Pickup Request");
            var open = Do("tab Open List");
            Assert.Contains("list PickupOpenList (2 rows)", open);
            Assert.Contains("Count :2", open);
        }

        [Fact]
        public void J17_track_an_LR_from_the_tile_and_from_a_report_row()
        {
            SignIn("admin", "admin123");
            var track = Do("tap TrackLr", "type SearchText DM000102", "tap Track");
            // DM000102 has five tracking rows, from its booking at MUMBAI to its delivery at PUNE.
            Assert.Contains("list TrackListView (5 rows)", track);
            Assert.Contains("| MUMBAI | Booked | admin | DM000102", track);
            Assert.Contains("| PUNE | Delivered to R. Joshi | Ramesh Patil | POD 1", track);
            // An unknown LR gives "No record found!". After MyButton#2 the list shows no rows.
            Assert.Contains("No record found!", Do("type SearchText DM000555", "tap Track", "answer Okay"));
            Assert.Contains("(0 rows)", Do("answer Ok", "tap MyButton#2"));

            // a delivery report row opens tracking with the LR filled in
            Do("menu WebTrans", "pick BranchPicker PUNE", "tap BtnContinue", "tap Reports", "tap Deliveryreport");
            Assert.Contains("Entry SearchText: \"DM000102\"", Do("item DeliveryReportList 1"));
            Assert.Contains("Delivered to R. Joshi", Do("tap Track"));
        }

        [Fact]
        public void J17_tracking_shows_only_the_customers_LRs_works_before_sign_in_and_follows_later_events()
        {
            // Only the client code is registered, so tracking is reached from the login page
            // before anyone signs in.
            Do("type txtClientcode DEMO", "tap btnAdd");
            Assert.Contains("Loaded on LHS GD000001 for PUNE", Do("tap BtnTracking", "type SearchText DM000101", "tap Track"));

            Restart();
            Do("type txtUsername customer", "type txtPassword cust123", "tap btnsignin", "tap BtnContinue");
            // Signed in as the customer, DM000102 is not found while DM000101 is, so tracking is
            // limited to the customer's own LRs.
            Assert.Contains("No record found!", Do("tap CustomerTrackLr", "type SearchText DM000102", "tap Track"));
            Assert.Contains("Arrived at PUNE (LAR LA000001)", Do("answer Ok", "type SearchText DM000101", "tap Track"));

            // an LR booked from an indent is tracked from its booking
            Do("back", "tap IndentBookingEntry", "item LRList 1", "tap Generate", "tap Save Lr Entry", "answer Ok", "back", "back");
            Assert.Contains("Booked from indent IN000002", Do("tap CustomerTrackLr", "type SearchText DM000108", "tap Track"));
        }
    }
}
