/*
 * Carries a single vehicle number.
 */
namespace Booking_Delivery_App.Model
{
    public class GateKeeperEntity
    {
        public string VehicleNo { get; set; }
    }
}
