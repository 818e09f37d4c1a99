/*
 * Shows a delivery report list for the current company, login and branch, with search by LR id, a
 * date filter, a PDF link and a tap-through to tracking. The ReportData given to the constructor
 * fixes the report Type, which sets the page title, is sent with every request and picks the PDF
 * URL template. Each query fills a ReportData request from App.Company, App.Login and
 * App.SelectedBranch and sends it through RestService.GetReportData. On a positive Result, the
 * first dataOutPacket entry is read as a JSON list into the view model's DeliveryReportDataList.
 * The filter path swaps in a paging collection that loads further pages on demand and stops once
 * the server's total is reached.
 */
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace Booking_Delivery_App.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeliveryReport : ContentPage
	{
		/// <summary>
		/// Report request from the caller; only its Type is read after construction.
		/// </summary>
		ReportData Reporttype;


		public DeliveryReportViewModel viewModel;

		/// <summary>
		/// Upper bound for paging. It starts at 200 and is replaced by the server total after each
		/// filtered page load.
		/// </summary>
		int MaxRecords = 200;

		const int PageSize = 10;
		public InfiniteScrollCollection<ReportData> pendingDataList = new InfiniteScrollCollection<ReportData>();
		/// <summary>
		/// Shared by every load-more call of the filtered collection; each call overwrites its list
		/// and total.
		/// </summary>
		PagingResult<ReportData> pendinglists = new PagingResult<ReportData>();
		public DeliveryReport(ReportData reportData)
		{
			InitializeComponent();
			// The empty-result label stays hidden until a query returns no rows.
			status.IsVisible = false;
			Reporttype = reportData;
            if (Reporttype.Type == "DeliveryPendingReport")
            {
				Title = "Delivery Pending Report";
            }
			BindingContext = viewModel = new DeliveryReportViewModel(Navigation, reportData);

		}
		/// <summary>
		/// An LR id in the search box sends one unpaged request with no dates and replaces the list
		/// with the result. An empty box reloads the default list instead.
		/// </summary>
		private async void lrSearch_Clicked(object sender, EventArgs e)
		{
			List<ReportData> oPending = new List<ReportData>();
			if (!string.IsNullOrWhiteSpace(SearchText.Text))
			{
				ReportData pendingData = new ReportData();
				pendingData.ClientCode = App.Company.ClientCode;
				pendingData.Created_by = App.Login.Id.ToString();
				pendingData.FromBranch = App.SelectedBranch.Id.ToString();
				pendingData.Type = Reporttype.Type;
				pendingData.PageNo = 0;
				pendingData.FromDate = null;
				pendingData.ToDate = null;
				pendingData.Lr_id = SearchText.Text;
				DependencyService.Get<IHud>().Show("Loading...");
				RestService restservice = new RestService();
				var res = await restservice.GetReportData(pendingData);
				// A Result of zero or less leaves the current list as it is and only hides the
				// loading overlay.
				if (res.Result > 0)
				{

					oPending = JsonConvert.DeserializeObject<List<ReportData>>(res.dataOutPacket[0]);
					viewModel.DeliveryReportDataList.Clear(); viewModel.DeliveryReportDataList.AddRange(oPending);
					DependencyService.Get<IHud>().Dismiss();

					if (oPending.Count == 0)
					{
						status.IsVisible = true;
					}
					else
					{
						viewModel.count = "Count :" + oPending.Count;

						status.IsVisible = false;
					}
				}
				else
					DependencyService.Get<IHud>().Dismiss();





			}
			else
			{
				// Hides the empty label because the default list is loaded by the view model, not
				// by this query.
				viewModel.LoadPendingList();
				status.IsVisible = false;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs every time the page is shown, including on return from TrackingPage, so the
			// list is reloaded each time.
			viewModel.LoadPendingList();
		}

		/// <summary>
		/// Resets the end date and the search box, then rebinds ItemsSource so the list view reads
		/// whichever collection the view model now holds.
		/// </summary>
		private void cancel_Clicked(object sender, EventArgs e)
		{
			viewModel.ToDate = DateTime.Today;
			SearchText.Text = null;
			status.Text = null;
			viewModel.LoadPendingList();
			DeliveryReportList.SetBinding(ListView.ItemsSourceProperty, "DeliveryReportDataList");
		}
		private async void Filter_Clicked(object sender, EventArgs e)
		{
			// Replaces the view model's collection with one that fetches pages on demand.
			// LoadFilterData then clears it and fills the first page.
			viewModel.DeliveryReportDataList = new InfiniteScrollCollection<ReportData>
			{
				OnLoadMore = async () =>
				{
					IsBusy = true;
					ReportData reportData = new ReportData();
					reportData.ClientCode = App.Company.ClientCode;
					reportData.Created_by = App.Login.Id.ToString();
					reportData.FromBranch = App.SelectedBranch.Id.ToString();
					reportData.Type = Reporttype.Type;
					// The page number is zero-based and comes from the rows already loaded. For
					// example, 20 rows / 10 = page 2, and an empty list asks for page 0.
					reportData.PageNo = viewModel.DeliveryReportDataList.Count / PageSize;
					reportData.FromDate = viewModel.FromDate;
					reportData.ToDate = viewModel.ToDate;
					reportData.Lr_id = SearchText.Text;

					RestService restservice = new RestService();
					var result = await restservice.GetReportData(reportData);
					pendinglists.LrLists = result.Result > 0 ? JsonConvert.DeserializeObject<List<ReportData>>(result.dataOutPacket[0].ToString()) : new List<ReportData>();
					var count = 0;

					// Every row carries the same Totalcount field, so the last row's value is
					// kept. An empty page leaves 0, and that 0 then stops further loading.
					foreach (var l in pendinglists.LrLists)
					{
						count = l.Totalcount;
					}
					pendinglists.TotalCount = count;
					MaxRecords = pendinglists.TotalCount;
					IsBusy = false;

					return pendinglists.LrLists;
				},
				OnCanLoadMore = () =>
				{
					// Paging runs only when there is no LR search, and it goes on while fewer rows
					// are loaded than the last known total.
					if (string.IsNullOrEmpty(SearchText.Text))
					{
						return viewModel.DeliveryReportDataList.Count < MaxRecords;
					}
					else
					{
						return false;
					}
				}
			};
			LoadFilterData();
		}

		/// <summary>
		/// Loads page 0 for the chosen dates and search text and sets the count label. With rows,
		/// the label shows the server total; with no rows, it shows 0.
		/// </summary>
		private async void LoadFilterData()
		{
			PagingResult<ReportData> lrlists = new PagingResult<ReportData>();

			var fromdate = txtFromDate.Date.ToString("yyyy/MM/dd");
			var todate = txtToDate.Date.ToString("yyyy/MM/dd");
			List<ReportData> oPending = new List<ReportData>();
			ReportData pendingData = new ReportData();
			pendingData.ClientCode = App.Company.ClientCode;
			pendingData.Created_by = App.Login.Id.ToString();
			pendingData.FromBranch = App.SelectedBranch.Id.ToString();
			pendingData.Type = Reporttype.Type;
			pendingData.PageNo = 0;
			pendingData.FromDate = viewModel.FromDate;
			pendingData.ToDate = viewModel.ToDate;
			pendingData.Lr_id = SearchText.Text;
			DependencyService.Get<IHud>().Show("Loading...");
			RestService restservice = new RestService();
			var res = await restservice.GetReportData(pendingData);
			if (res.Result > 0)
			{

				oPending = JsonConvert.DeserializeObject<List<ReportData>>(res.dataOutPacket[0]);
				lrlists.LrLists = JsonConvert.DeserializeObject<List<ReportData>>(res.dataOutPacket[0].ToString());
				int totalcount = 0;
				foreach (var l in lrlists.LrLists)
				{
					totalcount = l.Totalcount;
				}
				lrlists.TotalCount = totalcount;
				var count = 0;
				// Both branches replace the list. They differ only in the source of the count
				// text.
				if (lrlists.LrLists.Any())
				{
					foreach (var l in lrlists.LrLists)
					{
						count = l.Totalcount;
					}

					viewModel.DeliveryReportDataList.Clear();
					viewModel.DeliveryReportDataList.AddRange(lrlists.LrLists);
					viewModel.count = "Count :" + lrlists.TotalCount; ;
				}
				else
				{
					foreach (var l in lrlists.LrLists)
					{
						count = l.Totalcount;
					}

					viewModel.DeliveryReportDataList.Clear();
					viewModel.DeliveryReportDataList.AddRange(lrlists.LrLists);
					viewModel.count = "Count :" + lrlists.LrLists.Count().ToString();
				}
				lrlists.TotalCount = count;
				if (lrlists.TotalCount < 0)
				{
					await Application.Current.MainPage.DisplayAlert("Alert", " No Data Found!!", "OK");
				}

				DependencyService.Get<IHud>().Dismiss();
				if (viewModel.DeliveryReportDataList.Count == 0)
				{
					status.IsVisible = true;
				}
				else
					status.IsVisible = false;


			}

			else
			{
				viewModel.LoadPendingList();
				status.IsVisible = false;
			}
		}


		/// <summary>
		/// OpenReportPdfAsync contains no await, so its task has already finished here. The page is
		/// popped and the message shown whether the URL was opened or not.
		/// </summary>
		private void downloaddoc_Clicked(object sender, EventArgs e)
		{
			Model.ReportData reportData = new Model.ReportData();
			reportData.ClientCode = App.Company.ClientCode;
			reportData.Created_by = App.Login.Id.ToString();
			reportData.FromBranch = App.SelectedBranch.Id.ToString();
			reportData.Type = Reporttype.Type;

			reportData.PageNo = 0;
			reportData.FromDate = viewModel.FromDate.Date;
			reportData.ToDate = viewModel.ToDate.Date;

			var openTask = OpenReportPdfAsync(reportData);
			if (openTask.IsCompleted)
			{
				Navigation.PopAsync();
				Application.Current.MainPage.DisplayAlert("Message", "PDF downloaded sucessfully! ", "Ok");
			}
				
		}

		/// <summary>
		/// Fills the report URL template's placeholders and opens the URL in the platform handler.
		/// It returns false, and opens nothing, when either date is null.
		/// </summary>
		public async
		Task<bool>
		OpenReportPdfAsync(ReportData pendingData)
		{
			var Url = "";
			if (pendingData.Type == "DeliveryPendingReport")
			{

				Url = App.seedData.AppVariables.PendingDeliveryReport_URL;
			}
			else
			{
				Url = App.seedData.AppVariables.DeliveryReport_URL;
			}



			if (pendingData.FromDate != null && pendingData.ToDate != null)
			{
				// Dates go into the URL as dd/MM/yyyy, for example 05/03/2024.
				var printUrl = Url.Replace("[FromDate]", pendingData.FromDate.Value.ToString("dd/MM/yyyy"));
				var printUrl1 = printUrl.Replace("[Todate]", pendingData.ToDate.Value.ToString("dd/MM/yyyy"));
				printUrl1 = printUrl1.Replace("[LoginUserName]", App.Login.Id.ToString());
				// Only some templates carry a branch placeholder, so the branch id is inserted
				// only where one is present.
				if (printUrl1.Contains("[FromBranch]"))
				{
					printUrl1 = printUrl1.Replace("[FromBranch]", App.SelectedBranch.Id.ToString());
				}
				Device.OpenUri(new System.Uri(printUrl1));
				return true;
			}
			return false;

		}

		private async void DeliveryReportList_ItemTapped(object sender, ItemTappedEventArgs e)
		{

			// Taps on items that are not ReportData are ignored.
			var dataItem = e.Item as ReportData;

			if (dataItem != null)
			{
				await Navigation.PushAsync(new TrackingPage(dataItem));
			}
		
		}
	}
}
