// Part of the stand-in for the company's backend: start-up, the route registrar and the request reader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    static class Program
    {
        static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080", seed = Path.Combine(AppContext.BaseDirectory, "seed.json");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls") url = args[++i];
                else if (args[i] == "--seed") seed = args[++i];
            }
            var app = ServerApp.Create(url, seed);
            app.Start();
            Console.WriteLine("Server listening on " + ServerApp.Address(app) + " (seed " + seed + ")");
            app.WaitForShutdown();
        }
    }

    public static class ServerApp
    {
        /// <summary>Builds the backend bound to <paramref name="url"/> with the data of <paramref name="seedFile"/> held in memory.</summary>
        public static WebApplication Create(string url, string seedFile)
        {
            var b = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            b.WebHost.UseUrls(url);
            b.Logging.ClearProviders();
            var app = b.Build();
            var s = new Store(File.ReadAllText(seedFile));
            s.BaseUrl = () => Address(app);
            var a = new Api(app, s);
            Registry.Map(app, s, a);
            Booking.Map(app, s, a);
            Indent.Map(s, a);
            Delivery.Map(app, s, a);
            Loading.Map(s, a);
            Finance.Map(s, a);
            Tempo.Map(s, a);
            return app;
        }

        /// <summary>The address the server really listens on, with a trailing slash.</summary>
        public static string Address(WebApplication app)
        {
            var f = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            var a = f?.Addresses.FirstOrDefault() ?? "http://127.0.0.1:5080";
            return a.TrimEnd('/') + "/";
        }
    }

    /// <summary>One request: the body (JSON or form), its dataInPacket items parsed, and the query.</summary>
    public class Req
    {
        public JObject Body = new JObject();
        public JToken[] Pk = new JToken[0];
        public HttpContext Http;

        /// <summary>The main argument: dataInPacket[0] of a wrap, else the body.</summary>
        public JToken P => Pk.Length > 0 ? Pk[0] : Body;
        public string this[string key] => Store.S(P, key) ?? Query(key);
        public long N(string key) => Store.L(P, key);
        public string Query(string key) => Http.Request.Query.TryGetValue(key, out var v) ? v.ToString() : null;

        public string Client => Store.S(P, "ClientCode")
            ?? (Pk.Length > 1 ? (Pk[1] is JObject o ? Store.S(o, "ClientCode") : Pk[1].Type == JTokenType.Null ? null : (string)Pk[1]) : null)
            ?? Query("ClientCode");

        public static async Task<Req> Read(HttpContext c)
        {
            var r = new Req { Http = c };
            if (c.Request.HasFormContentType)
            {
                foreach (var kv in await c.Request.ReadFormAsync()) r.Body[kv.Key] = kv.Value.ToString();
                return r;
            }
            var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text)) return r;
            if (Store.Parse(text) is JObject o) r.Body = o;
            if (Store.G(r.Body, "dataInPacket") is JArray pk)
                r.Pk = pk.Select(p => p.Type == JTokenType.String ? Packet((string)p) : p).ToArray();
            return r;
        }

        static JToken Packet(string text)
        {
            try { return Store.Parse(text); }
            catch (JsonException) { return new JValue(text); }
        }
    }

    /// <summary>Registers POST api/App/{name} routes; W = wrapped reply (apiDataOutWrap), B = bare JSON reply.</summary>
    public class Api
    {
        readonly WebApplication app;
        readonly Store s;
        public Api(WebApplication app, Store s) { this.app = app; this.s = s; }

        public void W(string name, Func<Req, object> f) => Map(name, true, f);
        public void B(string name, Func<Req, object> f) => Map(name, false, f);

        void Map(string name, bool wrap, Func<Req, object> f) => app.MapPost("api/App/" + name, async c =>
        {
            var r = await Req.Read(c);
            string text;
            try
            {
                lock (s)
                {
                    var res = r.Client != null && s.Client(r.Client) == null ? Store.Refuse(wrap, "Unknown client code") : f(r);
                    text = res switch
                    {
                        string t => t,
                        null => Store.Refuse(wrap, "Not found"),
                        JToken[] ps => Store.Wrap(ps),
                        JToken t when wrap => Store.Wrap(t),
                        JToken t => t.ToString(Formatting.None),
                        _ => JsonConvert.SerializeObject(res)
                    };
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Server: " + name + ": " + ex);
                c.Response.StatusCode = 500;
                await c.Response.WriteAsync(ex.Message);
                return;
            }
            await Store.Json(c, text);
        });
    }
}
