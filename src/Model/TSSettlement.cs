/*
 * One TS settlement row: numbers, consignee and address, quantities as strings, a decimal amount,
 * the branch as a code/text pair, a remark, a user id and a total count.
 */
namespace Booking_Delivery_App.Model
{
    public class TSSettlement
    {
        public string ClientCode { get; set; }
        public long Rowid { get; set; }
        public string TSNo { get; set; }
        public string LrNo { get; set; }
        public string Consignee { get; set; }
        public string DelAddress { get; set; }
        public string TotalQty { get; set; }
        public string TotalWeight { get; set; }
        public string DelQty { get; set; }
        public string Status { get; set; }
        public string PayType { get; set; }
        public decimal Amount { get; set; }
        public string From_Branch_Code { get; set; }
        public string From_Branch_Text { get; set; }
        public string Remark { get; set; }
        public long Userid { get; set; }
        public int TotalCount { get; set; }
    }
}
