using Xamarin.Forms;

namespace Booking_Delivery_App.Renderer
{
    // the page that holds an entry form (the platform renderer draws it)
    public class BasePage : ContentPage
    {
    }
}
