/*
 * Declares a static class with no members.
 */
namespace Booking_Delivery_App.Model
{
    public static class GridCallList
    {
    }
}
