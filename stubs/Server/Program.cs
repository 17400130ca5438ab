// Stands in for the WaLoan backend: every publicapi/ and mobileapi/ path the SellaLor app posts to, answered from Store.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WaLoanServer;
using static WaLoanServer.Api;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]) && string.IsNullOrEmpty(builder.Configuration["ASPNETCORE_URLS"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
// A backend across the network answers after some milliseconds; the app's pages start loads side by side that rely on it.
app.Use(async (ctx, next) => { await Task.Delay(30); await next(); });
var S = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));

// ---- plumbing: every path is a POST with a JSON body (or a multipart file); mobileapi/ needs a login token ----
void Post(string pattern, Func<Req, JToken> handler)
{
    app.MapPost(pattern, async (HttpContext ctx) =>
    {
        var req = await Req.Read(ctx, S);
        if (pattern.StartsWith("mobileapi/") && req.Me == null)
        {
            Console.WriteLine($"401 {ctx.Request.Path}: no valid login token");
            return Results.Content(J(("status", "fail"), ("statuscode", 401), ("message", "Unauthorized Access")).ToString(Formatting.None),
                "application/json", null, 401);
        }
        JToken result;
        lock (S)
        {
            try
            {
                result = handler(req);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"error on {ctx.Request.Path}: {ex.Message}");
                return Results.Content(J(("status", "fail"), ("message", ex.Message)).ToString(Formatting.None), "application/json", null, 500);
            }
        }
        return Results.Content(result.ToString(Formatting.None), "application/json");
    });
}

// ================= accounts, passwords, OTPs (publicapi/ZALMENIXOneTimePassword) =================
const string OTPP = "publicapi/ZALMENIXOneTimePassword/";

Post(OTPP + "GetPassword", r =>
{
    var c = S.ByPhone(r.S("phone"));
    if (c == null || !c.Registered)
    {
        return Msg(2, "Unregistered");
    }
    // The app only looks at the length (six): the password itself never leaves the server.
    return D(1, ("CustomerId", c.Id), ("Password", "******"));
});

Post(OTPP + "CheckPasswordForLogin", r =>
{
    var c = S.ById(r.L("customerid"));
    if (c == null || !c.Registered)
    {
        return Top(3);
    }
    if (c.PwHash != Store.Hash(r.S("password") ?? ""))
    {
        return Top(2);
    }
    c.PasswordOkUntil = DateTime.Now.AddMinutes(5);
    return Top(1);
});

JObject OtpAnswer(int code, string status, string message, Customer c = null, string token = "") =>
    J(("data", J(("StatusCode", code), ("status", status), ("message", message), ("IMEI", c?.Imei ?? ""),
        ("AccessToken", token), ("CustomerID", c?.Id.ToString() ?? ""))));

Post(OTPP + "Login", r =>
{
    var c = S.ByPhone(r.S("phone"));
    if (c == null || !c.Registered)
    {
        return OtpAnswer(0, "NotRegistered", "Not registered");
    }
    if (c.PasswordOkUntil < DateTime.Now)
    {
        return OtpAnswer(0, "fail", "Password not confirmed");
    }
    c.PasswordOkUntil = DateTime.MinValue;
    c.Imei = r.S("IMEI") ?? c.Imei;
    c.NotiToken = r.S("NOTI_TOKEN") ?? c.NotiToken;
    return OtpAnswer(1, "PswSuccess", "Login success", c, S.NewToken(c));
});

Post(OTPP + "GetStatus", r =>
{
    var c = S.ByPhone(r.S("phone"));
    return J(("data", c != null && c.Registered ? "Registered" : "UnRegistered"));
});

