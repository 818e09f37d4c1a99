/*
 * Prints shipping labels for one Lr id in one of two ways: directly to a USB Zebra printer found
 * through the LinkOS plugin, or by passing the data and a device name to
 * IPrinterDiscovery.PrintViaBluetooth. The constructor fills DeviceLists with the names returned
 * by GetDeviceList and starts USB discovery on a background task. DiscoveryHandlerImplementation
 * receives the discovery callbacks and adds each printer it finds to DeviceList on the main
 * thread. PrintCommand first fetches the label data from the server through GetPrintData. With a
 * USB printer selected, PrintLineMode checks the printer language and status, sends one ZPL label
 * per package and waits for the buffer to drain; otherwise the Bluetooth path receives a JSON copy
 * of the data and a package range.
 */
using System;
using System.Collections.Generic;


using LinkOS.Plugin;
using LinkOS.Plugin.Abstractions;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Helper;

using System.IO;
using System.Net;
using System.Text;
using Booking_Delivery_App.Services;
using Newtonsoft.Json;
using Booking_Delivery_App.Model;
using System.Windows.Input;

namespace Booking_Delivery_App.ViewModel
{
    public class PrintViewModel : BaseViewModel
    {
        private readonly IPrinterDiscovery _blueToothService;
        private IList<IDiscoveredPrinter> _deviceList;
        private IList<string> _deviceLists;
        private IDiscoveredPrinterUsb _selectedDevice;
        
        private string _selectedDevices;
        private string _printMessage;
        private int _fromNo;
        private int _toNo;
        private string _statusMessage;

        public INavigation Navigation { get; set; }
        /// <summary>
        /// Holds the last label data from the server. GetPrintData overwrites it on success, and
        /// PrintCommand reassigns it with each call's result.
        /// </summary>
        public PrintData _PrintData = new PrintData();
        public PrintViewModel(INavigation navigation, LrEntity selectedlrEntity)
        {
            Navigation = navigation;
            // The chosen entity's Lr id becomes PrintMessage, which both print paths send as the
            // Lrid.
            if (selectedlrEntity != null)
            {
                PrintMessage = selectedlrEntity.LrId;
            }
            
            _blueToothService = DependencyService.Get<IPrinterDiscovery>();
            var getPaireddata = _blueToothService.GetDeviceList();
            // The getter creates the ObservableCollection on first use, so Clear never meets null.
            DeviceLists.Clear();
            foreach (var pareed in getPaireddata)
            {
                DeviceLists.Add(pareed);
            }
            
            StartPrinterDiscovery();
            
        }

        /// <summary>
        /// Runs discovery on a thread-pool task so the constructor does not wait for the scan.
        /// Results come back through DiscoveryHandlerImplementation.
        /// </summary>
        private void StartPrinterDiscovery()
        {
            var task = new Task(() =>
            {
                // Printers found by an earlier scan are dropped before a new scan starts.
                if (DeviceList != null && DeviceList.Count > 0)
                {
                    DeviceList.Clear();
                }

               
                    StartDiscovery("USB");
        
            });
            task.Start();
        }

        #region Properties
        /// <summary>
        /// Created lazily as an ObservableCollection so that bound pickers see the additions made
        /// by FoundPrinter.
        /// </summary>
        public IList<IDiscoveredPrinter> DeviceList
        {
            get
            {
                if (_deviceList == null) _deviceList = new ObservableCollection<IDiscoveredPrinter>();
                return _deviceList;
            }

            set
            {
                _deviceList = value;
            }
        }

