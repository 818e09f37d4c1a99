// Stand-in for LinkOS.Plugin (Zebra Link-OS): printer factory, connection and discovery contracts, plus the stand-in
// device: a USB label printer whose connection writes each label it receives to <LocalApplicationData>/printer/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using LinkOS.Plugin.Abstractions;
using Xamarin.Essentials;

namespace LinkOS.Plugin.Abstractions
{
    public interface IConnection
    {
        bool IsConnected { get; }
        void Open();
        void Close();
        void Write(byte[] data);
        byte[] SendAndWaitForResponse(byte[] data, int initialResponseTimeout, int maxTimeoutForRead);
    }

    public interface IDiscoveredPrinter
    {
    }

    public interface IDiscoveredPrinterUsb : IDiscoveredPrinter
    {
        IConnection Connection { get; }
        bool HasPermissionToCommunicate { get; }
    }

    public interface IDiscoveryHandler
    {
        void DiscoveryError(string message);
        void DiscoveryFinished();
        void FoundPrinter(IDiscoveredPrinter discoveredPrinter);
    }

    public class PrinterStatus
    {
        internal PrinterStatus(bool isReadyToPrint, int formats, string status)
        {
            IsReadyToPrint = isReadyToPrint;
            NumberOfFormatsInReceiveBuffer = formats;
            Status = status;
        }
        public bool IsReadyToPrint { get; }
        public int NumberOfFormatsInReceiveBuffer { get; }
        public string Status { get; }
    }

    public interface IZebraPrinter
    {
        PrinterStatus CurrentStatus { get; }
    }

    public interface IZebraPrinterFactory
    {
        IZebraPrinter GetInstance(IConnection connection);
    }
}

namespace LinkOS.Plugin
{
    public static class ZebraPrinterFactory
    {
        public static IZebraPrinterFactory Current { get; } = new Factory();

        class Factory : IZebraPrinterFactory
        {
            public IZebraPrinter GetInstance(IConnection connection) =>
                new Printer(connection ?? throw new ArgumentNullException(nameof(connection)));
        }

        // Labels are written straight through, so nothing waits in the receive buffer; ready while the link is open.
        class Printer : IZebraPrinter
        {
            readonly IConnection connection;
            public Printer(IConnection connection) { this.connection = connection; }
            public PrinterStatus CurrentStatus => connection.IsConnected
                ? new PrinterStatus(true, 0, "Ready")
                : new PrinterStatus(false, 0, "Not connected");
        }
    }

    // The stand-in device: a USB Zebra printer that may be handed out by printer discovery.
    public class UsbFilePrinter : IDiscoveredPrinterUsb
    {
        public UsbFilePrinter(string name = "Zebra USB label printer") { Name = name; }
        public string Name { get; }
        public IConnection Connection { get; } = new FileConnection();
        public bool HasPermissionToCommunicate => true;
        public override string ToString() => Name;

        class FileConnection : IConnection
        {
            static readonly Regex Sgd = new Regex("^! U1 (getvar|setvar) \"([^\"]+)\"(?: \"([^\"]*)\")?");
            readonly Dictionary<string, string> settings = new Dictionary<string, string> { ["device.languages"] = "zpl" };

            public bool IsConnected { get; private set; }
            public void Open() => IsConnected = true;
            public void Close() => IsConnected = false;

            // A "! U1 setvar" line changes a setting; anything else is a label, written to a new file.
            public void Write(byte[] data)
            {
                if (!IsConnected) throw new IOException("The printer connection is not open.");
                var text = Encoding.UTF8.GetString(data);
                var m = Sgd.Match(text);
                if (m.Success && m.Groups[1].Value == "setvar") { settings[m.Groups[2].Value] = m.Groups[3].Value; return; }
                var dir = LocalData.Folder("printer");
                string path;
                for (int n = 1; File.Exists(path = Path.Combine(dir, "label-" + n + ".txt")); n++) { }
                File.WriteAllText(path, text);
                Console.WriteLine("Printer: label written to " + path);
            }

            // Answers "! U1 getvar" with the setting's value in quotes; any other request gets an empty reply.
            public byte[] SendAndWaitForResponse(byte[] data, int initialResponseTimeout, int maxTimeoutForRead)
            {
                if (!IsConnected) throw new IOException("The printer connection is not open.");
                var m = Sgd.Match(Encoding.UTF8.GetString(data));
                if (m.Success && m.Groups[1].Value == "getvar" && settings.TryGetValue(m.Groups[2].Value, out var value))
                    return Encoding.UTF8.GetBytes("\"" + value + "\"");
                return new byte[0];
            }
        }
    }
}
