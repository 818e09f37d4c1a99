namespace Booking_Delivery_App.Common
{
    // DataState.DBAction codes sent to the server with each row of an entity graph
    public enum DBAction
    {
        /// <summary>
        /// A row sent with -1 is one to delete.
        /// </summary>
        DELETE = -1
    }
}