JObject StartRegister(Req r, bool withOtp)
{
    var phone = Store.Phone(r.S("phone"));
    if (phone.Length < 7 || !phone.All(char.IsDigit))
    {
        return OtpAnswer(0, "fail", "Invalid Input value(parameter)");
    }
    var c = S.ByPhone(phone);
    if (c != null && c.Registered)
    {
        return OtpAnswer(2, "RegisteredPhoneNo", "Registered");
    }
    var nrc = r.S("nrc");
    if (!string.IsNullOrEmpty(nrc) && S.Customers.Values.Any(o => o.Registered && o.Nrc == nrc && o != c))
    {
        return OtpAnswer(4, "fail", "This NRC is already registered.");
    }
    if (c == null)
    {
        c = new Customer { Id = S.NewId(), Phone = phone };
        S.Customers[c.Id] = c;
    }
    c.Nrc = nrc ?? c.Nrc;
    c.Imei = r.S("IMEI");
    c.NotiToken = r.S("NOTI_TOKEN");
    if (withOtp && !S.SendOtp(c, "register", phone))
    {
        return OtpAnswer(3, "fail", "OTP count out of range");
    }
    return OtpAnswer(1, "Success", withOtp ? "DeliveredToNetwork" : "Success", c, S.NewToken(c));
}

Post(OTPP + "CheckPhoneRegisterWithoutOTP", r => StartRegister(r, false));
Post(OTPP + "CheckPhoneRegister", r => StartRegister(r, true));

Post(OTPP + "SaveUserProfilePhotoWithoutOTP/{id}", r =>
{
    var c = S.ById(r.RL("id"));
    if (c == null || c.Registered)
    {
        return Msg(0, "No registration in progress for this customer");
    }
    if (r.File == null)
    {
        return Msg(0, "No file");
    }
    var f = S.SaveFile(r.File, "UserProfilePhoto", r.File.FileName, c.Id);
    c.PhotoFile = f.Id;
    return D(1, ("fileid", f.Id.ToString()), ("filenameext", f.Name));
});

Post(OTPP + "SaveCustomerWithoutOTP", r =>
{
    var c = S.ById(r.L("CustomerId"));
    if (c == null)
    {
        return Msg(0, "Customer not found");
    }
    if (c.Registered)
    {
        return Msg(2, "Already registered");
    }
    string name = r.S("Name"), nrc = r.S("NRC") ?? c.Nrc, pw = r.S("Password");
    if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(pw) || string.IsNullOrWhiteSpace(nrc))
    {
        return Msg(0, "Name, NRC and password are required");
    }
    if (S.Customers.Values.Any(o => o.Registered && o.Nrc == nrc))
    {
        return Msg(3, "This NRC is already registered.");
    }
    c.Name = name.Trim();
    c.Nrc = nrc;
    c.PwHash = Store.Hash(pw);
    Console.WriteLine($"registered customer {c.Id} {c.Phone} {c.Name}");
    return D(1, ("message", "Saved"), ("CustomerId", c.Id));
});

Post(OTPP + "ForgetPassword", r =>
{
    var c = S.ByPhone(r.S("phone"));
    if (c == null || !c.Registered)
    {
        return OtpAnswer(0, "NotRegisteredPhoneNo", "Not registered");
    }
    if (!S.SendOtp(c, "forget", c.Phone))
    {
        return OtpAnswer(3, "fail", "OTP count out of range");
    }
    return OtpAnswer(1, "Success", "DeliveredToNetwork", c);
});

Post(OTPP + "CheckOTPCodeForForgetPassword", r =>
{
    long id = r.L("customerid");
    int code = S.CheckOtp(id, r.S("passcode"), out var otp);
    if (code == 1 && otp.Purpose == "forget")
    {
        S.ById(id).ResetOkUntil = DateTime.Now.AddMinutes(10);
    }
    return Top(code);
});

Post(OTPP + "CheckOTPCodeForCheckPhoneRegister", r => Top(S.CheckOtp(r.L("customerid"), r.S("passcode"), out _)));

Post(OTPP + "SavePassword", r =>
{
    var c = S.ByPhone(r.S("phone"));
    var pw = r.S("password");
    if (c == null || !c.Registered || string.IsNullOrWhiteSpace(pw))
    {
        return D(0, ("message", "Password Save Fail"));
    }
    if (c.ResetOkUntil < DateTime.Now && c.PasswordOkUntil < DateTime.Now)
    {
        return D(0, ("message", "Password Save Fail: confirm the code or the old password first"));
    }
    c.PwHash = Store.Hash(pw);
    c.ResetOkUntil = c.PasswordOkUntil = DateTime.MinValue;
    return J(("data", J(("status", "Success"), ("statuscode", 1), ("message", "Password Saved Success"))));
});

