// Stands in for the WaLoan backend: loan groups, loan applications, the pending list, repayments, and the institution's side (admin/).
using Newtonsoft.Json.Linq;
using static WaLoanServer.Api;

namespace WaLoanServer
{
    public static class Loans
    {
        public static void Map(Action<string, Func<Req, JToken>> Post, Store S)
        {
            // ================= groups (mobileapi/CustomerGroup) =================
            const string G = "mobileapi/CustomerGroup/";

            JObject GroupOut(Group g) => J(("customer_groupid", g.Id), ("customer_group_name", g.Name), ("groupid", g.Code),
                ("passcode", g.Passcode), ("create_date", g.Created), ("last_modified_date", g.Modified), ("isactive", g.Active),
                ("mfiid", g.MfiId), ("mfiname", S.Institution(g.MfiId)?["company_name"]), ("islocked", g.Locked));

            List<Loan> GroupLoans(Group g) => S.Loans.Where(l => l.GroupId == g.Id && l.Status != 7 && l.Status != 2).ToList();

            JObject MemberOut(Group g, Member m)
            {
                var c = S.ById(m.CustomerId);
                var plan = S.Plan(g.PlanId);
                var loans = GroupLoans(g);
                int.TryParse(g.Passcode, out var pass);
                // data URIs: the app splits them on ';' then ',' to decode the photo
                string photo = g.PhotoFile != 0 ? "data:image/jpeg;base64," + Convert.ToBase64String(File.ReadAllBytes(S.Files[g.PhotoFile].Path)) : "";
                string memberPhoto = c.PhotoFile != 0 ? "data:image/jpeg;base64," + Convert.ToBase64String(File.ReadAllBytes(S.Files[c.PhotoFile].Path)) : "";
                return J(("group_memberid", m.Id), ("customer_groupid", g.Id), ("customerid", m.CustomerId), ("type", m.Leader),
                    ("status", 1), ("reason", ""), ("create_date", m.Joined), ("last_modified_date", g.Modified), ("isactive", g.Active),
                    ("no_of_member", g.Members.Count), ("no_of_loan", loans.Count),
                    ("no_of_pending", g.Members.Count(x => loans.All(l => l.CustomerId != x.CustomerId))),
                    ("customer_group_name", g.Name), ("passcode", pass), ("groupid", g.Code), ("mfiid", g.MfiId),
                    ("mfiname", S.Institution(g.MfiId)?["company_name"]), ("no_of_zalmenix_loan", loans.Count),
                    ("leader_loan_approve_status", g.LeaderApprove), ("islocked", g.Locked), ("member_name", c.Name),
                    ("member_phoneno", c.Phone), ("member_nrc", c.Nrc), ("loanplanid", g.PlanId),
                    ("selected_loan_plan", plan?["loan_name"]?.ToString() ?? ""), ("member_photo", memberPhoto), ("GroupPhoto", photo),
                    ("group_loan_type", g.Type), ("used_member_guarantor_count", m.UsedAsGuarantor), ("isChecked", false),
                    ("isBoxCheck", false), ("period", (int)g.Period));
            }

            Group Find(Req r) => S.Groups.FirstOrDefault(g => g.Active && g.Id == r.L("customer_groupid"));
            Member Mine(Group g, Req r) => g?.Members.FirstOrDefault(m => m.CustomerId == r.Me.Id);
            bool Leads(Group g, Req r) => g != null && g.LeaderId == r.Me.Id;

            Post(G + "GetGroupList", r => D(1, ("list", new JArray(S.Groups.Where(g => g.Active)
                .SelectMany(g => g.Members.Where(m => m.CustomerId == r.Me.Id).Select(m => MemberOut(g, m)))))));

            Post(G + "CreateGroup", r =>
            {
                string name = (r.S("customer_group_name") ?? "").Trim(), pass = (r.S("passcode") ?? "").Trim();
                int type = r.I("gType");
                long mfi = r.L("mfiid");
                if (name == "" || pass.Length < 6 || !pass.All(char.IsDigit) || (type != 1 && type != 3) || S.Institution(mfi) == null)
                {
                    return Msg(0, "Name, a passcode of six digits or more, a group loan type and an institution are required");
                }
                if (S.Groups.Any(g => g.Active && g.MfiId == mfi && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    return Msg(2, "A group with this name already exists");
                }
                var grp = new Group { Id = S.NewId(), Name = name, Passcode = pass, Type = type, MfiId = mfi, LeaderId = r.Me.Id };
                do
                {
                    grp.Code = System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                }
                while (S.Groups.Any(g => g.Code == grp.Code));
                grp.Members.Add(new Member { Id = S.NewId(), CustomerId = r.Me.Id, Leader = true });
                S.Groups.Add(grp);
                return D(1, ("data", GroupOut(grp)));
            });

            Post(G + "SearchGroup", r =>
            {
                var g = S.GroupBy(r.S("groupid"));
                if (g == null)
                {
                    return Msg(0, "No group found");
                }
                // anyone may search: the passcode stays here, JoinGroup checks it
                var found = GroupOut(g);
                found.Remove("passcode");
                return D(1, ("data", found));
            });

            Post(G + "SearchGroupByCustGroupID", r =>
            {
                var g = Find(r);
                return g == null ? Msg(0, "No group found") : D(1, ("list", GroupOut(g)));
            });

            Post(G + "JoinGroup", r =>
            {
                var g = Find(r);
                if (g == null)
                {
                    return Msg(0, "No group found");
                }
                if (Mine(g, r) != null)
                {
                    return Msg(2, "Already a member");
                }
                if (g.Passcode != (r.S("passcode") ?? "").Trim())
                {
                    return Msg(3, "Wrong passcode");
                }
                if (g.Locked)
                {
                    return Msg(4, "The group is locked");
                }
                var max = (int?)S.Plan(g.PlanId)?["max_applicants"];
                if (max != null && g.Members.Count >= max)
                {
                    return Msg(5, "The group is full");
                }
                g.Members.Add(new Member { Id = S.NewId(), CustomerId = r.Me.Id });
                g.Modified = DateTime.Now;
                S.Notify(g.LeaderId, 7, "Group", $"{r.Me.Name} joined your group '{g.Code}' ({g.Name}).");
                return Msg(1, "Joined");
            });

            Post(G + "InviteGroup", r =>
            {
                var g = Find(r);
                if (!Leads(g, r))
                {
                    return J(("data", J(("status", "fail"), ("statuscode", "0"), ("message", "Only the group leader can invite"))));
                }
                var who = S.ByPhone(r.S("invite_phoneno"));
                if (who == null || !who.Registered)
                {
                    return J(("data", J(("status", "fail"), ("statuscode", "3"), ("message", "Not registered"))));
                }
                if (g.Members.Any(m => m.CustomerId == who.Id))
                {
                    return J(("data", J(("status", "fail"), ("statuscode", "2"), ("message", "Already a member"))));
                }
                if (g.Locked)
                {
                    return J(("data", J(("status", "fail"), ("statuscode", "0"), ("message", "The group is locked"))));
                }
                S.Notify(who.Id, 6, "Group invitation",
                    $"{r.Me.Name} invites you to join the group '{g.Code}' ({g.Name}). Passcode: {g.Passcode}");
                Console.WriteLine($"SMS to {who.Phone}: {r.Me.Name} invites you to the WaLoan group {g.Code} ({g.Name}), passcode {g.Passcode}");
                return J(("data", J(("status", "success"), ("statuscode", "1"), ("message", "DeliveredToNetwork"),
                    ("invitedGroupName", g.Name), ("Invitephone", who.Phone), ("customer_groupid", g.Id), ("groupid", g.Code))));
            });

            Post(G + "GetGroupMemberList", r =>
            {
                var g = Find(r);
                return Mine(g, r) == null ? Msg(0, "Not a member") : D(1, ("list", new JArray(g.Members.Select(m => MemberOut(g, m)))));
            });

            // Kicking (leader, code 2 when locked) and leaving (member, code 3 when locked) take a member out.
            JObject Remove(Group g, Member m, bool allowed, string deny, int lockedCode, long notify, string note, string done)
            {
                if (!allowed || m == null || m.Leader)
                {
                    return Msg(0, deny);
                }
                if (g.Locked)
                {
                    return D(lockedCode, ("status", "success"), ("message", "The group is locked"));   // the app reads the code only on "success"
                }
                g.Members.Remove(m);
                g.Modified = DateTime.Now;
                S.Notify(notify, notify == g.LeaderId ? 7 : 5, "Group", note);
                return Msg(1, done);
            }

            Post(G + "KickMember", r =>
            {
                var g = Find(r);
                var m = g?.Members.FirstOrDefault(x => x.Id == r.L("group_memberid"));
                return Remove(g, m, Leads(g, r), "Only the leader can remove another member", 2, m?.CustomerId ?? 0,
                    $"You were removed from the group '{g?.Code}' ({g?.Name}).", "Removed");
            });

            Post(G + "DeleteGroup", r =>
            {
                var g = Find(r);
                if (!Leads(g, r))
                {
                    return Msg(0, "Only the leader can delete the group");
                }
                if (g.Locked)
                {
                    return D(3, ("status", "success"), ("message", "The group is locked"));
                }
                g.Active = false;
                foreach (var m in g.Members.Where(m => !m.Leader))
                {
                    S.Notify(m.CustomerId, 5, "Group", $"The group '{g.Code}' ({g.Name}) was deleted.");
                }
                return Msg(1, "Deleted");
            });

            Post(G + "LeaveGroup", r =>
            {
                var g = Find(r);
                return Remove(g, Mine(g, r), true, "Only a member who is not the leader can leave", 3, g?.LeaderId ?? 0,
                    $"{r.Me.Name} left your group '{g?.Code}' ({g?.Name}).", "Left");
            });

            Post(G + "SaveGroupPhoto/{id}", r =>
            {
                var g = S.Groups.FirstOrDefault(x => x.Active && x.Id == r.RL("id"));
                if (!Leads(g, r) || r.File == null)
                {
                    return Msg(0, "Only the leader can save the group photo");
                }
                if (g.Locked)
                {
                    return Msg(3, "The group is locked");
                }
                g.PhotoFile = S.SaveFile(r.File, "GroupPhoto", r.File.FileName, r.Me.Id).Id;
                return D(1, ("fileid", g.PhotoFile.ToString()));
            });

            Post(G + "SearchGroupLoanPlan", r => J(("data", new JArray(S.Plans
                .Where(p => (long)p["zalmenix_id"] == r.L("mfiid") && (int)p["loan_type"] == r.I("loantype")).Select(S.Option)))));

            Post(G + "SelectedLoanPlan", r =>
            {
                var p = S.Plan(r.L("optionid"));
                return p == null ? Msg(0, "Loan plan not found") : D(1, ("list", new JArray(S.Option(p))));
            });

            Post(G + "ChooseLoanPlan", r =>
            {
                var g = S.GroupBy(r.S("groupid"));
                var p = S.Plan(r.L("optionid"));
                if (!Leads(g, r) || p == null || (int)p["loan_type"] != g.Type)
                {
                    return Msg(0, "Only the leader can choose a plan of the group's loan type");
                }
                if (g.Locked)
                {
                    return Msg(3, "The group is locked");
                }
                int? min = (int?)p["min_applicants"], max = (int?)p["max_applicants"];
                if ((min != null && g.Members.Count < min) || (max != null && g.Members.Count > max))
                {
                    return Msg(2, $"This plan needs {min} to {max} members");
                }
                decimal maturity = r.M("maturity");
                g.PlanId = (long)p["optionid"];
                g.MfiId = (long)p["zalmenix_id"];
                g.Period = Store.Periods(p).Contains((int)maturity) ? maturity : Store.Periods(p)[0];
                g.Modified = DateTime.Now;
                foreach (var m in g.Members.Where(m => !m.Leader))
                {
                    S.Notify(m.CustomerId, 8, "Group", $"Your leader chose {p["loan_name"]} for the group '{g.Code}'. You can apply now.");
                }
                return Msg(1, "Chosen");
            });

            Post(G + "GetGroupMemberChosenLoan", r =>
            {
                var g = Find(r);
                if (Mine(g, r) == null)
                {
                    return Msg(0, "Not a member");
                }
                if (g.PlanId == 0)
                {
                    return D(4, ("status", "success"), ("message", "Wait for the leader to choose a plan"));
                }
                if (GroupLoans(g).Any(l => l.CustomerId == r.Me.Id))
                {
                    return D(3, ("status", "success"), ("message", "Already applied"));
                }
                return D(1, ("message", "You can apply"));
            });

            Post(G + "SetLeaderLoanApprove", r =>
            {
                var g = Find(r);
                if (!Leads(g, r))
                {
                    return Msg(0, "Only the leader can approve");
                }
                g.LeaderApprove = g.Locked = true;
                return Msg(1, "Approved");
            });

            // ================= loan applications =================
            const string LA = "mobileapi/LoanApplication/";

            Loan Mostrecent(long customer, long mfi, Func<Loan, bool> f) =>
                S.Loans.Where(l => l.CustomerId == customer && l.MfiId == mfi && f(l)).OrderByDescending(l => l.Id).FirstOrDefault();

            // Days still to wait after a rejection, 0 when none.
            int Waiting(long customer, long mfi)
            {
                var rejected = Mostrecent(customer, mfi, l => l.Status == 2);
                int period = (int?)S.Institution(mfi)?["rejectedperiod"] ?? 0;
                return rejected == null ? 0 : Math.Max(0, (int)Math.Ceiling((rejected.Modified.AddDays(period) - DateTime.Now).TotalDays));
            }

            Post(LA + "FindCurrentLoan", r =>
            {
                long mfi = r.L("zalmenix_id");
                var name = (string)S.Institution(mfi)?["company_name"] ?? "";
                JObject Answer(int code, string msg, int wait = 0) => J(("data", J(("status", "success"), ("data", code == 1),
                    ("statusCode", code), ("zalmenix_name", name), ("remainDate", wait), ("RejectedDays",
                    (int?)S.Institution(mfi)?["rejectedperiod"] ?? 0), ("message", msg))));
                if (Mostrecent(r.Me.Id, mfi, Store.Current) != null)
                {
                    return Answer(2, "You already have a loan with " + name);
                }
                int wait = Waiting(r.Me.Id, mfi);
                return wait > 0 ? Answer(3, "Your last application was rejected", wait) : Answer(1, "You can apply");
            });

            Post(LA + "SaveCustomerApplyLoanForDynamic", r =>
            {
                var all = r.B["FinalObject"] as JObject ?? new JObject();
                var info = all["LoanInfo"] as JObject ?? new JObject();
                var p = S.Plan((long?)Num(info["optionId"]) ?? 0);
                JObject Fail(int code, string msg) => D(code, ("message", msg));
                if (p == null)
                {
                    return Fail(7, "Loan plan not found");
                }
                long mfi = (long)p["zalmenix_id"];
                int type = (int)p["loan_type"];
                decimal amount = Num(info["ApplyAmount"]) ?? 0, min = (decimal)p["min_amount"], max = (decimal)p["max_amount"];
                if (amount <= 0 || (min > 0 && amount < min) || (max > 0 && amount > max))
                {
                    return Fail(7, $"The amount must be between {Money(min)} and {Money(max)} Kyats.");
                }
                var adv = all["LoanAdvanceInfo"] as JObject;
                decimal advMax = Num(adv?["maxLoanAmount"]) ?? 0;
                if (type == 7 && advMax > 0 && amount > advMax)
                {
                    return Fail(7, $"The amount must not be more than {Money(advMax)} Kyats.");
                }
                // The company by its verification id (-1 when typed by hand); a scanned payslip names it in QRresult, before "|".
                var qr = all["EmployeeInfo"]?["QRresult"]?.ToString();
                var verification = string.IsNullOrEmpty(qr) ? all["EmployeeInfo"]?["CompanyVerificationID"]?.ToString() : qr.Split('|')[0];
                if (!string.IsNullOrEmpty(verification) && verification != "-1" && !S.Data["companies"].Any(c =>
                    (string)c["CompanyVerificationID"] == verification && !(bool)c["BlackListStatus"] && c["mfis"].Values<long>().Contains(mfi)))
                {
                    return Fail(3, "The payslip QR code is not valid for this institution");
                }
                if (Mostrecent(r.Me.Id, mfi, Store.Current) != null)
                {
                    return Fail(4, "Already applied");
                }
                int wait = Waiting(r.Me.Id, mfi);
                if (wait > 0)
                {
                    var rejected = D(5, ("message", "Rejected"), ("remainDate", wait));
                    rejected["remainDate"] = wait;
                    return rejected;
                }
                Group grp = null;
                if (type == 1 || type == 3)
                {
                    grp = S.GroupBy(info["GroupID"]?.ToString());
                    if (grp == null || grp.Members.All(m => m.CustomerId != r.Me.Id) || grp.PlanId != (long)p["optionid"])
                    {
                        return Fail(7, "Apply through your group, with the plan your leader chose.");
                    }
                }
                // GuarantorMemberPage sends the chosen members' customer ids: "5,7,".
                var guarantors = new List<Member>();
                foreach (var id in ((string)all["GuarantorMember"]?["GuarantorMemberID"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    var m = grp?.Members.FirstOrDefault(x => x.CustomerId.ToString() == id.Trim());
                    if (m == null || m.CustomerId == r.Me.Id)
                    {
                        return Fail(7, "Guarantors must be other members of your group.");
                    }
                    if (m.UsedAsGuarantor >= ((int?)p["allow_used_member_guarantor_count"] ?? 1))
                    {
                        return Fail(6, "Guarantor has a current loan");
                    }
                    guarantors.Add(m);
                }
                var missing = all.Descendants().OfType<JProperty>().FirstOrDefault(x => x.Name.EndsWith("FileID")
                    && x.Value.Type == JTokenType.String && !(long.TryParse((string)x.Value, out var f) && S.Files.ContainsKey(f)));
                if (missing != null)
                {
                    return Fail(0, "Uploaded file not found: " + missing.Name);
                }
                var user = all["UserInfo"] as JObject;
                int period = (int)(Num(user?["Period"]) ?? Num(adv?["Period"]) ?? (grp != null && grp.Period > 0 ? grp.Period : Store.Periods(p)[0]));
                var loan = new Loan
                {
                    Id = S.NewId(), CustomerId = r.Me.Id, OptionId = (long)p["optionid"], MfiId = mfi, GroupId = grp?.Id ?? 0,
                    LoanType = type, Amount = amount, Period = period, Final = all, Reason = info["LoanReason"]?.ToString()
                };
                loan.LoanNo = "ZL" + loan.Id.ToString("D6");
                loan.TransactionNo = "TR" + DateTime.Now.ToString("yyyyMMdd") + loan.Id.ToString("D6");
                S.Loans.Add(loan);
                guarantors.ForEach(m => m.UsedAsGuarantor++);
                if (grp != null)
                {
                    grp.Locked = true;
                }
                S.KeepInfo(r.Me, user);
                if (all["EmployeeInfo"] is JObject)
                {
                    r.Me.Info["EmployeeInfo"] = "1";
                }
                S.Notify(r.Me.Id, 1, "Loan application", $"Your application {loan.TransactionNo} for {p["loan_name"]} ({Money(amount)} Kyats) was received.", loan);
                Console.WriteLine($"loan {loan.LoanNo} applied by customer {r.Me.Id}: plan {loan.OptionId}, {amount} Kyats, {period} months");
                return D(1, ("message", "Applied"), ("ZALMENIXLoanID", loan.LoanNo), ("TransactionNo", loan.TransactionNo), ("customer_loanid", loan.Id));
            });

            Loan MyLoan(Req r, string noKey, string idKey)
            {
                var no = r.S(noKey);
                long id = r.L(idKey);
                return S.Loans.FirstOrDefault(l => l.CustomerId == r.Me.Id && ((no != null && l.LoanNo == no) || (id != 0 && l.Id == id)));
            }

            JObject PendingOut(Loan l)
            {
                var p = S.Plan(l.OptionId);
                var c = S.ById(l.CustomerId);
                var g = S.Groups.FirstOrDefault(x => x.Id == l.GroupId);
                var status = Store.StatusNames[l.Status];
                return J(("status", l.Status), ("optionid", l.OptionId), ("transaction_date", l.Applied), ("modifieddate", l.Modified),
                    ("request_loan_amount", l.Amount), ("instalment_unit", "Monthly"), ("loan_type", l.LoanType), ("loan_name", p["loan_name"]),
                    ("period", l.Period.ToString()), ("frequency", p["frequency"]), ("customerid", l.CustomerId), ("customer_loanid", l.Id),
                    ("customer_groupid", l.GroupId), ("personal_info_check_status_by_zalmenix", l.Status == 0 ? 0 : 1),
                    ("income_info_check_status_by_zalmenix", l.Status == 0 ? 0 : 1), ("guarantor_info_check_status_by_zalmenix", l.Status == 0 ? 0 : 1),
                    ("CustomerName", c.Name), ("CustomerNRC", c.Nrc), ("TransactionNo", l.TransactionNo), ("CustomerIsActive", 1),
                    ("CustomerAccessStatus", 1), ("FailCount", 0), ("Message", l.Requests.Count > 0 ? (string)l.Requests.Last()["notificationmessage"] : ""),
                    ("Title", status), ("Companyname", S.Institution(l.MfiId)["company_name"]), ("MFIID", l.MfiId.ToString()),
                    ("Amount", Money(l.Approved > 0 ? l.Approved : l.Amount)), ("AppliedDate", l.Applied.ToString("dd-MMM-yyyy")),
                    ("AppliedAmount", Money(l.Amount)), ("LoanPeriod", l.Period.ToString()), ("LoanType", l.LoanType.ToString()),
                    ("LoanName", p["loan_name"]), ("Status", status), ("StatusGPLoan", status), ("LastModifiedDate", l.Modified.ToString("dd-MMM-yyyy")),
                    ("ZALMENIXLoanID", l.LoanNo), ("MemberType", g != null && g.LeaderId == l.CustomerId ? 1 : 0),
                    ("ZALMENIXGroupLoanTransactionNo", g != null ? "GL" + g.Id.ToString("D6") : ""), ("GroupID", g?.Code ?? ""),
                    ("GroupName", g?.Name ?? ""), ("approve_loan_amount", l.Approved), ("GroupLoanStatus", l.Status), ("MemberApproveStatus", l.Status));
            }

            // Status 1 is the repayment list's question: the loans that have a schedule (approved, completed, default).
            Post("mobileapi/PendingList/LoanPendingList", r => D(1, ("list", Page(S.Loans
                .Where(l => l.CustomerId == r.Me.Id && (r.I("Status") != 1 || l.Status == 1 || l.Status == 8 || l.Status == 9))
                .OrderByDescending(l => l.Id).Select(PendingOut), r))));

            Post("mobileapi/PendingList/LoanPendingListByZALMENIXLoanID", r =>
            {
                var l = MyLoan(r, "ZALMENIXLoanID", "customer_loanid");
                return l == null ? Msg(0, "Not found") : D(1, ("list", PendingOut(l)));
            });

            Post(LA + "CancelLoanApply", r =>
            {
                var l = MyLoan(r, "ZALMENIXLoanID", "custLoanID");
                if (l == null)
                {
                    return Msg(0, "Not found");
                }
                if (l.Status == 1 || l.Status == 2 || l.Status == 7 || l.Status == 8 || l.Status == 9)
                {
                    return Msg(2, "This loan can no longer be cancelled");
                }
                l.Status = 7;
                l.Modified = DateTime.Now;
                S.Notify(l.CustomerId, 3, "Loan application", $"Your application {l.TransactionNo} was cancelled.", l);
                return Msg(1, "Cancelled");
            });

            Post("mobileapi/PendingList/GetAdditionalList", r => Top(1, new JArray(S.Data["additional_fields"].Children<JObject>()
                .Select(f => { var o = (JObject)f.DeepClone(); o["IsActive"] = true; return o; }))));

            Post("mobileapi/PendingList/GetAdditionalInformationList", r =>
            {
                var l = MyLoan(r, "ZALMENIXLoanID", "customer_loanid")
                    ?? S.Loans.FirstOrDefault(x => x.CustomerId == r.Me.Id && x.TransactionNo == r.S("TransactionNo"));
                return l == null ? Top(0, new JArray()) : Top(1, new JArray(l.Requests));
            });

            Post("mobileapi/PendingList/SaveAdditionalDocumentRequestInformation", r =>
            {
                var l = MyLoan(r, "ZALMENIXLoanID", "customer_loanid");
                var items = (r.B.GetValue("AdditionalDatas") as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
                if (l == null || items.Count == 0)
                {
                    return Msg(0, "Nothing to save");
                }
                foreach (var item in items)
                {
                    var fid = item["fileid"]?.ToString();   // "0": an item without a photo
                    if (!string.IsNullOrEmpty(fid) && fid != "0" && !(long.TryParse(fid, out var f) && S.Files.ContainsKey(f)))
                    {
                        return Msg(0, "Uploaded file not found");
                    }
                }
                l.Answers.AddRange(items);
                foreach (var q in l.Requests)
                {
                    q["status"] = 1;
                    q["modifieddate"] = DateTime.Now;
                }
                l.Modified = DateTime.Now;
                Console.WriteLine($"loan {l.LoanNo}: {items.Count} additional document(s) received");
                return Msg(1, "Saved");
            });

            // ================= repayment =================
            JObject RowOut(Loan l, Instalment i) => J(("LoanID", l.Id), ("RepaymentDueDate", i.Due.ToString("dd-MMM-yyyy")),
                ("InstallmentMonth", i.No.ToString()), ("PrincipalAmount", Money(i.Principal)), ("InterestAmount", Money(i.Interest)),
                ("InstallmentAmount", Money(i.Principal + i.Interest)), ("PenaltyAmount", Money(i.Penalty)), ("TotalRepaymentAmount", Money(i.Total)),
                ("RepaymentStatus", i.Status), ("PaidRejected", false), ("PaidDate", i.PaidDate), ("PaidAmount", Money(i.PaidAmount)),
                ("PaidChannel", i.PaidChannel), ("PaidChannelCode", i.PaidChannelCode), ("PaidTransactionID", i.PaidTransactionID),
                ("CreatedDate", i.Created), ("ModifiedDate", i.Modified));

            Post(LA + "GetRepaymentListFromDataSource", r =>
            {
                var l = MyLoan(r, "ZALMENIXLoanID", "CustLoanID");
                if (l == null)
                {
                    return Msg(0, "Not found");
                }
                decimal total = l.Schedule.Sum(i => i.Total), paid = l.Schedule.Sum(i => i.PaidAmount);
                return D(1, ("TotalAmount", Money(total)), ("TotalPaidAmount", Money(paid)), ("TotalOweAmount", Money(Math.Max(0, total - paid))),
                    ("RepaymentFinish", l.Schedule.Count > 0 && l.Schedule.All(i => i.Status == 2)), ("LoanType", l.LoanType),
                    ("dataList", new JArray(l.Schedule.Select(i => RowOut(l, i)))));
            });

            Post(LA + "SaveRepayment", r =>
            {
                var l = MyLoan(r, "ZALMENIXLoanID", "CustLoanID");
                if (l == null || l.Status != 1)
                {
                    return Msg(0, "No approved loan");
                }
                var row = l.Schedule.FirstOrDefault(i => i.No.ToString() == (r.S("InstallmentMonth") ?? "").Trim())
                    ?? l.Schedule.FirstOrDefault(i => i.Status == 0 || i.Status == 3);
                decimal amount = r.M("PaidAmount");
                if (row == null || row.Status == 2)
                {
                    return Msg(2, "This instalment is already paid");
                }
                if (amount <= 0 || r.I("PaidChannel") < 1 || r.I("PaidChannel") > 4)
                {
                    return Msg(0, "Amount and channel are required");
                }
                var fid = r.S("PaidReceiptPhotoFileID");
                row.PaidAmount += amount;
                row.Status = row.PaidAmount >= row.Total ? 2 : 1;
                row.PaidDate = r.S("PaidDate") ?? DateTime.Now.ToString("dd-MMM-yyyy");
                row.PaidChannel = r.I("PaidChannel");
                row.PaidChannelCode = r.S("PaidChannelCode") ?? "";
                row.PaidTransactionID = r.S("PaidTransactionID") ?? "";
                row.ReceiptFile = long.TryParse(fid, out var f) && S.Files.ContainsKey(f) ? f : 0;
                row.Modified = l.Modified = DateTime.Now;
                S.Notify(l.CustomerId, 9, "Repayment", $"Your payment of {Money(amount)} Kyats for instalment {row.No} of {l.TransactionNo} was received.", l);
                if (l.Schedule.All(i => i.Status == 2))
                {
                    l.Status = 8;
                    S.Notify(l.CustomerId, 10, "Repayment", $"Your loan {l.TransactionNo} is fully repaid.", l);
                }
                return Msg(1, "Saved");
            });

            // ================= the institution's side: decide, ask for documents (used by tests and by hand) =================
            Post("admin/SetLoanStatus", r =>
            {
                var l = S.Loans.FirstOrDefault(x => x.LoanNo == r.S("ZALMENIXLoanID") || x.Id == r.L("customer_loanid"));
                int status = r.I("status");
                if (l == null || status < 0 || status >= Store.StatusNames.Length || Store.StatusNames[status] == "")
                {
                    return Msg(0, "Loan or status not found");
                }
                l.Status = status;
                l.Modified = DateTime.Now;
                if (status == 1 && l.Schedule.Count == 0)
                {
                    l.Approved = r.M("approve_loan_amount") > 0 ? r.M("approve_loan_amount") : l.Amount;
                    var start = DateTime.Today;
                    l.Schedule = S.Schedule(S.Plan(l.OptionId), l.Approved, l.Period).Select(x => new Instalment
                    {
                        No = x.no, Principal = x.principal, Interest = x.interest,
                        Due = start.AddMonths(x.no * Math.Max(1, (int)S.Plan(l.OptionId)["frequency"]))
                    }).ToList();
                }
                if (status == 3 || status == 9)
                {
                    l.Schedule.Where(i => i.Status == 0 && i.Due < DateTime.Today).ToList().ForEach(i => i.Status = 3);
                }
                S.Notify(l.CustomerId, 2, "Loan application", r.S("message") ?? $"Your application {l.TransactionNo} is {Store.StatusNames[status]}.", l, status);
                return Msg(1, Store.StatusNames[status]);
            });

            Post("admin/RequestDocument", r =>
            {
                var l = S.Loans.FirstOrDefault(x => x.LoanNo == r.S("ZALMENIXLoanID") || x.Id == r.L("customer_loanid"));
                if (l == null)
                {
                    return Msg(0, "Loan not found");
                }
                var id = S.NewId();
                l.Requests.Add(J(("customer_notificationid", id), ("customerid", l.CustomerId), ("createddate", DateTime.Now),
                    ("modifieddate", DateTime.Now), ("customer_loanid", l.Id), ("TransactionNo", l.TransactionNo),
                    ("notificationtitle", r.S("title") ?? "Document request"), ("notificationmessage", r.S("message") ?? ""),
                    ("notificationtype", 4), ("notificationvalue", r.I("fieldtype")), ("status", 0), ("BackgroundColor", "White"),
                    ("ZALMENIXLoanID", l.LoanNo), ("MFIID", l.MfiId.ToString()), ("No", l.Requests.Count + 1)));
                S.Notify(l.CustomerId, 4, r.S("title") ?? "Document request", r.S("message") ?? "Please send more documents.", l);
                return Msg(1, "Requested");
            });
        }

        static decimal? Num(JToken t) =>
            t == null || t.Type == JTokenType.Null ? null
            : decimal.TryParse(t.ToString().Replace(",", ""), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : null;
    }
}
