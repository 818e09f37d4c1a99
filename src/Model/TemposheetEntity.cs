/*
 * Carries one temposheet record: its vehicle and driver, the from and to branches, the business
 * account and department codes, the LRs it holds with their quantities, weight and delivery
 * address, and its LHS entries in LHSList.
 */
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
    public class TemposheetEntity
    {
        public string ClientCode { get; set; }
        public string User { get; set; }
        public long Row_id { get; set; }
        public string TemposheetNo { get; set; }
        public string VehicleNo_Code { get; set; }
        public string VehicleNo_Text { get; set; }
        public string DriverName { get; set; }
        public string DriverContact { get; set; }
        public string From_Branch_Code { get; set; }
        public string From_Branch_Text { get; set; }
        public string To_Branch_Code { get; set; }
        public string To_Branch_Text { get; set; }
        public string BusAcc_Code { get; set; }
        public string Dept_Code { get; set; }
        public string Lr_RowIds { get; set; }
        public string Lr_Id { get; set; }
        public string Del_Address { get; set; }
        public int Qty { get; set; }
        public int ScannedQty { get; set; }
        /// <summary>
        /// Weight is held as text, not as a number, so any arithmetic on it needs parsing first.
        /// </summary>
        public string Weight { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// LHSList has no initialiser, so it is null until something assigns it.
        /// </summary>
        public List<LHS> LHSList { get; set; }
    }
}
