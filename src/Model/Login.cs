/*
 * One login: credentials, mobile number, user type, client code, APK version, party ids and a
 * saved flag.
 */
namespace Booking_Delivery_App.Model
{
    public class Login
    {
        public long Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string MobileNo { get; set; }
        public string UserType { get; set; }
        public string ClientCode { get; set; }
        public string ApkVersion { get; set; }
        public int PartyNameRowId { get; set; }
        public int PartyBranch { get; set; }
        public bool isSaved { get; set; }
    }
}
