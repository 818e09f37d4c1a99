/*
 * Describes one item row kept in a local SQLite table through sqlite-net attributes, with rate,
 * quantity, weight, invoice and packing fields.
 */
using System;

namespace Booking_Delivery_App.Helper
{
	public class GCItemDetail
	{
		/// <summary>
		/// SQLite assigns Id on insert, while RowId and ParentRowId are ordinary columns the caller
		/// fills.
		/// </summary>
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public Int32 Id { get; set; }
		public int RowId { get; set; }
		public string ItemCode { get; set; }
		public string ItemText { get; set; }
		public float ItemRate { get; set; }
		public int ParentRowId { get; set; }
		public float ItemQty { get; set; }
		public float ItemActualWeight { get; set; }
		public float ItemChargedWeight { get; set; }
		public string InvoiceNo { get; set; }
		public float InvoiceAmount { get; set; }
		public string PackingCode { get; set; }
		public string PackingText { get; set; }
	}
}
