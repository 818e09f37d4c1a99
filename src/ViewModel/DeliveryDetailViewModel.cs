/*
 * Holds, for binding, one pending delivery LR's data and its POD details as passed in by the
 * caller, with the navigation to use; it fetches nothing itself.
 */
using Booking_Delivery_App.Model;
using Xamarin.Forms;

namespace Booking_Delivery_App.ViewModel
{
    public class DeliveryDetailViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        public DeliveryLrData PendingPoddata { get; set; }
        public PodDetails PodDetails { get; set; }

        public DeliveryDetailViewModel(INavigation navigation, DeliveryLrData data, PodDetails podDetails)
        {
            Navigation = navigation;
            PendingPoddata = data;
            PodDetails = podDetails;
        }
    }
}
