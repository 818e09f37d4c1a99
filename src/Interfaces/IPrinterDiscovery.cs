using System.Collections.Generic;
using Booking_Delivery_App.Model;
using LinkOS.Plugin.Abstractions;

namespace Booking_Delivery_App.Interfaces
{
    // the phone's label printers, given by the platform through DependencyService: USB printers found by discovery
    // (Zebra Link-OS) and paired Bluetooth printers known by name
    public interface IPrinterDiscovery
    {
        /// <summary>
        /// Printers found are reported through handler; CancelDiscovery stops the search.
        /// </summary>
        void FindUsbPrinters(IDiscoveryHandler handler);
        void RequestUsbPermission(IDiscoveredPrinterUsb printer);
        void CancelDiscovery();
        /// <summary>
        /// The names of paired Bluetooth printers, as PrintViaBluetooth takes them.
        /// </summary>
        IEnumerable<string> GetDeviceList();
        void PrintViaBluetooth(string printerName, PrintData printData, bool isInvoice, bool isSticker, int fromNo, int toNo);
    }
}
