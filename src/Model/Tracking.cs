/*
 * Holds one tracking event of a shipment: whether it is tracked, its date and status as text, the
 * branch city, the agent and a reference number.
 */
namespace Booking_Delivery_App.Model
{
    public class Tracking
    {
        public bool IsTrack { get; set; }
        public string TRANS_DATE { get; set; }
        public string TRANS_STATUS { get; set; }
        public string Branch_City { get; set; }
        public string Agent_Name { get; set; }
        public string ReferenceNo { get; set; }
    }
}
