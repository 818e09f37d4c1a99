// Stand-in for the phone's label printers (IPrinterDiscovery): one Zebra printer, the LinkOS stand-in device that
// writes each label to a file, found by USB discovery and also paired over Bluetooth under the name the company's
// settings give (AppVariables.Sticker_PrinterName).
using System.Collections.Generic;
using System.IO;
using System.Text;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using LinkOS.Plugin;
using LinkOS.Plugin.Abstractions;

[assembly: Xamarin.Forms.Dependency(typeof(Platform.PrinterDiscovery))]

namespace Platform
{
    public class PrinterDiscovery : IPrinterDiscovery
    {
        static readonly UsbFilePrinter printer = new UsbFilePrinter("ZEBRA-ZD220");

        // discovery finds the one printer at once
        public void FindUsbPrinters(IDiscoveryHandler handler)
        {
            handler.FoundPrinter(printer);
            handler.DiscoveryFinished();
        }

        // discovery is over as soon as it starts, and the printer may always be used: nothing to cancel or ask
        public void CancelDiscovery() { }
        public void RequestUsbPermission(IDiscoveredPrinterUsb usbPrinter) { }

        // the paired Bluetooth printers
        public IEnumerable<string> GetDeviceList() => new[] { printer.Name };

        // one ZPL sticker for each package fromNo..toNo of the LR
        public void PrintViaBluetooth(string printerName, PrintData printData, bool isInvoice, bool isSticker, int fromNo, int toNo)
        {
            if (printerName != printer.Name) throw new IOException("No paired printer named " + printerName);
            var connection = printer.Connection;
            connection.Open();
            try
            {
                for (int i = fromNo; i <= toNo; i++)
                    connection.Write(Encoding.UTF8.GetBytes("^XA^CFA,30^FO50,50^FDLr Id: " + printData.Lrid + "^FS^FO50,90^FDPkgs.: " + i + "/" + printData.Qty
                        + "^FS^FO50,130^FDFrom: " + printData.FromBranch + "^FS^FO50,170^FDTo: " + printData.ToBranch
                        + "^FS^FO50,210^FDInvoice: " + printData.Invoice + "^FS^BY3,2,100^FO50,250^BC^FD" + printData.Lrid + "^FS^XZ"));
            }
            finally { connection.Close(); }
        }
    }
}
