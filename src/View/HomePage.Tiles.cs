/*
 * Shows or hides the home page's tiles and opens the page behind each tile. PageConfig reads the
 * shared App.Mob_Feature_User list and App.Login.UserType and sets each tile's IsVisible from the
 * feature names found in the list. For some user types it also centres a tile and moves it
 * sideways. Each tap handler pushes a new page onto the Navigation stack. GetSeedData and
 * Indentbooking build an apiDataInWrap request holding one JSON parameter packet, send it through
 * RestService and show a loading HUD while the request is awaited.
 */
namespace Booking_Delivery_App.View {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Forms;
    using Newtonsoft.Json;
    using Booking_Delivery_App.Model;
    using Booking_Delivery_App.Services;
    using Booking_Delivery_App.Interfaces;
    
    
    public partial class HomePage : ContentPage {
        /// <summary>
        /// A tile is visible when any entry's Features string equals its literal key. The string
        /// comparison is exact and case-sensitive. If App.Mob_Feature_User is null, the whole
        /// method does nothing and every tile keeps its current visibility.
        /// </summary>
        private void PageConfig() {
            // Inside this block App.Login is read without a null check, so it must already be set
            // whenever the feature list is set.
            if (App.Mob_Feature_User != null) {
                // For example, a list holding only "Delivery" and "TrackLr" shows DeliveryEntry
                // and TrackLr and hides every other tile assigned in this block.
                BookingEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Booking");
                
                // TransactionUser and Transaction use the same "TransactionEntry" key, so they are
                // shown or hidden together.
                TransactionUser.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                
                Transaction.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                
                StickerPrint.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "StickerPrint");
                
                DeliveryEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Delivery");
                
                TrackLr.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TrackLr");
                
                // The key here is "QuickBooks" with a trailing s, not the tile name.
                QuickBook.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "QuickBooks");
                
                PettyCashApprover.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "PettyCashApprover");
                
                IndentBookingEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "IndentBooking");
                
                QuickBook.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "QuickBooks");
                
                LHS.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "LHS");
                
                LAR.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "LAR");
                
                GateKeeper.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "GateKeeper");
                
                Temposheet.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Temposheet");
                
                TSSettlement.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TSSettlement");
                
                DriverDeliveryEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "DriverDeliveryEntry");
                
                // DriverTSSettlements uses the same "TSSettlement" key as TSSettlement, so the two
                // tiles appear together.
                DriverTSSettlements.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TSSettlement");
                
                // This layout step reads the visibility set above, so it must run after those
                // assignments. It applies only when the booking tile is hidden and the user is not
                // a customer.
                if (BookingEntry.IsVisible == false
                            && App.Login.UserType != "CUSTOMER") {
                    // With both booking and petty-cash tiles hidden, DeliveryEntry is centred and
                    // shifted 70 units left. TranslationX moves the rendered view without changing
                    // its layout slot.
                    if (PettyCashApprover.IsVisible == false) {
                        DeliveryEntry.HorizontalOptions = LayoutOptions.Center;
                        
                        DeliveryEntry.VerticalOptions = LayoutOptions.Center;
                        
                        DeliveryEntry.TranslationX = -70;
                        
                        DeliveryEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Delivery");
                        
                        TrackLr.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TrackLr");
                        
                        StickerPrint.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "StickerPrint");
                        
                    }
                    // When sticker printing is hidden, TrackLr is centred, shifted left and its
                    // margin cleared. Its image is then set to 140 by 60, and AspectFit scales it
                    // to fit inside that box with its ratio kept.
                    if (StickerPrint.IsVisible == false) {
                        TrackLr.TranslationX = -70;
                        
                        TrackLr.HorizontalOptions = LayoutOptions.Center;
                        
                        TrackLr.VerticalOptions = LayoutOptions.Center;
                        
                        TrackLr.Margin = new Thickness(0);
                        
                        ImgTrackLr.WidthRequest = 140;
                        
                        ImgTrackLr.HeightRequest = 60;
                        
                        ImgTrackLr.Aspect = Aspect.AspectFit;
                        
                    }
                    
                }
                
                // The customer tiles are set only in this branch. For other user types,
                // CustomerTrackLr, PickUpRequest and Download keep whatever visibility they had.
                // CustomerTrackLr uses the same "TrackLr" key as TrackLr.
                if (App.Login.UserType == "CUSTOMER") {
                    CustomerTrackLr.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TrackLr");
                    
                    PickUpRequest.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Pickup");
                    
                    Download.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "DownloadDoc");
                    
                    TransactionUser.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                }
                
                // For agents, DeliveryEntry gets the same centring and 70-unit shift as the
                // non-customer branch above. CustomerDeliveryEntry is shown under the same
                // "Delivery" key.
                if (App.Login.UserType == "AGENT") {
                    DeliveryEntry.HorizontalOptions = LayoutOptions.Center;
                    
                    DeliveryEntry.VerticalOptions = LayoutOptions.Center;
                    
                    DeliveryEntry.TranslationX = -70;
                    
                    DeliveryEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Delivery");
                    
                    CustomerDeliveryEntry.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "Delivery");
                    
                    TransactionUser.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                }
                
                // The DATAENTRY, Approver and ACCOUNTS branches do the same thing: they centre
                // Transaction, shift it 70 left and set both transaction tiles from
                // "TransactionEntry".
                if (App.Login.UserType == "DATAENTRY") {
                    Transaction.HorizontalOptions = LayoutOptions.Center;
                    
                    Transaction.VerticalOptions = LayoutOptions.Center;
                    
                    Transaction.TranslationX = -70;
                    
                    TransactionUser.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                    Transaction.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                }
                // The == check is case-sensitive, so this branch matches only the exact mixed-case
                // value "Approver".
                if (App.Login.UserType == "Approver") {
                    Transaction.HorizontalOptions = LayoutOptions.Center;
                    
                    Transaction.VerticalOptions = LayoutOptions.Center;
                    
                    Transaction.TranslationX = -70;
                    
                    TransactionUser.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                    Transaction.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                }
                
                if (App.Login.UserType == "ACCOUNTS") {
                    Transaction.HorizontalOptions = LayoutOptions.Center;
                    
                    Transaction.VerticalOptions = LayoutOptions.Center;
                    
                    Transaction.TranslationX = -70;
                    
                    TransactionUser.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                    Transaction.IsVisible = App.Mob_Feature_User.Any(x => x.Features == "TransactionEntry");
                    
                }
            }
        }
        
        /// <summary>
        /// Builds a seed request with context 0 and the Component.Seed value cast to int.
        /// dataInPacket holds one JSON string, and Newtonsoft writes the null LrId as a JSON null,
        /// giving {"LrId":null,"ClientCode":"…"}. Because the method is async void, callers cannot
        /// await it or observe its exceptions.
        /// </summary>
        private async void GetSeedData() {
            apiDataInWrap request = new apiDataInWrap();
            request.context = 0;
            request.component = (int)Component.Seed;
            request.ClientSessionInfo = ClientSessionInfo.GetInstance();
            request.dataInPacket = new List<string>();
            var parameters = new Dictionary<string, string>();
            parameters.Add("LrId", null);
            parameters.Add("ClientCode", App.Company.ClientCode);
            request.dataInPacket.Add(JsonConvert.SerializeObject(parameters));
            
            // The HUD is shown before the request is awaited and dismissed after the response
            // returns.
            DependencyService.Get<IHud>().Show("Loading...");
            var service = new RestService();
            apiDataOutWrap response = await service.GetSeedData(request);
            DependencyService.Get<IHud>().Dismiss();
        }
        
        /// <summary>
        /// Each tap creates a new page instance, so a quick double tap can push two copies of the
        /// page.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e) {
            await Navigation.PushAsync(new BookingPage());
        }
        
        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e) {
            await Navigation.PushAsync(new DeliveryPage());
        }
        
        /// <summary>
        /// This requires Application.Current.MainPage to be a MasterDetailPage. Otherwise the
        /// as-cast yields null and setting IsPresented throws. Setting IsPresented to true opens
        /// the master (menu) pane.
        /// </summary>
        private void Menu_Clicked(object sender, EventArgs e) {
            (Application.Current.MainPage as MasterDetailPage).IsPresented = true;
        }
        
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            // TrackingPage is created with a null argument here.
            await Navigation.PushAsync(new TrackingPage(null));
        }
        
        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e) {
            await Navigation.PushAsync(new PickupReqListPage());
        }
        
        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e) {
            await Navigation.PushAsync(new DownLoadPage());
        }
        
        private async void chartanalytics_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new ChartPage());
        }
        
        private async void Strikerprinting_Tapped(object sender, EventArgs e) {
            // PrintDocPage is also created with a null argument.
            await Navigation.PushAsync(new PrintDocPage(null));
        }
        
        private async void TransactionTap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new TransactionListDataPage());
        }
        
        private async void Reports_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new AllReports());
        }
        
        private async void dispatchtap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new DispatchPage());
        }
        
        private async void QuickBooktap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new QuickBookingListPage());
        }
        
        private async void PettyCashApprover_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new PettyCashPage());
        }
        
        /// <summary>
        /// Sends the same parameter packet as GetSeedData, but with component set to the literal 3.
        /// The push to IndentBookingList waits until the request has been awaited and the HUD
        /// dismissed, so the list page opens only after the call returns.
        /// </summary>
        private async void Indentbooking_Tapped(object sender, EventArgs e) {
            var parameters = new Dictionary<string, string> {
                { "LrId", null },
                { "ClientCode", App.Company.ClientCode }
            };
            apiDataInWrap request = new apiDataInWrap {
                context = 0,
                component = 3,
                ClientSessionInfo = ClientSessionInfo.GetInstance(),
                dataInPacket = new List<string>()
            };
            request.dataInPacket.Add(JsonConvert.SerializeObject(parameters));
            
            // The HUD instance is fetched through DependencyService, which returns the platform
            // implementation registered for IHud.
            IHud hud = DependencyService.Get<IHud>();
            hud.Show("Loading...");
            apiDataOutWrap response = await new RestService().GetSeedData(request);
            DependencyService.Get<IHud>().Dismiss();
            
            await Navigation.PushAsync(new IndentBookingList());
        }
        
        private async void LHStap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new LHSLoadingListPage());
        }
        
        private async void LARtap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new LARUnlodingListPage());
        }
        
        private async void Gatekeepertap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new GateKeeperPage());
        }
        
        /// <summary>
        /// Opens the list of tempo sheets.
        /// </summary>
        private async void Temposheettap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new TemposheetListPage());
        }
        
        /// <summary>
        /// This handler and DriverTSSettlement_Tapped open the same TSSettelementListPage.
        /// </summary>
        private async void TSSettlementtap_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new TSSettelementListPage());
        }
        
        private void VehicletoVehicle_Tapped(object sender, EventArgs e) {
        }
        
        private async void DriverTSSettlement_Tapped(object sender, EventArgs e) {
            await Navigation.PushAsync(new TSSettelementListPage());
        }
    }
}