Post(OTPP + "ValidateNRC", r =>
{
    var nrc = r.S("nrc");
    if (string.IsNullOrWhiteSpace(nrc) || !nrc.Contains('/'))
    {
        return Msg(2, "Invalid NRC");
    }
    bool used = S.Customers.Values.Any(o => o.Registered && o.Nrc == nrc && o != r.Me);
    return used ? Msg(2, "This NRC is already registered.") : Msg(1, "Valid");
});

Post(OTPP + "GenerateOTP", r =>
{
    var c = S.ByPhone(r.S("phone"));
    var token = r.S("token") ?? "";
    if (c == null || !c.Registered || !S.Sessions.TryGetValue(token, out var owner) || owner != c.Id)
    {
        return OtpAnswer(0, "fail", "Unauthorized Access");
    }
    if (!string.IsNullOrEmpty(r.S("nrc")) && r.S("nrc") != c.Nrc)
    {
        return OtpAnswer(0, "fail", "NRC does not match");
    }
    c.Imei = r.S("IMEI") ?? c.Imei;
    if (!S.SendOtp(c, "apply", c.Phone))
    {
        return OtpAnswer(3, "fail", "OTP count out of range");
    }
    return OtpAnswer(1, "Success", "DeliveredToNetwork", c, token);
});

Post("api/ZALMENIXOneTimePassword/CheckOTP", r =>
{
    var c = S.ByPhone(r.S("phone"));
    return J(("data", c == null ? "3" : S.CheckOtp(c.Id, r.S("password"), out _).ToString()));
});

// ================= phone change, logout, notifications =================
Post("mobileapi/PhoneChange/ChangePhone", r =>
{
    var phone = Store.Phone(r.S("newphone"));
    if (phone.Length < 7 || !phone.All(char.IsDigit))
    {
        return OtpAnswer(0, "fail", "Invalid Input value(parameter)");
    }
    var other = S.ByPhone(phone);
    if (other != null && other != r.Me)
    {
        return OtpAnswer(0, "fail", "Registered");
    }
    if (!S.SendOtp(r.Me, "changephone", phone))
    {
        return OtpAnswer(3, "fail", "OTP count out of range");
    }
    return OtpAnswer(1, "Success", "DeliveredToNetwork", r.Me);
});

Post("mobileapi/PhoneChange/CheckOTPCodeForChangePhone", r =>
{
    int code = S.CheckOtp(r.Me.Id, r.S("passcode"), out var otp);
    if (code == 1 && otp.Purpose == "changephone")
    {
        Console.WriteLine($"customer {r.Me.Id} phone {r.Me.Phone} -> {otp.Phone}");
        r.Me.Phone = otp.Phone;
    }
    return Top(code);
});

Post("mobileapi/CustomerGroup/ResetFireBaseNotiToken", r =>
{
    r.Me.NotiToken = null;
    S.Sessions.Remove(r.Token);
    return D(1, ("message", "Logged out"));
});

JObject NoteOut(Note n) => J(("customer_notificationid", n.Id), ("customerid", n.CustomerId), ("createddate", n.Created),
    ("modifieddate", n.Created), ("status", n.Status), ("customer_loanid", n.LoanId), ("TransactionNo", n.TransactionNo),
    ("notificationtype", n.Type), ("notificationvalue", n.Value), ("notificationmessage", n.Message), ("notificationtitle", n.Title));

Post("mobileapi/CustomerNotification/GetCustomerNotificatonList", r =>
    D(1, ("list", Page(S.Notes.Where(n => n.CustomerId == r.Me.Id).OrderByDescending(n => n.Id).Select(NoteOut), r))));

