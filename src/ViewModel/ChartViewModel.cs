/*
 * Holds a list of chart data and a from/to date range, plus the lowest date each end may take, as
 * properties that report changes through OnPropertyChanged. The date setters return early when the
 * new value equals the stored one, so listeners hear only real changes. The Dashboarddata setter
 * raises the event on every assignment, even when the same list is set again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using static Booking_Delivery_App.Model.IndentEntity;

namespace Booking_Delivery_App.ViewModel
{
    public class ChartViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }
        private List<ChartData> _dashboarddata;
        private DateTime _fromDate = new DateTime(2021, 1, 1);   // the first load asks for all dates: show the earliest
        /// <summary>
        /// DateTime.Today is read once, when the view model is constructed, so an instance kept
        /// past midnight still holds the earlier day.
        /// </summary>
        private DateTime _toDate = DateTime.Today;
        private DateTime _fromMiminumDate = new DateTime(2021, 1, 1);
        /// <summary>
        /// There is no initializer, so this stays default(DateTime), the first day of year 1, until
        /// the ToMiminumDate setter assigns a value.
        /// </summary>
        private DateTime _toMiminumDate;
        public ChartViewModel(INavigation navigation)
        {
            Navigation = navigation;
        }
        public List<ChartData> Dashboarddata
        {
            get
            {
                return _dashboarddata;
            }
            set
            {
                _dashboarddata = value;
                OnPropertyChanged("Dashboarddata");
            }
        }
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                if (_fromDate == value) return;
                _fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                if (_toDate == value) return;
                _toDate = value;
                OnPropertyChanged("ToDate");
            }
        }
        public DateTime FromMiminumDate
        {
            get
            {
                return _fromMiminumDate;
            }
            set
            {
                if (_fromMiminumDate == value) return;
                _fromMiminumDate = value;
                OnPropertyChanged("FromMiminumDate");
            }
        }
        public DateTime ToMiminumDate
        {
            get
            {
                return _toMiminumDate;
            }
            set
            {
                if (_toMiminumDate == value) return;
                _toMiminumDate = value;
                OnPropertyChanged("ToMiminumDate");
            }
        }
    }
}
