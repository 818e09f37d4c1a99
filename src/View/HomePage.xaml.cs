/*
 * The constructor builds the XAML layout first, then calls PageConfig and then GetSeedData, in
 * that order.
 */
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage
    {
        public HomePage()
        {
            InitializeComponent();
            PageConfig();
            GetSeedData();
        }
    }
}
