/*
 * Defines the shape sent for a master account entry and the shape returned for it. The request
 * uses ObjectReference pairs for the vehicle and locations, while MasterAccountResponse flattens
 * each pair into separate _Code and _Text strings and adds the inherited Response members. Money
 * amounts travel as strings in both.
 */
using System;

namespace Booking_Delivery_App.Model
{
	public class MasterAccount
	{
		public Int32 Rowid { get; set; }
		public String User { get; set; }
		/// <summary>
		/// These properties start as null; only an ObjectReference the caller actually constructs
		/// carries its default Code of "-1".
		/// </summary>
		public ObjectReference VehicleNo { get; set; }
		public ObjectReference VehicleType { get; set; }
		public ObjectReference From_loc { get; set; }
		public ObjectReference To_loc { get; set; }

		// Export
		public string Freight { get; set; }

		// Import
		public string Cash_adv { get; set; }
		public string Diesel_adv { get; set; }
		public string Toll_amount { get; set; }

		public DateTime DateTime { get; set; }
		public ObjectReference Status { get; set; }
		public string ClientCode { get; set; }
		public string Type { get; set; }
		public string Created_by { get; set; }
		public Int32 Totalcount { get; set; }
		public Int32 PageNo { get; set; }
	}

	public class MasterAccountResponse : Response
	{
		/// <summary>
		/// MasterAccountRowid is 64-bit while Rowid stays 32-bit, so the two identifiers are held
		/// in separate properties.
		/// </summary>
		public Int64 MasterAccountRowid { get; set; }
		public Int32 Rowid { get; set; }
		public String VehicleNo_Code { get; set; }
		public String VehicleNo_Text { get; set; }
		public String VehicleType_Code { get; set; }
		public String VehicleType_Text { get; set; }
		public String From_loc_Code { get; set; }
		public String From_loc_Text { get; set; }
		public String To_loc_Code { get; set; }
		public String To_loc_Text { get; set; }
		public string Freight { get; set; }
		public string Cash_adv { get; set; }
		public string Diesel_adv { get; set; }
		public string Toll_amount { get; set; }
		public DateTime DateTime { get; set; }
		public String Status_Code { get; set; }
		public String Status_Text { get; set; }
		public string Type { get; set; }
		public string ClientCode { get; set; }
		public string Created_by { get; set; }
		public Int32 TotalCount { get; set; }
		public Int32 PageNo { get; set; }
	}
}
