/*
 * Resource dictionary filled from its XAML by InitializeComponent, with SharedInstance as one
 * static copy created when the type initializes.
 */
using Xamarin.Forms;

namespace Booking_Delivery_App.Styles
{
    public partial class GeneralDevicesStyle : ResourceDictionary
    {
        public static GeneralDevicesStyle SharedInstance { get; } = new GeneralDevicesStyle();

        public GeneralDevicesStyle()
        {
            InitializeComponent();
        }
    }
}
