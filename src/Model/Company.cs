/*
 * Describes one client company with its code, name, URL, logo, POD API URL and two flags.
 */
namespace Booking_Delivery_App.Model
{
    public class Company
    {
        public string ClientCode { get; set; }
        public string ClientName { get; set; }
        public string URL { get; set; }
        public string LogoImage { get; set; }
        public string PODAPIUrl { get; set; }
        public bool IsDiverLogin { get; set; }
        public bool Issaved { get; set; }
    }
}
