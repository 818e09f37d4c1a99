/*
 * Sends the app's HTTP requests to the booking back end and turns the JSON replies into model
 * objects, caching several of them as static App properties (Company, Login, Sites, Departments,
 * FinYears, Branchs, seedData, SaveLREntry, Mob_Feature_User) for later screens. The first login
 * step builds its routes on Constants.serviceURL; nearly every later method prefixes its route
 * with App.Company.URL, so ValidateCompany has to succeed before them. A few methods share the
 * _client made by the constructor and dispose it when they finish, while the rest open a fresh
 * HttpClient per call. Non-success replies are reported by an alert on the current MainPage, and a
 * value is still returned; whether exceptions are caught, alerted or passed on differs from method
 * to method.
 */
using Booking_Delivery_App.Helper;
using Booking_Delivery_App.Interfaces;
using Booking_Delivery_App.Model;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Booking_Delivery_App.Model.IndentEntity;

namespace Booking_Delivery_App.Services
{
    /// <summary>
    /// Keeps no per-call state besides _client: each public method builds its own request from its
    /// arguments. The only ordering between methods comes from the App properties that one method
    /// stores and another reads, such as App.Company for base URLs and App.Login.UserType for the
    /// component choice in the InvokeApi callers.
    /// </summary>
    public class RestService
    {
        /// <summary>
        /// Set only when the device reported a connection at construction, otherwise left null.
        /// Each method that uses it tests for null and skips its request, returning its starting
        /// value. Those methods also dispose it in their finally block, so each such call ends this
        /// instance's use of the shared client.
        /// </summary>
        HttpClient _client;

        public RestService()
        {
            // The connectivity check runs once, here. A later change in connection state neither
            // creates nor removes _client, and the methods that open their own HttpClient do not
            // depend on this check at all.
            if (!CrossConnectivity.Current.IsConnected)
            {
                // Only an alert is raised and construction still completes, so the caller gets an
                // object whose _client-based methods return their defaults without sending
                // anything.
                AlertHelper.DisplayAlert(AlertConstants.NoInternet, MessageHelper.NoInternet, ButtonConstants.OkayButton);
            }
            else
            {
                _client = new HttpClient();
            }
        }

