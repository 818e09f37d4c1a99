/*
 * Plain data classes for LR entries, with no logic beyond default values. An LrEntryEntity groups
 * one LrHead with lists of LrCharge and LrDetail rows. All three row types derive from
 * BaseDataObject, so each row carries its own DataState, while the entity derives from
 * BaseDataEntity for its read-only, lock and cargo fields. SeedData bundles pick lists, tax and
 * rate tables, id settings and a blank entity. apiDataInWrap wraps a session and a string payload
 * for a request. No class shares state with another and no call order is required; only DataState,
 * LrHeadResponse and LrHeadDetail have constructors that set values.
 */
using System;
using System.Collections.Generic;

namespace Booking_Delivery_App.Model
{
    /// <summary>
    /// Base for the head, charge and detail rows, giving each row its own DataState. The property
    /// is null on a new row, because nothing in this model creates a DataState for it, so callers
    /// must assign one before reading its flags.
    /// </summary>
    public class BaseDataObject
    {
        public DataState DataState { get; set; }
    }

    /// <summary>
    /// Per-row status flags. A new instance has DBAction 0, since sbyte defaults to zero, and has
    /// both Valid and Filtered false.
    /// </summary>
    public class DataState
    {
        /// <summary>
        /// Signed byte, so it holds -128 to 127; a value outside that range will not fit without an
        /// explicit cast.
        /// </summary>
        public sbyte DBAction { get; set; }
        public bool Valid { get; set; }
        public bool Filtered { get; set; }

        /// <summary>
        /// Both assignments match the bool default, so a new DataState reads as not valid and not
        /// filtered with or without them.
        /// </summary>
        public DataState()
        {
            Valid = false;
            Filtered = false;
        }
    }

    /// <summary>
    /// Base for LrEntryEntity that adds a read-only flag, a locking user id held as a string, and a
    /// free-form CargoData string; all are false or null until set.
    /// </summary>
    public class BaseDataEntity
    {
        public bool ReadOnly { get; set; }
        public string LockedByUserId { get; set; }
        public string CargoData { get; set; }
    }

    /// <summary>
    /// Extends Response with a list of LrHead rows and a save flag. The constructor creates an
    /// empty collection, so callers can add to or bind LrHeadList without a null check unless a
    /// setter later assigns null.
    /// </summary>
    public class LrHeadResponse : Response
    {
        public LrHeadResponse()
        {
            LrHeadList = new System.Collections.ObjectModel.ObservableCollection<LrHead>();
        }

        /// <summary>
        /// ObservableCollection raises collection-changed events on add and remove, which a bound
        /// list view can follow. Assigning a whole new collection raises no event, because this is
        /// a plain auto-property.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<LrHead> LrHeadList { get; set; }

        /// <summary>
        /// Defaults to false; it has the same name and casing as LrEntryEntity.Issaved.
        /// </summary>
        public bool Issaved { get; set; }
    }

    /// <summary>
    /// One entry of a named pick list: a Code, a display Text and an extra RefText. All three are
    /// strings and null until set.
    /// </summary>
    public class ListOption
    {
        public string Code { get; set; }
        public string Text { get; set; }
        public string RefText { get; set; }
    }

    /// <summary>
    /// Groups ListOption entries under a ListName. ListData further down has the same shape but
    /// holds ObjectReference options instead.
    /// </summary>
    public class Root
    {
        public string ListName { get; set; }
        public List<ListOption> ListOptions { get; set; }
    }

    /// <summary>
    /// Request wrapper with two byte selectors (each 0 to 255), the session info, and the payload
    /// as a list of strings. Any non-text data must therefore be turned into strings before it goes
    /// into dataInPacket.
    /// </summary>
    public class apiDataInWrap
    {
        public byte component { get; set; }
        public byte context { get; set; }
        public ClientSessionInfo ClientSessionInfo { get; set; }
        public List<string> dataInPacket { get; set; }
    }

    /// <summary>
    /// One complete entry: a head plus its charge and detail lists. Both lists start null, so code
    /// that adds rows must create them first.
    /// </summary>
    public class LrEntryEntity : BaseDataEntity
    {
        public LrHead lrHead { get; set; }
        public List<LrCharge> lrCharges { get; set; }
        public List<LrDetail> lrDetails { get; set; }
        public bool Issaved { get; set; }
    }

