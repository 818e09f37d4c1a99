// Part of the stand-in for the company's backend: client registration, version check, sign-in (users and drivers),
// features, sites / departments / branches / financial years, user defaults and page configuration.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using static Server.Store;

namespace Server
{
    static class Registry
    {
        public static void Map(WebApplication app, Store s, Api a)
        {
            app.MapGet("api/Clients/ValidateUser", (HttpContext c) =>
            {
                string code = c.Request.Query["ClientCode"];
                lock (s)
                {
                    var cl = s.Client(code);
                    return Json(c, cl == null ? new JObject { ["Issaved"] = false, ["ClientCode"] = code, ["ClientName"] = null } : new JObject
                    {
                        ["Issaved"] = true, ["ClientCode"] = cl["ClientCode"], ["ClientName"] = cl["ClientName"], ["LogoImage"] = cl["LogoImage"],
                        ["URL"] = s.BaseUrl(), ["PODAPIUrl"] = s.BaseUrl().TrimEnd('/'), ["IsDiverLogin"] = false
                    });
                }
            });
            // with ?ClientCode= the login page reads a Login; without it the answer is the version as a JSON string
            app.MapGet("api/Clients/GetVersionCheck", (HttpContext c) => Json(c, c.Request.Query.ContainsKey("ClientCode")
                ? new JObject { ["ApkVersion"] = s.Db["ApkVersion"], ["ClientCode"] = c.Request.Query["ClientCode"].ToString() }
                : s.Db["ApkVersion"]));
            app.MapPost("api/Clients/GetVersionCheck", (HttpContext c) => Json(c, s.Db["ApkVersion"]));

            a.B("GetUserPassword", r =>
            {
                var u = s.Find("Users", "Username", r["Username"]?.Trim());
                return u == null || S(u, "Password") != r["Password"] ? new JObject { ["isSaved"] = false, ["Username"] = r["Username"] } : Login(s, u, r.Client);
            });
            a.B("ValidateDriverLogin", r =>
            {
                var d = s.Find("Drivers", "MobileNo", r["MobileNo"]?.Trim());
                if (d == null) return new JObject { ["isSaved"] = false, ["MobileNo"] = r["MobileNo"] };
                // the app knows a driver session by Password == "DriverLogin"
                return new JObject
                {
                    ["isSaved"] = true, ["Id"] = d["Id"], ["Username"] = d["Name"], ["MobileNo"] = d["MobileNo"], ["UserType"] = "DRIVER",
                    ["Password"] = "DriverLogin", ["PartyNameRowId"] = 0, ["PartyBranch"] = d["Branch"], ["ClientCode"] = r.Client, ["ApkVersion"] = s.Db["ApkVersion"]
                };
            });
            a.W("GetAppPageconfig", r =>
            {
                var u = Who(s, r.P);
                if (u == null) return Fail("Unknown user");
                return new JArray(Ids(u, "Features").Select(f => new JObject
                {
                    ["Features"] = f, ["Features2Access_Class"] = S(s.Db["Features"], f), ["Id"] = u["Id"], ["IsValid"] = true
                }));
            });
            a.B("GetSite", r =>
            {
                var u = Who(s, r.P);
                if (u == null) return Invalid("Unknown user");
                var sites = s.Rows("Sites").Where(x => Ids(u, "Sites").Contains(S(x, "Id")));
                return new JObject { ["IsValid"] = true, ["Message"] = "", ["CompanyList"] = new JArray(sites.Select(x => IdName(x))) };
            });
            a.B("GetDept", r =>
            {
                var u = s.Find("Users", "Username", r["LoginId"]);
                if (u == null) return Invalid("Unknown user");
                var depts = s.Rows("Departments").Where(d => S(d, "Site") == r["CompanyRowId"] && Branches(s, u, S(d, "Id")).Any());
                return new JObject { ["IsValid"] = true, ["Message"] = "", ["DepartmentList"] = new JArray(depts.Select(x => IdName(x))) };
            });
            a.B("GetFinYear", r =>
            {
                var years = s.Rows("FinYears").Where(y => S(y, "Site") == r.Query("Id")).Select(y => new JObject
                {
                    ["Id"] = y["Id"], ["Name"] = y["Name"], ["Year1"] = y["Year1"], ["Year2"] = y["Year2"]
                });
                return new JObject { ["IsValid"] = true, ["Message"] = "", ["FinYearList"] = new JArray(years) };
            });
            a.B("GetBranch", r =>
            {
                var u = s.Find("Users", "Username", r.Query("LoginId"));
                if (u == null) return Invalid("Unknown user");
                return new JObject { ["IsValid"] = true, ["Message"] = "", ["BranchList"] = new JArray(Branches(s, u, r.Query("DepartmentId")).Select(x => IdName(x))) };
            });
            a.B("GetWebtransDefaults", r =>
            {
                var u = Who(s, r.P);
                var d = u?["Defaults"];
                if (d == null) return Invalid("No defaults for this user");
                var site = s.Find("Sites", "Id", d["Site"]);
                var dept = s.Find("Departments", "Id", d["Dept"]);
                var year = s.Find("FinYears", "Id", d["FinYear"]);
                return new JObject
                {
                    ["IsValid"] = true, ["Message"] = "",
                    ["Company_Rowid"] = S(site, "Id"), ["Company"] = S(site, "Name"), ["Dept_Rowid"] = S(dept, "Id"), ["Dept"] = S(dept, "Name"),
                    ["Branch_Rowid"] = S(d, "Branch"), ["branch_name"] = s.BranchName(d["Branch"]),
                    ["Finyear_Rowid"] = S(year, "Id"), ["year1"] = S(year, "Year1"), ["year2"] = S(year, "Year2"), ["Year_name"] = S(year, "Name")
                };
            });
            a.W("GetBookingPageConfig", r => r["Type"] == "GetConfig" ? s.T("PageConfig") : Fail("Unknown config type"));
            a.W("GetBranchListData", r => new JArray(s.Rows("Branches").Select(b => Ref(b["Id"], b["Name"]))));
        }

        static JObject Login(Store s, JObject u, string client) => new JObject
        {
            ["isSaved"] = true, ["Id"] = u["Id"], ["Username"] = u["Username"], ["MobileNo"] = u["MobileNo"],
            ["UserType"] = u["UserType"], ["PartyNameRowId"] = u["PartyNameRowId"] ?? 0, ["PartyBranch"] = u["PartyBranch"] ?? 0,
            ["ClientCode"] = client, ["ApkVersion"] = s.Db["ApkVersion"]
        };

        /// <summary>The user (or driver) a posted Login names: by Id, then user name, then mobile number.</summary>
        static JObject Who(Store s, JToken login) =>
            (L(login, "Id") > 0 ? s.User(L(login, "Id")) : null) ?? s.Find("Users", "Username", S(login, "Username"))
            ?? s.Find("Drivers", "MobileNo", S(login, "MobileNo"));

        /// <summary>The user's branches that belong to the department.</summary>
        static System.Collections.Generic.IEnumerable<JObject> Branches(Store s, JObject u, string dept) =>
            s.Rows("Branches").Where(b => Ids(u, "Branches").Contains(S(b, "Id")) && Ids(b, "Depts").Contains(dept));

        static string[] Ids(JToken o, string key) => (G(o, key) as JArray)?.Select(x => (string)x).ToArray() ?? new string[0];

        static JObject IdName(JObject x) => new JObject { ["Id"] = x["Id"], ["Name"] = x["Name"] };
    }
}
