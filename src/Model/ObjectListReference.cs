/*
 * Holds small shared data shapes: a code and text pair, a wider list entry with city and branch
 * fields, a weight and factor pair, and an API result wrapper with a signed result byte, error
 * text and string packets.
 */
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
	public class WeightMasterData
	{
		public double Weight { get; set; }
		public string FactorKey { get; set; }
	}

	public class ObjectReference
	{
		public string Code { get; set; }
		public string Text { get; set; }

		public ObjectReference()
		{
			// A fresh reference therefore reads Code "-1" and Text null rather than both null.
			Code = "-1";
			Text = null;
		}
	}

	public class apiDataOutWrap
	{
		public sbyte Result { get; set; }
		public string ErrorMsg { get; set; }
		public List<string> dataOutPacket { get; set; }
	}

	public class ObjectListReference
	{
		public string Code { get; set; }
		public string City { get; set; }
		public string BranchRowId { get; set; }
		public string BranchName { get; set; }
		public string Text { get; set; }
	}
}