        #region company login screen
        /// <summary>
        /// Posts an empty request to the fixed service route and expects the body to be a JSON
        /// string literal: a body of "ok" with the quotes yields ok. It returns string.Empty when
        /// _client is null or the status fails, null when the body deserializes to null, and null
        /// after an exception.
        /// </summary>
        public async Task<string> GetVersionCheck()
        {
            string res = string.Empty;

            if (_client != null)
            {
                // string.Format has no placeholders to fill here, so the URL is simply
                // Constants.serviceURL followed by the route. Because the route has no leading
                // slash, serviceURL has to end with one for the two parts to join into a valid
                // path.
                var Uri = new Uri(string.Format(Constants.serviceURL + "api/Clients/GetVersionCheck", string.Empty));
                try
                {
                    // Accept headers live on the shared client instead of on the request, so they
                    // are cleared first; without the clear, each setup would add another
                    // application/json entry to the same collection.
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, Uri);

                    var response = await _client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // Json.NET reads the body as a single JSON string value. An unquoted text
                        // body or a JSON object cannot be read as a string, so either one throws
                        // here and is handled by the catch block below.
                        res = JsonConvert.DeserializeObject<string>(content);

                        if (res != null)
                        {
                            return res;
                        }
                    }
                    else
                    {
                        // A failed status only shows an alert; res is still string.Empty at this
                        // point, and that is what the final return hands back.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
                catch (Exception ex)
                {
                    // Covers network failures, timeouts and JSON parse errors alike.
                    // ExceptionHelper.GetErrorMessage supplies the detail appended to the alert,
                    // and the raw message also goes to the debug output before null is returned.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Unable to add site. Please check url. Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    return null;
                }
                finally
                {
                    // Runs on every path that passed the null check, including the early return of
                    // a result and the null return from the catch, so the shared client is
                    // disposed whenever this method has actually sent or tried to send a request.
                    _client.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// Looks up a company by its client code with a GET. If the reply's Issaved flag is true,
        /// the result is stored as App.Company, which later supplies the base URL, client code,
        /// client name and POD image URL. It returns an empty Company when _client is null, the
        /// status fails or Issaved is false, and null when anything throws.
        /// </summary>
        public async Task<Company> ValidateCompany(string clientcode)
        {
            Company _company = new Company();
            if (_client != null)
            {
                // The client code is concatenated into the query string as is, so it must already
                // be URL-safe. For example, client code AB12 produces the route
                // api/Clients/ValidateUser?ClientCode=AB12 after Constants.serviceURL.
                var Uri = new Uri(string.Format(Constants.serviceURL + "api/Clients/ValidateUser?ClientCode=" + clientcode, string.Empty));
                try
                {
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Get, Uri);

                    var response = await _client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // This first parse is used only to read Issaved. The body is parsed again
                        // below into the object that is cached and returned, so App.Company and
                        // the return value are the same second instance.
                        Company res = JsonConvert.DeserializeObject<Company>(content);

                        if (res.Issaved)
                        {
                            _company = JsonConvert.DeserializeObject<Company>(content);
                            // App.Company is replaced only on a positive Issaved. After a negative
                            // reply, any App.Company set by an earlier call stays in place.
                            App.Company = _company;
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Unable to add site. Please check url. Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    return null;
                }
                finally
                {
                    _client.Dispose();
                }
            }
            return _company;
        }
        #endregion login screen

        #region company login screen
        /// <summary>
        /// Posts the username, password, app version and client code as form fields to
        /// Constants.GetUserPassword under App.Company.URL. The URL is read before the try, so a
        /// null App.Company throws straight to the caller. A reply with isSaved true becomes
        /// App.Login. The method returns the parsed Login either way, an empty Login when _client
        /// is null or the status fails, and null after a caught exception.
        /// </summary>
        public async Task<Model.Login> GetUserPassword(Model.Login loginuser)
        {
            string url = App.Company.URL;
            Model.Login _login = new Model.Login();
            if (_client != null)
            {
                var Uri = new Uri(string.Format(url + Constants.GetUserPassword, string.Empty));
                try
                {
                    // The four fields are sent as a form body, not JSON. FormUrlEncodedContent
                    // percent-encodes each value, so a password of a&b goes out as Password=a%26b
                    // and the caller does not need to escape anything.
                    var values = new Dictionary<string, string>();
                    values.Add("Username", loginuser.Username);
                    values.Add("Password", loginuser.Password);
                    values.Add("ApkVersion", loginuser.ApkVersion);
                    values.Add("ClientCode", loginuser.ClientCode);

                    var data = new FormUrlEncodedContent(values);
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await _client.PostAsync(Uri, data);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _login = JsonConvert.DeserializeObject<Model.Login>(content);

                        // Only a reply flagged isSaved replaces App.Login. When the flag is false,
                        // the returned object still carries whatever other fields the server
                        // filled in.
                        if (_login.isSaved)
                        {
                            App.Login = _login;
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    return null;
                }
                finally
                {
                    _client.Dispose();
                }
            }
            return _login;
        }

        /// <summary>
        /// Follows the same flow as GetUserPassword but identifies the user by mobile number alone.
        /// It posts MobileNo, ApkVersion and ClientCode as form fields to
        /// Constants.ValidateDriverLogin. A reply with isSaved true becomes App.Login, and the same
        /// null, empty and exception outcomes apply.
        /// </summary>
        public async Task<Model.Login> ValidateDriverLogin(Model.Login loginuser)
        {       
            string url = App.Company.URL;
            Model.Login _login = new Model.Login();
            if (_client != null)
            {               
                var Uri = new Uri(string.Format(url + Constants.ValidateDriverLogin, string.Empty));
                try
                {
                    var values = new Dictionary<string, string>();
                    values.Add("MobileNo", loginuser.MobileNo);
                    values.Add("ApkVersion",loginuser.ApkVersion);
                    values.Add("ClientCode", loginuser.ClientCode);

                    var data = new FormUrlEncodedContent(values);
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = await _client.PostAsync(Uri, data);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _login = JsonConvert.DeserializeObject<Model.Login>(content);

                        if (_login.isSaved)
                        {
                            App.Login = _login;
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    return null;
                }
                finally
                {
                    _client.Dispose();
                }
            }
            return _login;
        }

        /// <summary>
        /// Posts the whole Login as JSON to Constants.GetAppPageconfig. When the wrapper's Result
        /// is above zero, the first data packet is read as the list of Mob_Feature_User entries.
        /// That list is kept in App.Mob_Feature_User and, as JSON, in Preferences under
        /// Mob_page_config, which persists across app restarts. There is no try block, so network
        /// and parse errors reach the caller.
        /// </summary>
        public async Task<Model.apiDataOutWrap> GetUserRole(Model.Login loginuser)
        {
            string url = App.Company.URL;
            apiDataOutWrap resp = new apiDataOutWrap();
            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetAppPageconfig))
                {
                    // Json.NET serializes every public property of the Login it is given, so
                    // whatever the login screen filled in goes into this body unchanged.
                    var jsonData = JsonConvert.SerializeObject(loginuser);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = httpClient.SendAsync(request).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResp = await response.Content.ReadAsStringAsync();
                        resp = JsonConvert.DeserializeObject<apiDataOutWrap>(jsonResp);

                        // A Result of zero or below counts as a refusal. The retry alert is shown
                        // and the unprocessed wrapper is still returned, so the caller has to
                        // check Result itself.
                        if (resp.Result > 0)
                        {
                            List<Mob_Feature_User> _fuser = new List<Mob_Feature_User>();
                            // Each entry in dataOutPacket is JSON text, not an object, so it is
                            // parsed a second time into the target type. A positive Result with an
                            // empty packet list throws an index error here, and that error reaches
                            // the caller.
                            _fuser = JsonConvert.DeserializeObject<List<Mob_Feature_User>>(resp.dataOutPacket[0]);
                            App.Mob_Feature_User = _fuser;
                            // The parsed list is serialized again rather than storing the packet
                            // text, so the saved preference holds exactly what Json.NET writes for
                            // the list.
                            Preferences.Set("Mob_page_config", JsonConvert.SerializeObject(_fuser));

                            return resp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response of user role!", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response of user role!", "Okay");
                    }
                }
            }
            return resp;
        }

        /// <summary>
        /// Fetches the site list for the logged-in user by posting the Login as JSON to
        /// Constants.GetSite. A reply with IsValid true is stored as App.Sites and returned.
        /// Otherwise the server's own Message is shown in the alert and an empty CompanyLists is
        /// returned. Exceptions are not caught.
        /// </summary>
        public async Task<CompanyLists> GetSite(Model.Login loginuser)
        {
            string url = App.Company.URL;
            CompanyLists _site = new CompanyLists();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetSite))
                {
                    var jsonData = JsonConvert.SerializeObject(loginuser);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResp = await response.Content.ReadAsStringAsync();
                        CompanyLists res = JsonConvert.DeserializeObject<CompanyLists>(jsonResp);

                        if (res.IsValid)
                        {
                            // The body is parsed a second time into a separate instance; the first
                            // parse only served the IsValid check and the message text.
                            _site = JsonConvert.DeserializeObject<CompanyLists>(jsonResp);
                            App.Sites = _site;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", res.Message, "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _site;
        }

        /// <summary>
        /// Asks for the departments of one site by posting a JsonData holding the site id, login id
        /// and client code. A valid reply becomes App.Departments, and an invalid one shows the
        /// server's message. In both cases that do not throw, the returned DepartmentLists is
        /// either the valid reply or a new empty one.
        /// </summary>
        public async Task<DepartmentLists> GetDepartment(long siteid,string Username,string clientcode)
        {
            string url = App.Company.URL;
            JsonData _ojson = new JsonData();
            // CompanyRowId is a text field, so the numeric site id is sent as its decimal string;
            // for example, site 42 is sent as "42".
            _ojson.CompanyRowId = siteid.ToString();
            _ojson.LoginId = Username;
            _ojson.ClientCode = clientcode;
            DepartmentLists _dept = new DepartmentLists();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetDept))
                {
                    var jsonData = JsonConvert.SerializeObject(_ojson);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResp = await response.Content.ReadAsStringAsync();
                        DepartmentLists res = JsonConvert.DeserializeObject<DepartmentLists>(jsonResp);
                        if (res.IsValid)
                        {
                            _dept = JsonConvert.DeserializeObject<DepartmentLists>(jsonResp);
                            App.Departments = _dept;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", res.Message, "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _dept;
        }

        /// <summary>
        /// Unlike its neighbours, this request has no body: the company id and client code travel
        /// in the query string. For example, Companyid 7 with Clientcode AB gives the route
        /// Constants.GetFinYear?Id=7&amp;ClientCode=AB. A valid reply becomes App.FinYears;
        /// otherwise the server's message is shown and an empty FinYearLists is returned.
        /// </summary>
        public async Task<FinYearLists> GetFinYear(long Companyid, string Clientcode)
        {
            string url = App.Company.URL;
            FinYearLists _finyear = new FinYearLists();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetFinYear + "?Id=" + Companyid.ToString() + "&ClientCode=" + Clientcode))
                {
                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var jsonResp = await response.Content.ReadAsStringAsync();
                        FinYearLists res = JsonConvert.DeserializeObject<FinYearLists>(jsonResp);

                        if (res.IsValid)
                        {
                            _finyear = JsonConvert.DeserializeObject<FinYearLists>(jsonResp);
                            App.FinYears = _finyear;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", res.Message, "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _finyear;
        }

        /// <summary>
        /// Posts the Login as JSON to Constants.GetWebtransDefaults and returns the parsed
        /// WebTransDefaults whether or not IsValid is true. The flag only decides whether an alert
        /// is shown first, so the caller has to test IsValid on the result. Nothing is cached on
        /// App.
        /// </summary>
        public async Task<WebTransDefaults> GetWebTransDefault(Model.Login loginuser)
        {
            string url = App.Company.URL;
            WebTransDefaults webTransDefaults = new WebTransDefaults();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetWebtransDefaults))
                {
                    var jsonData = JsonConvert.SerializeObject(loginuser);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = httpClient.SendAsync(request).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        webTransDefaults = JsonConvert.DeserializeObject<WebTransDefaults>(content);

                        if (webTransDefaults.IsValid)
                        {
                            return webTransDefaults;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to save!", "Okay");
                        }
                    }
                    else
                    {
                        // On a failed HTTP status, Dismiss is called on the IHud implementation
                        // registered with DependencyService before the alert. The IsValid-false
                        // path above does not call Dismiss.
                        DependencyService.Get<IHud>().Dismiss();
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return webTransDefaults;
        }

