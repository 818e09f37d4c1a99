/*
 * Serves as both the report request, through its filters and page number, and each result row with
 * its dates, parties, quantity, weight, amount, status and pay type. The date fields are nullable,
 * so any of them can be absent. Quantity, Weight and Amount are strings.
 */
using System;

namespace Booking_Delivery_App.Model
{
    public class ReportData
    {
        public string ClientCode { get; set; }
        public string Created_by { get; set; }
        public string FromBranch { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string Type { get; set; }
        public int PageNo { get; set; }
        public string Lr_id { get; set; }
        public int Totalcount { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public string ReceiverName { get; set; }
        public string ToBranch { get; set; }
        public string Consignor { get; set; }
        public string Consignee { get; set; }
        public string Quantity { get; set; }
        public string Weight { get; set; }
        public string Amount { get; set; }
        public string DocStatus { get; set; }
        public string PayType { get; set; }
    }
}