        public IList<string> DeviceLists
        {
            get
            {
                if (_deviceLists == null) _deviceLists = new ObservableCollection<string>();
                return _deviceLists;
            }

            set
            {
                _deviceLists = value;
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// The USB printer in SelectedDevice takes priority, and the device name in SelectedDevices
        /// is used only when no USB printer is chosen. Both paths need a non-empty PrintMessage,
        /// and both refuse to print when the fetched Qty is not positive.
        /// </summary>
        public ICommand PrintCommand => new Command(async () =>
        {
            PrintData pd = new PrintData();
            pd.ClientCode = App.Company.ClientCode;
            pd.Lrid = PrintMessage;
            if (SelectedDevice != null && !string.IsNullOrEmpty(PrintMessage))
            {
                // If the request fails, GetPrintData has already shown its own error and returns
                // the request object, which was given no Qty.
                _PrintData = await GetPrintData();
                if (_PrintData.Qty > 0)
                {
                    PrintLineMode(_PrintData);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Print Qty should not be zero..! ", "Ok");
                }
            }
            else if (SelectedDevices != null && !string.IsNullOrEmpty(PrintMessage))
            {
                _PrintData = await GetPrintData();
                if (_PrintData.Qty > 0)
                {
                    // Only these five fields go into JSON_Data, which is passed to
                    // PrintViaBluetooth together with the full object.
                    var myData = new
                    {
                        Lrid = _PrintData.Lrid,
                        Qty = _PrintData.Qty,
                        Weight = _PrintData.Weight,
                        Consignee = _PrintData.Consignee,
                        Consignor = _PrintData.Consignor
                    };
                    _PrintData.JSON_Data = JsonConvert.SerializeObject(myData);


                    // A range is used only when both bounds are positive; otherwise every package
                    // from 1 to Qty is printed. For example, Qty 5 with FromNo 2 and ToNo 4 prints
                    // packages 2 to 4, while FromNo 0 prints 1 to 5. ToNo is not compared with Qty
                    // here.
                    if (FromNo > 0 && ToNo > 0)
                
                    {
                        bool Isinvoice = false;
                        bool IsToken = false;
                        _blueToothService.PrintViaBluetooth(SelectedDevices, _PrintData, Isinvoice, IsToken, FromNo, ToNo);
                    }
                    else
                    {
                        bool Isinvoice = false;
                        bool IsToken = false;
                        _blueToothService.PrintViaBluetooth(SelectedDevices, _PrintData, Isinvoice, IsToken, 1, _PrintData.Qty);
                    }

                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Print Qty should not be zero..! ", "Ok");
                }
                
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Please enter device/LrId! ", "Ok");
            }
        });

        /// <summary>
        /// Posts ClientCode and Lrid as JSON to App.Company.URL plus Constants.GetPrintLrData and
        /// deserializes the reply as PrintData. The spinner is dismissed on both outcomes. Any
        /// exception is turned into an alert, and the bare request object is returned instead of
        /// the exception being thrown.
        /// </summary>
        public async Task<PrintData> GetPrintData()
        {
            PrintData pd = new PrintData();
            pd.ClientCode = App.Company.ClientCode;
            pd.Lrid = PrintMessage;
            try
            {
                DependencyService.Get<IHud>().Show("Loading...");
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(App.Company.URL + Constants.GetPrintLrData);
                string jsondata = JsonConvert.SerializeObject(pd);
                // ASCII encoding turns each non-ASCII character into '?'. ContentLength must equal
                // the number of bytes actually written to the request stream.
                byte[] data = Encoding.ASCII.GetBytes(jsondata);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = data.Length;

                using (Stream stream = await httpWebRequest.GetRequestStreamAsync())
                {
                    stream.Write(data, 0, data.Length);
                }

                HttpWebResponse response = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                var json = new StreamReader(response.GetResponseStream()).ReadToEnd();
                // Besides being returned, the result updates the shared _PrintData field through
                // this assignment.
                _PrintData = JsonConvert.DeserializeObject<PrintData>(json);
                DependencyService.Get<IHud>().Dismiss();
                return _PrintData;
            }
            catch(Exception ex)
            {
                DependencyService.Get<IHud>().Dismiss();
                await Application.Current.MainPage.DisplayAlert("Error", ExceptionHelper.GetErrorMessage(ex), "Ok");
                return pd;

            }
        }

        /// <summary>
        /// Opens the USB connection and runs the language check, then the status check; the status
        /// check is skipped when the language check fails. It then sends the labels and waits for
        /// the printer. Exceptions become alerts, and the finally block closes a connection that is
        /// still open whether or not printing succeeded.
        /// </summary>
        private void PrintLineMode(PrintData printData)
        {
            IConnection printerConnection = null;
            try
            {
                printerConnection = SelectedDevice.Connection;
                printerConnection.Open();
                var printer = ZebraPrinterFactory.Current.GetInstance(printerConnection);
                if (!CheckPrinterLanguage(printerConnection) || !PreCheckPrinterStatus(printer))
                {
                    ResetPage();
                    return;
                }
                SendZplReceipt(printerConnection,printData);
                if (PostPrintCheckStatus(printer))
                {
                    
                }
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ExceptionHelper.GetErrorMessage(ex));
            }
            finally
            {
                if ((printerConnection != null) && (printerConnection.IsConnected))
                    printerConnection.Close();
                ResetPage();
            }
        }

        /// <summary>
        /// Re-reads CurrentStatus in a tight loop while formats remain in the receive buffer and
        /// the printer stays ready, so it returns once the buffer is empty or the printer stops
        /// being ready. If the printer is no longer ready, it shows an alert with the status and
        /// returns false.
        /// </summary>
        private bool PostPrintCheckStatus(IZebraPrinter printer)
        {
            var postPrintChkStatus = printer.CurrentStatus;
            while (postPrintChkStatus.NumberOfFormatsInReceiveBuffer > 0 && postPrintChkStatus.IsReadyToPrint) postPrintChkStatus = printer.CurrentStatus;
            if (!postPrintChkStatus.IsReadyToPrint)
            {
                ShowErrorAlert("Error durring print. Printer is " + postPrintChkStatus.Status);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one complete ^XA…^XZ label per package, numbered i/Qty. For Qty 3 the labels read
        /// 1/3, 2/3 and 3/3, and each carries the Lr id as a barcode. A Qty of zero or less writes
        /// nothing.
        /// </summary>
        private void SendZplReceipt(IConnection printerConnection, PrintData _printData)

        {
            for (int i = 1; i <= _printData.Qty; i++)
            {
                var zplString ="^XA^CFA,45^FO220,50^FDJALLELOR^FS^CFA,40^FO50,110\r\n^A0,N,25,25\r\n^FDConsignor: "+ _printData .Consignor+ "^FS\r\n^FO50,145\r\n^GB700,3,3,B,0^FS^FO50,160\r\n^A0,N,25,25\r\n^FDConsignee: "+ _printData .Consignee+ "^FS\r\n^FO50,195\r\n^GB700,3,3,B,0^FS^FO50,210\r\n^A0,N,25,25\r\n^FDLr Id: "+ _printData .Lrid+ "^FS\r\n^FO50,245\r\n^GB700,3,3,B,0^FS^FO50,260\r\n^A0,N,25,25\r\n^FDPkgs.: "+ i +"/"+ _printData .Qty+ "^FS\r\n^FO50,295\r\n^GB700,3,3,B,0^FS^FO50,310\r\n^A0,N,25,25\r\n^FDFrom: "+ _printData .FromBranch+ "^FS\r\n^FO50,345\r\n^GB700,3,3,B,0^FS^FO50,360\r\n^A0,N,25,25\r\n^FDTo: "+ _printData .ToBranch+ "^FS\r\n^FO50,395\r\n^GB700,3,3,B,0^FS^FX ^BY3,2,100 ^FO220,430^BC^FD"+ _printData .Lrid+ " ^FS^XZ";
                // string.Format parses the assembled text even without arguments, so a brace in
                // any data field throws FormatException, which PrintLineMode turns into an alert.
                var str = string.Format(zplString);
                printerConnection.Write(GetBytes(str));
            }
          
        }

        private void ResetPage()
        {
         
        }

        /// <summary>
        /// Reads CurrentStatus once. If the printer is not ready, an alert shows its status and
        /// printing is blocked.
        /// </summary>
        private bool PreCheckPrinterStatus(IZebraPrinter printer)
        {
            var chkStatus = printer.CurrentStatus;
            if (!chkStatus.IsReadyToPrint)
            {
                Application.Current.MainPage.DisplayAlert("Alert", "Unable to print. Printer is " + chkStatus.Status, "Ok");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Queries device.languages with an SGD getvar command. A reply containing "zpl" returns
        /// true at once, unless it also contains "line_print", which is tested first. Every other
        /// reply leads to a setvar to zpl and a second query, and only a second reply that contains
        /// "zpl" returns true.
        /// </summary>
        private bool CheckPrinterLanguage(IConnection connection)
        {
            // PrintLineMode normally opens the connection already; this opens it only if it is
            // still closed.
            if (!connection.IsConnected) connection.Open();
            var result = connection.SendAndWaitForResponse(GetBytes("! U1 getvar \"device.languages\"\r\n"), 500, 100);
            String resultString = System.Text.Encoding.UTF8.GetString(result, 0, result.Length);
            if (resultString.Contains("line_print"))
            {
                Application.Current.MainPage.DisplayAlert("Alert", "Switching printer to ZPL Control Language.", "Ok");
            }
            else if (resultString.Contains("zpl"))
            {
                return true;
            }
            connection.Write(GetBytes("! U1 setvar \"device.languages\" \"zpl\"\r\n"));
            result = connection.SendAndWaitForResponse(GetBytes("! U1 getvar \"device.languages\"\r\n"), 500, 100);
            resultString = System.Text.Encoding.UTF8.GetString(result, 0, result.Length);
            if (!resultString.Contains("zpl"))
            {
                Application.Current.MainPage.DisplayAlert("Alert", "Printer language not set. Not a ZPL printer.", "Ok");
                return false;
            }
            return true;
        }

        /// <summary>
        /// UTF-8, unlike the ASCII used for the HTTP body, keeps non-ASCII characters in the
        /// printer data.
        /// </summary>
        private byte[] GetBytes(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }
        /// <summary>
        /// Receives the callbacks for one discovery scan and forwards them to its PrintViewModel.
        /// connectionType records which kind of scan it serves.
        /// </summary>
        private class DiscoveryHandlerImplementation : IDiscoveryHandler
        {
            PrintViewModel printViewModel;
            string connectionType;
            public DiscoveryHandlerImplementation(PrintViewModel printViewModel, string connectionType)
            {
                this.printViewModel = printViewModel;
                this.connectionType = connectionType;
            }

            /// <summary>
            /// For a USB scan, the error is shown and a new scan starts with a fresh handler.
            /// Repeated errors therefore keep restarting discovery, each with its own alert.
            /// </summary>
            public void DiscoveryError(string message)
            {
                System.Diagnostics.Debug.WriteLine("Error discovering printers: " + message);
                printViewModel.ShowErrorAlert(message);
                
                if (connectionType == "USB")
                {
                    printViewModel.StartDiscovery("USB");
                }
                else
                    printViewModel.UpdateStatus("Discovery finished");
            }

            /// <summary>
            /// Only updates SatatusMessage; FoundPrinter has already added the printers that were
            /// found.
            /// </summary>
            public void DiscoveryFinished()

            { 
                System.Diagnostics.Debug.WriteLine("Finished discovering USB printers");
                if (connectionType == "USB")
                {
                    printViewModel.UpdateStatus("Discovery finished");
                }
            }

            /// <summary>
            /// Callbacks can arrive off the UI thread, so the add is posted to the main thread. The
            /// Contains check keeps an instance that is already listed from being added twice.
            /// </summary>
            public void FoundPrinter(IDiscoveredPrinter discoveredPrinter)
            {
                System.Diagnostics.Debug.WriteLine("Found printer: " + discoveredPrinter.ToString());
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!printViewModel.DeviceList.Contains(discoveredPrinter))
                    {
                        printViewModel.DeviceList.Add(discoveredPrinter);
                    }
                });
            }
        }

        /// <summary>
        /// Choosing a USB printer stops any running discovery and, if the app lacks permission to
        /// talk to the device, asks for it. Setting null only clears the selection and raises the
        /// notification.
        /// </summary>
        public IDiscoveredPrinterUsb SelectedDevice {
            get
            {
                return _selectedDevice;
            }
            set
            {
                _selectedDevice = value;
                if(_selectedDevice != null)
                {
                    DependencyService.Get<IPrinterDiscovery>().CancelDiscovery();
                    {
                        if (_selectedDevice != null)
                        {
                            if (!_selectedDevice.HasPermissionToCommunicate)
                            {
                                DependencyService.Get<IPrinterDiscovery>().RequestUsbPermission(_selectedDevice);
                            }
                        }
                    }
                }
                OnPropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// This property and the plain ones after it raise no PropertyChanged, so values set from
        /// code are not pushed to the view. They carry input from the view into PrintCommand.
        /// </summary>
        public string SelectedDevices
        {
            get
            {
                return _selectedDevices;
            }
            set
            {
                _selectedDevices = value;
            }
        }
        public string PrintMessage
        {
            get
            {
                return _printMessage;
            }
            set
            {
                _printMessage = value;
            }
        }
        public int FromNo
        {
            get
            {
                return _fromNo;
            }
            set
            {
                _fromNo = value;
            }
        }
        public int ToNo
        {
            get
            {
                return _toNo;
            }
            set
            {
                _toNo = value;
            }
        }
        public string SatatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
            }
        }
        #endregion
        #region utility methods
        /// <summary>
        /// Posted to the main thread because discovery callbacks call it.
        /// </summary>
        private void UpdateStatus(string v)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SatatusMessage = v;
            });
        }
        #endregion
        /// <summary>
        /// Each call passes a new handler, so callbacks from separate scans never share handler
        /// state.
        /// </summary>
        private void StartDiscovery(string connectiontype)
        {    
        
            DependencyService.Get<IPrinterDiscovery>().FindUsbPrinters(new DiscoveryHandlerImplementation(this, connectiontype));

        }

        /// <summary>
        /// Posted to the main thread because discovery callbacks that call it may run off the UI
        /// thread.
        /// </summary>
        private void ShowErrorAlert(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.DisplayAlert("Error", message, "OK");
            });
        }

    }



}
