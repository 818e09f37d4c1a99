/*
 * Holds the temposheet entries handed in by the caller and a bindable list of scanned LHS rows.
 * Setting that list also publishes it to App.ScanLRList, so other code reading that value shares
 * the same collection.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Booking_Delivery_App.ViewModel
{
    public class TemposheetDetailViewModel : BaseViewModel
    {
        public ObservableCollection<LHS> _lhslist;
        public List<TemposheetEntity> _temposheetEntity { get; set; }
        public INavigation Navigation { get; set; }
        public TemposheetDetailViewModel(INavigation navigation, List<TemposheetEntity> temposheetEntity)
        {
            Navigation = navigation;
            _temposheetEntity = temposheetEntity;
        }

        public ObservableCollection<LHS> TSScanList
        {
            get
            {
                return _lhslist;
            }
            set
            {
                // Null assignments are ignored, so the field and App.ScanLRList both keep their
                // previous value.
                if (value != null)
                {
                    _lhslist = value;
                    App.ScanLRList = _lhslist;
                    OnPropertyChanged("TSScanList");
                }
            }
        }
    }
}
