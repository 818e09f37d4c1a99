/*
 * Carries one page of a lookup: the dialog title, HTML for the search form and grid columns, the
 * query text, paging counters and the returned rows as ObjectListReference entries.
 */
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
	public class LookupResult
	{
		public string DialogTitle { get; set; }
		public string SearchFormHtml { get; set; }
		public string GridColumnsHtml { get; set; }
		public bool IsMultiSelect { get; set; }
		public string SqlQuery { get; set; }

		public int ActualPageNo { get; set; }
		public int PageSize { get; set; }
		public int ReturnedRecords { get; set; }
		public int TotalRecords { get; set; }
		public int NoOfPages { get; set; }

		public List<ObjectListReference> LookupData { get; set; }
	}
}
