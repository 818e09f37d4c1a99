/*
 * Fields for one print job: LR id, quantity, weight, parties, branches, invoice, raw JSON and a
 * validity flag.
 */
namespace Booking_Delivery_App.Model
{
    public class PrintData
    {
        public string ClientCode { get; set; }
        public string Lrid { get; set; }
        public int Qty { get; set; }
        public int Weight { get; set; }
        public string Consignor { get; set; }
        public string Consignee { get; set; }
        public string FromBranch { get; set; }
        public string ToBranch { get; set; }
        public string Invoice { get; set; }
        public string JSON_Data { get; set; }
        public bool IsValid { get; set; }
    }
}
