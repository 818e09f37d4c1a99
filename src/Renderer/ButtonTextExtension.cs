namespace Booking_Delivery_App.Renderer
{
    // button texts shared by XAML ({x:Static}) and the handlers that branch on them
    public static class ButtonTextExtension
    {
        /// <summary>
        /// A const is copied into every assembly that references it, so rebuild those assemblies
        /// after editing it.
        /// </summary>
        public const string NewShipment = "Pickup Done";
    }
}
