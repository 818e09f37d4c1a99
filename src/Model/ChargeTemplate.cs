namespace Booking_Delivery_App.Model
{
	/// <summary>
	/// Values are plain strings; nothing here checks EntryType or RoundingType against the names
	/// listed.
	/// </summary>
	public class ChargeTemplate
	{
		/// <summary>
		/// Charge code reference
		/// </summary>
		public string ChargeCode { get; set; }

		/// <summary>
		/// RATE type formula name
		/// </summary>
		public string Formula { get; set; }

		/// <summary>
		/// RATE or FIXED
		/// </summary>
		public string EntryType { get; set; }

		/// <summary>
		/// How need be the round off
		/// RoundingCeil, RoundingFloor, RoundingNormal
		/// </summary>
		public string RoundingType { get; set; }
	}
}
