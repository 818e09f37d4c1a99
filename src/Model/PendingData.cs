/*
 * Describes one pending document row, adding paging, branch, document, pay mode and amount fields
 * to the inherited Company members; Amount and Expenses are text, not numbers.
 */
using System;

namespace Booking_Delivery_App.Model
{
	public class PendingData : Company
	{
		public int Id { get; set; }
		public int PageNo { get; set; }
		public string Type { get; set; }
		public string Branch { get; set; }
		public string DocNumber { get; set; }
		public DateTime Date { get; set; }
		public string PayMode { get; set; }
		public string Expenses { get; set; }
		public string Amount { get; set; }
		public string Status { get; set; }
		public int TotalCount { get; set; }
	}
}
