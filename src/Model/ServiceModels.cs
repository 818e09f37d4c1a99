/*
 * Plain data classes carry records between the app's screens and its service calls: delivery and
 * Pod entries, petty cash vouchers, lookup lists for company, branch, department and financial
 * year, and a set of indent types nested inside IndentEntity. Several result types hold an IsValid
 * and Message pair. Some get it by deriving from Response, and others declare similar fields
 * themselves, so they cannot stand in for one another. Almost every member is an auto-property
 * with no checks, so null lists, empty strings and zeros are all accepted as set. CashApprover
 * alone has logic: it computes a list height from its charge rows and raises a change notice when
 * that height is set.
 */
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
    /// <summary>
    /// A flat set of print slots with no methods, so the order and layout of any printed output is
    /// decided by whatever reads these properties, not here. Unset string slots are null and unset
    /// int slots are 0, so a reader cannot tell an explicit zero from a slot that was never filled.
    /// </summary>
    public class BluetoothPrint
    {
        public string Print_Line1 { get; set; }
        public string Print_Line11 { get; set; }
        public string Print_Line1111 { get; set; }
        public string Print_Line11111 { get; set; }
        public string Print_Line2 { get; set; }
        public string Print_Line3 { get; set; }
        public string Print_Line4 { get; set; }
        public string Print_Line5 { get; set; }
        public string Print_Line6 { get; set; }
        /// <summary>
        /// Slot numbers do not run in one numeric order, and the slots switch between int and
        /// string, so check each property's type before assigning to it.
        /// </summary>
        public int Print_Line51 { get; set; }
        public int Print_Line52 { get; set; }
        public string Print_Line53 { get; set; }
        public string Print_Line54 { get; set; }
        public int Print_Line55 { get; set; }
        public int Print_Line56 { get; set; }
        public string Print_Line57 { get; set; }
        public string Print_Line58 { get; set; }
        public int Print_Line61 { get; set; }
        public int Print_Line62 { get; set; }
        public string Print_Line63 { get; set; }
        public string Print_Line64 { get; set; }
        public int Print_Line65 { get; set; }
        public int Print_Line66 { get; set; }
        public int Print_Line67 { get; set; }
        public string Print_Line68 { get; set; }
        public string Print_Line701 { get; set; }
        public string Print_Line702 { get; set; }
        public int Print_Line71 { get; set; }
        public int Print_Line72 { get; set; }
        public string Print_Line73 { get; set; }
        public string Print_Line74 { get; set; }
        public int Print_Line75 { get; set; }
        public int Print_Line76 { get; set; }
        public int Print_Line77 { get; set; }
        public string Print_Line78 { get; set; }
        public string Print_Line79 { get; set; }
        public int Print_Line81 { get; set; }
        public int Print_Line82 { get; set; }
        public string Print_Line83 { get; set; }
        public string Print_Line84 { get; set; }
        public string Print_Line85 { get; set; }
        public int Print_Line86 { get; set; }
        public int Print_Line87 { get; set; }
        public string Print_Line88 { get; set; }
        public string Print_Line89 { get; set; }
        public int Print_Line90 { get; set; }
        public string Print_Line91 { get; set; }
        public int Print_Line92 { get; set; }
        public int Print_Line93 { get; set; }
        public string Print_Line94 { get; set; }
        public string Print_Line95 { get; set; }
        public string Print_Line96 { get; set; }
        public int Print_Line101 { get; set; }
        public int Print_Line102 { get; set; }
        public string Print_Line103 { get; set; }
        public string Print_Line111 { get; set; }
        public int Print_Line121 { get; set; }
        public int Print_Line122 { get; set; }
        public string Print_Line123 { get; set; }
        public string Print_Line124 { get; set; }
        public int Print_Line125 { get; set; }
        public int Print_Line126 { get; set; }
        public int Print_Line127 { get; set; }
        public string Print_Line128 { get; set; }
    }
    /// <summary>
    /// A petty cash voucher row with one string property per expense head. Amounts stay strings, so
    /// any sum or comparison must parse them first, and empty or non-numeric text is not rejected
    /// here. Deriving from ViewModel.BaseViewModel supplies OnPropertyChanged. Of the members
    /// shown, only HeightList calls it; the auto-properties do not call it themselves.
    /// </summary>
    public class CashApprover: ViewModel.BaseViewModel
    {
        public int Id { get; set; }
        public int PageNo { get; set; }
        public string Type { get; set; }
        public string Branch { get; set; }
        public string DocketNo { get; set; }
        public DateTime? VoucherDate { get; set; }
        public string Customer { get; set; }
        public string PettyCashPerson { get; set; }
        public string Remark { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// TotalAmount is text like the per-head amounts, and nothing here checks that it equals
        /// their sum.
        /// </summary>
        public string TotalAmount { get; set; }
        public string BROKERAGE { get; set; }
        public string CODASHCOURIER { get; set; }
        public string CODASHLOADING { get; set; }
        public string LOADINGFSLASHUNLOADING { get; set; }
        public string COMPUTER_EXPENSES { get; set; }
        public string ELECTRICITY_EXPENSES { get; set; }
        public string LEASE_CHARGES { get; set; }
        public string LOCAL_CONVEYANCE { get; set; }
        public string MISCELLANEOUS { get; set; }
        public string OFFICE_EXPENSES { get; set; }
        public string PACKING_EXPENSES { get; set; }
        public string PRINTING_AND_STATIONERY { get; set; }
        public string PUD_EXPENSES { get; set; }
        public string RENT_PAID { get; set; }
        public string SECURITY_EXPENSES { get; set; }
        public string TELEPHONE_EXPENSES { get; set; }
        public string TOLL_CHARGES { get; set; }
        public string TRANSPORT_EXPENSES { get; set; }
        public string TRAVELLING_EXPENSES { get; set; }
        public string VEHICLE_EXPENSES { get; set; }
        public string Drinking_Water { get; set; }
        public string Food_Expenses { get; set; }
        public string Salaries { get; set; }
        public string Tea_Expenses { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// A single charge head and amount held beside the LrCharges list; nothing in this class
        /// links the pair to the list.
        /// </summary>
        public string ChargeAmount { get; set; }
        public string ChargeHead { get; set; }
        /// <summary>
        /// Backing field for HeightList. It starts at 0.0 (new double()) and both accessors
        /// overwrite it, but the getter computes its result afresh and never returns an earlier
        /// stored value.
        /// </summary>
        double _listHeight = new double();
        /// <summary>
        /// Null is allowed here and changes what HeightList returns; see its getter.
        /// </summary>
        public List<PettyChargeHead> LrCharges { get; set; }
        /// <summary>
        /// Height for a list display of the charge rows. Reads are derived from LrCharges on every
        /// get, so rows added later show up on the next read, but only the setter announces a
        /// change.
        /// </summary>
        public double HeightList
        {

            get
            {
                // With no list the getter returns 1 rather than 0. With a list it returns 20 per
                // row: 4 charges give 80, and an empty list gives 0.
                if (LrCharges == null)
                    return 1;
                else
                {
                    // Writing the product into _listHeight is a side effect of reading; the
                    // returned value comes from this expression, not from the field's earlier
                    // content.
                    _listHeight = LrCharges.Count * 20;
                    return _listHeight;
                }
            }
            set
            {
                _listHeight = value;
                // The incoming value survives only when LrCharges is null. Otherwise it is
                // replaced by 30 per row: with 4 rows the field holds 120, yet a following get
                // still returns 80 from the getter's own formula.
                _listHeight = LrCharges?.Count * 30 ?? value;
                // Raised after the field is written, so listeners that re-read HeightList get the
                // getter's result. The string must match the property name for bindings to
                // refresh.
                OnPropertyChanged("HeightList");
            }
        }

    }

    /// <summary>
    /// One line of a petty cash breakdown. Amount is text, not a number, so it must be parsed
    /// before any arithmetic.
    /// </summary>
    public class PettyChargeHead
    {
       public string ChargeText { get; set; }
        public string Amount { get; set; }
    }
    /// <summary>
    /// One row in a delivery list. PODRowId is a 64-bit number while LrId and CompanyRowid are
    /// strings, so matching these keys against other classes needs a type conversion.
    /// </summary>
    public class DeliveryLrData
    {
        public Int64 PODRowId { get; set; }
        public string LrId { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? ReportingDate { get; set; }
        public string CompanyRowid { get; set; }
        public string PodStatus { get; set; }
        public string Consignor { get; set; }
        public string Consignee { get; set; }
        public string DelAt { get; set; }
        /// <summary>
        /// TotalCount is held on each row; the PodDoc wrapper has no count of its own.
        /// </summary>
        public int TotalCount { get; set; }
    }
    /// <summary>
    /// Wraps a list of DeliveryLrData with a result flag and message. It declares these itself
    /// rather than deriving from Response, so it cannot be passed where a Response is expected.
    /// </summary>
    public class PodDoc
    {
        public List<DeliveryLrData> DeliveryLrDataList { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Collects the outcome of one delivery, with photos held as Plugin.Media MediaFile objects. It
    /// also inherits from Company whatever that type declares. SaveDeliveryDetails repeats these
    /// fields, but holds images as byte arrays and adds ClientCode. A field added to one class has
    /// no counterpart in the other until it is added there too.
    /// </summary>
    public class PodDetails : Company
    {
        public int Rowid { get; set; }
        public string LrHead_Rowid { get; set; }
        public string Lrid { get; set; }
        public string Status { get; set; }
        public string Receiver { get; set; }
        public string Return_Reson { get; set; }
        public string Rec_Mobile_No { get; set; }
        public string PayType { get; set; }
        public string PaidAmount { get; set; }
        /// <summary>
        /// Dates are held as strings, so their format is set by whatever code fills them; no
        /// parsing or validation happens here.
        /// </summary>
        public string Creation_date { get; set; }
        public string Delivery_date { get; set; }
        public string Entry_date { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Userid, Branchid and Companyid are 64-bit while Rowid is int, so copying ids between
        /// them may need a cast.
        /// </summary>
        public Int64 Userid { get; set; }
        public Int64 Branchid { get; set; }
        public Int64 Companyid { get; set; }
        public string IsPODCreated { get; set; }
        public List<MediaFile> CaptureImage { get; set; }
        /// <summary>
        /// CaptureImagecount is stored separately and not derived from CaptureImage, so nothing
        /// here keeps it equal to the list's Count.
        /// </summary>
        public int CaptureImagecount { get; set; }
        public bool IsValid { get; set; }
    }
    /// <summary>
    /// Adds a 64-bit PODRowid to the IsValid and Message pair inherited from Response.
    /// </summary>
    public class PODEntryresponse : Response
    {
        public Int64 PODRowid { get; set; }
    }
    /// <summary>
    /// Same shape as PODEntryresponse, but it uses Status instead of IsValid and does not derive
    /// from Response, so code that reads IsValid or takes a Response cannot use it.
    /// </summary>
    public class PODResponse
    {
        public Int64 PODRowid { get; set; }
        public bool Status { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// The form of a delivery record that holds its images as raw bytes. Each element of Images is
    /// one image's bytes, and the list may be null or empty; this class treats the two cases no
    /// differently.
    /// </summary>
    public class SaveDeliveryDetails
    {
        public string ClientCode { get; set; }
        public Int64 Companyid { get; set; }
        public Int64 Branchid { get; set; }
        public int Rowid { get; set; }
        public string LrHead_Rowid { get; set; }
        public string Lrid { get; set; }
        public string Status { get; set; }
        public string Receiver { get; set; }
        public string Return_Reson { get; set; }
        public string Rec_Mobile_No { get; set; }
        public string PayType { get; set; }
        public string PaidAmount { get; set; }
        public string Creation_date { get; set; }
        public string Delivery_date { get; set; }
        public string Entry_date { get; set; }
        public string Remark { get; set; }
        public Int64 Userid { get; set; }
        public string IsPODCreated { get; set; }
        public List<byte[]> Images { get; set; }
        /// <summary>
        /// As in PodDetails, this count is independent of Images.Count.
        /// </summary>
        public int CaptureImagecount { get; set; }
    }
    /// <summary>
    /// The class constraint limits TEntity to reference types, so a page of ints or structs cannot
    /// be built. TotalCount is stored independently of LrLists, and nothing here ties it to
    /// LrLists.Count.
    /// </summary>
    public class PagingResult<TEntity> where TEntity : class
    {
        public int TotalCount { get; set; }
        public List<TEntity> LrLists { get; set; }
    }
    public class Dispatch
    {
        public int RowId { get; set; }
        public string LrId { get; set; }
    }
    /// <summary>
    /// Base result shape with a success flag and message. PODEntryresponse, Mob_Feature_User and
    /// WebTransDefaults derive from it, while PodDoc, PODResponse and the list wrappers declare
    /// similar fields without inheriting.
    /// </summary>
    public class Response
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
    public class FinYearLists
    {
        public List<FinYear> FinYearList { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Year1 and Year2 are strings, so comparing or ordering years needs parsing first; isSaved is
    /// a plain flag that no code here sets.
    /// </summary>
    public class FinYear
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Year1 { get; set; }
        public string Year2 { get; set; }
        public bool isSaved { get; set; }
    }
    /// <summary>
    /// Id is 64-bit here, while Branch and Department use int ids.
    /// </summary>
    public class Site
    {
        public Int64 Id { get; set; }
        public string Name { get; set; }
        public bool isSaved { get; set; }
    }
    /// <summary>
    /// Besides the Site list and the result pair, it carries one Id and Name of its own, separate
    /// from any list entry.
    /// </summary>
    public class CompanyLists
    {
        public List<Site> CompanyList { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
        public Int64 Id { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// Features and Features2Access_Class are plain strings; their format is not checked here.
    /// </summary>
    public class Mob_Feature_User : Response
    {
        public string Features { get; set; }
        public string Features2Access_Class { get; set; }

        public Int64 Id { get; set; }
        /// <summary>
        /// This declaration hides the inherited Response.Message and has its own storage. A value
        /// written through a Response-typed reference is not seen through a Mob_Feature_User
        /// reference, and the reverse is also true.
        /// </summary>
        public string Message { get; set; }

    }
    public class BranchLists
    {
        public List<Branch> BranchList { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
    public class Branch
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool isSaved { get; set; }
    }
    /// <summary>
    /// Like CompanyLists, it carries its own Id and Name beside the list, here as int.
    /// </summary>
    public class DepartmentLists
    {
        public List<Department> DepartmentList { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
    }
    public class Department
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool isSaved { get; set; }
    }
    /// <summary>
    /// All row ids arrive as strings, so they must be converted before they are assigned to int or
    /// Int64 ids such as Branch.Id or Site.Id. Year1 and year2 differ only in case from FinYear's
    /// names, so a case-sensitive name match between the two types fails.
    /// </summary>
    public class WebTransDefaults : Response
    {
        public string Company_Rowid { get; set; }
        public string Company { get; set; }
        public string Dept_Rowid { get; set; }
        public string Dept { get; set; }
        public string Branch_Rowid { get; set; }
        public string branch_name { get; set; }
        public string Finyear_Rowid { get; set; }
        public string year1 { get; set; }
        public string year2 { get; set; }
        public string Year_name { get; set; }
    }
   



    /// <summary>
    /// Acts only as a container: every member is a nested class, referred to from outside as
    /// IndentEntity.IndentHead and so on, and it holds no data of its own.
    /// </summary>
    public class IndentEntity
    {
        #region Classes

        public class ChartData
        {
            /// <summary>
            /// Counts are long, unlike the int TotalCount used by the other classes.
            /// </summary>
            public long TotalCount { get; set; }
            public long RecordCount { get; set; }
            public string Status { get; set; }
        }

        public class api_call_log
        {
            public int lr_row_id { get; set; }
            public string lr_id { get; set; }
            public string api_request { get; set; }
            public string api_response { get; set; }
            public int api_status { get; set; }
            public string exception_msg { get; set; }

        }

        /// <summary>
        /// Text address lines sit beside ObjectReference values for country, state, district, city
        /// and branch, so a full address needs both kinds resolved.
        /// </summary>
        public class BusinessCustomer : BaseDataObject
        {
            public int RowId { get; set; }
            public string PartyName { get; set; }
            public string PartyGstNo { get; set; }
            public string AddressLine1 { get; set; }
            public string AddressLine2 { get; set; }
            public string AddressPincode { get; set; }
            public string CellNo { get; set; }
            public string PhoneNumbers { get; set; }
            public string EmailId { get; set; }
            public string ClientCode { get; set; }
            public ObjectReference AddressCountry { get; set; }
            public ObjectReference AddressState { get; set; }
            public ObjectReference AddressDistrict { get; set; }
            public ObjectReference AddressCity { get; set; }
            public ObjectReference PartyBranch { get; set; }
        }

        /// <summary>
        /// The same three properties also appear directly on IndentHead, so a NewVehicle's values
        /// must be copied across; they are not shared by reference.
        /// </summary>
        public class NewVehicle
        {
            public string NewVehicleNo { get; set; }
            public ObjectReference Vendor { get; set; }
            public ObjectReference NewVehicleType { get; set; }
        }

        /// <summary>
        /// Header of one indent entry. It repeats the party and address fields of BusinessCustomer
        /// and the fields of NewVehicle rather than holding those objects. Only the subset declared
        /// here, without ClientCode, phone or email, travels with the head.
        /// </summary>
        public class IndentHead : BaseDataObject
        {
            public int RowId { get; set; }
            /// <summary>
            /// Sbyte holds only -128 to 127; the constructor starts it at -1.
            /// </summary>
            public sbyte ContractExecuteStage { get; set; }
            public string LrId { get; set; }
            public DateTime? CreationDate { get; set; }
            public bool IsLrEntryEditable { get; set; }
            public bool IsLrEntryPrintable { get; set; }
            public bool IsChallanPrepared { get; set; }
            public bool IsGdmPrepared { get; set; }
            public DateTime? EntryDate { get; set; }
            public double? GrandTotal { get; set; }
            public string StationaryId { get; set; }
            public string CustLrId { get; set; }
            public string ContractId { get; set; }
            public double? InvoiceValue { get; set; }
            public string InvoiceNo { get; set; }
            public string ShipmentNumber { get; set; }
            public double? TotalQty { get; set; }
            public double? TotalWeight { get; set; }
            public string Remarks { get; set; }
            public string FranchiseRefNo { get; set; }
            public string FranchiseChallanNo { get; set; }
            public DateTime? FranchiseChallanDate { get; set; }
            public ObjectReference FranchiseAgent { get; set; }
            public double? Foc { get; set; }
            public string ESugamNo { get; set; }
            public bool DirectPrint { get; set; }
            /// <summary>
            /// IsCod, IsPodCreated and IsViewedInLoadingSheet are int while similar flags are bool,
            /// so they must be compared with a number before they can be used as a condition.
            /// </summary>
            public int IsCod { get; set; }
            public double? CodAmount { get; set; }
            public DateTime? ReportingDate { get; set; }
            public bool CCAttach { get; set; }
            public int IsPodCreated { get; set; }
            public int IsViewedInLoadingSheet { get; set; }
            public double? ServiceTax { get; set; }
            public string PVTRemarks { get; set; }
            public int InnerQty { get; set; }
            public string AirDetails { get; set; }
            public bool Self { get; set; }
            public string EwayBillNo { get; set; }
            public ObjectReference ChallanId { get; set; }
            public ObjectReference UserCreated { get; set; }
            public ObjectReference CollectionType { get; set; }
            public ObjectReference Consignor { get; set; }
            /// <summary>
            /// A walk-in consignor is held as free text and pincode beside the Consignor reference,
            /// and nothing here makes the two exclusive; the consignee fields below follow the same
            /// pattern.
            /// </summary>
            public bool IsWalkinConsignor { get; set; }
            public string WalkinConsignor { get; set; }
            public string WalkinConsignorPincode { get; set; }
            public ObjectReference Consignee { get; set; }
            public bool IsWalkinConsignee { get; set; }
            public string WalkinConsignee { get; set; }
            public string WalkinConsigneePincode { get; set; }
            public ObjectReference BillingParty { get; set; }
            public string ConsignorGstNo { get; set; }
            public string ConsigneeGstNo { get; set; }
            public string BillingPartyGstNo { get; set; }
            public ObjectReference ConsignorState { get; set; }
            public ObjectReference ConsigneeState { get; set; }
            public ObjectReference BillingPartyState { get; set; }
            public ObjectReference FromBranch { get; set; }
            public int FromBranchStateRowId { get; set; }
            public ObjectReference ToBranch { get; set; }
            public int ToBranchStateRowId { get; set; }
            public ObjectReference DeliveryArea { get; set; }
            public string DeliveryAreaDetails { get; set; }
            public ObjectReference CollectionArea { get; set; }
            public ObjectReference CreatedByBranch { get; set; }
            public ObjectReference ChargeTmpl { get; set; }
            public ObjectReference TaxTmpl { get; set; }
            public ObjectReference VehicleType { get; set; }
            public ObjectReference DeliveryType { get; set; }
            public ObjectReference OperationalStatus { get; set; }
            public ObjectReference LrType { get; set; }
            public ObjectReference CurrentBranch { get; set; }
            public ObjectReference PaymentType { get; set; }
            public ObjectReference CreatedForAccount { get; set; }
            public ObjectReference Route { get; set; }
            public ObjectReference BillingStatus { get; set; }
            public ObjectReference CreatedForBusDept { get; set; }
            public ObjectReference CollectionStatus { get; set; }
            public ObjectReference CollectionAddress { get; set; }
            public ObjectReference DeliveryAddress { get; set; }
            public ObjectReference LrState { get; set; }
            public ObjectReference BillingStationBranch { get; set; }
            public ObjectReference ServiceTaxPayableBy { get; set; }
            public ObjectReference InsuranceBy { get; set; }
            public ObjectReference InsuranceCompany { get; set; }
            public ObjectReference Contact { get; set; }
            public ObjectReference VehicleNo { get; set; }
            public string ParkingId { get; set; }
            public ObjectReference PayableBy { get; set; }
            public ObjectReference GowdownBranch { get; set; }
            public ObjectReference CCType { get; set; }
            public ObjectReference ToCity { get; set; }
            public ObjectReference City { get; set; }
            public ObjectReference ReceiptMode { get; set; }
            public ObjectReference TransportMode { get; set; }
            public ObjectReference ModificationReason { get; set; }
            public string PartyName { get; set; }
            public string PartyGstNo { get; set; }
            public string AddressLine1 { get; set; }
            public string AddressLine2 { get; set; }
            public string AddressPincode { get; set; }
            public ObjectReference AddressCountry { get; set; }
            public ObjectReference AddressState { get; set; }
            public ObjectReference AddressDistrict { get; set; }
            public ObjectReference AddressCity { get; set; }
            public string NewVehicleNo { get; set; }
            public ObjectReference Vendor { get; set; }
            public ObjectReference NewVehicleType { get; set; }
            public string OrderNumber { get; set; }
            public string PickSlipNumber { get; set; }
            public string PackSlipNumber { get; set; }
            public string DeliveryAddress_Text { get; set; }
            public DateTime? IndentDate { get; set; }
            public ObjectReference TransportVendor { get; set; }
            public string ApiReferenceNumber { get; set; }
            public DateTime? OBDate { get; set; }
            public string OBNo { get; set; }
            public string DataKey { get; set; }
            public int IndentRowId { get; set; }
            public string IndentId { get; set; }
            public string LrSource { get; set; }
            public ObjectReference PickupCity { get; set; }
            public ObjectReference DropCity { get; set; }
            public ObjectReference SubDivision { get; set; }

            public int? nDistance { get; set; }

            public bool ExWorks { get; set; }
            /// <summary>
            /// Freight, CurrentOutStanding and Aging are plain ints that default to 0, unlike the
            /// nullable double amounts above, so a missing value cannot be told from zero.
            /// </summary>
            public int Freight { get; set; }
            public int CurrentOutStanding { get; set; }
            public int Aging { get; set; }
            /// <summary>
            /// DirectPrint, IsLrEntryEditable and IsLrEntryPrintable start true and
            /// ContractExecuteStage starts at -1, all unlike the language defaults. The four false
            /// assignments restate the default and only make the starting state explicit. An object
            /// initializer runs after this constructor, so values it supplies replace these.
            /// </summary>
            public IndentHead()
            {
                DirectPrint = true;
                ContractExecuteStage = -1;
                IsLrEntryEditable = true;
                IsLrEntryPrintable = true;
                IsGdmPrepared = false;
                IsChallanPrepared = false;
                IsWalkinConsignor = false;
                IsWalkinConsignee = false;
            }

        }

        public class IndentCharge : BaseDataObject
        {
            public int RowId { get; set; }
            public int ParentRowId { get; set; }
            public double? Amount { get; set; }
            public ObjectReference ChargeHead { get; set; }
            public ObjectReference ChargeBusinessProcess { get; set; }
            public int BilledRowId { get; set; }
            public ObjectReference BusinessProcessOwner { get; set; }
            public string ChargeCode { get; set; }
            public DateTime? CreatedDate { get; set; }
            public DateTime? UpdatedDate { get; set; }

            /// <summary>
            /// Setting BilledRowId to 0 matches an int's default, so this constructor does not
            /// change the starting state.
            /// </summary>
            public IndentCharge()
            {
                BilledRowId = 0;
            }
        }

        public class IndentDetail : BaseDataObject
        {
            public int RowId { get; set; }
            public ObjectReference ItemType { get; set; }
            public int ParentRowId { get; set; }
            public double? ItemRate { get; set; }
            public double? ContractRate { get; set; }
            public double? ItemQty { get; set; }
            public double? ItemActualWeight { get; set; }
            public double? ItemChargedWeight { get; set; }
            public string InvoiceNo { get; set; }
            public double? InvoiceAmount { get; set; }
            public string JobNo { get; set; }
            public string HawbNo { get; set; }
            public string BeNo { get; set; }
            public double? Distance { get; set; }
            public double? ItemLength { get; set; }
            public double? ItemHeight { get; set; }
            public double? ItemWidth { get; set; }
            public int ConsgmtCharges { get; set; }
            public int CollectionCharges { get; set; }
            public int DeliveryCharges { get; set; }
            public int GodownCharges { get; set; }
            public string ItemDescription { get; set; }
            public ObjectReference PackingType { get; set; }
            public ObjectReference GeneralUnits { get; set; }
            public string InvoiceDate { get; set; }
            public string PartNo { get; set; }
            public string Pieces { get; set; }
            public string EdiNo { get; set; }
            public string UnitOfMeasurement { get; set; }
            public DateTime? CreatedDate { get; set; }
            public DateTime? UpdatedDate { get; set; }
            public double? VendorChargeWeight { get; set; }

            /// <summary>
            /// ContractRate starts at 0 rather than null, unlike every other nullable double in
            /// this class, so code reading it sees a number even when no rate was supplied.
            /// </summary>
            public IndentDetail()
            {
                ContractRate = 0;
            }
        }
        #endregion

        /// <summary>
        /// Bundles one head with its charge and detail lists. This class does not create the lists,
        /// so they stay null until assigned.
        /// </summary>
        public class IndentEntryEntity : BaseDataEntity
        {
            public IndentHead lrHead { get; set; }
            public List<IndentCharge> lrCharges { get; set; }
            public List<IndentDetail> lrDetails { get; set; }
        }

        /// <summary>
        /// Keeps registered and non-registered rates for CGST, SGST, IGST and UGST as separate
        /// nullable values, with an effective date and an Active flag. Choosing which row and which
        /// rate applies is left to the caller.
        /// </summary>
        public class GstTaxDetails
        {
            public int RowId { get; set; }
            public double? CgstReg { get; set; }
            public double? SgstReg { get; set; }
            public double? IgstReg { get; set; }
            public double? UgstReg { get; set; }
            public double? CgstNonReg { get; set; }
            public double? SgstNonReg { get; set; }
            public double? IgstNonReg { get; set; }
            public double? UgstNonReg { get; set; }
            public DateTime? EffectiveDate { get; set; }
            public Boolean Active { get; set; }
        }

        /// <summary>
        /// Each row gives a Rate for a band of distance (FromKm to ToKm) and of weight (FromKg to
        /// ToKg). Whether the bounds are inclusive, and how overlapping bands are resolved, is not
        /// decided here.
        /// </summary>
        public class DDCRate
        {
            public int RowId { get; set; }
            public int FromKm { get; set; }
            public int ToKm { get; set; }
            public int FromKg { get; set; }
            public int ToKg { get; set; }
            public double? Rate { get; set; }
        }

        public class ContractChargesHead
        {
            public int ContractRowId { get; set; }
            public string ContractId { get; set; }
            public string ContractType { get; set; }
            public bool IsHamali { get; set; }
            public bool IsOda { get; set; }
            /// <summary>
            /// Cft is nullable, so a missing value is distinct from zero, while IsHamali and IsOda
            /// default to false.
            /// </summary>
            public double? Cft { get; set; }
        }


    }
}
