/*
 * Resource dictionary loaded from its XAML by InitializeComponent, exposing one static instance,
 * SharedInstance, built when the type is first initialized.
 */
using Xamarin.Forms;

namespace Booking_Delivery_App.Styles
{
    public partial class SmallDevicesStyle : ResourceDictionary
    {
        public static SmallDevicesStyle SharedInstance { get; } = new SmallDevicesStyle();

        public SmallDevicesStyle()
        {
            InitializeComponent();
        }
    }
}
