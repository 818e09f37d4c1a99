#pragma warning disable 1591

namespace Booking_Delivery_App.View {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Newtonsoft.Json;
    using Booking_Delivery_App.Model;
    using Booking_Delivery_App.Services;
    using Booking_Delivery_App.Interfaces;
    
    
    public partial class HomePage : global::Xamarin.Forms.ContentPage {
        private void PageConfig() {
            if ((global::Booking_Delivery_App.App.Mob_Feature_User!=null)) {
                this.BookingEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Booking"));
                
                this.TransactionUser.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                
                this.Transaction.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                
                this.StickerPrint.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "StickerPrint"));
                
                this.DeliveryEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Delivery"));
                
                this.TrackLr.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TrackLr"));
                
                this.QuickBook.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "QuickBooks"));
                
                this.PettyCashApprover.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "PettyCashApprover"));
                
                this.IndentBookingEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "IndentBooking"));
                
                this.QuickBook.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "QuickBooks"));
                
                this.LHS.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "LHS"));
                
                this.LAR.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "LAR"));
                
                this.GateKeeper.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "GateKeeper"));
                
                this.Temposheet.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Temposheet"));
                
                this.TSSettlement.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TSSettlement"));
                
                this.DriverDeliveryEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "DriverDeliveryEntry"));
                
                this.DriverTSSettlements.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TSSettlement"));
                
                if (((this.BookingEntry.IsVisible == false) 
                            && (global::Booking_Delivery_App.App.Login.UserType != "CUSTOMER"))) {
                    if ((this.PettyCashApprover.IsVisible == false)) {
                        this.DeliveryEntry.HorizontalOptions = LayoutOptions.Center;
                        
                        this.DeliveryEntry.VerticalOptions = LayoutOptions.Center;
                        
                        this.DeliveryEntry.TranslationX = -70;
                        
                        this.DeliveryEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Delivery"));
                        
                        this.TrackLr.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TrackLr"));
                        
                        this.StickerPrint.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "StickerPrint"));
                        
                    }
                    if ((this.StickerPrint.IsVisible == false)) {
                        this.TrackLr.TranslationX = -70;
                        
                        this.TrackLr.HorizontalOptions = LayoutOptions.Center;
                        
                        this.TrackLr.VerticalOptions = LayoutOptions.Center;
                        
                        this.TrackLr.Margin = new Thickness(0);
                        
                        this.ImgTrackLr.WidthRequest = 140;
                        
                        this.ImgTrackLr.HeightRequest = 60;
                        
                        this.ImgTrackLr.Aspect = Aspect.AspectFit;
                        
                    }
                    
                }
                
                if ((global::Booking_Delivery_App.App.Login.UserType == "CUSTOMER")) {
                    this.CustomerTrackLr.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TrackLr"));
                    
                    this.PickUpRequest.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Pickup"));
                    
                    this.Download.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "DownloadDoc"));
                    
                    this.TransactionUser.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                }
                
                if ((global::Booking_Delivery_App.App.Login.UserType == "AGENT")) {
                    this.DeliveryEntry.HorizontalOptions = LayoutOptions.Center;
                    
                    this.DeliveryEntry.VerticalOptions = LayoutOptions.Center;
                    
                    this.DeliveryEntry.TranslationX = -70;
                    
                    this.DeliveryEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Delivery"));
                    
                    this.CustomerDeliveryEntry.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "Delivery"));
                    
                    this.TransactionUser.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                }
                
                if ((global::Booking_Delivery_App.App.Login.UserType == "DATAENTRY")) {
                    this.Transaction.HorizontalOptions = LayoutOptions.Center;
                    
                    this.Transaction.VerticalOptions = LayoutOptions.Center;
                    
                    this.Transaction.TranslationX = -70;
                    
                    this.TransactionUser.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                    this.Transaction.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                }
                if ((global::Booking_Delivery_App.App.Login.UserType == "Approver")) {
                    this.Transaction.HorizontalOptions = LayoutOptions.Center;
                    
                    this.Transaction.VerticalOptions = LayoutOptions.Center;
                    
                    this.Transaction.TranslationX = -70;
                    
                    this.TransactionUser.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                    this.Transaction.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                }
                
                if ((global::Booking_Delivery_App.App.Login.UserType == "ACCOUNTS")) {
                    this.Transaction.HorizontalOptions = LayoutOptions.Center;
                    
                    this.Transaction.VerticalOptions = LayoutOptions.Center;
                    
                    this.Transaction.TranslationX = -70;
                    
                    this.TransactionUser.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                    this.Transaction.IsVisible = System.Linq.Enumerable.Any(System.Linq.Enumerable.Where(global::Booking_Delivery_App.App.Mob_Feature_User, x=> x.Features == "TransactionEntry"));
                    
                }
            }
        }
        
        private async void GetSeedData() {
            apiDataInWrap request = new apiDataInWrap();
            request.context = 0;
            request.component = 11;
            request.ClientSessionInfo = ClientSessionInfo.GetInstance();
            request.dataInPacket = new List<string>();
            var parameters = new Dictionary<string, string>();
            parameters.Add("LrId", null);
            parameters.Add("ClientCode", global::Booking_Delivery_App.App.Company.ClientCode);
            request.dataInPacket.Add(JsonConvert.SerializeObject(parameters));
            
            DependencyService.Get<IHud>().Show("Loading...");
            var service = new RestService();
            apiDataOutWrap response = await service.GetSeedData(request);
            DependencyService.Get<IHud>().Dismiss();
        }
        
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new BookingPage());
        }
        
        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new DeliveryPage());
        }
        
        private void Menu_Clicked(object sender, EventArgs e) {
            (Application.Current.MainPage as MasterDetailPage).IsPresented = true;
        }
        
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new TrackingPage(null));
        }
        
        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new PickupReqListPage());
        }
        
        private async void TapGestureRecognizer_Tapped_4(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new DownLoadPage());
        }
        
        private async void chartanalytics_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new ChartPage());
        }
        
        private async void Strikerprinting_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new PrintDocPage(null));
        }
        
        private async void TransactionTap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new TransactionListDataPage());
        }
        
        private async void Reports_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new AllReports());
        }
        
        private async void dispatchtap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new DispatchPage());
        }
        
        private async void QuickBooktap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new QuickBookingListPage());
        }
        
        private async void PettyCashApprover_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new PettyCashPage());
        }
        
        private async void Indentbooking_Tapped(object sender, EventArgs e) {
            var parameters = new Dictionary<string, string> {
                { "LrId", null },
                { "ClientCode", global::Booking_Delivery_App.App.Company.ClientCode }
            };
            apiDataInWrap request = new apiDataInWrap {
                context = 0,
                component = 3,
                ClientSessionInfo = ClientSessionInfo.GetInstance(),
                dataInPacket = new List<string>()
            };
            request.dataInPacket.Add(JsonConvert.SerializeObject(parameters));
            
            IHud hud = DependencyService.Get<IHud>();
            hud.Show("Loading...");
            apiDataOutWrap response = await new RestService().GetSeedData(request);
            DependencyService.Get<IHud>().Dismiss();
            
            await this.Navigation.PushAsync(new IndentBookingList());
        }
        
        private async void LHStap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new LHSLoadingListPage());
        }
        
        private async void LARtap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new LARUnlodingListPage());
        }
        
        private async void Gatekeepertap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new GateKeeperPage());
        }
        
        private async void Temposheettap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new TemposheetListPage());
        }
        
        private async void TSSettlementtap_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new TSSettelementListPage());
        }
        
        private void VehicletoVehicle_Tapped(object sender, EventArgs e) {
        }
        
        private async void DriverTSSettlement_Tapped(object sender, EventArgs e) {
            await this.Navigation.PushAsync(new TSSettelementListPage());
        }
    }
}

#pragma warning restore 1591
