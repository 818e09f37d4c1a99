namespace Booking_Delivery_App.Interfaces
{
    // a platform sender of MessagingCenter "STT" (IMessageSender, string) messages
    public interface IMessageSender
    {
    }
}
