namespace Booking_Delivery_App.Helper
{
	public static class AlertConstants
	{
		public static string Alert = "Alert!";
		public static string Warning = "Warning!";
		public static string Success = "Success!";
		public static string Error = "Error!";
		public static string NoNetwork = "Network not found!";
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
}
