/*
 * Builds the menu and a Detail that starts on HomePage. Each menu selection replaces the Detail
 * and closes the menu.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.View;
using System;
using Xamarin.Forms;

namespace Booking_Delivery_App
{
    // the signed-in shell: the menu (Master) beside the pages it opens
    public class MainPage : MasterDetailPage
    {
        readonly Master master;

        public MainPage()
        {
            master = new Master();
            Master = master;
            Detail = new NavigationPage(new HomePage());
            master.menuList.ItemSelected += MenuList_ItemSelected;
            // A "SwitchMaster" message turns the menu's swipe gesture on or off.
            MessagingCenter.Subscribe<object, bool>(this, "SwitchMaster", (sender, enabled) => IsGestureEnabled = enabled);
        }

        private void MenuList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MasterPageItem item)
            {
                IsGestureEnabled = true;
                // Creates a new instance of the item's TargetType, so the opened page starts fresh
                // each time.
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                // Clearing the selection lets the same item be chosen again; it raises
                // ItemSelected once more, with a null SelectedItem.
                master.menuList.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
