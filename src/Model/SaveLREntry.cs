/*
 * Result of saving an entry; every field, including the printable flag and row id, is a string.
 */
namespace Booking_Delivery_App.Model
{
    public class SaveLREntry
    {
        public string IsLrEntryPrintable { get; set; }
        public string SaveMsg { get; set; }
        public string SavedGcId { get; set; }
        public string SavedRowId { get; set; }
        public string NextGcIdHint { get; set; }
    }
}
