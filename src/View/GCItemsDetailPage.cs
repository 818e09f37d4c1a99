/*
 * Lets the user add or edit one LR item line: item type, packing type, unit, quantity, actual and
 * charged weight, invoice number and amount, and rate. The constructor shows the rate section to
 * non-customer logins, binds a GCItemDetailViewModel, and then either fills the form from a passed
 * LrDetail (edit mode) or preselects default picker values. On save, AddItem_Clicked parses the
 * weights into shared fields before ValidateInput compares them, then builds the item. A new item
 * goes to App.IndentItemlistdata, App.LrEntryEntity or an "LrItem" message; an edited item is
 * written back into App.Itemlistdata, which is sent as JSON under "LrItemdetail".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    public partial class GCItemsDetailPage : ContentPage
    {
        /// <summary>
        /// Item being edited; null when the page adds a new item, and read only on the update path.
        /// </summary>
        LrDetail _ItemDetail;
        /// <summary>
        /// Parsed weights shared by AddItem_Clicked and ValidateInput; they must be set before
        /// ValidateInput runs, and a failed TryParse leaves them at 0.
        /// </summary>
        float ActualWgt, ChargedWgt;
        public GCItemsDetailPage(LrDetail _itemDetail)
        {
            InitializeComponent();

            // Any LoginType other than "CUSTOMER", including an unset preference (default ""),
            // shows the rate section.
            if (Preferences.Get("LoginType","") != "CUSTOMER")
            {
                RateStack.IsVisible = true;
            }
            else
            {
                RateStack.IsVisible = false;
            }

            _ItemDetail = _itemDetail;
            // Must be set before Populatedetails or the default branch below, because both cast
            // BindingContext to read the picker lists.
            BindingContext = new GCItemDetailViewModel(Navigation);

            if (_itemDetail != null)
            {
                Populatedetails(_itemDetail);
            }
            else
            {
                var vm = BindingContext as GCItemDetailViewModel;
                // Add mode preselects "ANY", and FirstOrDefault yields null if no entry has that
                // text; when the view model holds a selection, the index is recomputed from it by
                // Code or Text.
                Itemtype.SelectedItem = vm.ItemType.Where(x => x.Text == "ANY").FirstOrDefault();
                if (vm.selectedItem != null)
                {
                    Itemtype.SelectedIndex = GetSelectedIdex(vm.ItemType, vm.selectedItem);
                }

                Packingtype.SelectedItem = vm.PackingType.Where(x => x.Text == "Cartons").FirstOrDefault();
                if (vm.selectedPacking != null)
                {
                    Packingtype.SelectedIndex = GetSelectedIdex(vm.PackingType, vm.selectedPacking);
                }

                units.SelectedItem = vm.GeneralUnits.Where(x => x.Text == "Kg").FirstOrDefault();
                if (vm.selectedUnit != null)
                {
                    units.SelectedIndex = GetSelectedIdex(vm.GeneralUnits, vm.selectedUnit);
                }
            }
        }

        /// <summary>
        /// Linear search returning the first position whose Code or Text matches; if nothing
        /// matches, the list count is returned, e.g. 3 for a three-entry list.
        /// </summary>
        private int GetSelectedIdex(List<ObjectReference> itemType, ObjectReference selectedItem)
        {
            int index = 0;
            foreach (var item in itemType)
            {
                if (item.Code == selectedItem.Code || item.Text == selectedItem.Text)
                {
                    return index;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Copies the item's references into the view model first, so saving without touching a
        /// picker still has non-null selections for the update branch. Setting the button text to
        /// "Update Item" is what makes AddItem_Clicked take that branch.
        /// </summary>
        void Populatedetails(LrDetail itemDetail)
        {
            var viewmodel = BindingContext as GCItemDetailViewModel;
            var itemlist = viewmodel.ItemType;
            var packlist = viewmodel.PackingType;
            var unitlist = viewmodel.GeneralUnits;
            viewmodel.selectedItem= itemDetail.ItemType;
            viewmodel.selectedPacking = itemDetail.PackingType;
            viewmodel.selectedUnit = itemDetail.GeneralUnits;
            
            // Each of these lookups matches on Code alone, comparing both sides through ToString.
            Itemtype.SelectedIndex = GetSelectedItemtypeIdex(itemDetail, itemlist);

            Packingtype.SelectedIndex = GetSelectedPackingtypeIdex(itemDetail, packlist);

            units.SelectedIndex = GetSelectedUnitsIdex(itemDetail, unitlist);

            Qty.Text = itemDetail.ItemQty.ToString();
            Weight.Text = itemDetail.ItemActualWeight.ToString();
            ChargedWeight.Text = itemDetail.ItemChargedWeight.ToString();
            if (!string.IsNullOrEmpty(itemDetail.InvoiceNo))
            {
                InvoiceNo.Text = itemDetail.InvoiceNo.ToString();
            }

            if (!string.IsNullOrEmpty(itemDetail.ItemRate.ToString()))
            {
                Rate.Text = itemDetail.ItemRate.ToString();
            }

            InvoiceAmount.Text = itemDetail.InvoiceAmount.ToString();
            AddItem.Text = "Update Item";
            Title = "Edit Item";
        }

        /// <summary>
        /// Empty text is allowed; text that does not parse as a double reverts to the previous
        /// value, so typing "12a" after "12" restores "12".
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                double value;
                if (!(Double.TryParse(e.NewTextValue, out value)))
                {
                    ((Entry)sender).Text = e.OldTextValue;
                }
            }
        }

        /// <summary>
        /// Returns the list count when no entry's Code equals the item type's Code.
        /// </summary>
        private int GetSelectedItemtypeIdex(LrDetail itemDetail, List<ObjectReference> list)
        {
            int index = 0;
            foreach (var item in list)
            {
                if (item.Code.ToString() == itemDetail.ItemType.Code.ToString())
                {
                    return index;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Same search as above, keyed on the packing type's Code.
        /// </summary>
        private int GetSelectedPackingtypeIdex(LrDetail itemDetail, List<ObjectReference> list)
        {
            int index = 0;
            foreach (var item in list)
            {
                if (item.Code.ToString() == itemDetail.PackingType.Code.ToString())
                {
                    return index;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// Same search as above, keyed on the unit's Code.
        /// </summary>
        private int GetSelectedUnitsIdex(LrDetail itemDetail, List<ObjectReference> list)
        {
            int index = 0;
            foreach (var item in list)
            {
                if (item.Code.ToString() == itemDetail.GeneralUnits.Code.ToString())
                {
                    return index;
                }
                index++;
            }
            return index;
        }

        /// <summary>
        /// The weights are parsed before validation so that ValidateInput's charged-versus-actual
        /// check sees the current entries; blank or invalid text counts as 0.
        /// </summary>
        void AddItem_Clicked(System.Object sender, System.EventArgs e)
        {
            LrDetail itemDetail = new LrDetail();
            var vm = BindingContext as GCItemDetailViewModel;
            float.TryParse(Weight.Text, out ActualWgt);
            float.TryParse(ChargedWeight.Text, out ChargedWgt);
            if (ValidateInput())
            {
                if (vm.selectedItem != null)
                {
                    itemDetail.ItemType = new ObjectReference()
                    {
                        Text = vm.selectedItem.Text,
                        Code = vm.selectedItem.Code
                    };
                }
                else
                {
                    // Without a picker selection, the item type falls back to an entry named
                    // "Medicine"; if several match the last one wins, and if none match ItemType
                    // stays null.
                    foreach (var ct in vm.ItemType)
                    {
                        if (ct.Text == "Medicine")
                        {
                            itemDetail.ItemType = new ObjectReference()
                            {
                                Code = ct.Code,
                                Text = ct.Text
                            };
                        }
                    }
                }

                if (vm.selectedPacking != null)
                {
                    itemDetail.PackingType = new ObjectReference()
                    {
                        Text = vm.selectedPacking.Text,
                        Code = vm.selectedPacking.Code
                    };
                }
                else
                {
                    // Fallback packing is "Cartons", with the last match winning when several
                    // match.
                    var pac = vm.PackingType.Where(ct => ct.Text == "Cartons");
                    foreach (var ct in pac)
                    {
                        itemDetail.PackingType = new ObjectReference()
                        {
                            Code = ct.Code,
                            Text = ct.Text
                        };
                    }
                }

                if (vm.selectedUnit != null)
                {
                    itemDetail.GeneralUnits = new ObjectReference()
                    {
                        Text = vm.selectedUnit.Text,
                        Code = vm.selectedUnit.Code
                    };
                }
                else
                {
                    // Fallback unit is "Kg", with the last match winning when several match.
                    var kgUnits = vm.GeneralUnits.Where(ct => ct.Text == "Kg");
                    foreach (var ct in kgUnits)
                    {
                        itemDetail.GeneralUnits = new ObjectReference()
                        {
                            Code = ct.Code,
                            Text = ct.Text
                        };
                    }
                }

                if (!string.IsNullOrEmpty(Weight.Text))
                {
                    ActualWgt = float.Parse(Weight.Text);
                    itemDetail.ItemActualWeight = float.Parse(Weight.Text);
                }

                if (!string.IsNullOrEmpty(ChargedWeight.Text))
                {
                    ChargedWgt = float.Parse(ChargedWeight.Text);
                    itemDetail.ItemChargedWeight = float.Parse(ChargedWeight.Text);
                }

                if (!string.IsNullOrEmpty(Qty.Text))
                {
                    itemDetail.ItemQty = float.Parse(Qty.Text);
                }

                itemDetail.InvoiceNo = InvoiceNo.Text;
                // ValidateInput has already rejected an empty invoice amount, so only non-numeric
                // text reaches float.Parse here.
                itemDetail.InvoiceAmount = float.Parse(InvoiceAmount.Text);

                if (!string.IsNullOrEmpty(Rate.Text))
                {
                    itemDetail.ItemRate =float.Parse(Rate.Text);
                }
                

                // The button label chooses the mode: "Add Item" stores a new record, and "Update
                // Item", set by Populatedetails, edits _ItemDetail.
                if (AddItem.Text == "Add Item")
                {
                    var GCItemsPage = BindingContext as LrDetailViewModel;
                    // The new item is tagged with a DataState whose DBAction is 2 before it is
                    // stored.
                    itemDetail.DataState = new DataState();
                    itemDetail.DataState.DBAction = 2;
                    // Destination order: an active indent entry converts the LrDetail to an
                    // IndentDetail by a JSON round trip; otherwise an active LR entry gets it in
                    // lrDetails; otherwise the item itself is broadcast as an "LrItem" message.
                    if (App.IndentLrEntryEntity != null)
                        App.IndentItemlistdata.Add(JsonConvert.DeserializeObject<Model.IndentEntity.IndentDetail>(JsonConvert.SerializeObject(itemDetail)));
                    else if (App.LrEntryEntity != null)
                        App.LrEntryEntity.lrDetails.Add(itemDetail);
                    else
                    {
                        LrEntryEntity lrEntry = new LrEntryEntity();
                        List<LrDetail> lrdetails = new List<LrDetail>();
                        lrdetails.Add(itemDetail);
                        MessagingCenter.Send(itemDetail, "LrItem");
                    }
                    // DisplayAlert is not awaited, so the page is popped at once while the alert
                    // shows.
                    DisplayAlert("Alert!", "Data successfully saved!!", "Okay");
                    Navigation.PopAsync();
                }
                else if (AddItem.Text == "Update Item")
                {
                    if (!string.IsNullOrEmpty(Weight.Text))
                    {
                        ActualWgt = float.Parse(Weight.Text);
                    }

                    if (!string.IsNullOrEmpty(ChargedWeight.Text))
                    {
                        ChargedWgt = float.Parse(ChargedWeight.Text);
                    }
                    // The update branch checks again that charged weight is at least actual weight
                    // before writing anything.
                    if (ValidateInput() && ChargedWgt >= ActualWgt)
                    {
                        // These writes rely on the view model selections being non-null, which
                        // Populatedetails ensures by copying them from the edited item.
                        _ItemDetail.ItemType.Text = vm.selectedItem.Text;
                        _ItemDetail.ItemType.Code = vm.selectedItem.Code;

                        _ItemDetail.PackingType.Text = vm.selectedPacking.Text;
                        _ItemDetail.PackingType.Code = vm.selectedPacking.Code;

                        _ItemDetail.GeneralUnits.Text = vm.selectedUnit.Text;
                        _ItemDetail.GeneralUnits.Code = vm.selectedUnit.Code;

                        if (!string.IsNullOrEmpty(Qty.Text))
                        {
                            _ItemDetail.ItemQty = float.Parse(Qty.Text);
                        }
                        _ItemDetail.ItemActualWeight = ActualWgt;
                        _ItemDetail.ItemChargedWeight = ChargedWgt;

                        // The previous invoice number is kept so the row can still be found in the
                        // shared list by that number.
                        string oldInvoiceNo = _ItemDetail.InvoiceNo;
                        _ItemDetail.InvoiceNo = InvoiceNo.Text;
                        _ItemDetail.InvoiceAmount = float.Parse(InvoiceAmount.Text);

                        if (!string.IsNullOrEmpty(Rate.Text))
                        {
                            _ItemDetail.ItemRate = float.Parse(Rate.Text);
                        }

                        var data = App.Itemlistdata;
                        // The row is found by Contains/IndexOf first, and otherwise by the first
                        // entry with the old invoice number. When both searches fail, the index is
                        // -1, the list is left unchanged, and it is still sent.
                        var index = data.Contains(_ItemDetail) ? data.IndexOf(_ItemDetail) : data.FindIndex(el => el.InvoiceNo == oldInvoiceNo);
                        if (index >= 0) data[index] = _ItemDetail;
                        var itemsJson = JsonConvert.SerializeObject(data);
                        MessagingCenter.Send(itemsJson, "LrItemdetail");

                        DisplayAlert("Alert!", "Data successfully updated!!", "Okay");

                    }
                    // The page is popped whether or not the update passed validation.
                    Navigation.PopAsync();
                }
                else
                {
                    // Reached only when the button shows neither label.
                    DisplayAlert("Alert!", "Data failed to update!!", "Okay");
                }
            }
        }

        /// <summary>
        /// Checks run in order: quantity, then charged weight against actual weight, then invoice
        /// number for non-customers, then invoice amount. The first failure alerts through the main
        /// page and returns false. For the invoice number only null fails, so an emptied field
        /// passes.
        /// </summary>
        public bool ValidateInput()
        {
            if (string.IsNullOrEmpty(Qty.Text))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter Quantity!!", "Ok");
                return false;
            }
            else if (ChargedWgt < ActualWgt)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter Proper Charged Weight!!", "Ok");
                return false;
            }

            else if (Preferences.Get("LoginType","" ) != "CUSTOMER")
            {
                if (InvoiceNo.Text == null)
                {
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter Invoice No!!", "Ok");
                    return false;
                }
            }
            if (string.IsNullOrEmpty(InvoiceAmount.Text))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Message", "Please Enter Invoice Amount!!", "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each time Weight gains focus, ChargedWeight is overwritten with Weight's current text,
        /// so the two start equal and pass the charged-at-least-actual check.
        /// </summary>
        void Weight_focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            ChargedWeight.Text = Weight.Text;
        }
    }
}
