/*
 * Keeps one shared instance, created on the first GetInstance call, that holds the login branch
 * and business account row ids.
 */
namespace Booking_Delivery_App.Model
{
    public class ClientSessionInfo
    {
        private static ClientSessionInfo instance;

        public string LoginBranchRowId { get; set; }
        public string LoginBusAccRowId { get; set; }

        public static ClientSessionInfo GetInstance()
        {
            if (instance == null)
            {
                instance = new ClientSessionInfo();
            }
            return instance;
        }
    }
}
