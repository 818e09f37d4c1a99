// J26-J30: transactions, petty cash, pending payments, reports, chart; then the rules they rest on (who sees which
// entries, validation, status changes, filters and paging, report branch and dates, chart figures by date).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Users with different roles (clerk, approver, accounts, admin) sign in to the same seed. Each
    /// test checks which entries a role sees and how an action moves an entry from one role's list
    /// to the next.
    /// </summary>
    public class FinanceJobs : AppFixture
    {
        /// <summary>
        /// Day is the dd/MM/yy form the list rows show. Iso is the yyyy-MM-dd form that date steps
        /// take. A negative argument goes back that many days.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yy");
        static string Iso(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        /// <summary>
        /// Logs out from the menu and signs in as another user. It returns the screen after the
        /// continue button.
        /// </summary>
        string SwitchUser(string user, string password) =>
            Do("menu Logout", "type txtUsername " + user, "type txtPassword " + password, "tap btnsignin", "tap BtnContinue");

        [Fact]
        public void J26_transaction_entry_new_edit_approve_and_close()
        {
            SignIn("clerk", "clerk123");
            var list = Do("menu Transaction Entry");
            // The clerk sees only his own open entry, Doc No. 1, dated two days back.
            Assert.Contains("list TransactionList (1 rows)\n    1.  Doc No. 1 | Date - " + Day(-2), list);
            Do("tap New", "type VehicleNo MH1", "suggest VehicleNo 1", "pick VehicleType TEMPO 407", "type BookingLocation And", "suggest BookingLocation 1",
                "type ToCity Pun", "suggest ToCity 1", "type FreightAmount 12000", "type CashAmount 3000");
            // The saved record gets number 4.
            Assert.Contains("Record No-4 Saved Sucessfully!", Do("tap btnSave"));
            list = Do("answer Ok");
            // The new entry heads the list in NewEntry state with both locations shown in full,
            // and the counter rises to 2.
            Assert.Contains("1.  Doc No. 4 | Date - " + Day(0) + " |  Vehicle_type -TEMPO 407 |  Fromloc. -Andheri East |  Toloc. -Pune | [NewEntry]", list);
            Assert.Contains("toolbar [Count :2]", list);
            var edit = Do("item TransactionList 1");
            Assert.Contains("== Edit Data [TransactionPage]", edit);
            Assert.Contains("Entry FreightAmount: \"12000\"", edit);
            Do("pick VehicleType TATA ACE", "type FreightAmount 12500");
            // Saving an edit keeps record number 4 rather than adding another record.
            Assert.Contains("Record No-4 Saved Sucessfully!", Do("tap btnSave"));
            Assert.Contains("1.  Doc No. 4 | Date - " + Day(0) + " |  Vehicle_type -TATA ACE", Do("answer Ok"));

            SwitchUser("approver", "appr123");
            list = Do("menu Transaction Entry");
            // The approver sees the same entry with Accept and Reject buttons, among three entries
            // in all.
            Assert.Contains("1.  Doc No. 4 | Date - " + Day(0) + " |  Vehicle_type -TATA ACE |  Fromloc. -Andheri East |  Toloc. -Pune | [Accept] | [Reject] | [NewEntry]", list);
            Assert.Contains("toolbar [Count :3]", list);
            Assert.Contains("ApproveTransEntry Status updated!", Do("tap btnAccept 1"));
            list = Do("answer Ok");
            // Accepting takes the entry off the approver's list and the counter drops to 2.
            Assert.DoesNotContain("Doc No. 4", list);
            Assert.Contains("toolbar [Count :2]", list);

            SwitchUser("accounts", "acct123");
            list = Do("menu Transaction Entry");
            // Accounts sees it in ApproveTransEntry state. Its Accept closes the entry, after
            // which only Doc No. 2 is left.
            Assert.Contains("1.  Doc No. 4 | Date - " + Day(0) + " |  Vehicle_type -TATA ACE |  Fromloc. -Andheri East |  Toloc. -Pune | [Accept] | [Reject] | [ApproveTransEntry]", list);
            Assert.Contains("CloseTransEntry Status updated!", Do("tap btnAccept 1"));
            list = Do("answer Ok");
            Assert.Contains("list TransactionList (1 rows)\n    1.  Doc No. 2 ", list);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J26_entry_checks_its_fields_and_data_entry_sees_and_searches_its_own_entries()
        {
            SignIn("clerk", "clerk123");
            var list = Do("menu Transaction Entry");
            Assert.DoesNotContain("Doc No. 3", list);                       // another user's entry
            Assert.DoesNotContain("Doc No. 2", list);                       // approved already
            // Fields are checked in order, vehicle then from location then to location. Each alert
            // is answered before the next field is filled.
            Assert.Contains("Please select vehicle no!!", Do("tap New", "tap btnSave"));
            Assert.Contains("Please select fromlocation!!", Do("answer Ok", "type VehicleNo MH04", "suggest VehicleNo 1", "tap btnSave"));
            Assert.Contains("Please select tolocation!!", Do("answer Ok", "type BookingLocation Had", "suggest BookingLocation 1", "tap btnSave"));
            Do("answer Ok", "back");
            list = Do("type SearchText MH12", "tap Search");                // the search takes any status
            Assert.Contains("list TransactionList (1 rows)\n    1.  Doc No. 2 | Date - " + Day(-4), list);
            // A vehicle with no entries shows the status label instead of rows.
            Assert.Contains("Label status: No data found!!", Do("type SearchText MH31", "tap Search"));
            // "%" with the date box ticked lists that day's entries only. Here that is Doc No. 1,
            // with no status label.
            list = Do("type SearchText %", "tap DateCheckbox", "date Date " + Iso(-2), "tap Search");
            Assert.Contains("list TransactionList (1 rows)\n    1.  Doc No. 1 | Date - " + Day(-2), list);
            Assert.DoesNotContain("status:", list);
            // Cancel goes back to the clerk's default list of one entry.
            Assert.Contains("list TransactionList (1 rows)", Do("tap cancel"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J26_approver_rejects_and_the_list_empties_after_the_last_entry()
        {
            SignIn("approver", "appr123");
            Assert.Contains("toolbar []", Do("menu Transaction Entry"));          // no New for an approver
            // Rejects row 1, which later checks show was Doc No. 3, leaving Doc No. 1.
            Assert.Contains("RejectTransEntry Status updated!", Do("tap btnReject 1"));
            var list = Do("answer Ok");
            Assert.Contains("list TransactionList (1 rows)\n    1.  Doc No. 1 ", list);
            Do("tap btnAccept 1");
            // Accepting the last entry ends with the empty alert. After OK the list and counter
            // are zero.
            Assert.Contains("No Data Found!!", Do("answer Ok"));
            list = Do("answer OK");
            Assert.Contains("list TransactionList (0 rows)", list);
            Assert.Contains("toolbar [Count :0]", list);
            SwitchUser("accounts", "acct123");
            list = Do("menu Transaction Entry");
            Assert.Contains("Doc No. 1 ", list);                                  // approved: now with accounts
            Assert.DoesNotContain("Doc No. 3 ", list);                            // rejected: with nobody
        }

        [Fact]
        public void J26_a_failed_search_lifts_the_overlay_and_shows_no_data()
        {
            SignIn("clerk", "clerk123");
            Do("menu Transaction Entry");
            Offline();
            // The search fails with the date box ticked. After the alert, the overlay is gone and
            // the list shows the label and zero rows.
            var list = Do("type SearchText MH12", "tap DateCheckbox", "tap Search", "answer Ok");
            Assert.DoesNotContain("(overlay:", list);
            Assert.Contains("Label status: No data found!!", list);
            Assert.Contains("list TransactionList (0 rows)", list);
            // Unticking the date box and searching again fails the same way.
            list = Do("tap DateCheckbox", "tap Search", "answer Ok");
            Assert.DoesNotContain("(overlay:", list);
            Assert.Contains("Label status: No data found!!", list);
        }

        [Fact]
        public void J27_petty_cash_voucher_is_shown_with_its_charges_and_approved()
        {
            SignIn("approver", "appr123");
            var list = Do("tap PettyCashApprover");
            Assert.Contains("1. Docket No. PC/MUM/0002 | Date - " + Day(-2) + " |  Customer -Mehta Electronics |  Petty Cash Person -Anil More |  Remark -Local conveyance and toll | [PENDING]", list);
            // Only the approver's branch vouchers are listed, two of them, both PENDING.
            Assert.Contains("toolbar [Count :2]", list);
            Assert.DoesNotContain("PC/PUN", list);                                 // another branch
            var voucher = Do("item CashApproverList 1");
            Assert.Contains("Entry DocketNo: \"PC/MUM/0002\"", voucher);
            Assert.Contains("Date VoucherDate: " + Iso(-2), voucher);
            Assert.Contains("Entry Customer: \"Mehta Electronics\"", voucher);
            // The total 540 is the sum of the three charges listed: 300 + 180 + 60.
            Assert.Contains("Entry TotalAmount: \"540\"", voucher);
            Assert.Contains("list PettyChargeList (3 rows)\n    1. LOCAL_CONVEYANCE | 300\n    2. TOLL_CHARGES | 180\n    3. Drinking_Water | 60", voucher);
            Assert.Contains("Entry RejectReason: \"\"", voucher);
            Assert.Contains("PC/MUM/0002 is updated sucessfully!!", Do("tap btnApprove"));
            list = Do("answer Okay", "back", "refresh CashApproverList");
            // After approval and a refresh, only PC/MUM/0001 is left pending.
            Assert.Contains("list CashApproverList (1 rows)\n    1. Docket No. PC/MUM/0001", list);
            Assert.Contains("toolbar [Count :1]", list);
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J27_filter_groups_charges_reject_needs_a_reason_and_branch_chooses_vouchers()
        {
            SignIn("approver", "appr123");
            // A from date three days back keeps PC/MUM/0002, dated two days back, and drops
            // PC/MUM/0001. Scrolling adds nothing more.
            var list = Do("tap PettyCashApprover", "date txtFromDate " + Iso(-3), "tap LRSearch");
            Assert.Contains("list CashApproverList (1 rows)\n    1. Docket No. PC/MUM/0002", list);
            Assert.Contains("toolbar [Count :1]", list);
            Assert.Contains("list CashApproverList (1 rows)", Do("scroll CashApproverList"));
            Assert.Contains("list PettyChargeList (3 rows)", Do("item CashApproverList 1"));
            // Reject without a reason is refused; with one it succeeds.
            Assert.Contains("Please enter Reject Reason...!!", Do("tap Reject"));
            Assert.Contains("PC/MUM/0002 is updated sucessfully!!", Do("answer Okay", "type RejectReason No bills", "tap Reject"));
            Do("answer Okay", "back");
            // The refresh finds no voucher in the filtered range once PC/MUM/0002 is rejected.
            // After OK the list and counter are zero.
            Assert.Contains("No Data Found!!", Do("refresh CashApproverList"));
            list = Do("answer OK");
            Assert.Contains("list CashApproverList (0 rows)", list);
            Assert.Contains("toolbar [Count :0]", list);
            // Switching the branch to PUNE through WebTrans shows PUNE's own voucher and its
            // single charge of 900.
            list = Do("back", "menu WebTrans", "pick BranchPicker PUNE", "tap BtnContinue", "tap PettyCashApprover");
            Assert.Contains("list CashApproverList (1 rows)\n    1. Docket No. PC/PUN/0001", list);
            Assert.Contains("list PettyChargeList (1 rows)\n    1. PACKING_EXPENSES | 900", Do("item CashApproverList 1"));
        }

        [Fact]
        public void J28_pending_payments_search_by_branch_accept_and_reject()
        {
            SignIn("approver", "appr123");
            var list = Do("menu Expenses Analytics");
            // Pending payments from every branch are listed, three in all, each with its own
            // buttons.
            Assert.Contains("list PendingList (3 rows)\n    1.  Doc No. EXP/MUM/102 | Date - " + Day(-1) + " |  Branch -MUMBAI |  PayMode -UPI |  Expenses -Telephone Expenses |  Amount -1199 | [Accept] | [Reject] | [Pending]", list);
            // Lower-case text still finds the PUNE payment.
            list = Do("type SearchText pune", "tap BranchSearch");
            Assert.Contains("list PendingList (1 rows)\n    1.  Doc No. EXP/PUN/044", list);
            Assert.Contains("list PendingList (3 rows)", Do("tap cancel"));
            // Accepting row 2, EXP/PUN/044, removes it.
            Assert.Contains("Accept Status updated!", Do("tap btnAccept 2"));
            list = Do("answer Ok");
            Assert.Contains("list PendingList (2 rows)", list);
            Assert.DoesNotContain("EXP/PUN/044", list);
            Assert.Contains("Reject Status updated!", Do("tap btnReject 1"));
            // Rejecting row 1 leaves EXP/MUM/101.
            Assert.Contains("list PendingList (1 rows)\n    1.  Doc No. EXP/MUM/101", Do("answer Ok"));
            Do("tap btnAccept 1", "answer Ok");
            // Accepting the last payment empties the list once OK is answered.
            Assert.Contains("list PendingList (0 rows)", Do("answer OK"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J29_reports_hub_and_outstanding_report_with_its_pdf_link()
        {
            SignIn("admin", "admin123");
            var hub = Do("tap Reports");
            // The hub shows tiles with their titles in brackets.
            Assert.Contains("Tile Deliverypendingreport [Delivery Pending Report]", hub);
            var report = Do("tap Outstandingreport");
            // To Pay / TBB LRs of MUMBAI still due; DM000102 was paid on delivery
            Assert.Contains("list OutstandingReportList (3 rows)\n    1.  Doc No. DM000104 | Date - " + Day(-4) + " | Qty :8 | Weight :400 | Amount :3300\n"
                + "    2.  Doc No. DM000103 | Date - " + Day(-6) + " | Qty :6 | Weight :120 | Amount :1900\n    3.  Doc No. DM000106", report);
            // Tapping a row opens a page with that LR in the search box.
            Assert.Contains("Entry SearchText: \"DM000104\"", Do("item OutstandingReportList 1"));
            var done = Do("back", "tap downloaddoc");
            string from = DateTime.Today.AddMonths(-1).ToString("dd/MM/yyyy"), to = DateTime.Today.ToString("dd/MM/yyyy");
            // The PDF link spans one month back to today, in dd/MM/yyyy. Branch=1 is MUMBAI, as in
            // FinanceNoLrs.
            Assert.Contains("opened: " + ServerUrl + "api/Reports/OutstandingReport?FromDate=" + from + "&ToDate=" + to + "&User=1&Branch=1", done);
            Assert.Contains("PDF downloaded sucessfully!", done);
            // After the download the app stays on the reports hub, and the other report tiles
            // still open.
            Assert.Contains("[AllReports]", done);
            Assert.Contains("== Delivery Report [DeliveryReport]", Do("answer Ok", "tap Deliveryreport"));
            Assert.Contains("== Delivery Pending Report [DeliveryReport]", Do("back", "tap Deliverypendingreport"));
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void J29_outstanding_report_follows_the_branch_and_the_dates()
        {
            SignIn("admin", "admin123");
            var report = Do("menu WebTrans", "pick BranchPicker PUNE", "tap BtnContinue", "tap Reports", "tap Outstandingreport");
            // With PUNE chosen, only DM000106 is outstanding, and the download link carries
            // Branch=2.
            Assert.Contains("list OutstandingReportList (1 rows)\n    1.  Doc No. DM000106", report);
            Assert.Contains("&Branch=2", Do("tap downloaddoc"));
            // A from date eight days back leaves no outstanding PUNE LR. The empty alert and zero
            // rows show together.
            report = Do("answer Ok", "tap Outstandingreport", "date txtFromDate " + Iso(-8), "tap Filter");
            Assert.Contains("No Data Found!!", report);
            Assert.Contains("list OutstandingReportList (0 rows)", report);
        }

        [Fact]
        public void J29_outstanding_report_empties_when_a_reload_finds_nothing()
        {
            SignIn("admin", "admin123");
            Assert.Contains("list OutstandingReportList (3 rows)", Do("tap Reports", "tap Outstandingreport"));
            // A from date two days back leaves nothing. A pull reload, not only Filter, must clear
            // the old rows.
            var report = Do("date txtFromDate " + Iso(-2), "refresh OutstandingReportList");
            Assert.Contains("No Data Found!!", report);
            Assert.Contains("list OutstandingReportList (0 rows)", Do("answer OK"));
        }

        [Fact]
        public void J30_chart_shows_the_lrs_per_stage()
        {
            SignIn("admin", "admin123");
            var chart = Do("tap Frame#1");
            // Each stage row shows its count twice, and the chart labels show each count with the
            // same count in brackets.
            Assert.Contains("list Datalist (5 rows)\n    1. Total Count. 3 | 3 | -Booked\n    2. Total Count. 1 | 1 | -In Transit", chart);
            Assert.Contains("Chart Chart: BOOKED 3 (3)  IN TRANSIT 1 (1)  ARRIVED 1 (1)  OUT FOR DELIVERY 1 (1)  DELIVERED 1 (1)", chart);
            Assert.Empty(Phone.Errors);
        }
    }

    /// <summary>
    /// Runs against a seed with one LR moved back in time and extra transactions, enough for two
    /// pages.
    /// </summary>
    public class FinanceOlderData : AppFixture
    {
        // an LR booked 40 days ago, and 12 more new transactions (15 in all for the approver)
        protected override void EditSeed(JObject seed)
        {
            seed["Lrs"].First(l => (string)l["lrHead"]["LrId"] == "DM000101")["lrHead"]["CreationDate"] = "today-40";
            // New transactions are deep copies of the first, differing only in Rowid, from 10 to
            // 21.
            var t = seed["Transactions"];
            for (int i = 0; i < 12; i++)
            {
                var n = (JObject)t[0].DeepClone();
                n["Rowid"] = 10 + i;
                ((JArray)t).Add(n);
            }
        }

        [Fact]
        public void J30_chart_list_and_pie_follow_the_dates()
        {
            SignIn("admin", "admin123");
            var chart = Do("tap Frame#1");
            // The default from date lies far enough back to include the 40-day-old LR, which
            // counts as Arrived.
            Assert.Contains("Date txtFromDate: 2021-01-01", chart);
            Assert.Contains("ARRIVED 1 (1)", chart);
            // A from date one month back drops the 40-day-old LR. Its Arrived row and chart slice
            // go, leaving four rows.
            chart = Do("date txtFromDate " + DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd"), "tap Filter");
            Assert.Contains("list Datalist (4 rows)", chart);
            Assert.DoesNotContain("Arrived", chart);
            Assert.Contains("Chart Chart: BOOKED 3 (3)  IN TRANSIT 1 (1)  OUT FOR DELIVERY 1 (1)  DELIVERED 1 (1)", chart);
            // Cancel puts the default from date back and restores five rows.
            chart = Do("tap cancel");
            Assert.Contains("Date txtFromDate: 2021-01-01", chart);
            Assert.Contains("list Datalist (5 rows)", chart);
        }

        [Fact]
        public void J26_next_page_stops_quietly_when_the_server_is_gone()
        {
            SignIn("approver", "appr123");
            Assert.Contains("list TransactionList (10 rows)", Do("menu Transaction Entry"));
            Offline();
            // The failed next-page load keeps the ten rows shown and renders no error line.
            var list = Do("scroll TransactionList", "answer Ok");
            Assert.Contains("list TransactionList (10 rows)", list);
            Assert.DoesNotContain("  !! ", list);
        }

        [Fact]
        public void J26_transaction_list_pages_by_ten()
        {
            SignIn("approver", "appr123");
            var list = Do("menu Transaction Entry");
            Assert.Contains("list TransactionList (10 rows)", list);
            // The counter gives the full 14 while only ten rows are on the page.
            Assert.Contains("toolbar [Count :14]", list);
            list = Do("scroll TransactionList");
            Assert.Contains("list TransactionList (14 rows)", list);
            // Counting the lines with "Doc No." shows that 14 rows are really rendered, not just
            // reported in the header.
            Assert.Equal(14, list.Split('\n').Count(l => l.Contains("Doc No.")));
        }
    }

    /// <summary>
    /// Runs against a seed with the LR records filtered out, so the chart starts empty.
    /// </summary>
    public class FinanceNoLrs : AppFixture
    {
        // no LRs yet: the chart's first load is empty
        protected override void EditSeed(JObject seed) => seed["Lrs"] = new JArray(seed["Lrs"].Where(l => (string)l["Kind"] != "LR"));

        /// <summary>
        /// Both ways of reloading the chart must bring the list back.
        /// </summary>
        [Theory]
        [InlineData("tap Filter")]
        [InlineData("tap cancel")]
        public void J30_status_list_hidden_while_empty_comes_back_with_rows(string reload)
        {
            SignIn("admin", "admin123");
            // While empty, the status list is left out entirely rather than shown with zero rows.
            Assert.DoesNotContain("Datalist", Do("tap Frame#1"));
            // meanwhile an LR is booked
            var lr = JsonConvert.SerializeObject(new { ClientCode = "DEMO", lrHead = new { FromBranch = new { Code = "1", Text = "MUMBAI" }, ToBranch = new { Code = "2", Text = "PUNE" } } });
            // The LR goes in as an already serialized string inside dataInPacket, so it is
            // JSON-encoded twice.
            var body = JsonConvert.SerializeObject(new { component = 11, context = 16, dataInPacket = new[] { lr } });
            // The post's result is not checked; the reload below shows the LR was stored.
            using (var http = new HttpClient()) http.PostAsync(ServerUrl + "api/App/InvokeApi", new StringContent(body, Encoding.UTF8, "application/json")).Wait();
            // After either reload the list returns with one Booked row.
            Assert.Contains("list Datalist (1 rows)\n    1. Total Count. 1 | 1 | -Booked", Do(reload));
        }
    }
}
