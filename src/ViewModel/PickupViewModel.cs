/*
 * Holds the editable fields of one pickup request for a form: consignee, delivery location,
 * quantity and remark, plus an Open/Close status choice. When an existing PickupRequest is passed
 * in, the constructor copies its values and maps its Type code to a status object; when it is
 * null, the fields start empty. The constructor adds the two status choices to statusList on every
 * construction and exposes that list as SatatusType. The string setters drop null values, so a
 * property can change only to a non-null value.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Booking_Delivery_App.View;
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;

namespace Booking_Delivery_App.ViewModel
{
    public class PickupViewModel :BaseViewModel
    {
        private List<ObjectReference>  _status;
        private ObjectReference _selectedtype;
        private string _consignee;
        private string _location;
        private string _qty;
        private string _remark;

        public INavigation Navigation { get; set; }
        public PickupViewModel(INavigation navigation ,PickupRequest pickupRequest)
        {

            Navigation = navigation;

            // selectedType is a new ObjectReference built from the request, separate from the
            // instances added to statusList below. Only the code "268435473" gets Text "Open"; any
            // other value, null included, gets "Close".
            if (pickupRequest!=null)
            {
                selectedType = new ObjectReference();
                selectedType.Code = pickupRequest.Type;
                if (selectedType.Code == "268435473" )
                {
                    selectedType.Text = "Open";
                }
                else
                {
                    selectedType.Text = "Close";
                }

                // A null field on the request is dropped by these setters, so that property stays
                // unset.
                Consignee = pickupRequest.Consignee;
                Delivery_location = pickupRequest.Delivery_location;
                Quantity = pickupRequest.Quantity;
                Remark = pickupRequest.Remark;
            }

            // statusList is created by its field initializer, which runs before this constructor
            // body, so it is already non-null here. Each construction adds exactly these two
            // entries.
            statusList.Add(new ObjectReference() { Code = "268435473", Text = "Open" });
            statusList.Add(new ObjectReference() { Code = "268435472", Text = "Close" });
            SatatusType = statusList;

        }
        List<ObjectReference> statusList = new List<ObjectReference>();

        #region ObservableProperties
        /// <summary>
        /// Null assignments are ignored, so the list can be replaced but never cleared to null.
        /// </summary>
        public List<ObjectReference> SatatusType
        {
            get
            {
                return _status;
            }
            set
            {
                if (value != null)
                {
                    _status = value;
                    OnPropertyChanged("SatatusType");
                }
            }
        }
        public ObjectReference selectedType
        {
            get => _selectedtype;
            set
            {
                _selectedtype = value;
                OnPropertyChanged("selectedType");
            }
        }
        /// <summary>
        /// Like the other string properties here, a null value is dropped without notification,
        /// while an empty string is stored and announced.
        /// </summary>
        public string Consignee
        {
            get
            {
                return _consignee;
            }
            set
            {
                if (value!=null)
                {
                    _consignee = value;
                    OnPropertyChanged("Consignee");
                }
            }
        }

        public string Delivery_location
        {
            get
            {
                return _location;
            }
            set
            {
                if (value != null)
                {
                    _location = value;
                    OnPropertyChanged("Delivery_location");
                }
            }
        }

        public string Quantity
        {
            get
            {
                return _qty;
            }
            set
            {
                if (value != null)
                {
                    _qty = value;
                    OnPropertyChanged("Quantity");
                }
            }
        }

        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (value != null)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }


        #endregion



    }





}
