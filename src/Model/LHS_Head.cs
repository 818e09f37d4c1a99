/*
 * LHS header: client, user, branches and vehicle as code/text pairs, the LHS number, a message and
 * its LHS rows.
 */
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
    public class LHS_Head
    {
        public string ClientCode { get; set; }
        public string User { get; set; }
        public string From_Branch_Code { get; set; }
        public string From_Branch_Text { get; set; }
        public string BusAcc_Code { get; set; }
        public string Dept_Code { get; set; }
        public string To_Branch_Code { get; set; }
        public string To_Branch_Text { get; set; }
        public string Vehicle_NO_Code { get; set; }
        public string Vehicle_NO_Text { get; set; }
        public string LHS_NO { get; set; }
        public string Lr_RowIds { get; set; }
        public string Message { get; set; }
        public List<LHS> LHSList { get; set; }
    }
}
