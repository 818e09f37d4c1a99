using Xamarin.Forms;

namespace Booking_Delivery_App.View
{
[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class LHSLoadingListPage : global::Xamarin.Forms.ContentPage {
    public LHSLoadingListPage() {
        this.InitializeComponent();
        status.IsVisible = false;
        this.BindingContext = new Booking_Delivery_App.ViewModel.LHS_LoadingViewModel(this.Navigation);
    }
    private void ImageButton_Clicked(object sender, System.EventArgs e) {
        Booking_Delivery_App.ViewModel.LHS_LoadingViewModel vm = this.BindingContext as Booking_Delivery_App.ViewModel.LHS_LoadingViewModel;
        SearchText.Text = null;
        status.Text = null;
        vm.GetLHSList();
        LRList.ItemsSource = vm.LHSHeadList;
    }
    private async void Searchbtn_Clicked(object sender, System.EventArgs e)
    {
        System.Collections.Generic.List<Booking_Delivery_App.Model.LAREntity> oLrList = new System.Collections.Generic.List<Booking_Delivery_App.Model.LAREntity>();
        Booking_Delivery_App.ViewModel.LHS_LoadingViewModel vm = BindingContext as Booking_Delivery_App.ViewModel.LHS_LoadingViewModel;
           
            if (!string.IsNullOrWhiteSpace(SearchText.Text))
            {

                System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "GDMNo", SearchText.Text},
                    { "PageNo", "0" },
                    { "LoginBranch",App.SelectedBranch.Id.ToString() },
                    {"ClientCode",App.Company.ClientCode }
                };
                DependencyService.Get<Interfaces.IHud>().Show("Loading...");
                Services.RestService restservice = new Booking_Delivery_App.Services.RestService();
                Model.apiDataOutWrap res = await restservice.GetLHSData(values);
                if (res.Result > 0)
                {
                    oLrList = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Booking_Delivery_App.Model.LAREntity>>(res.dataOutPacket[0]);
                    LRList.ItemsSource = oLrList;
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                    if (oLrList.Count == 0)
                    {
                        status.IsVisible = true;
                    }

                    else
                    {
                        vm.Entriescount = "Count :" + oLrList.Count.ToString();
                        status.IsVisible = false;
                    }
                }
                else
                {
                    DependencyService.Get<Interfaces.IHud>().Dismiss();
                }
            
        }
            else
            {
                vm.GetLHSList();
                status.IsVisible = false;
            }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        Booking_Delivery_App.ViewModel.LHS_LoadingViewModel vm = this.BindingContext as Booking_Delivery_App.ViewModel.LHS_LoadingViewModel;
        vm.GetLHSList();
    }
    private void Cancelimg_Clicked(object sender, System.EventArgs e)
    {
        Booking_Delivery_App.ViewModel.LHS_LoadingViewModel vm = this.BindingContext as Booking_Delivery_App.ViewModel.LHS_LoadingViewModel;
        SearchText.Text = null;
        status.Text = null;
        vm.GetLHSList();
    }
    private async void LRList_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
    {
        System.Collections.Generic.List<Booking_Delivery_App.Model.LAREntity> olarEntity = new System.Collections.Generic.List<Booking_Delivery_App.Model.LAREntity>();
        LRList.SelectedItem = null;
        Booking_Delivery_App.Model.LAREntity _lrdata = e.Item as Booking_Delivery_App.Model.LAREntity;
        System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>
            {
                {"LHSNo",_lrdata.LHSNo },
                {"LoginBranch",App.SelectedBranch.Id.ToString()},
                {"PageNo","0" },
                {"ClientCode",App.Company.ClientCode }
            };
        DependencyService.Get<Interfaces.IHud>().Show("Loading...");
        Services.RestService restservice = new Booking_Delivery_App.Services.RestService();
        Model.apiDataOutWrap res = await restservice.GetLHSDetailData(values);
        if (res.Result <= 0) { DependencyService.Get<Interfaces.IHud>().Dismiss(); return; }
        olarEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<Model.LAREntity>>(res.dataOutPacket[0]);
        DependencyService.Get<Interfaces.IHud>().Dismiss();
        await Navigation.PushAsync(new LHSPage(olarEntity));
    }
    private void BtnNewLrEntry_Clicked(object sender, System.EventArgs e)
    {
        Navigation.PushAsync(new LHSPage(null));
    }
}
}
