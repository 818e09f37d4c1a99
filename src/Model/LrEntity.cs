/*
 * One LR row for a list, with ids, creation date, parties, status, branch, and totals stored as
 * strings.
 */
using System;

namespace Booking_Delivery_App.Model
{
    public class LrEntity
    {
        public int RowId { get; set; }
        public int TotalCount { get; set; }
        public string LrId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Consignor { get; set; }
        public string Consignee { get; set; }
        public string LrOpsStatus { get; set; }
        public string ToBranch { get; set; }
        public string lr_total_qty { get; set; }
        public string lr_total_weight { get; set; }
        public string invoice_no { get; set; }
    }
}