// ================= customer =================
JObject CustomerOut(Customer c)
{
    var i = c.Info;
    string photo = c.PhotoFile != 0 && S.Files.TryGetValue(c.PhotoFile, out var f) ? Convert.ToBase64String(File.ReadAllBytes(f.Path)) : null;
    long.TryParse((string)i["StateID"], out var st);
    long.TryParse((string)i["TownShipID"], out var ts);
    DateTime? dob = DateTime.TryParse((string)i["DOB"], out var d) ? d : null;
    return J(("UserProfilePhoto", photo), ("Name", c.Name), ("Email", (string)i["Email"]), ("NRC", c.Nrc),
        ("Address", (string)i["Address"]), ("StateID", st), ("TownShipID", ts), ("LocationID", 0), ("MaritalStatus", 0),
        ("NumberOfChildren", 0), ("DOB", dob), ("Gender", (string)i["Gender"] == "1" || (string)i["Gender"] == "True"),
        ("FatherName", (string)i["FatherName"]), ("HighestEudcation", 0), ("Employment", i["EmployeeInfo"] != null),
        ("OwnCar", false), ("OwnHouse", false), ("UserProfilePhotoName", c.PhotoFile != 0 ? S.Files[c.PhotoFile].Name : ""),
        ("FrontNrcPhotoName", ""), ("BackNrcPhotoName", ""), ("SelcaNrcPhotoName", ""), ("HouseholdPhotoName", ""),
        ("statename", (string)i["State"]), ("townshipname", (string)i["TownShip"]), ("Phone", c.Phone));
}

Post("mobileapi/Customer/GetCustomerInformation", r => J(("data", new JArray(CustomerOut(r.Me)))));
Post("mobileapi/Customer/GetCustomerInformationShort", r => J(("data", new JArray(CustomerOut(r.Me)))));

Post("mobileapi/Customer/SaveCustomer", r =>
{
    S.KeepInfo(r.Me, r.B);
    return D(1, ("message", "Saved"));
});

// The photo as a data URI: the app splits it on ';' and ',' to decode it.
Post("mobileapi/Customer/GetUserInformation", r =>
{
    var c = r.Me;
    var photo = (string)CustomerOut(c)["UserProfilePhoto"];
    return D(1, ("list", new JArray(J(("Name", c.Name), ("NRC", c.Nrc), ("PhoneNo", c.Phone),
        ("UserProfilePhotoName", photo == null ? "" : "data:image/jpeg;base64," + photo)))));
});

Post("mobileapi/Customer/SaveUserPhoto/{id}", r =>
{
    if (r.File == null)
    {
        return Msg(0, "No file");
    }
    var f = S.SaveFile(r.File, "UserProfilePhoto", r.File.FileName, r.Me.Id);
    r.Me.PhotoFile = f.Id;
    return D(1, ("fileid", f.Id.ToString()), ("filenameext", f.Name));
});

Post("mobileapi/Customer/SaveUserProfile", r =>
{
    var nrc = r.S("NRC");
    if (!string.IsNullOrEmpty(nrc) && S.Customers.Values.Any(o => o.Registered && o.Nrc == nrc && o != r.Me))
    {
        return Msg(2, "This NRC is already registered.");
    }
    r.Me.Name = string.IsNullOrWhiteSpace(r.S("Name")) ? r.Me.Name : r.S("Name").Trim();
    r.Me.Nrc = string.IsNullOrWhiteSpace(nrc) ? r.Me.Nrc : nrc;
    return D(1, ("message", "Saved"));
});

// ================= places, institutions, plans (public) =================
Post("publicapi/Location/GetState", r =>
    D(1, ("list", new JArray(S.Data["states"].Select(s => J(("stateid", s["stateid"]), ("state_name", s["state_name"]), ("isactive", true)))))));
Post("publicapi/Location/GetTownshipAll", r =>
    D(1, ("list", new JArray(S.Data["townships"].Children<JObject>().Select(S.TownshipOut)))));
Post("publicapi/Location/GetTownshipState", r =>
    D(1, ("list", new JArray(S.Data["townships"].Children<JObject>().Where(t => (long)t["stateid"] == r.L("state_id")).Select(S.TownshipOut)))));
Post("publicapi/Location/GetNrcTownshipAll", r =>
    D(1, ("list", new JArray(S.Data["nrc"].Where(n => r.L("stid") == 0 || (long)n["nrc_state"] == r.L("stid"))))));
Post("publicapi/Location/GetNrCode", r =>
    D(1, ("list", new JArray(S.Data["nrc"].Where(n => (long)n["nrc_state"] == r.L("nrc_state"))))));

IEnumerable<JObject> AllBranches() => S.Institutions.SelectMany(m => m["branches"].Children<JObject>().Select(b => S.Branch(m, b)));

Post("publicapi/Location/GetLocation", r =>
{
    var m = S.Institution(r.L("zalmenix_id"));
    var byState = new JObject();
    foreach (var g in (m == null ? new List<JObject>() : m["branches"].Children<JObject>().Select(b => S.Branch(m, b))).GroupBy(b => (string)b["state_name"]))
    {
        byState[g.Key] = new JArray(g);
    }
    return D(1, ("list", byState));
});