    /// <summary>
    /// Inherits every head field from LrHeadDetail and also nests a second LrHeadDetail in lrHead,
    /// with its own charge and detail lists. One object can therefore carry both a flat head and
    /// the grouped shape used by LrEntryEntity. The flat fields and the nested ones are separate
    /// values, and nothing here keeps them in step.
    /// </summary>
    public class LrHead : LrHeadDetail
    {
        public bool ReadOnly { get; set; }
        /// <summary>
        /// Typed as object, unlike the string LockedByUserId on BaseDataEntity, so it accepts any
        /// value and needs a cast or ToString before use as text.
        /// </summary>
        public object LockedByUserId { get; set; }

        public LrHeadDetail lrHead { get; set; }

        public System.Collections.Generic.List<LrCharge> lrCharges { get; set; }

        public System.Collections.Generic.List<LrDetail> lrDetails { get; set; }
    }

    /// <summary>
    /// Header fields of one entry. Party, branch, area and status fields are ObjectReference
    /// values. Totals and amounts use Nullable&lt;double&gt;, so a missing figure stays null
    /// instead of reading as 0.
    /// </summary>
    public class LrHeadDetail : BaseDataObject
    {
        public int RowId { get; set; }

        /// <summary>
        /// Starts at -1 from the constructor rather than the sbyte default of 0.
        /// </summary>
        public sbyte ContractExecuteStage { get; set; }

        public string LrId { get; set; }

        public Nullable<DateTime> CreationDate { get; set; }

        public Boolean IsLrEntryEditable { get; set; }

        public Boolean IsLrEntryPrintable { get; set; }

        public Boolean IsChallanPrepared { get; set; }

        public Boolean IsGdmPrepared { get; set; }

        public Nullable<DateTime> EntryDate { get; set; }

        public Nullable<double> GrandTotal { get; set; }

        public string StationaryId { get; set; }

        public string CustLrId { get; set; }

        public string ContractId { get; set; }

        public Nullable<Double> InvoiceValue { get; set; }

        public string InvoiceNumber { get; set; }

        public string ShipmentNumber { get; set; }

        public Nullable<Double> TotalQty { get; set; }

        public Nullable<Double> TotalWeight { get; set; }

        public string Remarks { get; set; }

        public string FranchiseRefNo { get; set; }

        public string FranchiseChallanNo { get; set; }

        public Nullable<DateTime> FranchiseChallanDate { get; set; }

        public ObjectReference FranchiseAgent { get; set; }

        public Nullable<Double> Foc { get; set; }

        public string ESugamNo { get; set; }

        public Boolean DirectPrint { get; set; }

        /// <summary>
        /// Stored as an int rather than a bool, so any integer is accepted; it starts at 0.
        /// </summary>
        public int IsCod { get; set; }

        public Nullable<double> CodAmount { get; set; }

        public Nullable<DateTime> ReportingDate { get; set; }

        public Boolean CCAttach { get; set; }

        /// <summary>
        /// An int flag like IsCod; it starts at 0, as does IsViewedInLoadingSheet.
        /// </summary>
        public int IsPodCreated { get; set; }

        public int IsViewedInLoadingSheet { get; set; }

        public Nullable<double> ServiceTax { get; set; }

        public string PVTRemarks { get; set; }

        public int InnerQty { get; set; }

        public string AirDetails { get; set; }

        public Boolean Self { get; set; }

        public string EwayBillNumber { get; set; }

        public ObjectReference ChallanId { get; set; }

        public ObjectReference UserCreated { get; set; }

        public ObjectReference CollectionType { get; set; }

        public ObjectReference Consignor { get; set; }

        /// <summary>
        /// Kept beside Consignor, WalkinConsignor and WalkinConsignorPincode. Nothing in this class
        /// clears one set when the other is filled, so both may hold values at once; the consignee
        /// fields work the same way.
        /// </summary>
        public Boolean IsWalkinConsignor { get; set; }

        public string WalkinConsignor { get; set; }

        public string WalkinConsignorPincode { get; set; }

        public ObjectReference Consignee { get; set; }

