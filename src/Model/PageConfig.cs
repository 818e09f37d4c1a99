/*
 * Per-control page settings: visibility, editability and caption, keyed by page id and control
 * name.
 */
namespace Booking_Delivery_App.Model
{
    public class PageConfig
    {
        public string Page_Id { get; set; }
        public string Control_Name { get; set; }
        public bool Visible { get; set; }
        public bool Editable { get; set; }
        public string Caption { get; set; }
    }
}
