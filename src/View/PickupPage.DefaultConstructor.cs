/*
 * Gives the tabbed PickupPage a parameterless constructor that passes null to its single-argument
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupPage : TabbedPage
    {
        public PickupPage() : this(null)
        {
            
        }
    }
}
