/*
 * Shows a print page for one selected LR entity through a PrintViewModel bound to it; the chosen
 * print scope toggles the two number frames and may preset the view model's start and end numbers.
 */
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Renderer;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Microcharts;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintDocPage : ContentPage
    {
        public PrintViewModel vm;
        public PrintDocPage(Model.LrEntity selectedlrEntity)
        {
            InitializeComponent();
            BindingContext = vm = new PrintViewModel(Navigation, selectedlrEntity);

        }

        private void Range_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radio = sender as RadioButton;
            // Value is an object, so only a string equal to one of the cases has an effect;
            // anything else falls to default.
            var value = radio.Value;
            switch (value)
            {
                case "Single":
                    FrmNo.IsVisible = false;
                    FrmToNo.IsVisible = false;
                    vm.FromNo = 1;
                    vm.ToNo = 1;
                    break;
                // Range leaves FromNo and ToNo as they were, for the user to edit in the frames
                // now shown.
                case "Range":
                    FrmNo.IsVisible = true;
                    FrmToNo.IsVisible = true;
                    break;
                case "All":
                    FrmNo.IsVisible = false;
                    FrmToNo.IsVisible = false;
                    vm.FromNo = 1;
                    // Unlike Single's 1, ToNo is 0 here, the only value separating the two
                    // choices.
                    vm.ToNo = 0;
                    break;
                default:
                    break;
            }
        }
    }

}
