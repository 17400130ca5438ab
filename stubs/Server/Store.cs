// Stands in for the WaLoan backend: its fixed data (data.json) and its state, kept in memory for the life of the process.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WaLoanServer
{
    public class Customer
    {
        public long Id;
        public string Phone, Nrc, Name, PwHash, Imei, NotiToken;
        public long PhotoFile;
        public DateTime Created = DateTime.Now;
        public DateTime PasswordOkUntil, ResetOkUntil;
        public JObject Info = new JObject();
        public bool Registered => PwHash != null && Name != null;
    }

    public class Otp
    {
        public string Code, Purpose, Phone;
        public DateTime Expires;
        public bool Used;
        public int Tries;
    }

    public class FileRec
    {
        public long Id, Owner;
        public string Kind, Name, Path;
    }

    public class Member
    {
        public long Id, CustomerId;
        public bool Leader;
        public DateTime Joined = DateTime.Now;
        public int UsedAsGuarantor;
    }

    public class Group
    {
        public long Id, MfiId, LeaderId, PlanId, PhotoFile;
        public string Code, Name, Passcode;
        public int Type;
        public decimal Period;
        public bool Locked, LeaderApprove, Active = true;
        public DateTime Created = DateTime.Now, Modified = DateTime.Now;
        public List<Member> Members = new List<Member>();
    }

    public class Instalment
    {
        public int No, Status, PaidChannel;
        public DateTime Due, Created = DateTime.Now, Modified = DateTime.Now;
        public decimal Principal, Interest, Penalty, PaidAmount;
        public string PaidDate = "", PaidChannelCode = "", PaidTransactionID = "";
        public long ReceiptFile;
        public decimal Total => Principal + Interest + Penalty;
    }

    public class Loan
    {
        public long Id, CustomerId, OptionId, MfiId, GroupId;
        public string LoanNo, TransactionNo, Reason;
        public int LoanType, Status, Period;
        public decimal Amount, Approved;
        public DateTime Applied = DateTime.Now, Modified = DateTime.Now;
        public JObject Final;
        public List<JObject> Requests = new List<JObject>();
        public List<JObject> Answers = new List<JObject>();
        public List<Instalment> Schedule = new List<Instalment>();
    }

    public class Note
    {
        public long Id, CustomerId, LoanId;
        public int Type, Status;
        public int? Value;
        public string Title, Message, TransactionNo;
        public DateTime Created = DateTime.Now;
    }

    public class Store
    {
        public readonly JObject Data;
        public readonly string UploadDir;
        public readonly Dictionary<long, Customer> Customers = new Dictionary<long, Customer>();
        public readonly Dictionary<string, long> Sessions = new Dictionary<string, long>();
        public readonly Dictionary<long, Otp> Otps = new Dictionary<long, Otp>();
        public readonly Dictionary<long, List<DateTime>> OtpSent = new Dictionary<long, List<DateTime>>();
        public readonly Dictionary<long, FileRec> Files = new Dictionary<long, FileRec>();
        public readonly List<Group> Groups = new List<Group>();
        public readonly List<Loan> Loans = new List<Loan>();
        public readonly List<Note> Notes = new List<Note>();
        long nextId = 1;

        public Store(string dataPath)
        {
            Data = JObject.Parse(File.ReadAllText(dataPath));
            UploadDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "waloan-server-" + Environment.ProcessId);
            Directory.CreateDirectory(UploadDir);
        }

        public long NewId() => nextId++;

        // ---- fixed data ----
        public IEnumerable<JObject> Institutions => Data["institutions"].Children<JObject>();
        public IEnumerable<JObject> Plans => Data["plans"].Children<JObject>();
        public JObject Institution(long id) => Institutions.FirstOrDefault(i => (long)i["zalmenix_id"] == id);
        public JObject Plan(long id) => Plans.FirstOrDefault(p => (long)p["optionid"] == id);
        public JObject State(long id) => Data["states"].Children<JObject>().FirstOrDefault(s => (long)s["stateid"] == id);
        public JObject Township(long id) => Data["townships"].Children<JObject>().FirstOrDefault(t => (long)t["townshipid"] == id);

        public static List<int> Periods(JObject plan) =>
            ((string)plan["period"]).Split(',').Select(s => int.Parse(s.Trim())).ToList();

        public JObject Option(JObject p)
        {
            var mfi = Institution((long)p["zalmenix_id"]);
            return new JObject
            {
                ["optionid"] = p["optionid"], ["zalmenix_id"] = p["zalmenix_id"], ["loan_name"] = p["loan_name"],
                ["loan_type"] = p["loan_type"], ["period"] = p["period"], ["instalment_uint"] = "Monthly",
                ["frequency"] = p["frequency"], ["max_amount"] = p["max_amount"], ["min_amount"] = p["min_amount"],
                ["interest_rate"] = p["interest_rate"], ["interest_type"] = p["interest_type"], ["isactive"] = true,
                ["zalmenix_name"] = mfi["company_name"], ["interest_format"] = p["interest_format"],
                ["icon_path"] = Data["logo"], ["min_applicants"] = p["min_applicants"], ["max_applicants"] = p["max_applicants"],
                ["loan_description"] = p["loan_description"]
            };
        }

        public JObject Rule(JObject p)
        {
            var mfi = Institution((long)p["zalmenix_id"]);
            int type = (int)p["loan_type"];
            return new JObject
            {
                ["zalmenix_id"] = p["zalmenix_id"], ["zalmenix_name"] = mfi["company_name"], ["zalmenix_loginname"] = mfi["loginname"],
                ["option_id"] = p["optionid"], ["citizenship_name"] = "Myanmar", ["education_name"] = "Any",
                ["min_age"] = mfi["min_age"], ["max_age"] = mfi["max_age"], ["residency"] = 1,
                ["occupation_salaried"] = type != 2 && type != 3, ["occupation_self"] = type == 2 || type == 3 || type == 4,
                ["salaried_farmer"] = false, ["salaried_other"] = true, ["self_farmer"] = false, ["self_other"] = true,
                ["min_income"] = p["min_income"], ["additional_requirement"] = p["loan_description"],
                ["loan_type"] = type, ["loan_name"] = p["loan_name"],
                ["loan_type_amount_min"] = p["min_amount"], ["loan_type_amount_max"] = p["max_amount"],
                ["loan_type_maturity"] = Periods(p)[0], ["loan_type_interest_rate"] = p["interest_rate"],
                ["loan_type_installment"] = "Monthly",
                ["total_charge_service"] = mfi["service_fees_rate"], ["total_charge_social"] = mfi["social_fees_rate"],
                ["saving"] = mfi["saving_fees_rate"], ["fines"] = mfi["fine_per_month"],
                ["family_guarantor_count"] = p["family_guarantor_count"] ?? 0, ["guarantor_count"] = p["guarantor_count"] ?? 0,
                ["allow_used_member_guarantor_count"] = p["allow_used_member_guarantor_count"] ?? 0,
                ["zalmenix_waloanverifycompanystatus"] = mfi["verifycompany"], ["rejectedperiod"] = mfi["rejectedperiod"]
            };
        }

        public JObject Mfi(JObject m)
        {
            long id = (long)m["zalmenix_id"];
            var plans = Plans.Where(p => (long)p["zalmenix_id"] == id).ToList();
            int Count(params int[] types) => plans.Count(p => types.Contains((int)p["loan_type"]));
            var o = new JObject();
            foreach (var k in new[] { "zalmenix_id", "register_name", "company_name", "loginname", "license", "facebookurl", "phone",
                "email", "address", "aboutus", "saving_description", "service_fees_rate", "social_fees_rate", "saving_fees_rate",
                "fine_per_month", "interest_type", "min_age", "max_age", "business_type", "website_link", "order" })
            {
                o[k] = m[k];
            }
            o["isactive"] = true;
            o["icon_path"] = Data["logo"];
            o["no_of_loan_plan"] = plans.Count;
            o["no_of_loan_plan_0"] = Count(0);
            o["no_of_loan_plan_1"] = Count(1);
            o["no_of_loan_plan_2"] = Count(2);
            o["no_of_loan_plan_3"] = Count(3);
            o["no_of_branch"] = m["branches"].Count();
            o["no_of_zalmenix_group_loan"] = Count(1, 3);
            o["no_of_zalmenix_individual_loan"] = Count(0, 2, 4, 7);
            o["no_of_commingsoon"] = 0;
            return o;
        }

        public JObject Branch(JObject mfi, JObject b)
        {
            var t = Township((long)b["townshipid"]);
            var s = State((long)t["stateid"]);
            return new JObject
            {
                ["loctionid"] = b["loctionid"], ["zalmenix_id"] = mfi["zalmenix_id"], ["areaid"] = b["townshipid"],
                ["townshipid"] = t["townshipid"], ["township_name"] = t["township_name"], ["stateid"] = s["stateid"],
                ["state_name"] = s["state_name"], ["zalmenix_name"] = mfi["company_name"], ["branch_phone"] = b["branch_phone"],
                ["branch_name"] = b["branch_name"], ["location_name"] = b["location_name"], ["latitude"] = b["latitude"],
                ["longitude"] = b["longitude"], ["isactive"] = true
            };
        }

        public JObject TownshipOut(JObject t) => new JObject
        {
            ["townshipid"] = t["townshipid"], ["township_name"] = t["township_name"], ["stateid"] = t["stateid"],
            ["state_name"] = State((long)t["stateid"])["state_name"]
        };

        // Plans that fit a search: amount within the plan's range (0 = no bound), income at least the plan's minimum,
        // period one of the plan's periods, and the loan type asked for. 0 for income or period means "any".
        public IEnumerable<JObject> Search(decimal amount, decimal income, int period, int type) =>
            Plans.Where(p => (int)p["loan_type"] == type
                && (amount <= 0 || (((decimal)p["min_amount"] == 0 || amount >= (decimal)p["min_amount"])
                    && ((decimal)p["max_amount"] == 0 || amount <= (decimal)p["max_amount"])))
                && (income <= 0 || income >= (decimal)p["min_income"])
                && (period <= 0 || Periods(p).Contains(period)));

        // Repayment schedule: flat ("straight") interest on the whole amount each instalment, or declining interest on
        // what is still owed, equal principal parts. Rate per month (P.M) or per year (P.A).
        public List<(int no, decimal principal, decimal interest)> Schedule(JObject p, decimal amount, int months)
        {
            int freq = Math.Max(1, (int)p["frequency"]);
            int n = Math.Max(1, months / freq);
            decimal rate = (decimal)p["interest_rate"] / 100m;
            decimal perInstalment = ((bool)p["interest_format"] ? rate : rate / 12m) * freq;
            bool flat = (bool)p["interest_type"];
            var rows = new List<(int, decimal, decimal)>();
            decimal owed = amount, part = Math.Round(amount / n, 0);
            for (int i = 1; i <= n; i++)
            {
                decimal principal = i == n ? owed : part;
                decimal interest = Math.Round((flat ? amount : owed) * perInstalment, 0);
                rows.Add((i, principal, interest));
                owed -= principal;
            }
            return rows;
        }

        // ---- customers, sessions, OTPs ----
        public static string Hash(string pw) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("waloan:" + pw)));

        public Customer ByPhone(string phone) =>
            Customers.Values.FirstOrDefault(c => c.Phone == Phone(phone));

        public Customer ById(long id) => Customers.TryGetValue(id, out var c) ? c : null;

        // Phones are kept as the app sends them: 959…; a leading 09 is the same number.
        public static string Phone(string p)
        {
            p = (p ?? "").Trim();
            return p.StartsWith("09") ? "959" + p.Substring(2) : p;
        }

        public string NewToken(Customer c)
        {
            var t = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            Sessions[t] = c.Id;
            return t;
        }

        // Six digits (the app has six boxes), valid five minutes, one use; at most five a customer an hour.
        public bool SendOtp(Customer c, string purpose, string phone)
        {
            if (!OtpSent.TryGetValue(c.Id, out var sent))
            {
                OtpSent[c.Id] = sent = new List<DateTime>();
            }
            sent.RemoveAll(d => d < DateTime.Now.AddHours(-1));
            if (sent.Count >= 5)
            {
                return false;
            }
            sent.Add(DateTime.Now);
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            Otps[c.Id] = new Otp { Code = code, Purpose = purpose, Phone = phone, Expires = DateTime.Now.AddMinutes(5) };
            Console.WriteLine($"SMS to {phone}: your WaLoan code is {code}");
            return true;
        }

        // 1 right, 2 wrong, 3 none (or used, or too many tries), 4 expired.
        public int CheckOtp(long customerId, string code, out Otp otp)
        {
            if (!Otps.TryGetValue(customerId, out otp) || otp.Used)
            {
                return 3;
            }
            if (otp.Expires < DateTime.Now)
            {
                return 4;
            }
            if (otp.Code != (code ?? "").Trim())
            {
                otp.Used = ++otp.Tries >= 5;
                return 2;
            }
            otp.Used = true;
            return 1;
        }

        public FileRec SaveFile(IFormFile f, string kind, string name, long owner)
        {
            var rec = new FileRec { Id = NewId(), Owner = owner, Kind = kind, Name = name ?? f.FileName };
            rec.Path = System.IO.Path.Combine(UploadDir, rec.Id + "-" + kind + System.IO.Path.GetExtension(f.FileName));
            using (var s = File.Create(rec.Path))
            {
                f.CopyTo(s);
            }
            Files[rec.Id] = rec;
            Console.WriteLine($"saved upload {kind} of customer {owner} as {rec.Path}");
            return rec;
        }

        public void Notify(long customerId, int type, string title, string message, Loan loan = null, int? value = null)
        {
            Notes.Add(new Note
            {
                Id = NewId(), CustomerId = customerId, Type = type, Title = title, Message = message, Value = value,
                LoanId = loan?.Id ?? 0, TransactionNo = loan?.TransactionNo ?? ""
            });
        }

        // What the applicant told about himself, shown again in GetCustomerInformation.
        public void KeepInfo(Customer c, JObject info)
        {
            foreach (var k in new[] { "FatherName", "Email", "Address", "DOB", "Gender", "State", "StateID", "TownShip", "TownShipID" })
            {
                if (info?[k] != null && info[k].Type != JTokenType.Null)
                {
                    c.Info[k] = info[k].ToString();
                }
            }
        }

        public Group GroupBy(string idOrCode)
        {
            idOrCode = (idOrCode ?? "").Trim();
            return Groups.FirstOrDefault(g => g.Active && g.Code == idOrCode)
                ?? (long.TryParse(idOrCode, out var id) ? Groups.FirstOrDefault(g => g.Active && g.Id == id) : null);
        }

        // A loan that still runs (pending, approved, in principle, processing) blocks another from the same institution.
        public static bool Current(Loan l) => l.Status == 0 || l.Status == 1 || l.Status == 4 || l.Status == 6;

        public static readonly string[] StatusNames =
            { "Pending", "Approved", "Rejected", "", "Approved In Principle", "", "Processing", "Canceled", "Completed", "Default" };
    }
}
