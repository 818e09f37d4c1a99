namespace Booking_Delivery_App.Interfaces
{
    // the loading overlay, given by the platform through DependencyService
    public interface IHud
    {
        void Show(string message);
        void Dismiss();
    }
}