        public Boolean IsWalkinConsignee { get; set; }

        public string WalkinConsignee { get; set; }

        public string WalkinConsigneePincode { get; set; }

        public ObjectReference BillingParty { get; set; }

        public string ConsignorGstNo { get; set; }

        public string ConsigneeGstNo { get; set; }

        public string BillingPartyGstNo { get; set; }

        public ObjectReference FromBranch { get; set; }

        /// <summary>
        /// An int, so it reads 0 until assigned; ToBranchStateRowId behaves the same way.
        /// </summary>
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

        public Nullable<DateTime> IndentDate { get; set; }

        public ObjectReference TransportVendor { get; set; }

        public string ApiReferenceNumber { get; set; }

        public Nullable<DateTime> OBDate { get; set; }

        public string OBNo { get; set; }

        public string DataKey { get; set; }

        public int IndentRowId { get; set; }

        public string IndentId { get; set; }

        public string LrSource { get; set; }

        public ObjectReference PickupCity { get; set; }

        public ObjectReference DropCity { get; set; }

        public ObjectReference SubDivision { get; set; }

        /// <summary>
        /// A nullable int, while LrDetail.Distance is a nullable double, so a fractional distance
        /// copied here must be rounded or cast.
        /// </summary>
        public Nullable<int> nDistance { get; set; }

        public Boolean App_Booking { get; set; }

        /// <summary>
        /// DirectPrint, IsLrEntryEditable and IsLrEntryPrintable start true, and
        /// ContractExecuteStage starts at -1; these differ from the type defaults. The four false
        /// assignments repeat the bool default. DataState and every reference field stay null.
        /// </summary>
        public LrHeadDetail()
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

    /// <summary>
    /// One charge row. Amount is nullable, so a charge with no amount stays null rather than 0.
    /// </summary>
    public class LrCharge : BaseDataObject
    {
        public int RowId { get; set; }

        public int ParentRowId { get; set; }

        public Nullable<double> Amount { get; set; }

        public ObjectReference ChargeHead { get; set; }

        public ObjectReference ChargeBusinessProcess { get; set; }

        /// <summary>
        /// Set to 0 explicitly, which is the same as the int default.
        /// </summary>
        public int BilledRowId { get; set; } = 0;

        public ObjectReference BusinessProcessOwner { get; set; }

        public string ChargeCode { get; set; }

        public Nullable<DateTime> CreatedDate { get; set; }

        public Nullable<DateTime> UpdatedDate { get; set; }
    }

    /// <summary>
    /// One item row with quantities, weights and dimensions as Nullable&lt;double&gt;. The four
    /// charge fields are int, so fractional amounts cannot be stored in them.
    /// </summary>
    public class LrDetail : BaseDataObject
    {
        public int RowId { get; set; }

        public ObjectReference ItemType { get; set; }

        public int ParentRowId { get; set; }

        public Nullable<double> ItemRate { get; set; }

        /// <summary>
        /// Set to 0 rather than null, unlike the other nullable rates here, so a new row reads a
        /// rate of 0 until one is assigned.
        /// </summary>
        public Nullable<double> ContractRate { get; set; } = 0;

        public Nullable<double> ItemQty { get; set; }

        public Nullable<double> ItemActualWeight { get; set; }

        public Nullable<double> ItemChargedWeight { get; set; }

        public string InvoiceNo { get; set; }

        public Nullable<double> InvoiceAmount { get; set; }

        public string JobNo { get; set; }

        public string HawbNo { get; set; }

        public string BeNo { get; set; }

        public Nullable<double> Distance { get; set; }

        public Nullable<double> ItemLength { get; set; }

        public Nullable<double> ItemHeight { get; set; }

        public Nullable<double> ItemWidth { get; set; }

        public int ConsgmtCharges { get; set; }

        public int CollectionCharges { get; set; }

        public int DeliveryCharges { get; set; }

        public int GodownCharges { get; set; }

        public string ItemDescription { get; set; }

        public ObjectReference PackingType { get; set; }

        public ObjectReference GeneralUnits { get; set; }

        public ObjectReference PartNoObjRef { get; set; }