        /// <summary>
        /// Requests the branches for one user and department through the shared _client. A valid
        /// reply becomes App.Branchs and is returned. An invalid parsed reply is returned with no
        /// alert and no caching. An empty BranchLists comes back when _client is null or the status
        /// fails, and null comes back after a caught exception.
        /// </summary>
        public async Task<BranchLists> GetBranch(Model.Login login, Department dept, string  Clientcode)
        {
            string url = App.Company.URL;
            BranchLists _branch = new BranchLists();

            if (_client != null)
            {
                // The query is appended after string.Format. For example, Username u1, dept.Id 5
                // and Clientcode AB give the route
                // Constants.GetBranch?LoginId=u1&DepartmentId=5&ClientCode=AB. This line sits
                // outside the try, so a null login or dept throws to the caller.
                var Uri = new Uri(string.Format(url + Constants.GetBranch, string.Empty) + "?LoginId=" + login.Username + "&DepartmentId=" + dept.Id + "&ClientCode=" + Clientcode);
                try
                {
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var request = new HttpRequestMessage(HttpMethod.Post, Uri);

                    var response = await _client.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _branch = JsonConvert.DeserializeObject<BranchLists>(content);

                        if (_branch.IsValid)
                        {
                            App.Branchs = _branch;
                            return _branch;
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    return null;
                }
                finally
                {
                    _client.Dispose();
                }
            }
            return _branch;
        }

        #endregion Company login screen

        #region dashbord
        /// <summary>
        /// Serves as the common path for GetSeedData, LrSerchBrowse, GetLrEntityGraph,
        /// SaveLrEntityGraph and Createnewparty. It serializes the apiDataInWrap, with its
        /// component, context, session info and string packets, posts it to Constants.InvokeApi and
        /// returns the parsed apiDataOutWrap. It does not look at Result and has no try block, so
        /// the callers decide what counts as success and catch errors themselves.
        /// </summary>
        public async Task<apiDataOutWrap> InvokeApi(apiDataInWrap oInput)
        {
            string url = App.Company.URL;
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.InvokeApi))
                {
                    var jsonData = JsonConvert.SerializeObject(oInput);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // A body of JSON null makes this null. The Result checks in the wrapping
                        // methods then throw, and their catch blocks turn that into an alert and a
                        // null return.
                        oapiDataOutWrap = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }

            return oapiDataOutWrap;
        }

