namespace Booking_Delivery_App.Enums
{
    // the server's pick-list names (SeedData.ListData[].ListName)
    public enum ListName
    {
        /// <summary>
        /// Member names are the server's list names, so keep their spelling as the server has it.
        /// </summary>
        LR_TYPES,
        LR_STATE,
        TRANSPORT_MODE,
        VEHICLE_TYPES,
        GC_PAYABLE_BY,
        LR_PAYMENT_TYPES,
        LR_OPS_STATUS,
        COLLECTION_TYPE,
        DELIVERY_TYPE,
        TAX_PAYING_PARTY,
        COUNTRY,
        STATE,
        GEN_UNITS
    }
}

namespace Booking_Delivery_App
{
    // GcId.GcIdScheme: how a new LR gets its GC No (1 numbered by the server, 3 entered or scanned by the user)
    public enum GcIdScheme
    {
        /// <summary>
        /// 3 means the user enters or scans the GC No.
        /// </summary>
        QRScan = 3
    }

    // DataState.DBAction of a saved row
    public enum ActionForDB
    {
        Update = 1
    }

    // apiDataInWrap.component of an InvokeApi call
    public enum Component
    {
        Seed = 11
    }
}
