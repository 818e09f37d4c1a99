// Runs each job against a fresh server stand-in (free port, fresh seed data) and a fresh phone (new data folder).
using Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// xUnit builds a new fixture for every test. UiLoop and App.Company.URL are static, so
    /// parallel runs are turned off for the whole assembly.
    /// </summary>
    public abstract class AppFixture : IDisposable
    {
        readonly WebApplication server;
        protected readonly string ServerUrl;
        /// <summary>
        /// The Guid gives each test its own data folder, so saved phone data never carries over
        /// between tests.
        /// </summary>
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "bda-test-" + Guid.NewGuid().ToString("N"));
        protected Phone Phone { get; private set; }

        protected AppFixture()
        {
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            EditSeed(seed);
            Directory.CreateDirectory(DataDir);
            string seedFile = Path.Combine(DataDir, "seed.json");
            File.WriteAllText(seedFile, seed.ToString());
            // Port 0 lets the OS choose a free port. The real address is only known after the
            // server starts.
            server = Server.ServerApp.Create("http://127.0.0.1:0", seedFile);
            server.StartAsync().GetAwaiter().GetResult();
            // The trailing slash lets callers append relative paths such as "api/App/InvokeApi".
            ServerUrl = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
            Phone = Phone.Start(ServerUrl, DataDir);
        }

        // a job that needs other data than the seed's changes its copy here
        protected virtual void EditSeed(JObject seed) { }

        // the phone restarts: a new App on the same saved data
        protected void Restart() => Phone = Phone.Start(ServerUrl, DataDir);

        // the camera reads the same code twice before the app's scanner closes; what the phone shows then
        protected string ScanTwice(string text)
        {
            // This cast throws unless the current page is the scanner page.
            var scan = (ZXing.Net.Mobile.Forms.ZXingScannerPage)Phone.CurrentPage;
            scan.SendScanResult(text);
            scan.SendScanResult(text);
            Xamarin.Forms.Internals.UiLoop.RunUntilIdle();
            return Phone.Screen();
        }

        // the network drops: the phone's company server address leads nowhere, so its requests fail
        protected static void Offline() => Booking_Delivery_App.App.Company.URL = "http://127.0.0.1:1/";

        // signs in on a fresh phone as a WebTrans user and chooses the user's default site, department, branch and year
        protected string SignIn(string user, string password) =>
            Do("type txtClientcode DEMO", "tap btnAdd", "type txtUsername " + user, "type txtPassword " + password, "tap btnsignin", "tap BtnContinue");

        protected string Do(params string[] commands)
        {
            string screen = null;
            foreach (var c in commands) screen = Phone.Do(c);
            return screen;
        }

        public void Dispose()
        {
            Xamarin.Forms.Internals.UiLoop.RunUntilIdle(); // what the test's last action started ends before the next test
            // Clears the UI context from the test thread, so nothing posts to this fixture's loop
            // after the test.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            server.StopAsync().GetAwaiter().GetResult();
            // A file still held open leaves the folder behind instead of failing the test.
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
