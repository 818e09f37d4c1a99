/*
 * Backs the screens for entering and scanning LR records. It fills pick lists from the app's seed
 * data, holds the selections users make on those screens, and fetches suggestions from the server
 * for vehicles, parties, branches and locations. The first constructor loads the item and charge
 * lists of a given LrEntryEntity. Without an entity, charges come from the seed template and items
 * arrive later through MessagingCenter messages. Each lookup method builds JSON parameters, sends
 * them through RestService.InvokeApi, turns the returned LookupData into reference items and
 * filters them against the typed text. LRScan reads QR codes into LHS records, keeps every
 * accepted one and groups them per LR, and several setters copy their collections into static App
 * fields that other pages read.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Model;
using static Booking_Delivery_App.Model.IndentEntity;
using Booking_Delivery_App.Services;
using Booking_Delivery_App.View;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Page = Xamarin.Forms.Page;

namespace Booking_Delivery_App.ViewModel
{
    /// <summary>
    /// Change notifications go through OnPropertyChanged from BaseViewModel. Most list setters
    /// ignore null, so a list name missing from the seed data leaves the earlier value bound.
    /// </summary>
    public class LrDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Both constructors set this first. LRScan uses it to push and pop the scanner page, and
        /// BackClicked uses it to pop the current page, so it must not be null when those run.
        /// </summary>
        public INavigation Navigation
        { get; set; }

        /// <summary>
        /// Steps run in this order: pick lists, then items, then charges. A null lrEntryEntity
        /// means a new entry, so charges come from the seed template and GetItemList waits for item
        /// messages instead of reading an entity.
        /// </summary>
        public LrDetailViewModel(INavigation navigation,LrEntryEntity lrEntryEntity)
        {
            Navigation = navigation;
            // This must be stored before GetItemList runs, because GetItemList tests this field to
            // choose between reading the entity and subscribing to messages.
            olrEntryEntity = lrEntryEntity;

            GetLrDetails();
            GetItemList();

            if (lrEntryEntity != null)
            {
                // The new collection holds the entity's own charge objects. LrCharge must be a
                // reference type for the loop below to compile, so the flag set there also lands
                // on lrEntryEntity.lrCharges.
                ChargeList = new ObservableCollection<LrCharge>(lrEntryEntity.lrCharges);
                foreach(LrCharge c in ChargeList)
                {
                    // Each loaded charge gets ActionForDB.Update in its DataState. The action
                    // value is narrowed to sbyte to fit the DBAction field.
                    c.DataState.DBAction = (sbyte)ActionForDB.Update;
                }
            }
            else
            {
                // New entries take their charge rows from the seed template held in App.seedData.
                GetChargeList();
            }
            
           
        }

        // for pages that use only the pick lists and the look-ups (DispatchPage, LHS_LoadingPage)
        public LrDetailViewModel(INavigation navigation)
        {
            // Only the pick lists are loaded. olrEntryEntity, ItemList and ChargeList stay null,
            // and no MessagingCenter subscription is made for this instance.
            Navigation = navigation;
            GetLrDetails();
        }

        /// <summary>
        /// The collection holds the template's own LrCharge objects, so edits made to charges
        /// through ChargeList also change the charges in App.seedData.NewLrEntities.lrHead.
        /// </summary>
        private void GetChargeList()
        {
            ChargeList = new ObservableCollection<LrCharge>(App.seedData.NewLrEntities.lrHead.lrCharges);
        }

        /// <summary>
        /// This name differs from LHSList further down only in letter case. The scan flow and
        /// App.ScanLRList go through LHSList, not this auto-property.
        /// </summary>
        public ObservableCollection<LHS> LHSlist { get; set; }

        /// <summary>
        /// Every scan accepted by LRScan is appended here, and nothing in this class removes
        /// entries. The list therefore grows for the life of the view model and is the source of
        /// both LHSList and LRList.
        /// </summary>
        List<LHS> ScanListdata = new List<LHS>();

        /// <summary>
        /// A new Command is built each time the property is read. The command parameter must be the
        /// ObjectReference of the target branch. A null or differently typed parameter is ignored
        /// and no scanner opens.
        /// </summary>
        public Command ScannedLR
        {
            get
            {
                return new Command(async (e) =>
                {
                    ObjectReference selectedItem = e as ObjectReference;
                    if (selectedItem != null)
                    {
                        LRScan(selectedItem);
                    }
                });
            }
        }
        /// <summary>
        /// This is async void, so callers cannot await it. The scan result arrives later through
        /// the OnScanResult event, not when this method returns.
        /// </summary>
        private async void LRScan(ObjectReference _selectedItem)
        {
            // A fresh scanner page is created for each call, so the handler attached below belongs
            // to that page alone.
            var scan = new ZXing.Net.Mobile.Forms.ZXingScannerPage();
            await Navigation.PushAsync(scan);
            // The handler is attached after the push completes. It turns scanning off at once,
            // then moves navigation and alerts onto the main thread with
            // Device.BeginInvokeOnMainThread.
            scan.OnScanResult += (result) =>
            {
                scan.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The scanner page is popped before any alert, so alerts appear over the page
                    // that opened the scanner.
                    await Navigation.PopAsync();
                    // Backslashes are removed before parsing. A payload that arrives with escaped
                    // quotes, such as {\"Itemid\":\"5\"}, therefore becomes {"Itemid":"5"} and
                    // parses as plain JSON.
                    LHS scanData = JsonConvert.DeserializeObject<LHS>(result.Text.Replace(@"\", ""));

                    // A scan whose Itemid is the string "0" is dropped without any alert.
                    if (scanData.Itemid !="0")
                    {
                        // Duplicates are found by Itemid and Lrid together. Item 2 of LR 10 is
                        // rejected on its second scan, while item 2 of LR 11 is accepted. The
                        // branch is not part of this key, so the same item cannot be added again
                        // for another branch.
                        bool containsItem = ScanListdata.Any(item => item.Itemid == scanData.Itemid && item.Lrid == scanData.Lrid);

                        if (!containsItem)
                        {
                            // The branch code in the payload's GDMToBranch must equal the selected
                            // branch's Code. For example, payload "7" with selected Code "7" is
                            // accepted, while payload "8" shows the wrong-branch alert and is not
                            // stored.
                            if (scanData.GDMToBranch == _selectedItem.Code)
                            {
                                // int.Parse throws if the selected Code is not numeric. After
                                // these two lines, GDMToBranchCode holds the numeric code and
                                // GDMToBranch holds the branch's display text, so stored records
                                // no longer carry the code in GDMToBranch.
                                scanData.GDMToBranchCode = int.Parse(_selectedItem.Code);
                                scanData.GDMToBranch = _selectedItem.Text;
                                ScanListdata.Add(scanData);
                                // LHSList is rebuilt from the whole scan history each time, and
                                // its setter also publishes the new collection to App.ScanLRList.
                                LHSList = new ObservableCollection<LHS>(ScanListdata);

                                // Scans are collapsed into one row per LR. Records with equal
                                // LrRowid, Lrid, branch text and Qty form a group, and ScannedQty
                                // is the group's size. For example, items 1, 2 and 3 of LR 10 with
                                // Qty 5 give one row with Qty 5 and ScannedQty 3. Records of one
                                // LR that disagree on Qty end up in separate rows.
                                List<LHS> LHSLists = LHSList.GroupBy(s => new { s.LrRowid, s.Lrid, s.GDMToBranch, s.Qty }).Select(g => new LHS
                                {
                                    LrRowid = g.Key.LrRowid,
                                    Lrid = g.Key.Lrid,
                                    Qty = g.Key.Qty,
                                    GDMToBranch = g.Key.GDMToBranch,
                                    ScannedQty = g.Count(),
                                }).ToList();
                                // LRList holds the grouped summary. Unlike LHSList, it is not
                                // copied into an App field.
                                LRList = new ObservableCollection<LHS>(LHSLists);
                            }
                            else
                            {
                                // A branch mismatch only shows this alert. The scan is not stored,
                                // so the same item can be scanned again once the right branch is
                                // chosen.
                                await Application.Current.MainPage.DisplayAlert("Alert", "Please select correct branch!", "OK");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Alert", " Ops! Already added!", "OK");
                        }
                    }
                });
            };
        }

        /// <summary>
        /// Copies each LrDetail of the loaded entity into the local database through
        /// App.Database.SaveItemsAsync, awaiting each save before starting the next. Nothing is
        /// saved for a new entry or for an entity without details. The method is async void, so
        /// callers cannot wait for the saves to finish.
        /// </summary>
        public async void AddGCItemToDB()
        {
            if (olrEntryEntity != null)
            {
                try
                {
                    GCItemDetail itemDetails = new GCItemDetail();
                    if (olrEntryEntity != null)
                    {
                        if (olrEntryEntity.lrDetails.Count > 0)
                        {
                            foreach (LrDetail oitemDetail in olrEntryEntity.lrDetails)
                            {
                                itemDetails.RowId = oitemDetail.RowId;
                                itemDetails.ParentRowId = oitemDetail.ParentRowId;
                                // ItemType and PackingType are dereferenced here. A detail with
                                // either one unset throws, and the catch below then ends the loop
                                // for the remaining details.
                                itemDetails.ItemCode = oitemDetail.ItemType.Code;
                                itemDetails.ItemText = oitemDetail.ItemType.Text;
                                itemDetails.PackingCode = oitemDetail.PackingType.Code;
                                itemDetails.PackingText = oitemDetail.PackingType.Text;
                                // Quantities, weights and the invoice amount are narrowed to float
                                // to fit GCItemDetail's fields.
                                itemDetails.ItemQty = (float)oitemDetail.ItemQty;
                                itemDetails.ItemActualWeight = (float)oitemDetail.ItemActualWeight;
                                itemDetails.ItemChargedWeight = (float)oitemDetail.ItemChargedWeight;
                                itemDetails.InvoiceNo = oitemDetail.InvoiceNo;
                                itemDetails.InvoiceAmount = (float)oitemDetail.InvoiceAmount;

                                await App.Database.SaveItemsAsync(itemDetails);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                }
            }
        }
        /// <summary>
        /// Pops the current page from Navigation. A new Command is created each time the property
        /// is read.
        /// </summary>
        public Command BackClicked
        {
            get
            {
                return new Command(async () =>
                {
                        await Navigation.PopAsync();
                });
            }
        }


        /// <summary>
        /// Queries the vehicle_master lookup with the typed text. Only suggestions whose Text
        /// contains the input, compared case-sensitively, are kept. For input "12", "MH 12 AB" is
        /// kept; for input "mh", it is not. The other lookups in this class match a
        /// case-insensitive prefix instead.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> GetVehicalLookupData(string sUserInput)
        {
            // The request and the parsing run on a pool thread through Task.Run. An exception
            // raised there, such as one from an empty response packet, surfaces to the caller at
            // this await.
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                // The input and the company's client code are gathered here. ClientCode is taken
                // from App.Company again when the packet is assembled.
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                // Serializing and then deserializing produces an equivalent dictionary. Only
                // UserInputText is read back from it.
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                // The context and component values are fixed numbers sent with every lookup
                // request in this class. ClientSessionInfo.GetInstance supplies the session block.
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                // The template uses single quotes so it can sit inside a verbatim string. The
                // quotes become double quotes after the user text is inserted. The % marks around
                // the placeholder are sent as part of the text.
                string sLookupParms = @"
            {
        	'LookupObjectName': 'vehicle_master',
        	'LookupContext': '0',
        	'ExcludeRowIds': '-1',
        	'RequestedPageNo': 1,
        	'PromoteCall': true,
        	'LookupForm': { 'UserInputText': '%{userinput}%' }
            }";
                // For input "ab", the form entry becomes '%ab%', and the next line turns it into
                // "%ab%", so the server receives {"UserInputText": "%ab%"}.
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                // The packet carries two strings in this order: the lookup parameters, then the
                // client code.
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };

                RestService restservice = new RestService();
                // A new RestService is created for each call, and its reply is awaited while still
                // on the pool thread.
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);



                // Only the first response packet is read, and it is parsed as a LookupResult. A
                // response without packets throws an index error here.
                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                // LookupData is serialized and read back as ObjectReference items, which maps
                // whatever shape it holds onto ObjectReference by JSON property name. The wrapper
                // built here only carries that text between the two calls.
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                // Filtering happens on the device after the server has answered, so the typed text
                // narrows results both in the query and here.
                foreach (ObjectReference suggestion in lookupData)
                {
                    if (suggestion.Text.Contains(sUserInput))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            // The result is already computed by this point. This await adds a fixed one-second
            // pause before every return.
            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Uses the same request flow as the vehicle lookup, against the area lookup object. Only
        /// suggestions whose Text starts with the input, ignoring case, are kept. For example,
        /// input "nor" keeps "North Gate" and drops "East North".
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> GetBookingLocationLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
            {
        	'LookupObjectName': 'area',
        	'LookupContext': '0',
        	'ExcludeRowIds': '-1',
        	'RequestedPageNo': 1,
        	'PromoteCall': true,
        	'LookupForm': { 'UserInputText': '%{userinput}%' }
            }";
                // The user text is inserted before the quote conversion, so the form value is sent
                // as "%input%" in double quotes.
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);



                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    // InvariantCultureIgnoreCase compares the same way on every device culture, so
                    // casing rules do not change with the phone's language setting.
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }
        /// <summary>
        /// Queries the bus_cust lookup. The lookup context depends on the
        /// MOBILEAPP_PARTY_LOOKUPCONTEXT app variable, and the same case-insensitive prefix filter
        /// is then applied.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> ConsignorLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					'LookupObjectName': 'bus_cust',
					'LookupContext': '0',
                   
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                // When the app variable is "1", replacing "0" with "14" turns LookupContext '0'
                // into '14'. This step runs after the user text is inserted and before the quotes
                // are converted.
                if (App.seedData.AppVariables.MOBILEAPP_PARTY_LOOKUPCONTEXT == "1")
                {
                    sLookupParms = sLookupParms.Replace("0", "14");
                }
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };
                List<ObjectReference> consignors = new List<ObjectReference>();

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                // Parsing follows the same path as the other lookups: first packet, then
                // LookupData turned into ObjectReference items.
                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    // A suggestion is kept when its Text begins with the input in any letter case.
                    // For input "sh", "Shree Traders" is kept and "Ashok" is not.
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Sends the same bus_cust query as ConsignorLookupData, but always with LookupContext 0
        /// and no switch on an app variable.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> ConsigneeLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					'LookupObjectName': 'bus_cust',
					'LookupContext': '0',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };
                List<ObjectReference> consignors = new List<ObjectReference>();

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Queries bus_cust with LookupContext 2 and four extra form parameters: the logged-in
        /// branch row id and business account row id from ClientSessionInfo, the to-city code from
        /// App.sectedTocity, and the fixed filter type "DD". App.sectedTocity must be set before
        /// the call, because its Code is read while the values are built.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> GetConsigneeLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                           {"Parm4", "DD" },
                                           {"Parm3", App.sectedTocity.Code },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                // Each ParmN entry is a single name:value string. For example,
                // 'nToCityRowId:{tocity}' becomes 'nToCityRowId:25' when the chosen to-city has
                // Code 25.
                string sLookupParms = @"
				{
					'LookupObjectName': 'bus_cust',
					'LookupContext': '2',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 
                                  'UserInputText': '%{userinput}%' ,
					              'Parm1': 'nLoggedInBranchRowId:{branchrowid}',
					              'Parm2': 'nLoggedInBusAccRowId:{busaccrowid}',
					              'Parm3': 'nToCityRowId:{tocity}',
					              'Parm4': 'sFilterType:{filtertype}'
                                  
                                   }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                // The row ids are read from the session singleton at call time, so the query
                // follows whichever branch and account are logged in at that moment.
                sLookupParms = sLookupParms.Replace("{branchrowid}", ClientSessionInfo.GetInstance().LoginBranchRowId);
                sLookupParms = sLookupParms.Replace("{busaccrowid}", ClientSessionInfo.GetInstance().LoginBusAccRowId);
                // Parm3 and Parm4 come from the values dictionary built above, so the to-city code
                // and the "DD" filter reach the template through that round trip.
                sLookupParms = sLookupParms.Replace("{tocity}", oParms["Parm3"]);
                sLookupParms = sLookupParms.Replace("{filtertype}", oParms["Parm4"]);
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };
                List<ObjectReference> consignors = new List<ObjectReference>();

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                List<string> dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) };
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    // Results are filtered by case-insensitive prefix, as in the other party
                    // lookups.
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Sends the same bus_cust query and prefix filter as ConsigneeLookupData: LookupContext 0,
        /// with no branch, account or city parameters.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> BillingPartyLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                             {
                                            {"UserInputText", sUserInput },
                                             {"ClientCode", App.Company.ClientCode }
                                        };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					'LookupObjectName': 'bus_cust',
					'LookupContext': '0',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                // The billing-party suggestions come from the same LookupData conversion used by
                // the other lookups.
                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Queries the branch lookup object for billing-station suggestions. BranchLookupData sends
        /// the same lookup object and context.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> BillingStationLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					'LookupObjectName': 'branch',
					'LookupContext': '0',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                // Only the first response packet is read. A response without packets throws, and
                // the error reaches the caller through the awaited task.
                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Queries the city lookup object, or the district object when the app variable
        /// DelLoc_Lookupobject is "district". The case-insensitive prefix filter is then applied.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> DelLocationLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					 'LookupObjectName': 'city',
					'LookupContext': '0',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                // The object name is switched before the user text is inserted, so any typed text
                // containing "city" is left as typed.
                if (App.seedData.AppVariables.DelLoc_Lookupobject == "district")
                {
                    sLookupParms = sLookupParms.Replace("city", "district");
                }
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };
                List<ObjectReference> consignors = new List<ObjectReference>();

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    // Each kept suggestion begins with the typed text. Input "pu" keeps "Pune" and
                    // drops "Kanpur".
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Queries the area lookup like GetBookingLocationLookupData, but parses the items as
        /// ObjectListReference. The same JSON round trip maps LookupData onto that type's
        /// properties by name.
        /// </summary>
        public async Task<IEnumerable<ObjectListReference>> DelAtLookupData(string sUserInput)
        {
            IEnumerable<ObjectListReference> result = await Task.Run(async () =>
            {
                List<ObjectListReference> suggestions = new List<ObjectListReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string>
                                       {
                                           {"UserInputText", sUserInput },
                                            {"ClientCode", App.Company.ClientCode }
                                       };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					'LookupObjectName': 'area',
					'LookupContext': '0',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };
                List<ObjectListReference> consignors = new List<ObjectListReference>();

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                // LookupData is read back as ObjectListReference rather than ObjectReference. The
                // filter below depends only on Text.
                List<ObjectListReference> lookupData = JsonConvert.DeserializeObject<List<ObjectListReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectListReference suggestion in lookupData)
                {
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }
        /// <summary>
        /// The values dictionary holds only the input here, yet ClientCode is still taken from
        /// App.Company when the packet is assembled.
        /// </summary>
        public async Task<IEnumerable<ObjectReference>> BranchLookupData(string sUserInput)
        {
            IEnumerable<ObjectReference> result = await Task.Run(async () =>
            {
                List<ObjectReference> suggestions = new List<ObjectReference>();
                apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
                var values = new Dictionary<string, string> {
                                           {"UserInputText", sUserInput }
                                      };
                Dictionary<string, string> oParms = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(values));
                apiDataInWrap oInput = new apiDataInWrap();
                oInput.context = 0;
                oInput.component = 12;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
                oInput.dataInPacket = new List<string>();

                string sLookupParms = @"
				{
					'LookupObjectName': 'branch',
					'LookupContext': '0',
					'ExcludeRowIds': '-1',
					'RequestedPageNo': 1,
					'PromoteCall': true,
					'LookupForm': { 'UserInputText': '%{userinput}%' }
				}";
                sLookupParms = sLookupParms.Replace("{userinput}", oParms["UserInputText"]);
                sLookupParms = sLookupParms.Replace("'", @"""");
                oInput.dataInPacket = new List<string> { sLookupParms, App.Company.ClientCode };
                List<ObjectReference> consignors = new List<ObjectReference>();

                RestService restservice = new RestService();
                apiDataOutWrap resp = await restservice.InvokeApi(oInput);

                LookupResult oLookupResult = JsonConvert.DeserializeObject<LookupResult>(resp.dataOutPacket[0]);
                apiDataOutWrap apiDataOutWrap = new apiDataOutWrap { Result = 1, ErrorMsg = "", dataOutPacket = new List<string> { JsonConvert.SerializeObject(oLookupResult.LookupData) } };
                List<ObjectReference> lookupData = JsonConvert.DeserializeObject<List<ObjectReference>>(apiDataOutWrap.dataOutPacket[0]);

                foreach (ObjectReference suggestion in lookupData)
                {
                    // The branch filter is a case-insensitive prefix match, the same as in
                    // BillingStationLookupData.
                    if (suggestion.Text.StartsWith(sUserInput, StringComparison.InvariantCultureIgnoreCase))
                    {
                        suggestions.Add(suggestion);
                    }
                }
                return suggestions;
            });

            await Task.Delay(1000);
            return result;
        }

        /// <summary>
        /// Fills each pick list from App.seedData.ListData by list name. When several entries share
        /// a name, the loop leaves the last one's options. When none match, or the match has null
        /// options, the property keeps its earlier value because the setters ignore null. Any
        /// exception stops the remaining lists and is shown through AlertHelper.
        /// </summary>
        private void GetLrDetails()
        {
            try
            {
                // ListName is compared with the enum member's name: ListName.LR_TYPES.ToString()
                // gives "LR_TYPES", so the seed entry must use exactly that text.
                var gctype = from c in App.seedData.ListData
                             where c.ListName == Booking_Delivery_App.Enums.ListName.LR_TYPES.ToString()
                             select c;
                foreach (var gc in gctype)
                {
                    GCType = gc.ListOptions;
                }
                var lrstate = from c in App.seedData.ListData
                              where c.ListName == Booking_Delivery_App.Enums.ListName.LR_STATE.ToString()
                              select c;
                foreach (var lr in lrstate)
                {
                    LrState = lr.ListOptions;
                }
                var tmode = from c in App.seedData.ListData
                            where c.ListName == Booking_Delivery_App.Enums.ListName.TRANSPORT_MODE.ToString()
                            select c;
                foreach (var tm in tmode)
                {
                    TransportMode = tm.ListOptions;
                }
                var vtypes = from c in App.seedData.ListData
                             where c.ListName == Booking_Delivery_App.Enums.ListName.VEHICLE_TYPES.ToString()
                             select c;
                foreach (var vt in vtypes)
                {
                    VehicleType = vt.ListOptions;
                }
                var gcp = from c in App.seedData.ListData
                          where c.ListName == Booking_Delivery_App.Enums.ListName.GC_PAYABLE_BY.ToString()
                          select c;
                foreach (var gp in gcp)
                {
                    PayableBy = gp.ListOptions;
                }
                var pymtype = from c in App.seedData.ListData
                              where c.ListName == Booking_Delivery_App.Enums.ListName.LR_PAYMENT_TYPES.ToString()
                              select c;
                foreach (var pym in pymtype)
                {
                    PaymentType = pym.ListOptions;
                }
                var opstatus = from c in App.seedData.ListData
                               where c.ListName == Booking_Delivery_App.Enums.ListName.LR_OPS_STATUS.ToString()
                               select c;
                foreach (var opsst in opstatus)
                {
                    OperationalStatus = opsst.ListOptions;
                }
                ObjectReference olrbState = new ObjectReference();
                olrbState.Text = App.seedData.AppVariables.ODC_BRANCH;
                List<ObjectReference> brhs = new List<ObjectReference>();
                brhs.Add(olrbState);
                var collectiontype = from c in App.seedData.ListData
                                     where c.ListName == Booking_Delivery_App.Enums.ListName.COLLECTION_TYPE.ToString()
                                     select c;
                foreach (var ct in collectiontype)
                {
                    CollectionType = ct.ListOptions;
                }
                var deliverytype = from c in App.seedData.ListData
                                   where c.ListName == Booking_Delivery_App.Enums.ListName.DELIVERY_TYPE.ToString()
                                   select c;
                foreach (var dt in deliverytype)
                {
                    DeliveryType = dt.ListOptions;
                }
                var servicetaxparty = from c in App.seedData.ListData
                                      where c.ListName == Booking_Delivery_App.Enums.ListName.TAX_PAYING_PARTY.ToString()
                                      select c;
                foreach (var st in servicetaxparty)
                {
                    ServiceTaxPayableBy = st.ListOptions;
                }
                var country = from c in App.seedData.ListData
                              where c.ListName == Booking_Delivery_App.Enums.ListName.COUNTRY.ToString()
                              select c;
                foreach (var co in country)
                {
                    AddressCountry = co.ListOptions;
                }
                var state = from c in App.seedData.ListData
                            where c.ListName == Booking_Delivery_App.Enums.ListName.STATE.ToString()
                            select c;
                foreach (var st in state)
                {
                    AddressState = st.ListOptions;
                }
                var gen_units = from c in App.seedData.ListData
                                where c.ListName == Booking_Delivery_App.Enums.ListName.GEN_UNITS.ToString()
                                select c;
                foreach (var gu in gen_units)
                {
                    GeneralUnits = gu.ListOptions;
                }
            }
            catch (Exception Ex)
            {
                // Lists assigned before the exception stay set, and only the later ones are
                // skipped.
                Booking_Delivery_App.Helper.AlertHelper.DisplayAlert(Booking_Delivery_App.Helper.AlertConstants.Error, Booking_Delivery_App.Helper.ExceptionHelper.GetDetailedError(Ex), Booking_Delivery_App.Helper.ButtonConstants.OkayButton);
                System.Diagnostics.Debug.WriteLine("\\tERROR {0}", Ex.Message);
            }
        }
        /// <summary>
        /// The entity being edited. It is null for a new entry and for the constructor that takes
        /// only navigation. AddGCItemToDB, RefreshCommand and GetItemList branch on it.
        /// </summary>
        LrEntryEntity olrEntryEntity;
        bool _isCheck;
        public bool IsChecked
        {
            set
            {
                _isCheck = value;
                OnPropertyChanged("IsChecked");
            }
            get
            {
                return _isCheck;
            }
        }

        bool _isGCCheck;
        /// <summary>
        /// Checking this box switches the shared seed GcId settings to the QRScan scheme and
        /// PrintType 3. Unchecking it only clears the flag and leaves those shared settings as they
        /// were.
        /// </summary>
        public bool IsGCChecked
        {
            set
            {
                _isGCCheck = value;
                if (_isGCCheck == true)
                {
                    App.seedData.GcId.GcIdScheme = (int)GcIdScheme.QRScan;
                    App.seedData.GcId.PrintType = 3;

                }
                OnPropertyChanged("IsGCChecked");
            }
            get
            {
                return _isGCCheck;
            }
        }
        List<ObjectReference> _units;
        /// <summary>
        /// Null is ignored, so a missing GEN_UNITS list keeps the earlier units list bound. The
        /// same pattern holds for the other pick-list properties below.
        /// </summary>
        public List<ObjectReference> GeneralUnits
        {
            set
            {
                if (value != null)
                {
                    _units = value;
                    OnPropertyChanged("GeneralUnits");
                }
            }
            get
            {
                return _units;
            }
        }

        List<ObjectReference> _addrstate;
        public List<ObjectReference> AddressState
        {
            set
            {
                if (value != null)
                {
                    _addrstate = value;
                    OnPropertyChanged("AddressState");
                }
            }
            get
            {
                return _addrstate;
            }
        }
        ObjectReference _selectedBranch;
        /// <summary>
        /// A null selection is ignored, but the change event still fires, so bound views read back
        /// the branch that was kept.
        /// </summary>
        public ObjectReference selectedBranch
        {
            set
            {
                if (value != null)
                {
                    _selectedBranch = value;
                }
                OnPropertyChanged("selectedBranch");
            }
            get
            {
                return _selectedBranch;
            }
        }
        int branchSelectedIndex;
        /// <summary>
        /// This setter raises no change notification, so setting it from code does not update bound
        /// views.
        /// </summary>
        public int BranchSelectedIndex
        {
            set
            {
                if (branchSelectedIndex != value)
                {
                    branchSelectedIndex = value;
                }
            }
            get
            {
                return branchSelectedIndex;
            }
        }

        List<ObjectReference> _country;
        public List<ObjectReference> AddressCountry
        {
            set
            {
                if (value != null)
                {
                    _country = value;
                    OnPropertyChanged("AddressCountry");
                }
            }
            get
            {
                return _country;
            }
        }

        List<ObjectReference> _servicetaxpay;
        public List<ObjectReference> ServiceTaxPayableBy
        {
            set
            {
                if (value != null)
                {
                    _servicetaxpay = value;
                    OnPropertyChanged("ServiceTaxPayableBy");
                }
            }
            get
            {
                return _servicetaxpay;
            }
        }

        List<ObjectReference> _deliverytype;
        public List<ObjectReference> DeliveryType
        {
            set
            {
                if (value != null)
                {
                    _deliverytype = value;
                    OnPropertyChanged("DeliveryType");
                }
            }
            get
            {
                return _deliverytype;
            }
        }

        List<ObjectReference> _collectiontype;
        public List<ObjectReference> CollectionType
        {
            set
            {
                if (value != null)
                {
                    _collectiontype = value;
                    OnPropertyChanged("CollectionType");
                }
            }
            get
            {
                return _collectiontype;
            }
        }

        List<ObjectReference> _vehicletype;
        public List<ObjectReference> VehicleType
        {
            set
            {
                if (value != null)
                {
                    _vehicletype = value;
                    OnPropertyChanged("VehicleType");
                }
            }
            get
            {
                return _vehicletype;
            }
        }

        List<ObjectReference> _payby;
        public List<ObjectReference> PayableBy
        {
            set
            {
                if (value != null)
                {
                    _payby = value;
                    OnPropertyChanged("PayableBy");
                }
            }
            get
            {
                return _payby;
            }
        }

        List<ObjectReference> _operationalstatus;
        public List<ObjectReference> OperationalStatus
        {
            set
            {
                if (value != null)
                {
                    _operationalstatus = value;
                    OnPropertyChanged("OperationalStatus");
                }
            }
            get
            {
                return _operationalstatus;
            }
        }

        List<ObjectReference> _gcpaytype;
        public List<ObjectReference> PaymentType
        {
            set
            {
                if (value != null)
                {
                    _gcpaytype = value;
                    OnPropertyChanged("PaymentType");
                }
            }
            get
            {
                return _gcpaytype;
            }
        }

        ObjectReference _selectedPayType;
        /// <summary>
        /// Accepts null, unlike selectedType and selectedState, so this selection can be cleared.
        /// </summary>
        public ObjectReference selectedPayType
        {
            get { return _selectedPayType; }
            set
            {
                _selectedPayType = value;
                OnPropertyChanged("selectedPayType");
            }
        }
        ObjectReference _selectedVehicleNo;
        public ObjectReference selectedVehicleNo
        {
            get { return _selectedVehicleNo; }
            set
            {
                _selectedVehicleNo = value;
                OnPropertyChanged("selectedVehicleNo");
            }
        }
        ObjectReference _selectedVehicleType;
        public ObjectReference selectedVehicleType
        {
            get { return _selectedVehicleType; }
            set
            {
                _selectedVehicleType = value;
                OnPropertyChanged("selectedVehicleType");
            }
        }

        List<ObjectReference> _lrstate;
        public List<ObjectReference> LrState
        {
            set
            {
                if (value != null)
                {
                    _lrstate = value;
                    OnPropertyChanged("LrState");
                }
            }
            get
            {
                return _lrstate;
            }
        }


        List<ObjectReference> _gctype;
        public List<ObjectReference> GCType
        {
            set
            {
                if (value != null)
                {
                    _gctype = value;
                    OnPropertyChanged("GCType");
                }
            }
            get
            {
                return _gctype;
            }
        }
        ObjectReference _selectedtype;
        /// <summary>
        /// Null is ignored, so the last chosen type stays selected even if a picker reports no
        /// selection.
        /// </summary>
        public ObjectReference selectedType
        {
            get { return _selectedtype; }
            set
            {
                if (value != null)
                {
                    _selectedtype = value;
                }
                OnPropertyChanged("selectedType");
            }
        }

        ObjectReference _selectedState;
        /// <summary>
        /// Null is ignored in the same way as selectedType, and the change event fires either way.
        /// </summary>
        public ObjectReference selectedState
        {
            get { return _selectedState; }
            set
            {
                if (value != null)
                {
                    _selectedState = value;
                }
                OnPropertyChanged("selectedState");
            }
        }

        List<ObjectReference> _transmode;
        public List<ObjectReference> TransportMode
        {
            set
            {
                if (value != null)
                {
                    _transmode = value;
                    OnPropertyChanged("TransportMode");
                }
            }
            get
            {
                return _transmode;
            }
        }
        ObjectReference _selectedtransmode;
        public ObjectReference selectedTransportMode
        {
            get { return _selectedtransmode; }
            set
            {
                _selectedtransmode = value;
                OnPropertyChanged("selectedTransportMode");
            }
        }

        ObjectReference _selectedGCPayableBy;
        /// <summary>
        /// A non-null choice first turns the billing party on, then turns it off for the texts
        /// "Consignee" and "Consignor". "Billing Party", or any other text, leaves it on. For
        /// example, choosing "Consignor" ends with EnableBillingParty false. A null choice leaves
        /// EnableBillingParty unchanged. Matching is exact and case-sensitive.
        /// </summary>
        public ObjectReference selectedGCPayableBy
        {
            get { return _selectedGCPayableBy; }
            set
            {
                _selectedGCPayableBy = value;
                if (_selectedGCPayableBy != null)
                {
                    EnableBillingParty = true;
                    if (selectedGCPayableBy.Text.ToString() == "Billing Party")
                    {
                        EnableBillingParty = true;
                    }
                    else if (selectedGCPayableBy.Text.ToString() == "Consignee")
                    {
                        EnableBillingParty = false;
                    }
                    else if (selectedGCPayableBy.Text.ToString() == "Consignor")
                    {
                        EnableBillingParty = false;
                    }
                }
                OnPropertyChanged("selectedGCPayableBy");
            }
        }
        ObjectReference _selectedbillingparty;
        /// <summary>
        /// The change event is raised even when the value is the same, so a repeated assignment
        /// still refreshes the binding.
        /// </summary>
        public ObjectReference SelectedBillingParty
        {
            get { return _selectedbillingparty; }
            set
            {
                if (_selectedbillingparty != value)
                {
                    _selectedbillingparty = value;
                }
                OnPropertyChanged("SelectedBillingParty");
            }
        }
        ObjectReference _selectedconsignor;
        /// <summary>
        /// Setting a new consignor turns on the payable-by selector.
        /// </summary>
        public ObjectReference SelectedConsignor
        {
            get { return _selectedconsignor; }
            set
            {
                if (_selectedconsignor != value)
                {
                    _selectedconsignor = value;
                    EnableGCPayableBy = true;
                    SelectedBillingParty = SelectedConsigee;
                }
                OnPropertyChanged("SelectedConsignor");
            }
        }
        ObjectReference _selectedconsignee;
        /// <summary>
        /// The field is stored before SelectedBillingParty reads this property, so the billing
        /// party becomes the newly chosen consignee. That nested set raises its own notification
        /// before this one.
        /// </summary>
        public ObjectReference SelectedConsigee
        {
            get { return _selectedconsignee; }
            set
            {
                if (_selectedconsignee != value)
                {
                    _selectedconsignee = value;
                    EnableGCPayableBy = true;
                    SelectedBillingParty = SelectedConsigee;
                }
                OnPropertyChanged("SelectedConsigee");
            }
        }
        ObjectReference _selectedpaymenttype;
        public ObjectReference selectedPaymentType
        {
            get { return _selectedpaymenttype; }
            set
            {
                if (_selectedpaymenttype != value)
                {
                    _selectedpaymenttype = value;
                }
                OnPropertyChanged("selectedPaymentType");
            }
        }
        bool _enableBillingParty;
        /// <summary>
        /// This value is driven by selectedGCPayableBy whenever a non-null payable-by option is
        /// chosen.
        /// </summary>
        public bool EnableBillingParty
        {
            set
            {
                _enableBillingParty = value;
                OnPropertyChanged("EnableBillingParty");
            }
            get
            {
                return _enableBillingParty;
            }
        }
        bool _enable;
        /// <summary>
        /// Set to true whenever the consignor or consignee changes. No code in this class sets it
        /// back to false.
        /// </summary>
        public bool EnableGCPayableBy
        {
            set
            {
                _enable = value;
                OnPropertyChanged("EnableGCPayableBy");
            }
            get
            {
                return _enable;
            }
        }

        bool _enablegst;
        public bool EnableGst
        {
            set
            {
                _enablegst = value;
                OnPropertyChanged("EnableGst");
            }
            get
            {
                return _enablegst;
            }
        }

        ObservableCollection<LrDetail> _list;
        /// <summary>
        /// GetItemList and RefreshCommand replace this collection as a whole rather than editing it
        /// in place, so bindings receive a new collection each time.
        /// </summary>
        public ObservableCollection<LrDetail> ItemList
        {
            set
            {
                if (value != null)
                {
                    _list = value;
                    OnPropertyChanged("ItemList");
                }
            }
            get
            {
                return _list;
            }
        }

        List<IndentDetail> _indentlist;
        /// <summary>
        /// Holds IndentDetail copies of the items made by JSON round trips. Each assignment in this
        /// class uses the same list object as App.IndentItemlistdata.
        /// </summary>
        public List<IndentDetail> IndentItemList
        {
            set
            {
                if (value != null)
                {
                    _indentlist = value;
                    OnPropertyChanged("IndentItemList");
                }
            }
            get
            {
                return _indentlist;
            }
        }

        ObservableCollection<LrCharge> _chargelist;
        /// <summary>
        /// Filled by the first constructor, from either the entity's charges or the seed template.
        /// Null is ignored, so the constructor taking only navigation leaves it null.
        /// </summary>
        public ObservableCollection<LrCharge> ChargeList
        {
            set
            {
                if (value != null)
                {
                    _chargelist = value;
                    OnPropertyChanged("ChargeList");
                }
            }
            get
            {
                return _chargelist;
            }
        }
        bool _state;
        public bool State
        {
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
            get
            {
                return _state;
            }
        }
        bool _listvisible;
        public bool Listvisible
        {
            set
            {
                _listvisible = value;
                OnPropertyChanged("Listvisible");
            }
            get
            {
                return _listvisible;
            }
        }

        string _itemtext;
        /// <summary>
        /// Null is ignored, so clearing this text needs an empty string.
        /// </summary>
        public string ItemText
        {
            set
            {
                if (value != null)
                {
                    _itemtext = value;
                    OnPropertyChanged("ItemText");
                }
            }
            get
            {
                return _itemtext;
            }
        }

        string _packingtext;
        /// <summary>
        /// Null is ignored here as well; set an empty string to clear it.
        /// </summary>
        public string PackingText
        {
            set
            {
                if (value != null)
                {
                    _packingtext = value;
                    OnPropertyChanged("PackingText");
                }
            }
            get
            {
                return _packingtext;
            }
        }

       
        bool _isRefreshing = false;
        /// <summary>
        /// RefreshCommand sets this to true at the start and to false at the end.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        /// <summary>
        /// Rebuilds ItemList from the entity's current lrDetails, which picks up any details added
        /// to that list since the last build. For a new entry, the list stays as it is. The
        /// database read is awaited before the indicator is cleared, so the indicator stays on
        /// through that read.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    List<GCItemDetail> items = await App.Database.GetItemsAsync();
                    if (olrEntryEntity != null)
                    {
                        ItemList = new ObservableCollection<LrDetail>(olrEntryEntity.lrDetails);
                    }

                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// With an entity, it publishes the entity's details to App and the bindable lists at once.
        /// Without one, it subscribes to two MessagingCenter messages. "LrItem" delivers one
        /// LrDetail to append, and "LrItemdetail" delivers a JSON array that replaces the whole
        /// list. Both handlers share the captured _olr variable.
        /// </summary>
        public void GetItemList()
        {
            if (olrEntryEntity != null)
            {
                // App.Itemlistdata is the entity's own list object, not a copy, so details added
                // to lrDetails later also show through App.Itemlistdata.
                App.Itemlistdata = olrEntryEntity.lrDetails;
                // The JSON round trip turns each LrDetail into an IndentDetail by matching
                // property names. Properties that IndentDetail does not have are dropped.
                App.IndentItemlistdata = JsonConvert.DeserializeObject<List<IndentDetail>>(JsonConvert.SerializeObject(olrEntryEntity.lrDetails));
                IndentItemList = App.IndentItemlistdata;
                ItemList = new ObservableCollection<LrDetail>(olrEntryEntity.lrDetails);
            }
            else
            {
                // Starts from whatever ItemList already holds. During construction it is still
                // null, so the list starts empty.
                List<LrDetail> _olr = ItemList?.ToList() ?? new List<LrDetail>();
                List<IndentDetail> _Indent_olr = new List<IndentDetail>();
                // Unsubscribing first keeps a repeated call from registering this instance twice,
                // which would append each incoming item twice.
                MessagingCenter.Unsubscribe<LrDetail>(this, "LrItem");
                MessagingCenter.Subscribe<LrDetail>(this, "LrItem", (value) =>
                {
                    // Example: with two items held, an LrItem message makes three, and ItemList
                    // and App.Itemlistdata are then rebuilt from all three.
                    _olr.Add(value);
                    _Indent_olr.AddRange(JsonConvert.DeserializeObject<List<IndentDetail>>(JsonConvert.SerializeObject(_olr)));
                    App.Itemlistdata = _olr;
                    ItemList = new ObservableCollection<LrDetail>(_olr);
                    App.IndentItemlistdata = JsonConvert.DeserializeObject<List<IndentDetail>>(JsonConvert.SerializeObject(_olr));
                    IndentItemList = App.IndentItemlistdata;
                });

                MessagingCenter.Unsubscribe<string>(this, "LrItemdetail");
                MessagingCenter.Subscribe<string>(this, "LrItemdetail", (value) =>
                {
                    // This replaces the captured list, so a later LrItem appends to the
                    // replacement. A three-item JSON array followed by one LrItem leaves four
                    // items.
                    _olr = JsonConvert.DeserializeObject<List<LrDetail>>(value);
                    _Indent_olr = JsonConvert.DeserializeObject<List<IndentDetail>>(value);
                    App.Itemlistdata = _olr;
                    ItemList = new ObservableCollection<LrDetail>(_olr);
                    App.IndentItemlistdata = JsonConvert.DeserializeObject<List<IndentDetail>>(JsonConvert.SerializeObject(_Indent_olr));
                    IndentItemList = App.IndentItemlistdata;
                });
            }
        }



        ObjectReference _selecteditemtype;
        /// <summary>
        /// The change event is always raised, and null is stored, so the item selection can be
        /// cleared.
        /// </summary>
        public ObjectReference selectedItem
        {
            get { return _selecteditemtype; }
            set
            {
                if (_selecteditemtype != value)
                {
                    _selecteditemtype = value;
                }
                OnPropertyChanged("selectedItem");
            }
        }

        ObjectReference _selectedpackingtype;
        /// <summary>
        /// Null is ignored, so the last packing type stays selected.
        /// </summary>
        public ObjectReference selectedPacking
        {
            get { return _selectedpackingtype; }
            set
            {
                if (value != null)
                {
                    _selectedpackingtype = value;
                }
                OnPropertyChanged("selectedPacking");
            }
        }

        double _listHeight;
        /// <summary>
        /// Reading this property recomputes the height at 100 units per item, so 3 items give 300;
        /// it returns 1 when ItemList is null. ItemList changes raise only "ItemList", so a bound
        /// height updates only when something raises "HeightList".
        /// </summary>
        public double HeightList
        {
            get
            {
                if (ItemList == null)
                {
                    return 1;
                }
                else
                {
                    _listHeight = ItemList.Count * 100;
                    return _listHeight;
                }
            }
            set
            {
                _listHeight = value;
                _listHeight = ItemList.Count * 40;
                OnPropertyChanged("HeightList");
            }
        }
        public Command PrintGCEntry
        {
            get
            {
                return new Command(async (e) =>
                {
                });
            }
        }
        string _consignor;
        /// <summary>
        /// Null is ignored; an empty string clears the value.
        /// </summary>
        public string Consignor
        {
            set
            {
                if (value != null)
                {
                    _consignor = value;
                    OnPropertyChanged("Consignor");
                }
            }
            get
            {
                return _consignor;
            }
        }
        bool _isenable = false;

        /// <summary>
        /// Starts false, and no code in this class sets it, so it changes only through the setter.
        /// </summary>
        public bool ConsigneeEnable
        {
            set
            {
                _isenable = value;
                OnPropertyChanged("ConsigneeEnable");
            }
            get
            {
                return _isenable;
            }
        }

        string _ewaybillno;
        /// <summary>
        /// Null is ignored, so clearing the number needs an empty string.
        /// </summary>
        public string EwayBillNumber
        {
            set
            {
                if (value != null)
                {
                    _ewaybillno = value;
                    OnPropertyChanged("EwayBillNumber");
                }
            }
            get
            {
                return _ewaybillno;
            }
        }
        string _remark;
        /// <summary>
        /// Null is ignored in the same way as EwayBillNumber.
        /// </summary>
        public string SpecialRemarks
        {
            set
            {
                if (value != null)
                {
                    _remark = value;
                    OnPropertyChanged("SpecialRemarks");
                }
            }
            get
            {
                return _remark;
            }
        }

        public ObservableCollection<Dispatch> _scanlist;
        /// <summary>
        /// Each non-null assignment is also stored in App.LrScanList, so other pages read the same
        /// collection object.
        /// </summary>
        public ObservableCollection<Dispatch> LrScanList
        {
            set
            {
                if (value != null)
                {
                    _scanlist = value; 
                    App.LrScanList = _scanlist;
                    OnPropertyChanged("LrScanList");
                }
            }
            get
            {
                return _scanlist;
            }
        }

        public ObservableCollection<ObjectReference> _branchlist;
        /// <summary>
        /// Each non-null assignment is copied to App.BranchList, so pages that share that field see
        /// the same branches.
        /// </summary>
        public ObservableCollection<ObjectReference> BranchList
        {
            set
            {
                if (value != null)
                {
                    _branchlist = value;
                    App.BranchList = _branchlist;
                    OnPropertyChanged("BranchList");
                }
            }
            get
            {
                return _branchlist;
            }
        }

        public ObservableCollection<LHS> _lhslist;
        /// <summary>
        /// LRScan sets this to the full scan history, and the setter publishes it as
        /// App.ScanLRList.
        /// </summary>
        public ObservableCollection<LHS> LHSList
        {
            set
            {
                if (value != null)
                {
                    _lhslist = value;
                    App.ScanLRList = _lhslist;
                    OnPropertyChanged("LHSList");
                }
            }
            get
            {
                return _lhslist;
            }
        }

        public ObservableCollection<LHS> _lrlist;
        /// <summary>
        /// Holds the per-LR grouped counts built by LRScan, and is not shared through App.
        /// </summary>
        public ObservableCollection<LHS> LRList
        {
            set
            {
                if (value != null)
                {
                    _lrlist = value;
                    OnPropertyChanged("LRList");
                }
            }
            get
            {
                return _lrlist;
            }
        }

        public ObservableCollection<LHS> _larlist;
        /// <summary>
        /// Each non-null assignment is copied to App.LARScanLRList, so the collection is shared the
        /// same way as LHSList.
        /// </summary>
        public ObservableCollection<LHS> LARList
        {
            set
            {
                if (value != null)
                {
                    _larlist = value;
                    App.LARScanLRList = _larlist;
                    OnPropertyChanged("LARList");
                }
            }
            get
            {
                return _larlist;
            }
        }
    }
}