        /// <summary>
        /// Loads the seed data for the booking screens through InvokeApi. Only when Result is
        /// exactly 1 are the packets unpacked by position into a SeedData that becomes
        /// App.seedData. Any other Result shows an alert and still returns the wrapper. An
        /// exception, including one caused by a missing packet, returns null.
        /// </summary>
        public async Task<apiDataOutWrap> GetSeedData(apiDataInWrap oInput)
        {
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();
            SeedData seedData = new SeedData();
            try
            {
                oapiDataOutWrap = await InvokeApi(oInput);

                if (oapiDataOutWrap.Result == 1)
                {
                    // Packet positions are fixed: 0 list data, 2 new LR entities, 3 app variables,
                    // 4 charge templates, 5 the GcId, 6 weight master data and 7 GST tax details.
                    // Packet 1 is not read here. A reply with fewer than eight packets throws an
                    // index error and ends in the catch.
                    seedData.ListData = JsonConvert.DeserializeObject<List<ListData>>(oapiDataOutWrap.dataOutPacket[0]);
                    seedData.NewLrEntities = JsonConvert.DeserializeObject<LrEntryEntity>(oapiDataOutWrap.dataOutPacket[2]);
                    seedData.AppVariables = JsonConvert.DeserializeObject<AppVariables>(oapiDataOutWrap.dataOutPacket[3]);
                    seedData.ChargeTemplate = JsonConvert.DeserializeObject<List<ChargeTemplate>>(oapiDataOutWrap.dataOutPacket[4]);
                    seedData.GcId = JsonConvert.DeserializeObject<GcId>(oapiDataOutWrap.dataOutPacket[5]);
                    seedData.WeightMasterData = JsonConvert.DeserializeObject<List<WeightMasterData>>(oapiDataOutWrap.dataOutPacket[6]);
                    seedData.GstTaxDetails = JsonConvert.DeserializeObject<List<Model.GstTaxDetails>>(oapiDataOutWrap.dataOutPacket[7]);
                    // Packet 8 is read only when exactly nine packets arrive. With eight packets,
                    // or with ten or more, DDCRate keeps whatever a new SeedData holds.
                    if (oapiDataOutWrap.dataOutPacket.Count == 9)
                    {
                        seedData.DDCRate = JsonConvert.DeserializeObject<List<Model.DDCRate>>(oapiDataOutWrap.dataOutPacket[8]);
                    }
                    // App.seedData is replaced only after every packet has parsed, so a failure
                    // partway through leaves the previous seed data untouched.
                    App.seedData = seedData;
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                Debug.WriteLine(@"\tERROR {0}", ex.Message);
                return null;
            }
            finally
            {
                // The null-conditional call skips disposal when the constructor left _client null.
                // The request itself went through InvokeApi's own HttpClient, which its using
                // block disposes.
                _client?.Dispose();
            }
            return oapiDataOutWrap;
        }

        /// <summary>
        /// Runs the LR search through InvokeApi with context 1, sending the whole search dictionary
        /// as a single JSON packet. The component is 3 for customer logins or when the IndentData
        /// entry is "1", and 11 otherwise. It returns the wrapper when Result is 1, the wrapper
        /// after an alert for any other Result, and null after an exception.
        /// </summary>
        public async Task<apiDataOutWrap> LrSerchBrowse(Dictionary<string, string> sSearchParam)
        {
            // ContainsKey guards the lookup, so a dictionary without IndentData yields null
            // instead of a KeyNotFoundException. A null dictionary throws here, before the try,
            // and reaches the caller.
            var result = (sSearchParam.ContainsKey("IndentData")) ? sSearchParam["IndentData"] : null;
            apiDataInWrap oInput = new apiDataInWrap();

            // App.Login must already be set, because this line is outside the try. The comparison
            // is exact and case-sensitive, so a UserType of "Customer" falls through to the
            // IndentData test.
            if (App.Login.UserType == "CUSTOMER")
            {
                oInput.component = 3;
                oInput.context = 1;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }
            else if (result == "1")
            {
                oInput.component = 3;
                oInput.context = 1;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }
            else
            {
                // For example, a UserType of "ADMIN" with IndentData "0" or absent ends up here
                // with component 11. All three branches set the same context and session info and
                // differ only in the component.
                oInput.component = 11;
                oInput.context = 1;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }

            oInput.dataInPacket = new List<string>();
            // The dictionary becomes the first and only packet, so any other input the search
            // needs has to be an entry in it.
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(sSearchParam));
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            try
            {
                oapiDataOutWrap = await InvokeApi(oInput);

                if (oapiDataOutWrap.Result == 1)
                {
                    return oapiDataOutWrap;
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                Debug.WriteLine(@"\tERROR {0}", ex.Message);
                return null;
            }
            finally
            {
                _client?.Dispose();
            }
            return oapiDataOutWrap;
        }

        /// <summary>
        /// Loads one LR's entity graph using the same component choice as LrSerchBrowse but with
        /// context 2. The search dictionary is again sent as a single JSON packet, and only a
        /// Result of exactly 1 counts as success.
        /// </summary>
        public async Task<apiDataOutWrap> GetLrEntityGraph(Dictionary<string, string> sSearchParam)
        {
            // This lookup sits before the try just as in LrSerchBrowse, so a null dictionary, or a
            // null App.Login on the next line, throws to the caller instead of showing an alert.
            var result = (sSearchParam.ContainsKey("IndentData")) ? sSearchParam["IndentData"] : null;

            apiDataInWrap oInput = new apiDataInWrap();

            if (App.Login.UserType == "CUSTOMER")
            {
                oInput.component = 3;
                oInput.context = 2;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }
            else if (result == "1")
            {
                oInput.component = 3;
                oInput.context = 2;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }
            else
            {
                oInput.component = 11;
                oInput.context = 2;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }

            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(sSearchParam));
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            try
            {
                oapiDataOutWrap = await InvokeApi(oInput);

                if (oapiDataOutWrap.Result == 1)
                {
                    return oapiDataOutWrap;
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                Debug.WriteLine(@"\tERROR {0}", ex.Message);
                return null;
            }
            finally
            {
                _client?.Dispose();
            }
            return oapiDataOutWrap;
        }

        /// <summary>
        /// Sends a caller-built apiDataInWrap through InvokeApi without changing it. When Result is
        /// 1, packet 0 is parsed as a SaveLREntry and stored in App.SaveLREntry, whose NextGcIdHint
        /// is then available to later entries. Any other Result shows an alert and returns the
        /// wrapper. Exceptions, including an empty packet list, return null.
        /// </summary>
        public async Task<apiDataOutWrap> SaveLrEntityGraph(apiDataInWrap oInput)
        {
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            try
            {
                oapiDataOutWrap = await InvokeApi(oInput);

                if (oapiDataOutWrap.Result == 1)
                {
                    SaveLREntry data = new SaveLREntry();
                    // The packet is parsed into a fresh SaveLREntry that replaces App.SaveLREntry
                    // outright, so no fields from an earlier save carry over.
                    data = JsonConvert.DeserializeObject<SaveLREntry>(oapiDataOutWrap.dataOutPacket[0]);
                    App.SaveLREntry = data;
                    App.SaveLREntry.NextGcIdHint = data.NextGcIdHint;
                    return oapiDataOutWrap;
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                }
                return oapiDataOutWrap;
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                Debug.WriteLine(@"\tERROR {0}", ex.Message);
                return null;

            }
            finally
            {
                _client?.Dispose();
            }
        }

        /// <summary>
        /// Posts the search dictionary, wrapped as one packet in an otherwise unset apiDataInWrap,
        /// to Constants.GetDeliveryLrData. The same wrapper object is returned whether Result is
        /// positive or not, and a non-positive Result shows no alert, so the caller has to read
        /// Result. Exceptions show their message and return the wrapper as it stood.
        /// </summary>
        public async Task<apiDataOutWrap> GetDeliveryLrData(Dictionary<string, string> sSearchParam)
        {
            string url = App.Company.URL;
            // component, context and ClientSessionInfo are not assigned here, unlike in the
            // InvokeApi callers, so they are sent as a new apiDataInWrap holds them.
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            // The packet is JSON text inside JSON. A dictionary with LrNo set to "10" becomes the
            // packet string {"LrNo":"10"}, which is escaped again as a string value when the whole
            // wrapper is serialized below.
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(sSearchParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetDeliveryLrData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Only ex.Message is shown here, not the ExceptionHelper text. The method does
                    // not return null but falls through to return res, which is still the empty
                    // wrapper if the failure came before parsing.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    // _client is not used by this method; the local httpClient is disposed by its
                    // using block. The null-conditional call only disposes the shared client if
                    // the constructor created one.
                    _client?.Dispose();
                }
            }

            return res;
        }

