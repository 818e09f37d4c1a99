/*
 * Describes one menu entry: title, logo, icon source, a target Type and a System.Drawing
 * background colour.
 */
using System;

namespace Booking_Delivery_App.Model
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string Logo { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }

        public System.Drawing.Color BackgroundColor { get; set; }
    }
}
