/*
 * Holds nine string settings, among them four report URLs and a sticker printer name. NumRange
 * declares no members.
 */
namespace Booking_Delivery_App.Model
{
    public class AppVariables
    {
        public string JWFLRPAGETYPE { get; set; }
        public string MOBILEAPP_PARTY_LOOKUPCONTEXT { get; set; }
        public string DelLoc_Lookupobject { get; set; }
        public string ODC_BRANCH { get; set; }
        public string BookingReport_URL { get; set; }
        public string DeliveryReport_URL { get; set; }
        public string PendingDeliveryReport_URL { get; set; }
        public string OutstandingReport_URL { get; set; }
        public string Sticker_PrinterName { get; set; }
    }

    public class NumRange
    {
    }
}
