/*
 * Gathers the fields of one LAR request or result, among them vehicle and branches, GDM and LHS
 * numbers, quantities and weight. Most locations come as a _Code and _Text pair. Weight is a
 * string while the quantities are integers.
 */
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
    public class LAREntity
    {
        public string ClientCode { get; set; }
        public string User { get; set; }
        public string VehicleNo_Code { get; set; }
        public string VehicleNo_Text { get; set; }
        public string From_Branch_Code { get; set; }
        public string From_Branch_Text { get; set; }
        public string To_Branch_Code { get; set; }
        public string To_Branch_Text { get; set; }
        public string GDMBranch_Code { get; set; }
        public string GDMBranch_Text { get; set; }
        public string BusAcc_Code { get; set; }
        public string Dept_Code { get; set; }
        public string GDMNo { get; set; }
        public string LHSNo { get; set; }
        public string LARNo { get; set; }
        public string Branchlist { get; set; }
        public long GDM_Rowid { get; set; }
        public string GDM_Rowids { get; set; }
        public string Lr_RowIds { get; set; }
        public string Lr_Id { get; set; }
        public string Status_Text { get; set; }
        public int Qty { get; set; }
        public int ScannedQty { get; set; }
        public string Weight { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// LARList and DeliveryList hold rows of the same LHS type.
        /// </summary>
        public List<LHS> LARList { get; set; }
        public List<LHS> DeliveryList { get; set; }
    }
}
