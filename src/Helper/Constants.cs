/*
 * Collects the alert titles, button and message text, and the server base address with the
 * relative route of each server call, all as static string fields. None of them is readonly or
 * const, so any code can reassign a value at run time and every later reader sees the new one.
 * Routes carry no leading slash and the base address ends with one, so plain concatenation of the
 * two yields a single separator.
 */
namespace Booking_Delivery_App.Helper
{
	public static class AlertConstants
	{
		/// <summary>
		/// Short titles for alert dialogs; the longer body text for the same situation lives in
		/// MessageHelper.
		/// </summary>
		public static string Alert = "Alert!";
		public static string Warning = "Warning!";
		public static string Success = "Success!";
		public static string Error = "Error!";
		public static string NoNetwork = "Network not found!";
		/// <summary>
		/// AlertConstants.NoInternet and MessageHelper.NoInternet share a name but hold a title and
		/// a full sentence, so references need the class prefix to pick the right one.
		/// </summary>
		public static string NoInternet = "Connection failed!";
	}
	public static class ButtonConstants
	{
		public static string OkayButton = "Okay";
	}

	public static class MessageHelper
	{
		public static string NoInternet = "Please check internet connectivity.";
	}

	/// <summary>
	/// Because the base address is a mutable static, reassigning it affects every request URL built
	/// afterwards but not URLs already composed from it.
	/// </summary>
	public static class Constants
	{
		// the company's registration server; the host sets it from --server
		public static string serviceURL = "http://127.0.0.1:5080/";

		/// <summary>
		/// Every route shares the api/App/ prefix and differs only in the final action name, so
		/// renaming a server action means changing just the matching string here.
		/// </summary>
		public static string GetUserPassword = "api/App/GetUserPassword";
		public static string ValidateDriverLogin = "api/App/ValidateDriverLogin";
		public static string GetAppPageconfig = "api/App/GetAppPageconfig";
		public static string GetSite = "api/App/GetSite";
		public static string GetDept = "api/App/GetDept";
		public static string GetFinYear = "api/App/GetFinYear";
		public static string GetWebtransDefaults = "api/App/GetWebtransDefaults";
		public static string GetBranch = "api/App/GetBranch";
		public static string InvokeApi = "api/App/InvokeApi";
		public static string GetDeliveryLrData = "api/App/GetDeliveryLrData";
		public static string SaveDeliveryData = "api/App/SaveDeliveryData";
		public static string SaveLRDeliveryData = "api/App/SaveLRDeliveryData";
		public static string GetBookingPageConfig = "api/App/GetBookingPageConfig";
		public static string GetLrTrackingData = "api/App/GetLrTrackingData";
		public static string GetUserData = "api/App/GetUserData";
		public static string GetChartData = "api/App/GetChartData";
		public static string GetPickupRequest = "api/App/GetPickupRequest";
		public static string SavePickupRequest = "api/App/SavePickupRequest";
		public static string GetPrintLrData = "api/App/GetPrintLrData";
		public static string GetPendingData = "api/App/GetPendingData";
		public static string SaveMasterAccountRequest = "api/App/SaveMasterAccountRequest";
		public static string GetTransListData = "api/App/GetTransListData";
		public static string GetReportData = "api/App/GetReportData";
		public static string GetPettyCashApproverData = "api/App/GetPettyCashApproverData";
		public static string SavePettyCashApprovalData = "api/App/SavePettyCashApprovalData";
		public static string SaveGateKeeperData = "api/App/SaveGateKeeperData";
		public static string SaveLHSData = "api/App/SaveLHSData";
		public static string GetLARData = "api/App/GetLARData";
		public static string GetLHSListData = "api/App/GetLHSListData";
		public static string GetLHSDetailData = "api/App/GetLHSDetailData";
		public static string GetLARListData = "api/App/GetLARListData";
		public static string GetLARDetailData = "api/App/GetLARDetailData";
		public static string SaveLARData = "api/App/SaveLARData";
		public static string GetLARNo = "api/App/GetLARNo";
		public static string GetTemposheetListData = "api/App/GetTemposheetListData";
		public static string GetTemposheetData = "api/App/GetTemposheetData";
		public static string SaveTemposheetData = "api/App/SaveTemposheetData";
		public static string GetTSListData = "api/App/GetTSListData";
		public static string GetTSData = "api/App/GetTSData";
		public static string SaveTSData = "api/App/SaveTSData";
		public static string GetBranchListData = "api/App/GetBranchListData";
	}
}
