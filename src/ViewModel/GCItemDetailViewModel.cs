/*
 * Supplies the pick lists and current selections for an item detail page from the app's seed data.
 * The constructor copies the option lists named ITEM_LIST, PACKAGING_TYPES and GEN_UNITS into
 * ItemType, PackingType and GeneralUnits, and the three selection properties hold what the user
 * picks from them. BackClicked pops the page off the navigation stack.
 */
using Booking_Delivery_App.Model;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Booking_Delivery_App.ViewModel
{
    class GCItemDetailViewModel : BaseViewModel
    {
        public INavigation Navigation { get; set; }

        private List<ObjectReference> _itemType;
        private List<ObjectReference> _packingtype;
        private List<ObjectReference> _units;

        public GCItemDetailViewModel(INavigation navigation)
        {
            Navigation = navigation;
            // If several entries share a ListName, the loop leaves the last one's options in
            // place; with no match, the property stays null.
            var dataList = App.seedData.ListData.Where(c => c.ListName == "ITEM_LIST");
            foreach (var l in dataList)
            {
                ItemType = l.ListOptions;
            }
            var packingtypelist = App.seedData.ListData.Where(c => c.ListName == "PACKAGING_TYPES");
            foreach (var s in packingtypelist)
            {
                PackingType = s.ListOptions;
            }
            var listunit = App.seedData.ListData.Where(c => c.ListName == "GEN_UNITS");
            foreach (var s in listunit)
            {
                GeneralUnits = s.ListOptions;
            }
        }
        public Command BackClicked
        {
            get
            {
                return new Command(async () =>
                {
                    await Navigation.PopAsync();
                });
            }
        }
        public List<ObjectReference> ItemType
        {
            get
            {
                return _itemType;
            }
            // Null is ignored, so an entry without options does not overwrite a list set earlier.
            set
            {
                if (value != null)
                {
                    _itemType = value; OnPropertyChanged("ItemType");
                }
            }
        }
        public List<ObjectReference> PackingType
        {
            get
            {
                return _packingtype;
            }
            set
            {
                if (value != null)
                {
                    _packingtype = value; OnPropertyChanged("PackingType");
                }
            }
        }
        public List<ObjectReference> GeneralUnits
        {
            get
            {
                return _units;
            }
            set
            {
                if (value != null)
                {
                    _units = value; OnPropertyChanged("GeneralUnits");
                }
            }
        }

        /// <summary>
        /// Unlike the packing and unit selections, this one accepts null, so it can be cleared.
        /// </summary>
        private ObjectReference _selectedtype;
        public ObjectReference selectedItem
        {
            get => _selectedtype;
            set
            {
                _selectedtype = value;
                OnPropertyChanged("selectedItem");
            }
        }

        private ObjectReference _selectedpackingtype;
        public ObjectReference selectedPacking
        {
            get => _selectedpackingtype;
            // Null keeps the previous selection but still raises the change notification, so the
            // view reads the kept value back.
            set
            {
                if (value != null)
                {
                    _selectedpackingtype = value;
                }
                OnPropertyChanged("selectedPacking");
            }
        }


        private ObjectReference _selectedUnit;
        public ObjectReference selectedUnit
        {
            get => _selectedUnit;
            // Same rule as selectedPacking: null is ignored, yet the notification is still raised.
            set
            {
                if (value != null)
                {
                    _selectedUnit = value;
                }
                OnPropertyChanged("selectedUnit");
            }
        }
    }
}