        /// <summary>
        /// Posts the POD details as JSON to Constants.SaveDeliveryData and returns the parsed
        /// PODEntryresponse. IsValid false adds a save-failure alert, and a failed status dismisses
        /// the IHud and alerts; both paths still return the object. Exceptions reach the caller.
        /// </summary>
        public async Task<PODEntryresponse> SaveDeliveryData(PodDetails podDetails)
        {
            string url = App.Company.URL;
            // Images are not sent in this JSON body; SavePODImage uploads them as multipart
            // content. This line clears the list on the caller's own object, so any images still
            // needed must be read from it before this method runs.
            podDetails.CaptureImage = null;
            PODEntryresponse _oresp = new PODEntryresponse();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveDeliveryData))
                {
                    var jsonData = JsonConvert.SerializeObject(podDetails);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<PODEntryresponse>(content);

                        if (_oresp.IsValid)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to save!", "Okay");
                        }
                    }
                    else
                    {
                        // Dismiss is called only on the failed-status path, before its alert, in
                        // the same way as in GetWebTransDefault.
                        DependencyService.Get<IHud>().Dismiss();
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _oresp;
        }
        /// <summary>
        /// Uses the same pattern as SaveDeliveryData for a SaveDeliveryDetails body posted to
        /// Constants.SaveLRDeliveryData. Success is read from the Status flag of PODResponse, and
        /// the input object is not modified.
        /// </summary>
        public async Task<PODResponse> SaveLrDeliveryData(SaveDeliveryDetails podDetails)
        {
            string url = App.Company.URL;
            PODResponse _oresp = new PODResponse();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveLRDeliveryData))
                {
                    var jsonData = JsonConvert.SerializeObject(podDetails);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<PODResponse>(content);

                        if (_oresp.Status)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to save!", "Okay");
                        }
                    }
                    else
                    {
                        DependencyService.Get<IHud>().Dismiss();
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }

            return _oresp;
        }

        /// <summary>
        /// Uploads captured images as multipart form data to the POD image endpoint under
        /// App.Company.PODAPIUrl, with the LR id, client name and image count in the query string.
        /// The reply is parsed whatever the HTTP status is. Only an exception produces the alert
        /// and a null result.
        /// </summary>
        public async Task<PODEntryresponse> SavePODImage(PodDetails podDetails)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    // For example, a PODAPIUrl of B, Lrid 12, ClientName C and CaptureImagecount 2
                    // give B/API/PODImage?Lrid=12&ClientName=C&PODImageCnt=2. The count comes from
                    // CaptureImagecount, not from the length of the list that is looped over
                    // below.
                    string Url = string.Format("{0}/API/PODImage?Lrid={1}&ClientName={2}&PODImageCnt={3}",
                        App.Company.PODAPIUrl, podDetails.Lrid, App.Company.ClientName, podDetails.CaptureImagecount);
                    var multiContent = new MultipartFormDataContent();

                    // A null CaptureImage list throws here and ends in the catch. When both
                    // methods are used on one PodDetails, this upload therefore has to run before
                    // SaveDeliveryData clears that list. An empty list posts a multipart body with
                    // no parts.
                    foreach (var item in podDetails.CaptureImage)
                    {
                        var path = item.Path;
                        // Takes the text after the last slash as the file name:
                        // /storage/pics/a1.jpg gives a1.jpg. A path with no slash gives
                        // LastIndexOf of -1, so the substring starts at 0 and the whole path is
                        // kept.
                        var fileName = path.Substring(path.LastIndexOf("/") + 1);
                        // Each part's form name is the full path and its file name is the short
                        // name, both wrapped in literal double quotes before they go into the
                        // part's Content-Disposition header. GetStream opens a stream for each
                        // image.
                        multiContent.Add(new StreamContent(item.GetStream()), "\"" + item.Path + "\"", "\"" + fileName + "\"");
                    }
                    var response = await client.PostAsync(Url, multiContent);

                    var content = await response.Content.ReadAsStringAsync();
                    // A non-JSON error page throws while parsing and so reaches the catch. A JSON
                    // error body parses into whichever PODEntryresponse fields it happens to
                    // match.
                    return JsonConvert.DeserializeObject<PODEntryresponse>(content);
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                    return null;
                }
                finally
                {
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// Posts the configuration dictionary, wrapped as one packet, to
        /// Constants.GetBookingPageConfig. A non-positive Result gives a retry alert, a failed
        /// status gives an error alert, and the wrapper is returned in every case that does not
        /// throw. Exceptions reach the caller.
        /// </summary>
        public async Task<apiDataOutWrap> GetBookingPageConfig(Dictionary<string, string> configParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(configParam));
            apiDataOutWrap _oresp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetBookingPageConfig))
                {
                    var jsonData = JsonConvert.SerializeObject(oInput);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);

                        if (_oresp.Result > 0)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }

            return _oresp;
        }

        /// <summary>
        /// Fetches tracking data for an LR using the same wrapping and checks as
        /// GetBookingPageConfig, posting to Constants.GetLrTrackingData. A positive Result returns
        /// at once, and exceptions are not caught.
        /// </summary>
        public async Task<apiDataOutWrap> TrackLr(Dictionary<string, string> sSearchParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(sSearchParam));
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetLrTrackingData))
                {
                    var jsonData = JsonConvert.SerializeObject(oInput);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        oapiDataOutWrap = JsonConvert.DeserializeObject<apiDataOutWrap>(content);

                        if (oapiDataOutWrap.Result > 0)
                        {
                            return oapiDataOutWrap;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }

            return oapiDataOutWrap;
        }

        /// <summary>
        /// Fetches user data by posting the search dictionary as one packet to
        /// Constants.GetUserData. Success is a positive Result; the other outcomes match TrackLr,
        /// including alerts on refusal or failed status and uncaught exceptions.
        /// </summary>
        public async Task<apiDataOutWrap> GetUserData(Dictionary<string, string> sSearchParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(sSearchParam));
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetUserData))
                {
                    var jsonData = JsonConvert.SerializeObject(oInput);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        oapiDataOutWrap = JsonConvert.DeserializeObject<apiDataOutWrap>(content);

                        if (oapiDataOutWrap.Result > 0)
                        {
                            return oapiDataOutWrap;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }

            return oapiDataOutWrap;
        }

        /// <summary>
        /// Creates a new business customer through InvokeApi with context 17, using component 3 for
        /// customer logins and 11 for anyone else. Two packets are sent in order: first the
        /// customer object as JSON, then a small object carrying the company's client code.
        /// </summary>
        public async Task<apiDataOutWrap> Createnewparty(IndentEntity.BusinessCustomer businessCustomer)
        {
            apiDataInWrap oInput = new apiDataInWrap();

            if (App.Login.UserType == "CUSTOMER")
            {
                oInput.component = 3;
                oInput.context = 17;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }
            else
            {
                oInput.component = 11;
                oInput.context = 17;
                oInput.ClientSessionInfo = ClientSessionInfo.GetInstance();
            }

            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(businessCustomer));
            // The client code comes from App.Company rather than from the login. For example,
            // client code AB makes the second packet {"ClientCode":"AB"}.
            var values = new Dictionary<string, string> { { "ClientCode", App.Company.ClientCode } };
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(values));
            apiDataOutWrap oapiDataOutWrap = new apiDataOutWrap();

            try
            {
                // Result must be exactly 1. Any other value shows an alert and still returns the
                // wrapper, and an exception returns null.
                oapiDataOutWrap = await InvokeApi(oInput);

                if (oapiDataOutWrap.Result == 1)
                {
                    return oapiDataOutWrap;
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Error -" + ExceptionHelper.GetErrorMessage(ex), "Okay");
                Debug.WriteLine(@"\tERROR {0}", ex.Message);
                return null;
            }
            finally
            {
                _client?.Dispose();
            }
            return oapiDataOutWrap;
        }

        /// <summary>
        /// Posts a caller-built apiDataInWrap directly to Constants.GetChartData instead of going
        /// through InvokeApi. It applies the same positive-Result and status checks as
        /// GetBookingPageConfig, and exceptions reach the caller.
        /// </summary>
        public async Task<apiDataOutWrap> GetChartdata(apiDataInWrap oInput)
        {
            string url = App.Company.URL;
            apiDataOutWrap _oresp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetChartData))
                {
                    var jsonData = JsonConvert.SerializeObject(oInput);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);

                        if (_oresp.Result > 0)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _oresp;
        }

        /// <summary>
        /// Posts the PickupRequest itself, not a packet wrapper, to Constants.GetPickupRequest and
        /// returns the parsed apiDataOutWrap. A positive Result means success; otherwise a retry
        /// alert comes first and the wrapper is still returned.
        /// </summary>
        public async Task<apiDataOutWrap> GetOpenList(PickupRequest opickupreqst)
        {
            string url = App.Company.URL;
            apiDataOutWrap _oresp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetPickupRequest))
                {
                    var jsonData = JsonConvert.SerializeObject(opickupreqst);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);

                        if (_oresp.Result > 0)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _oresp;
        }

        /// <summary>
        /// Posts the PickupRequest to Constants.SavePickupRequest and checks the reply's IsValid
        /// flag. The parsed PickupResponse is returned either way, after a retry alert when the
        /// flag is false, so the caller has to check IsValid.
        /// </summary>
        public async Task<PickupResponse> SavePickupRequest(PickupRequest pickrequest)
        {
            string url = App.Company.URL;
            PickupResponse resp = new PickupResponse();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SavePickupRequest))
                {
                    var jsonData = JsonConvert.SerializeObject(pickrequest);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        resp = JsonConvert.DeserializeObject<PickupResponse>(content);

                        if (resp.IsValid)
                        {
                            return resp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return resp;
        }

        /// <summary>
        /// Sends a PrintData and receives another PrintData from Constants.GetPrintLrData. The
        /// input is only serialized and never changed. The reply's IsValid flag decides whether it
        /// is returned directly or after a retry alert.
        /// </summary>
        public async Task<PrintData> GetPrintLrData(PrintData odata)
        {
            string url = App.Company.URL;
            PrintData _oresp = new PrintData();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetPrintLrData))
                {
                    var jsonData = JsonConvert.SerializeObject(odata);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<PrintData>(content);

                        if (_oresp.IsValid)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _oresp;
        }

        /// <summary>
        /// Posts PendingData directly, without packet wrapping, to Constants.GetPendingData.
        /// App.Company.URL is read inside the try here, so a missing App.Company is reported by the
        /// alert instead of propagating. The wrapper is returned in every case, and a non-positive
        /// Result raises no alert.
        /// </summary>
        public async Task<apiDataOutWrap> GetPendingData(PendingData pendingData)
        {
            apiDataOutWrap resp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(
                        new HttpMethod("POST"), App.Company.URL + Constants.GetPendingData))
                    {
                        var jsonData = JsonConvert.SerializeObject(pendingData);

                        request.Content = new StringContent(jsonData);

                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            resp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (resp.Result > 0)
                            {
                                return resp;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                                "Error", "Failed To Load Response!", "Ok");
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return resp;
        }

        #endregion

        #region WalletView

        /// <summary>
        /// Saves a MasterAccount through Constants.SaveMasterAccountRequest and returns the parsed
        /// MasterAccountResponse, showing a retry alert first when IsValid is false. Exceptions are
        /// not caught.
        /// </summary>
        public async Task<MasterAccountResponse> SaveMasterAccount(MasterAccount masterAccount)
        {
            string url = App.Company.URL;
            MasterAccountResponse resp = new MasterAccountResponse();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveMasterAccountRequest))
                {
                    var jsonData = JsonConvert.SerializeObject(masterAccount);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        resp = JsonConvert.DeserializeObject<MasterAccountResponse>(content);

                        if (resp.IsValid)
                        {
                            return resp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return resp;
        }


        /// <summary>
        /// Posts the MasterAccount itself to Constants.GetTransListData to list its transactions.
        /// Error handling matches GetPendingData, with App.Company read inside the try,
        /// message-only alerts for exceptions and the wrapper returned whatever Result holds.
        /// </summary>
        public async Task<apiDataOutWrap> TransactionListData(MasterAccount Data)
        {
            apiDataOutWrap resp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(
                        new HttpMethod("POST"), App.Company.URL + Constants.GetTransListData))
                    {
                        var jsonData = JsonConvert.SerializeObject(Data);

                        request.Content = new StringContent(jsonData);

                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            resp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (resp.Result > 0)
                            {
                                return resp;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                                "Error", "Failed To Load Response!", "Ok");
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return resp;
        }

        /// <summary>
        /// Posts a ReportData object directly to Constants.GetReportData with the same handling as
        /// GetPendingData. A positive Result returns early, but the final return hands back the
        /// same object, so Result is the caller's only signal.
        /// </summary>
        public async Task<apiDataOutWrap> GetReportData(ReportData reportData)
        {
            apiDataOutWrap resp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(
                        new HttpMethod("POST"), App.Company.URL + Constants.GetReportData))
                    {
                        var jsonData = JsonConvert.SerializeObject(reportData);

                        request.Content = new StringContent(jsonData);

                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);
                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            resp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (resp.Result > 0)
                            {
                                return resp;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                                "Error", "Failed To Load Response!", "Ok");
                        }
                    }
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return resp;
        }

        #endregion

        #region Set Approval Req

        /// <summary>
        /// Fetches petty cash approval data by posting the parameter dictionary as a single JSON
        /// packet to Constants.GetPettyCashApproverData. App.Company.URL is read before the try
        /// here, so a missing company reaches the caller. Request and parse errors show their
        /// message and return the wrapper as it stood.
        /// </summary>
        public async Task<apiDataOutWrap> GetPettyCashData(Dictionary<string, string> PettyCashParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(PettyCashParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetPettyCashApproverData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }

        /// <summary>
        /// Saves petty cash approval data with the same single-packet wrapping, posting to
        /// Constants.SavePettyCashApprovalData. A positive Result is success; a non-positive Result
        /// returns the same wrapper with no alert.
        /// </summary>
        public async Task<apiDataOutWrap> SavePettyCashData(Dictionary<string, string> PettyCashdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(PettyCashdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SavePettyCashApprovalData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        #endregion

        #region Gate Log In/Out
        /// <summary>
        /// Posts a caller-built apiDataInWrap straight to Constants.SaveGateKeeperData. A
        /// non-positive Result gives a retry alert, a failed status gives an error alert, and
        /// exceptions reach the caller.
        /// </summary>
        public async Task<apiDataOutWrap> SaveGateKeeperdata(apiDataInWrap oInput)
        {
            string url = App.Company.URL;
            apiDataOutWrap _oresp = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveGateKeeperData))
                {
                    var jsonData = JsonConvert.SerializeObject(oInput);
                    request.Content = new StringContent(jsonData);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                    var response = await httpClient.SendAsync(request);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        _oresp = JsonConvert.DeserializeObject<apiDataOutWrap>(content);

                        if (_oresp.Result > 0)
                        {
                            return _oresp;
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Try Again!", "Failed to load response", "Okay");
                        }
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                    }
                }
            }
            return _oresp;
        }
        #endregion

        #region LHS/LAR
        /// <summary>
        /// Wraps an LHS_Head as the single packet and posts it to Constants.SaveLHSData. A positive
        /// Result is success, but the wrapper is returned in all non-throwing cases, so Result is
        /// the caller's only signal.
        /// </summary>
        public async Task<apiDataOutWrap> SaveLHSData(LHS_Head LHSdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LHSdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveLHSData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// This overload takes an LAREntity and posts to Constants.GetLARData. The dictionary
        /// overload further down posts to Constants.GetLARListData instead, so the static type of
        /// the argument selects the endpoint.
        /// </summary>
        public async Task<apiDataOutWrap> GetLARData(LAREntity LARdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LARdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetLARData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// Fetches the LHS list by posting the parameter dictionary as one packet to
        /// Constants.GetLHSListData. The handling matches GetPettyCashData: positive Result is
        /// success, failed status alerts, and exceptions alert with their message.
        /// </summary>
        public async Task<apiDataOutWrap> GetLHSData(Dictionary<string, string> LHSdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LHSdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetLHSListData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// Fetches the detail of one LHS entry by posting the dictionary as one packet to
        /// Constants.GetLHSDetailData. Failures are handled as in GetLHSData.
        /// </summary>
        public async Task<apiDataOutWrap> GetLHSDetailData(Dictionary<string, string> LHSdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LHSdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetLHSDetailData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// The dictionary overload of GetLARData posts to Constants.GetLARListData, unlike the
        /// LAREntity overload above. Passing a null literal without a cast would be ambiguous
        /// between the two overloads at compile time.
        /// </summary>
        public async Task<apiDataOutWrap> GetLARData(Dictionary<string, string> LARdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LARdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetLARListData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// Fetches the detail of one LAR entry by posting the dictionary as one packet to
        /// Constants.GetLARDetailData. Failures are handled as in the other LAR calls.
        /// </summary>
        public async Task<apiDataOutWrap> GetLARDetailData(Dictionary<string, string> LARdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LARdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetLARDetailData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// Saves an LAREntity, wrapped as the single packet, through Constants.SaveLARData. It uses
        /// the same LAREntity payload type as the GetLARData overload but a different route.
        /// </summary>
        public async Task<apiDataOutWrap> SaveLARData(LAREntity LARdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(LARdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveLARData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        #endregion

        #region Tempo Sheet
        /// <summary>
        /// Fetches the tempo sheet list by posting the parameter dictionary as one packet to
        /// Constants.GetTemposheetListData. A positive Result is success, and the wrapper is
        /// returned in every case that does not throw.
        /// </summary>
        public async Task<apiDataOutWrap> GetTemposheetListData(Dictionary<string, string> TemposheetdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(TemposheetdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetTemposheetListData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// Fetches one tempo sheet's detail by posting the dictionary as one packet to
        /// Constants.GetTemposheetData. Failures are handled as in GetTemposheetListData.
        /// </summary>
        public async Task<apiDataOutWrap> GetTemposheetDetailData(Dictionary<string, string> TemposheetdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(TemposheetdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetTemposheetData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        /// <summary>
        /// Saves a TemposheetEntity, wrapped as the single packet, to Constants.SaveTemposheetData.
        /// The caller reads Result on the returned wrapper to tell success from refusal.
        /// </summary>
        public async Task<apiDataOutWrap> SaveTemposheetData(TemposheetEntity TempodataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(TempodataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveTemposheetData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        #endregion

        #region Team Settlement
        /// <summary>
        /// Fetches the team settlement list by posting the parameter dictionary as one packet to
        /// Constants.GetTSListData. The handling matches the tempo sheet list call.
        /// </summary>
        public async Task<apiDataOutWrap> GetTSListData(Dictionary<string, string> TemposheetdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(TemposheetdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetTSListData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
       
        /// <summary>
        /// Fetches one team settlement's detail by posting the dictionary as one packet to
        /// Constants.GetTSData. A positive Result is success.
        /// </summary>
        public async Task<apiDataOutWrap> GetTSDetailData(Dictionary<string, string> TemposheetdataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(TemposheetdataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetTSData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
       
        /// <summary>
        /// Unlike the other save methods, this one parses the reply as a TSSettlement rather than a
        /// wrapper, and success is a positive Rowid. For example, Rowid 15 returns at once, while
        /// Rowid 0 falls through to the same final return. Either way the caller receives the
        /// parsed object, or a new empty TSSettlement if parsing never happened.
        /// </summary>
        public async Task<TSSettlement> SaveTSData(TSSettlement TempodataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(TempodataParam));
             TSSettlement res = new TSSettlement();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.SaveTSData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<TSSettlement>(content);
                            if (res.Rowid > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }

        #endregion

        #region Branch Listdata
        /// <summary>
        /// Fetches branch list data by posting the parameter dictionary as one packet to
        /// Constants.GetBranchListData. Unlike GetBranch, it neither uses the shared _client nor
        /// updates App.Branchs.
        /// </summary>
        public async Task<apiDataOutWrap> GetBranchListData(Dictionary<string, string> dataParam)
        {
            string url = App.Company.URL;
            apiDataInWrap oInput = new apiDataInWrap();
            oInput.dataInPacket = new List<string>();
            oInput.dataInPacket.Add(JsonConvert.SerializeObject(dataParam));
            apiDataOutWrap res = new apiDataOutWrap();

            using (var httpClient = new HttpClient())
            {
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod("POST"), url + Constants.GetBranchListData))
                    {
                        var jsonData = JsonConvert.SerializeObject(oInput);
                        request.Content = new StringContent(jsonData);
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        var response = await httpClient.SendAsync(request);

                        if (response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync();
                            res = JsonConvert.DeserializeObject<apiDataOutWrap>(content);
                            if (res.Result > 0)
                            {
                                return res;
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", "Failed to load response", "Okay");
                        }
                    }

                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error!", ex.Message, "Okay");
                    Debug.WriteLine(@"\tERROR {0}", ex.Message);
                }
                finally
                {
                    _client?.Dispose();
                }
            }

            return res;
        }
        #endregion
    }
}