Post("publicapi/Location/GetLocaionState", r => D(1, ("list", new JArray(AllBranches().Where(b =>
    (r.L("state_id") == 0 || (long)b["stateid"] == r.L("state_id")) && (r.L("township_id") == 0 || (long)b["townshipid"] == r.L("township_id")))))));

Post("publicapi/Location/GetBranchWithZALMENIX", r =>
{
    long sid = r.L("selectSid"), tid = r.L("selectTid");
    var name = (r.S("filterName") ?? "").Trim();
    var ids = AllBranches().Where(b => (sid == 0 || (long)b["stateid"] == sid) && (tid == 0 || (long)b["townshipid"] == tid))
        .Select(b => (long)b["zalmenix_id"]).ToHashSet();
    return D(1, ("list", new JArray(S.Institutions.Where(m => ids.Contains((long)m["zalmenix_id"])
        && (name == "" || ((string)m["company_name"]).Contains(name, StringComparison.OrdinalIgnoreCase))).Select(S.Mfi))));
});

Post("publicapi/SearchLoanPlanList/SearchLoanPlan", r =>
    J(("data", new JArray(S.Search(r.M("LoanAmount"), r.M("IncomeAmount"), r.I("LoanPeriod"), r.I("LoanType")).Select(S.Option)))));

Post("publicapi/LoanPlan/GetLoanRule", r =>
{
    var p = S.Plan(r.L("optionid"));
    return p == null ? Msg(0, "Loan plan not found") : D(1, ("list", S.Rule(p)));
});

Post("publicapi/LoanPlan/GetLoanPlanList", r =>
{
    long mfi = r.L("zalmenix_id");
    int type = r.Has("loan_type") ? r.I("loan_type") : -1;
    return D(1, ("list", new JArray(S.Plans.Where(p => (mfi == 0 || (long)p["zalmenix_id"] == mfi) && (type < 0 || (int)p["loan_type"] == type)).Select(S.Option))));
});

Post("publicapi/LoanPlan/GetLoanPlanViewList", r =>
    D(1, ("list", new JArray(S.Data["categories"].Children<JObject>().Select(c => { var o = (JObject)c.DeepClone(); o["isactive"] = true; return o; })))));

Post("publicapi/LoanPlan/LoanCalculator", r =>
{
    var p = S.Plan(r.L("optionid"));
    if (p == null)
    {
        return Msg(0, "Loan plan not found");
    }
    decimal amount = r.M("amount");
    int months = r.I("period") > 0 ? r.I("period") : Store.Periods(p)[0];
    decimal min = (decimal)p["min_amount"], max = (decimal)p["max_amount"];
    if (amount <= 0 || (min > 0 && amount < min) || (max > 0 && amount > max))
    {
        return Msg(2, $"The amount must be between {Money(min)} and {Money(max)} Kyats.");
    }
    // Amounts as the page shows them ("12,500"); rows striped.
    var rows = S.Schedule(p, amount, months);
    return D(1, ("totalInterest", Money(rows.Sum(x => x.interest))), ("totalRepayment", Money(rows.Sum(x => x.principal + x.interest))),
        ("list", new JArray(rows.Select(x => J(("Periods", x.no), ("Principle", Money(x.principal)), ("InterestForMonth", Money(x.interest)),
            ("Repayment", Money(x.principal + x.interest)), ("BackgroundColor", x.no % 2 == 0 ? "#F2F2F2" : "#FFFFFF"))))));
});

Post("publicapi/LoanPlan/GetEligibleRuleList", r =>
{
    var p = S.Plan(r.L("optionid"));
    int type = r.Has("eligible_type") ? r.I("eligible_type") : -1;
    return D(1, ("list", new JArray(p == null ? new List<JObject>() : S.Data["eligibles"].Children<JObject>()
        .Where(e => e["loan_types"].Values<int>().Contains((int)p["loan_type"]) && (type < 0 || (int)e["eligible_type"] == type))
        .Select(e => J(("eligibleid", e["eligibleid"]), ("description", e["description"]), ("specific_used", false),
            ("message", e["message"]), ("eligible_type", e["eligible_type"]))))));
});

