/*
 * Holds a company row id, login id and client code as strings.
 */
namespace Booking_Delivery_App.Model
{
    public class JsonData
    {
        public string CompanyRowId { get; set; }
        public string LoginId { get; set; }
        public string ClientCode { get; set; }
    }
}
