/*
 * Loads the logged-in user's Lr list for the company's client code from RestService.LrSerchBrowse
 * and exposes it as PickupHeadList for binding. The constructor starts the first load and
 * RefreshCommand repeats it, both through the same async void GetPickupListData, so neither caller
 * waits for the request to finish. The loader shows the IHud spinner around the call and replaces
 * the whole collection when data arrives.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Booking_Delivery_App.ViewModel
{
    public class PickupListDataViewModel : BaseViewModel
    {
        private ObservableCollection<LrEntity> _lrlist;
        private bool _isVisibleStatus;
        private bool _nodataIsVisible;

        public INavigation Navigation { get; set; }
        private bool _isRefreshing = false;

        public PickupListDataViewModel(INavigation navigation)
        {

            Navigation = navigation;
            GetPickupListData();
        }


        /// <summary>
        /// Sends a fixed query with IndentData "0", LrId "%" and the current user and client code,
        /// then deserializes the first dataOutPacket entry as a list of LrEntity. When that entry
        /// is null, the previous PickupHeadList is kept unchanged and the spinner is still
        /// dismissed.
        /// </summary>
        public async void GetPickupListData()
        {
            Dictionary<string, string> values = new Dictionary<string, string>
                {
                    { "IndentData","0"},
                    { "LrId", "%"},
                    { "LoginUserId", App.Login.Username },
                    { "ClientCode", App.Company.ClientCode}
                }; 

            DependencyService.Get<IHud>().Show("Loading...");

            var restservice = new RestService();
            var resp = await restservice.LrSerchBrowse(values);
            if (resp.dataOutPacket[0]!=null)
            {
                List<LrEntity> Lrlist = JsonConvert.DeserializeObject<List<LrEntity>>(resp.dataOutPacket[0]);
                // A new collection is assigned instead of refilling the old one, so the setter's
                // PropertyChanged is what makes the view rebind.
                PickupHeadList = new ObservableCollection<LrEntity>(Lrlist);

            }
            DependencyService.Get<IHud>().Dismiss();

        }

        #region ObservableProperties 

        public ObservableCollection<LrEntity> PickupHeadList
        {
            get
            {
                return _lrlist;
            }
            set
            {
                _lrlist = value;
                OnPropertyChanged("PickupHeadList");
            }
        }

        public bool IsVisibleStatus
        {
            get
            {
                return _isVisibleStatus;
            }
            set
            {
                _isVisibleStatus = value;
                OnPropertyChanged("IsVisibleStatus");
            }
        }

        public bool NodataIsVisible
        {
            get
            {
                return _nodataIsVisible;
            }
            set
            {
                _nodataIsVisible = value;
                OnPropertyChanged("NodataIsVisible");
            }
        }
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        #endregion



        #region Commands
       

        /// <summary>
        /// Each read of this property builds a new Command. Because GetPickupListData is async
        /// void, IsRefreshing returns to false as soon as the request starts, not when the data
        /// arrives.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    GetPickupListData();
                    IsRefreshing = false;
                });
            }
        }

     

        #endregion

    }

}