Post("publicapi/LoanPlan/GetPageList", r =>
{
    var p = S.Plan(r.L("optionid"));
    var pages = p == null ? new JArray() : (JArray)S.Data["pages"][(string)p["loan_type"]];
    return D(1, ("list", new JArray(pages.Select((x, i) => J(("loanplan_page_id", (long)p["optionid"] * 100 + i + 1),
        ("loanplanid", p["optionid"]), ("pageid", x["pageid"]), ("srno", i + 1), ("pagetype", x["pagetype"] ?? 0))))));
});

IEnumerable<JObject> MfisOfType(int type) => S.Institutions.Where(m => type < 0
    || S.Plans.Any(p => (long)p["zalmenix_id"] == (long)m["zalmenix_id"] && (int)p["loan_type"] == type));

// LoanType here is the caller's isGLoan: 1 institutions with group loans, 0 with individual loans, absent all.
Post("publicapi/zalmenix/GetZALMENIXList", r =>
{
    int[] types = !r.Has("LoanType") ? null : r.I("LoanType") == 1 ? new[] { 1, 3 } : new[] { 0, 2, 4, 7 };
    return D(1, ("list", Page(S.Institutions.Where(m => types == null || types.Any(t => MfisOfType(t).Contains(m)))
        .OrderBy(m => (int)m["order"]).Select(S.Mfi), r)));
});

Post("publicapi/zalmenix/GetGroupLoanZALMENIXList", r => D(1, ("list", new JArray(MfisOfType(r.Has("GroupType") ? r.I("GroupType") : 1).Select(S.Mfi)))));

Post("publicapi/zalmenix/GetLicenseAreaTownship", r =>
{
    var m = S.Institution(r.L("zalmenix_id"));
    return D(1, ("list", new JArray(m == null ? new List<JObject>() : m["licence_townships"].Values<long>().Select(id =>
    {
        var t = S.Township(id);
        return J(("areaid", id), ("zalmenix_id", m["zalmenix_id"]), ("township", id), ("townshipname", t["township_name"]),
            ("isactive", "true"), ("stateid", t["stateid"]), ("statename", S.State((long)t["stateid"])["state_name"]));
    }))));
});

Post("publicapi/zalmenix/GetModifiedDate", r =>
    D(1, ("datachangesCompanyList", S.Data["modified"]), ("datachangesZALMENIXList", S.Data["modified"])));

Post("publicapi/Version/GetVersion", r => D(1, ("version", S.Data["version"])));

// ================= companies, banks (loan forms) =================
Post("mobileapi/GetCompanyList", r => J(("data", new JArray(S.Data["companies"].Children<JObject>()
    .Where(c => c["mfis"].Values<long>().Contains(r.L("MFIID")))
    .Select(c => J(("CompanyName", c["CompanyName"]), ("CompanyVerificationID", c["CompanyVerificationID"]), ("Address", c["Address"]),
        ("Phone", c["Phone"]), ("BlackListStatus", c["BlackListStatus"])))))));

DateTime LastSettlement(int day)
{
    var d = new DateTime(DateTime.Today.Year, DateTime.Today.Month, Math.Min(day, 28));
    return d > DateTime.Today ? d.AddMonths(-1) : d;
}

Post("mobileapi/LoanApplication/GetLoanAdvanceCompanyFromDataSource", r => D(1, ("dataList", new JArray(S.Data["advance_companies"]
    .Children<JObject>().Where(c => c["mfis"].Values<long>().Contains(r.L("MFIID"))).Select(c =>
    {
        var settled = LastSettlement((int)c["settlement_day"]);
        return J(("CompanyID", c["CompanyID"]), ("LoanAdvancePercent", c["LoanAdvancePercent"]), ("CompanyName", c["CompanyName"]),
            ("companyCode", c["companyCode"]), ("Email", c["Email"]), ("Phone", c["Phone"]), ("Address", c["Address"]), ("Status", true),
            ("CreatedDate", new DateTime(2025, 1, 1)), ("ModifiedDate", new DateTime(2025, 1, 1)), ("PayrollSettlementDate", settled),
            ("PayrollDisburseDate", settled.AddMonths(1)));
    })))));