        /// <summary>
        /// Held as a string, while CreatedDate and UpdatedDate are Nullable&lt;DateTime&gt;. Any
        /// date text is kept as received and is not parsed here.
        /// </summary>
        public string InvoiceDate { get; set; }

        public string PartNo { get; set; }

        /// <summary>
        /// Text, unlike the numeric ItemQty, so a count stored here needs parsing before
        /// arithmetic.
        /// </summary>
        public string Pieces { get; set; }

        public string EdiNo { get; set; }

        public string UnitOfMeasurement { get; set; }

        public Nullable<DateTime> CreatedDate { get; set; }

        public Nullable<DateTime> UpdatedDate { get; set; }

        public Nullable<double> VendorChargeWeight { get; set; }
    }

    /// <summary>
    /// One set of tax rates with an EffectiveDate and an Active flag. Each of the four rates has a
    /// Reg and a NonReg variant, and all eight are nullable, so an absent rate stays null.
    /// </summary>
    public class GstTaxDetails
    {
        public int RowId { get; set; }
        public Nullable<double> CgstReg { get; set; }
        public Nullable<double> SgstReg { get; set; }
        public Nullable<double> IgstReg { get; set; }
        public Nullable<double> UgstReg { get; set; }
        public Nullable<double> CgstNonReg { get; set; }
        public Nullable<double> SgstNonReg { get; set; }
        public Nullable<double> IgstNonReg { get; set; }
        public Nullable<double> UgstNonReg { get; set; }
        public Nullable<DateTime> EffectiveDate { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// One rate band bounded by FromKm/ToKm and FromKg/ToKg. The class stores only the bounds and a
    /// nullable Rate; no lookup logic lives in it.
    /// </summary>
    public class DDCRate
    {
        public int RowId { get; set; }
        public int FromKm { get; set; }
        public int ToKm { get; set; }
        public int FromKg { get; set; }
        public int ToKg { get; set; }
        public Nullable<double> Rate { get; set; }
    }

    /// <summary>
    /// Contract flags for hamali and ODA charges, plus a nullable Cft value; both the row id and
    /// the string id are carried.
    /// </summary>
    public class ContractChargesHead
    {
        public int ContractRowId { get; set; }
        public string ContractId { get; set; }
        public string ContractType { get; set; }
        public bool IsHamali { get; set; }
        public bool IsOda { get; set; }
        public Nullable<double> Cft { get; set; }
    }

    /// <summary>
    /// Bundle of lookup tables plus a blank LrEntryEntity in NewLrEntities. Every list starts null,
    /// so a consumer must check each one before iterating.
    /// </summary>
    public class SeedData
    {
        public List<ListData> ListData { get; set; }
        public LrEntryEntity NewLrEntities { get; set; }
        public AppVariables AppVariables { get; set; }
        public List<ChargeTemplate> ChargeTemplate { get; set; }
        public GcId GcId { get; set; }
        public List<WeightMasterData> WeightMasterData { get; set; }
        public List<GstTaxDetails> GstTaxDetails { get; set; }
        public List<DDCRate> DDCRate { get; set; }
    }

    /// <summary>
    /// A named list of ObjectReference options, the same shape as Root but with ObjectReference
    /// entries instead of ListOption.
    /// </summary>
    public class ListData
    {
        public string ListName { get; set; }
        public List<ObjectReference> ListOptions { get; set; }
    }

    /// <summary>
    /// Settings used for the next entry id: digit count, scheme, length, a hint and number ranges.
    /// PrintType is the only nullable int, so null there is distinct from 0.
    /// </summary>
    public class GcId
    {
        public int MaxDigits { get; set; }
        public bool IsFranchiseBranch { get; set; }
        /// <summary>
        /// A string, like SaveLREntry.NextGcIdHint, which also comes back as text.
        /// </summary>
        public string NextGcIdHint { get; set; }
        public string AlfaCode { get; set; }
        public int GcIdScheme { get; set; }
        public int? PrintType { get; set; }
        public int GcIdLength { get; set; }
        public int FromBranchStateRowId { get; set; }
        public List<NumRange> NumRange { get; set; }
        public int DeliveryTypeRowId { get; set; }
        public bool IsApplyGst { get; set; }
        public bool IsZeroFreightAllowed { get; set; }
    }
}
