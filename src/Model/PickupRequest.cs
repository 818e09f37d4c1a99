using System;

namespace Booking_Delivery_App.Model
{
	public class PickupRequest
	{
		/// <summary>
		/// It aloso use for pickup request reference code
		/// </summary>
		public string Type { get; set; }
		public string ClientCode { get; set; }

		/// <summary>
		/// It will use in the request of pickup history to send pageno
		/// </summary>
		public Int32 Row_id { get; set; }
		public string Consignee { get; set; }
		public string Delivery_location { get; set; }
		public string Remark { get; set; }
		/// <summary>
		/// Quantity is text, so it must be parsed before any arithmetic.
		/// </summary>
		public string Quantity { get; set; }
		public ObjectReference Status { get; set; }
		public string Created_by { get; set; }
		public Int32 Totalcount { get; set; }
	}

	public class PickupResponse : Response
	{
		/// <summary>
		/// PickupRowid is 64-bit, wider than the 32-bit Row_id of the request.
		/// </summary>
		public Int64 PickupRowid { get; set; }
	}
}