Post("mobileapi/LoanApplication/GetLoanAdvanceDepartmentFromDataSource", r => D(1, ("dataList", new JArray(S.Data["advance_companies"]
    .Children<JObject>().Where(c => (long)c["CompanyID"] == r.L("CompanyID") && c["mfis"].Values<long>().Contains(r.L("MFIID")))
    .SelectMany(c => c["departments"].Children<JObject>())
    .Select(d => J(("DepartmentID", d["DepartmentID"]), ("DepartmentName", d["DepartmentName"]), ("Status", true)))))));

JArray Banks(int channel) => new JArray(S.Data["banks"].Where(b => (int)b["ChannelType"] == channel)
    .Select(b => J(("BankID", b["BankID"]), ("BankName", b["BankName"]))));

Post("mobileapi/LoanApplication/GetBankName", r => D(1, ("list", Banks(2))));
Post("mobileapi/LoanApplication/GetBankNameForRepayment", r => D(1, ("list", Banks(r.Has("ChannelType") ? r.I("ChannelType") : 2))));

JObject Company(string verificationId) => S.Data["companies"].Children<JObject>()
    .FirstOrDefault(c => (string)c["CompanyVerificationID"] == (verificationId ?? "").Trim());

// Payslip QR: "CompanyVerificationID|EmployeeName|EnrollNumber|NRC|Salary|DOE|PayslipPeriod" (the fields after the id optional).
Post("mobileapi/QRCodeVerification", r =>
{
    var parts = (r.S("QRCodeData") ?? "").Split('|');
    var c = Company(parts[0]);
    if (c == null || (bool)c["BlackListStatus"])
    {
        return J(("message", J(("status", "fail"), ("CompanyVerificationID", parts[0]))));
    }
    string P(int i) => parts.Length > i ? parts[i] : "";
    int.TryParse(P(4), out var salary);
    return J(("message", J(("status", "success"), ("CompanyName", c["CompanyName"]), ("CompanyVerificationID", c["CompanyVerificationID"]),
        ("EmployeeName", P(1)), ("EnrollNumber", P(2)), ("NRC", P(3)), ("Salary", salary), ("DOE", P(5)), ("PayslipPeriod", P(6)),
        ("zalmenix_id", r.L("MFIID")), ("qrcode_data", r.S("QRCodeData")))));
});

Post("mobileapi/NonPayrollSoftwareVerification", r =>
{
    var c = Company(r.S("CompanyVerificationID"));
    if (c == null || (bool)c["BlackListStatus"] || string.IsNullOrWhiteSpace(r.S("EmployeeName")))
    {
        return J(("message", J(("status", "fail"))));
    }
    return J(("message", J(("status", "success"), ("TransactionNo", "NP" + S.NewId().ToString("D6")), ("CompanyName", c["CompanyName"]),
        ("CompanyVerificationID", c["CompanyVerificationID"]), ("EmployeeName", r.S("EmployeeName")), ("EnrollNumber", r.S("EnrollNumber")),
        ("NRC", r.S("NRC")), ("Salary", r.I("Salary")), ("DOE", r.S("DOE")), ("PayslipPeriod", r.S("PayslipPeriod")))));
});

// ================= uploads =================
Post("mobileapi/FileService/MobileUserFileUpload/{kind}/{**rest}", r =>
{
    if (r.File == null)
    {
        return Msg(0, "No file");
    }
    var f = S.SaveFile(r.File, r.R("kind"), r.R("rest"), r.Me.Id);
    return D(1, ("fileid", f.Id.ToString()), ("filenameext", f.Name));
});

Loans.Map(Post, S);

// ================= anything else: 404 and a console line =================
app.MapFallback(async (HttpContext ctx) =>
{
    string body = "";
    try
    {
        body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
    }
    catch (Exception)
    {
    }
    Console.WriteLine($"unknown path: {ctx.Request.Method} {ctx.Request.Path} {(body.Length > 200 ? body.Substring(0, 200) : body)}");
    return Results.Content(J(("status", "fail"), ("message", "Not found")).ToString(Formatting.None), "application/json", null, 404);
});

Console.WriteLine("WaLoan backend stand-in: data from " + Path.Combine(AppContext.BaseDirectory, "data.json") + ", uploads in " + S.UploadDir);
app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(S.UploadDir, true));
app.Run();
