/*
 * One LHS row: ids, ordered and scanned quantities, loading status, GDM and LR destination
 * branches, address and a checked flag.
 */
namespace Booking_Delivery_App.Model
{
    public class LHS
    {
        public string Itemid { get; set; }
        public string Lrid { get; set; }
        public string LrRowid { get; set; }
        public int Qty { get; set; }
        public int ScannedQty { get; set; }
        public string LoadingStatus { get; set; }
        public string GDMToBranch { get; set; }
        public int GDMToBranchCode { get; set; }
        public string LrToBranch { get; set; }
        public int LrToBranchCode { get; set; }
        public string Del_Address { get; set; }
        public bool IsChecked { get; set; }
    }
}
