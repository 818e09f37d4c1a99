/*
 * Fetches the current company's and user's pickup requests in two states, open and closed, and
 * exposes them as PickupOpenList and PickupCloseList. GetOpenList and GetCloseList build the same
 * request and both go through RestService.GetOpenList; they differ only in the status code, Text
 * and Type they set. The constructor loads only the open list, and the closed list is loaded by
 * closeRefreshCommand. Both loaders write the shared Entriescount text, so it shows the count of
 * whichever list loaded last.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Booking_Delivery_App.Interfaces;
namespace Booking_Delivery_App.ViewModel
{
    public class PickupReqListData: BaseViewModel
    {
        private List<PickupRequest> _openlist;
        private List<PickupRequest> _closelist;
        private string _entriesCount;
        public INavigation Navigation { get; set; }
        private bool _isRefreshing = false;

        public PickupReqListData(INavigation navigation)
        {

            Navigation = navigation;
            GetOpenList();
        }
        /// <summary>
        /// The list is taken from the first dataOutPacket entry only when res.Result is positive.
        /// Otherwise the list and the count keep their previous values, and the spinner is still
        /// dismissed.
        /// </summary>
        public async void GetOpenList()
        {
            var request = new PickupRequest();
            request.Status = new ObjectReference();
            request.Status.Code = "268435760";
            request.Status.Text = "Open";
            request.Type = "Open";
            request.ClientCode = App.Company.ClientCode;
            request.Created_by = App.Login.Id.ToString();
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var res = await restservice.GetOpenList(request);
            if (res.Result > 0)

            {
                PickupOpenList = JsonConvert.DeserializeObject<List<PickupRequest>>(res.dataOutPacket[0]);
                // For example, three open requests give the text "Count :3".
                Entriescount = "Count :" + PickupOpenList.Count.ToString();

            }
            DependencyService.Get<IHud>().Dismiss();
        }

        /// <summary>
        /// Works like GetOpenList step by step. Its result goes to PickupCloseList and overwrites
        /// the shared Entriescount.
        /// </summary>
        public async void GetCloseList()
        {
            var request = new PickupRequest();
            request.Status = new ObjectReference();
            request.Status.Code = "268435759";
            request.Status.Text = "Close";
            request.Type = "Close";
            request.ClientCode = App.Company.ClientCode;
            request.Created_by = App.Login.Id.ToString();
            DependencyService.Get<IHud>().Show("Loading...");
            var restservice = new RestService();
            var res = await restservice.GetOpenList(request);
            if (res.Result > 0)

            {
                PickupCloseList = JsonConvert.DeserializeObject<List<PickupRequest>>(res.dataOutPacket[0]);
                Entriescount = "Count :" + PickupCloseList.Count.ToString();

            }
            DependencyService.Get<IHud>().Dismiss();
        }


        #region ObservableProperties

        /// <summary>
        /// A plain List raises no collection notifications, so the view sees new data only when
        /// this setter assigns a new list.
        /// </summary>
        public List<PickupRequest> PickupOpenList
        {
            get => _openlist;
            set
            {
                _openlist = value;
                OnPropertyChanged("PickupOpenList");
            }
        }

        public List<PickupRequest> PickupCloseList
        {
            get => _closelist;
            set
            {
                _closelist = value;
                OnPropertyChanged("PickupCloseList");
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


        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    
                    // Clear empties the current list in place without any notification, and the
                    // fresh list arrives later through the property setter. GetOpenList is async
                    // void, so IsRefreshing is reset before the request completes.
                    PickupOpenList?.Clear();
                    GetOpenList();
                    IsRefreshing = false;
                });
            }
        }


        /// <summary>
        /// Follows the same flow as RefreshCommand, but for the closed list and GetCloseList.
        /// </summary>
        public ICommand closeRefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;

                    PickupCloseList?.Clear();
                    GetCloseList();
                    IsRefreshing = false;
                });
            }
        }

        public string Entriescount
        {
            get
            {
                return _entriesCount;
            }
            set
            {
                _entriesCount = value;
                OnPropertyChanged("Entriescount");
            }
        }
        #endregion
    }
}
