// Stand-in for the TimeCheck server (TCWcfServices.svc), not the real one: the state it keeps and the rules
// its answers follow. Every answer is computed from the seed, the earlier calls and the request.
// Bodies: Stripped(...) is an array of one object (the app strips the first and last character), Plain(...) is the object itself.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace TCWcfServices;

public class TimeCheckState
{
    const string Pending = "Pending", Forwarded = "Forwarded", Approved = "Approved", Rejected = "Rejected";
    const string SuperAdmin = "SuperAdmin", FirstHalf = "First half", SecondHalf = "Second half", CompOffCategory = "Comp Off";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions In = new() { PropertyNameCaseInsensitive = true };

    readonly Seed seed;
    readonly string outbox;
    readonly DateTime yearStart, yearEnd;
    readonly TimeSpan shiftStart, shiftEnd;
    readonly List<LeaveApp> leaves = new();
    readonly List<OdEntry> ods = new();
    readonly List<CompOff> compOffs = new();
    readonly Dictionary<(int, DateTime), Punch> punches = new();
    readonly object gate = new(); // requests may come in parallel
    int lastId, mailCount;

    public TimeCheckState(string seedJson, string outbox)
    {
        seed = JsonSerializer.Deserialize<Seed>(seedJson, In) ?? throw new InvalidDataException("The seed is empty.");
        this.outbox = outbox;
        // The active year is the calendar year the server starts in; seeded dates are day offsets from that day.
        DateTime start = DateTime.Today;
        yearStart = new DateTime(start.Year, 1, 1);
        yearEnd = new DateTime(start.Year, 12, 31);
        shiftStart = ParseTime(seed.ShiftStart) ?? new TimeSpan(9, 0, 0);
        shiftEnd = ParseTime(seed.ShiftEnd) ?? new TimeSpan(18, 0, 0);
        foreach (var c in seed.CompOffRequisitions)
            if (ByCode(c.Employee) is { } e)
                compOffs.Add(new CompOff { Id = ++lastId, Emp = e, From = start.AddDays(c.DayOffset), To = start.AddDays(c.DayOffset), Applied = start, Days = c.Days, Reason = c.Reason, Status = c.Status });
        foreach (var p in seed.Punches)
            if (ByCode(p.Employee) is { } e)
                foreach (int offset in p.DayOffsets)
                {
                    DateTime d = start.AddDays(offset);
                    if (!IsOff(d) && !IsHoliday(d) && d >= e.DateOfJoining) // so that the pattern fits any start date
                        punches[(e.AutoId, d)] = new Punch { In = ParseTime(p.In), Out = ParseTime(p.Out), InLoc = p.Location, OutLoc = p.Location };
                }
    }

    // The operation's answer, or null for an operation the server does not have.
    public string? Handle(string operation, Query q)
    {
        lock (gate)
            return operation.ToLowerInvariant() switch
            {
                "validateipaddress" => Stripped(new { Prop_ValidateIPAdddress = "Valid" }),
                "userauthneticate" => Login(q),
                "sendemployeepassword" => SendPassword(q),
                "gettotalpresentandleavedays_selectedmonth" => Summary(q),
                "mobileclockinandoutwithloc" => ClockInOut(q),
                "leavedetails" => LeaveList(q),
                "leaveapplicationdetails" => LeaveDetails(q),
                "leaveapplicationdeletion" => DeleteLeave(q),
                "leavequotadetails" => LeaveQuota(q),
                "leavetype" => LeaveTypes(q, false),
                "availableleaves" => LeaveTypes(q, true),
                "numberofdaysapplied" => DaysApplied(q),
                "leaveapplicationadd" => ApplyLeave(q),
                "getindividualemployeeondutydetails" => OdList(q),
                "insertodentry" => ApplyOd(q),
                "gettingparticularodentrydetails" => ById(ods, q["ondutyID"]) is { } od ? Plain(OdItem(od)) : "{}",
                "deleteondutydetails" => DeleteOd(q),
                "getleavesanctioncount" => Counts(leaves, q, true),
                "getodsanctioncount" => Counts(ods, q, false),
                "getcompoffrequisitioncountdetails" => Counts(compOffs, q, true),
                "getapprovaldatas" => ApprovalList(leaves, q, l => LeaveRow(l, l.Type.Name, l.Days)),
                "getodapprovaldetails" => ApprovalList(ods, q, OdRow),
                "getcompoffrequisitiondetails" => ApprovalList(compOffs, q, c => LeaveRow(c, "Comp Off", c.Days)),
                "getbulkleaveapprovaldetails" => BulkLeave(q),
                "savebulkondutyapproval" => BulkOd(q),
                "updateemployeeotstatus" => BulkCompOff(q),
                "getleaveapprovaldetails" => SingleLeave(q),
                "saveodapprovaldetails" => SingleOd(q),
                "getindividualemployeeattendancedetails" => Attendance(q),
                "empdetails" => ByAuto(q["EmpAutoID"]) is { } e ? Stripped(Profile(e)) : "[]",
                "updateuserprofile" => UpdateProfile(q),
                _ => null,
            };
    }

    // ---- Login, password, profile ----

    string Login(Query q)
    {
        var e = ByCode(q["username"]);
        if (e == null || e.Password != q["pass"])
            return Stripped(new { ResponseCode = "0", LicenseExpiryFlag = "" });
        var profile = Profile(e);
        profile["LicenseExpiryFlag"] = "License Failed"; // this replacement has no licence to give, so every login fails the app's licence check
        return Stripped(profile);
    }

    Dictionary<string, object?> Profile(Employee e) => new()
    {
        ["ResponseCode"] = "1",
        ["LevelID"] = e.Level,
        ["EmployeeCodeID"] = e.Code,
        ["EmployeeName"] = e.Name,
        ["UserGroupName"] = e.UserGroup,
        ["EmpAutoID"] = e.AutoId,
        ["GradeLevel"] = e.Grade,
        ["EmpDesignation"] = e.Designation,
        ["DateFormat"] = e.DateFormat,
        ["DateofJoining"] = Mdy(e.DateOfJoining),
        ["yearSettingID"] = seed.YearSettingId,
        ["FY_StartDate"] = yearStart.ToString("dd/MM/yyyy", Inv), // day first: the app swaps the first two fields
        ["FY_EndDate"] = yearEnd.ToString("dd/MM/yyyy", Inv),
        ["photo"] = e.Photo,
        ["HasSpecialRights"] = e.HasSpecialRights ? "True" : "False",
        ["MenuDetails"] = e.UserGroup == SuperAdmin || seed.Employees.Any(x => x.ReportingTo == e.AutoId || x.Sanctioning == e.AutoId) ? "Exists" : "NotExists",
        ["ismobile_ClockInrequired"] = e.ClockInRequired,
        ["FatherName"] = e.FatherName,
        ["MotherName"] = e.MotherName,
        ["EmailId"] = e.Email,
        ["Address"] = e.Address,
        ["bloodGroup"] = e.BloodGroup,
    };

    string SendPassword(Query q)
    {
        var e = ByCode(q["username"]);
        string status = e == null ? "Enter Valid User ID"
            : string.IsNullOrWhiteSpace(e.Email) ? "Email ID is not configured. Contact your administrator"
            : Mail(e, "Your TimeCheck password", $"Dear {e.Name},\r\n\r\nYour TimeCheck user id is {e.Code} and your password is {e.Password}")
                ? "Password has been send to your email id" : "Mail Server is not working. Contact your administrator";
        return Stripped(new { Status = status });
    }

    string UpdateProfile(Query q)
    {
        var e = ByAuto(q["EmpAutoID"]);
        if (e == null) return Plain(new { ResponseCode = "-1" });
        byte[]? photo = null;
        string image = q["image"].Replace(' ', '+');
        if (image.Length > 0)
        {
            try { photo = Convert.FromBase64String(image); }
            catch (FormatException) { return Plain(new { ResponseCode = "-1" }); }
        }
        // The app sends the texts of its labels, which show "-" for an empty field: "-" is stored as empty,
        // so EmpDetails gives "" back (which the app shows as "-") and "-" never becomes an e-mail address.
        string Field(string name, string old) => !q.Has(name) ? old : q[name].Trim() == "-" ? "" : q[name].Trim();
        e.FatherName = Field("fatherName", e.FatherName);
        e.MotherName = Field("motherName", e.MotherName);
        e.Email = Field("officialmail", e.Email);
        e.Address = Field("address", e.Address);
        e.BloodGroup = Field("bloodgrp", e.BloodGroup);
        if (photo != null) e.Photo = photo;
        return Plain(Profile(e));
    }

    // ---- Dashboard, clock, calendar, reports ----

    string ClockInOut(Query q)
    {
        var e = ByCode(q["EmployeeId"]) ?? ByAuto(q["UserId"]);
        string type = q["punchType"].Replace(" ", "").ToLowerInvariant();
        if (e == null || !e.ClockInRequired || (type != "clockin" && type != "clockout"))
            return Plain(new { responseMessage = "0" });
        DateTime day = ParseDate(q["punchDate"]) ?? DateTime.Today;
        TimeSpan time = ParseTime(q["punchTime"]) ?? DateTime.Now.TimeOfDay;
        if (!punches.TryGetValue((e.AutoId, day), out var p)) punches[(e.AutoId, day)] = p = new Punch();
        string lat = q["latitude"].Replace(',', '.'), lng = q["longitude"].Replace(',', '.');
        if (type == "clockin" && p.In == null) // the first in of the day stays
            (p.In, p.InLoc, p.InLat, p.InLong) = (time, q["address"].Trim(), lat, lng);
        else if (type == "clockout") // the last out of the day replaces an earlier one
            (p.Out, p.OutLoc, p.OutLat, p.OutLong) = (time, q["address"].Trim(), lat, lng);
        return Plain(new { responseMessage = "1" });
    }

    string Summary(Query q)
    {
        var e = ByCode(q["empCodeID"]);
        punches.TryGetValue((e?.AutoId ?? 0, DateTime.Today), out var p);
        DateTime sel = ParseDate(q["selectedDate"]) ?? DateTime.Today;
        DateTime? to = ParseDate(q["selectedtodate"]);
        DateTime from = to == null ? new DateTime(sel.Year, sel.Month, 1) : sel;
        var days = e == null ? new List<DayInfo>() : Days(e, from, to ?? from.AddMonths(1).AddDays(-1));
        return Stripped(new
        {
            responseCode = e == null ? 0 : 1,
            totPresentDays = days.Sum(d => d.Present),
            totLeaveDays = days.Sum(d => d.Leave),
            totAbsentDays = days.Sum(d => d.Absent),
            totOffDays = days.Count(d => d.First == "Weekly Off"),
            totHolidayDays = days.Count(d => d.First == "Holiday"),
            totworkingDays = days.Count(d => !IsOff(d.Date) && !IsHoliday(d.Date)),
            ClockInTime = p?.In is { } i ? Hms(i) : "-",
            ClockOutTime = p?.Out is { } o ? Hms(o) : "-",
            ClockInLocName = p?.InLoc ?? "",
            ClockOutLocName = p?.OutLoc ?? "",
            ClockInLatValue = p?.InLat ?? "",
            ClockInLongValue = p?.InLong ?? "",
            ClockOutLatValue = p?.OutLat ?? "",
            ClockOutLongValue = p?.OutLong ?? "",
        });
    }

    string Attendance(Query q)
    {
        var e = ByAuto(q["Empautoid"]) ?? ByCode(q["EmpCodeId"]);
        DateTime? from = ParseDate(q["Leavefrom"]), to = ParseDate(q["Leaveto"]);
        if (e == null || from == null || to == null || from > to) return "[]";
        return Plain(Days(e, from.Value, to.Value).Select(d => new
        {
            ProcessDate = d.Date.ToString("yyyy-MM-dd'T'00:00:00", Inv),
            Date = Mdy(d.Date),
            d.InTime,
            d.OutTime,
            d.HoursWork,
            LATEINMIN = d.Late,
            EARLYOUTMIN = d.Early,
            FirstSession = d.First,
            SecondSession = d.First,
            d.Status,
        }));
    }

    class DayInfo
    {
        public DateTime Date;
        public string First = "", Status = "", InTime = "--:--", OutTime = "--:--", HoursWork = "";
        public int Late, Early;
        public decimal Present, Leave, Absent;
    }

    // One entry per day from..to, from the date of joining and up to today only.
    List<DayInfo> Days(Employee e, DateTime from, DateTime to)
    {
        var list = new List<DayInfo>();
        if (from < e.DateOfJoining) from = e.DateOfJoining;
        if (to > DateTime.Today) to = DateTime.Today;
        for (DateTime d = from; d <= to; d = d.AddDays(1)) list.Add(Day(e, d));
        return list;
    }

    // A day's status: Present when punched, else the leave type when on approved leave (leave covers working
    // days only, as days applied count them), else on duty when on approved on-duty, else Holiday, Weekly Off, Absent.
    DayInfo Day(Employee e, DateTime d)
    {
        var r = new DayInfo { Date = d };
        bool holiday = IsHoliday(d), off = IsOff(d);
        if (punches.TryGetValue((e.AutoId, d), out var p) && (p.In != null || p.Out != null))
        {
            (r.First, r.Status, r.Present) = ("Present", "P", 1);
            Times(r, p.In, p.Out);
            if (p.In > shiftStart) r.Late = (int)(p.In.Value - shiftStart).TotalMinutes;
            if (p.Out < shiftEnd) r.Early = (int)(shiftEnd - p.Out.Value).TotalMinutes;
            return r;
        }
        var leave = holiday || off ? null : leaves.FirstOrDefault(l => l.Emp == e && l.Status == Approved && l.From <= d && d <= l.To);
        if (leave != null)
        {
            decimal part = 1 - (d == leave.From && leave.SessionFrom == SecondHalf ? 0.5m : 0) - (d == leave.To && leave.SessionTo == FirstHalf ? 0.5m : 0);
            (r.First, r.Status, r.Leave, r.Absent) = (leave.Type.Name, leave.Type.Name, Math.Max(part, 0), 1 - Math.Max(part, 0));
            return r;
        }
        var od = ods.FirstOrDefault(o => o.Emp == e && o.Status == Approved && o.From <= d && d <= o.To);
        if (od != null)
        {
            (r.First, r.Status, r.Present) = ("Present (On Duty) ", "OD", 1); // the trailing space is what the calendar compares
            Times(r, od.InTime, od.OutTime);
            return r;
        }
        if (holiday) (r.First, r.Status) = ("Holiday", "H");
        else if (off) (r.First, r.Status) = ("Weekly Off", "W");
        else (r.First, r.Status, r.Absent) = ("Absent", "A", 1);
        return r;
    }

    static void Times(DayInfo r, TimeSpan? i, TimeSpan? o)
    {
        r.InTime = i is { } a ? Hm(a) : "--:--";
        r.OutTime = o is { } b ? Hm(b) : "--:--";
        r.HoursWork = i != null && o > i ? (o.Value - i.Value).ToString(@"hh\:mm", Inv) : "--:--";
    }

    // ---- Leave ----

    string LeaveList(Query q)
    {
        var e = ByAuto(q["Empautoid"]) ?? ByCode(q["EmpCodeId"]);
        var (from, to) = Filter(q["Leavefrom"], q["Leaveto"]);
        return Plain(leaves.Where(l => l.Emp == e && l.To >= from && l.From <= to).OrderByDescending(l => l.Id).Select(LeaveItem));
    }

    string LeaveDetails(Query q) => ById(leaves, q["LeaveApplicationID"]) is { } l ? Stripped(LeaveItem(l)) : "[{}]";

    object LeaveItem(LeaveApp l) => new
    {
        LeaveAppID = l.Id.ToString(Inv),
        LeaveType = $"{l.Type.Name} / {l.Type.Category}",
        Duration = $"{Mdy(l.From)} - {Mdy(l.To)}",
        NumberofDays = l.Days.ToString("0.0", Inv),
        l.Status,
        LeaveFromDate = Mdy(l.From),
        LeaveToDate = Mdy(l.To),
        LeaveSessionFrom = l.SessionFrom,
        LeaveSessionTo = l.SessionTo,
        l.Reason,
        EmployeeCodeID = l.Emp.Code,
        Employeename = l.Emp.Name,
        ReportTo_EmpAutoID = l.Emp.ReportingTo,
        ReportTo_Name = l.RepName,
        ReportTo_Comments = l.RepComments,
        ReportTo_SubmitDate = l.RepDate,
        Sanctioning_EmpAutoID = l.Emp.Sanctioning,
        Sanctioning_name = l.SancName,
        Sanctioning_Comments = l.SancComments,
        Sanctioning_ApprovedDate = l.SancDate,
    };

    string DeleteLeave(Query q)
    {
        var e = ByAuto(q["empAutoID"]);
        var l = ById(leaves, q["leaveAppID"]);
        if (l == null || l.Emp != e) return Plain(new { DeletionStatus = "0" });
        if (l.Status != Pending) return Plain(new { DeletionStatus = "-1" });
        leaves.Remove(l);
        Mail(Emp(l.Emp.ReportingTo), $"Leave application {l.Id} withdrawn", $"{l.Emp.Name} ({l.Emp.Code}) has deleted the {l.Type.Name} leave application for {Mdy(l.From)} - {Mdy(l.To)}.");
        return Plain(new { DeletionStatus = "1" });
    }

    string LeaveQuota(Query q)
    {
        var e = ByAuto(q["EmployeeID"]);
        object[] Rows(params string[] categories) => e == null ? Array.Empty<object>() : seed.LeaveTypes
            .Where(t => categories.Contains(t.Category)).Select(t => (object)new { LeaveType = t.Name, NumberOfDays = Available(e, t).ToString("0.##", Inv) }).ToArray();
        var (leave, lop, other) = (Rows("Leave"), Rows("LOP"), Rows("Restricted Holiday", CompOffCategory));
        return Plain(new { leaveTable = leave, LOPTable = lop, OtherTable = other, LeaveListHeight = 40 * leave.Length, LOPListHeight = 40 * lop.Length, OthersListHeight = 40 * other.Length });
    }

    // LeaveType: the types of a category with what is left of each; AvailableLeaves: the one type asked for.
    string LeaveTypes(Query q, bool one)
    {
        var e = ByAuto(q["EmployeeID"]);
        string category = q["LeaveType"].Trim();
        if (!one && category.Length == 0) return "[]"; // no category picked (the app clears its picker): no types, no refusal
        var types = one ? (FindType(category, q["LeaveTypeId"]) is { } t ? new List<LeaveTypeDef> { t } : new())
            : seed.LeaveTypes.Where(t => Is(t.Category, category)).ToList();
        if (e == null || types.Count == 0)
            return Plain(new[] { new { LeaveTypeId = 0, LeaveTypeName = "", isValid = "Fail", NoofDaysLeave = 0m, payrollConfig = 0 } });
        // "R" (not eligible yet) for a period before the date of joining.
        bool eligible = (ParseDate(q["Leavefrom"]) ?? DateTime.Today) >= e.DateOfJoining;
        return Plain(types.Select(t => new { LeaveTypeId = t.Id, LeaveTypeName = t.Name, isValid = eligible || !one ? "Success" : "R", NoofDaysLeave = Num(Available(e, t)), payrollConfig = 0 }));
    }

    // The type's yearly quota (a Comp Off type's plus the approved comp-off requisitions) less the Pending,
    // Forwarded and Approved days of that type in the active year.
    decimal Available(Employee e, LeaveTypeDef t)
    {
        decimal quota = t.Quota + (t.Category == CompOffCategory ? compOffs.Where(c => c.Emp == e && c.Status == Approved).Sum(c => c.Days) : 0);
        return quota - leaves.Where(l => l.Emp == e && l.Type == t && l.Status != Rejected && InYear(l.From)).Sum(l => l.Days);
    }

    // A type by category and id; the app sends 0 or "Others" as the id of the one Comp Off type.
    LeaveTypeDef? FindType(string category, string id)
    {
        var inCategory = seed.LeaveTypes.Where(t => category.Length == 0 || Is(t.Category, category)).ToList();
        return inCategory.FirstOrDefault(t => t.Id.ToString(Inv) == id.Trim())
            ?? (Is(category, CompOffCategory) ? inCategory.FirstOrDefault() : null);
    }

    string DaysApplied(Query q)
    {
        var e = ByAuto(q["EmployeeAutoID"]) ?? ByCode(q["EmployeeCodeId"]);
        DateTime? from = ParseDate(q["FromDate"]), to = ParseDate(q["ToDate"]);
        var r = new Dictionary<string, object>
        {
            ["difference"] = 0m, ["ResponseNo"] = 0, ["Respon_DateOfjoining"] = "", ["Respon_Applicable"] = "",
            ["Respon_leaveFallOnCur_year"] = "", ["Respon_ShiftAlloc"] = "", ["Respon_NoLeavePolicyDates"] = "",
            ["Respon_ExceedSuccessiveDays"] = "", ["Respon_offFrmDate"] = "", ["Respon_offToDate"] = "",
            ["Respon_Holiday"] = "", ["Off_Holiday"] = "", ["Off_HolidayCount"] = 0,
        };
        if (from == null || to == null || from > to) return Stripped(r);
        DateTime joined = e?.DateOfJoining ?? ParseDate(q["dateOfJoining"]) ?? DateTime.MinValue;
        if (from < joined) r["Respon_DateOfjoining"] = "NA";
        if (!InYear(from.Value) || !InYear(to.Value)) r["Respon_leaveFallOnCur_year"] = "NA";
        if (IsOff(from.Value)) r["Respon_offFrmDate"] = "WeeklyOffFromDate";
        if (IsOff(to.Value)) r["Respon_offToDate"] = "WeeklyOffToDate";
        if (IsHoliday(from.Value) || IsHoliday(to.Value)) r["Respon_Holiday"] = "Holiday";
        r["difference"] = Num(CountDays(from.Value, to.Value, Session(q["Fromsession"], FirstHalf), Session(q["Tosession"], SecondHalf), out int skipped));
        if (skipped > 0) (r["ResponseNo"], r["Off_HolidayCount"]) = (3, skipped); // "intervening weekly off / global holiday N day(s) deducted"
        return Stripped(r);
    }

    // The days in the range less weekly offs and holidays, less half a day for a second-half start and a first-half end.
    decimal CountDays(DateTime from, DateTime to, string sessionFrom, string sessionTo, out int skipped)
    {
        decimal n = 0;
        skipped = 0;
        for (DateTime d = from; d <= to; d = d.AddDays(1))
            if (IsOff(d) || IsHoliday(d)) skipped++; else n++;
        if (sessionFrom == SecondHalf) n -= 0.5m;
        if (sessionTo == FirstHalf) n -= 0.5m;
        return Math.Max(n, 0);
    }

    string ApplyLeave(Query q)
    {
        static string Alert(string code) => Plain(new { AlertMessage = code });
        var e = ByAuto(q["EmployeeID"]);
        DateTime? f = ParseDate(q["LeaveStartDate"]), t = ParseDate(q["LeaveEndDate"]);
        if (e == null) return Alert("Msg_SelfEmp");
        if (f == null || t == null) return Alert("Msg_InvalidDateFormat");
        if (q["YearSettingID"].Trim() is { Length: > 0 } year && year != seed.YearSettingId) return Alert("Msg_InvalidYear");
        DateTime from = f.Value, to = t.Value;
        if (from > to) return Alert("Msg_DaysShouldGreater");
        if (from < e.DateOfJoining) return Alert("Msg_LeavedatesDateofJoining");
        if (!InYear(from) && !InYear(to)) return Alert("Alert_ApplyLeaveonavailableYearsettingsDays");
        if (!InYear(from) || !InYear(to)) return Alert("Msg_Leaveapplicationcannotbeappliedforcrossyear");
        if (IsOff(from)) return Alert("Msg_WeeklyOffFromDate");
        if (IsOff(to)) return Alert("Msg_WeeklyOffToDate");
        if (IsHoliday(from) || IsHoliday(to)) return Alert("Msg_Holiday");
        var type = FindType(q["LeaveType"].Trim(), q["LeaveTypeId"]);
        if (type == null) return Alert("Msg_SelectvalidLeavetype");
        var app = new LeaveApp
        {
            Emp = e, Type = type, From = from, To = to, Applied = DateTime.Today, Reason = q["Reason"].Trim(),
            SessionFrom = Session(q["SessionFrom"], FirstHalf), SessionTo = Session(q["SessionTo"], SecondHalf),
        };
        app.Days = CountDays(from, to, app.SessionFrom, app.SessionTo, out _);
        if (app.Days <= 0) return Alert("Msg_DaysShouldGreater");
        if (leaves.Any(l => l.Emp == e && l.Status != Rejected && Overlap(l, app))) return Alert("Msg_AlreadyApplied");
        decimal available = Available(e, type);
        if (app.Days > available) return Alert(type.Category == CompOffCategory && available <= 0 ? "Msg_NoCompOff" : "Msg_Leaveexceedsremainingnumber");
        app.Id = ++lastId;
        leaves.Add(app);
        bool sent = Mail(Emp(e.ReportingTo), $"Leave application {app.Id} for your approval", Describe("Leave application", app));
        return Alert(sent ? "Alert_LeaveApplicationSaved" : "Alert_LeaveApplicationSavedEmailnotsent");
    }

    // Two applications overlap when they share a half day.
    static bool Overlap(LeaveApp a, LeaveApp b) =>
        Slot(a.From, a.SessionFrom == SecondHalf) <= Slot(b.To, b.SessionTo != FirstHalf) &&
        Slot(b.From, b.SessionFrom == SecondHalf) <= Slot(a.To, a.SessionTo != FirstHalf);

    static long Slot(DateTime d, bool secondHalf) => d.Ticks / TimeSpan.TicksPerDay * 2 + (secondHalf ? 1 : 0);

    // ---- On duty ----

    string OdList(Query q)
    {
        var e = ByAuto(q["Empautoid"]) ?? ByCode(q["EmpCodeId"]);
        var (from, to) = Filter(q["Leavefrom"], q["Leaveto"]);
        return Plain(ods.Where(o => o.Emp == e && o.To >= from && o.From <= to).OrderByDescending(o => o.Id).Select(OdItem));
    }

    object OdItem(OdEntry o) => new
    {
        OndutyID = o.Id.ToString(Inv),
        EmployeeID = o.Emp.AutoId.ToString(Inv),
        OndutyEmpID = o.Emp.Code,
        Onduty_EmpName = o.Emp.Name,
        OndutyDate = Mdy(o.Applied),
        OndutyFromDate = Mdy(o.From),
        OndutyToDate = Mdy(o.To),
        OndutyFromTime = Hm(o.InTime),
        OndutyToTime = Hm(o.OutTime),
        OndutyReason = o.Reason,
        OndutyStatus = o.Status,
        Reporting_To = o.Emp.ReportingTo,
        Reporting_ToName = o.RepName,
        ReportTo_Comments = o.RepComments,
        ReportTo_SubmitDate = o.RepDate,
        Leave_Sanc_Authority = o.Emp.Sanctioning,
        Leave_Sanc_AuthorityName = o.SancName,
        Sanctioning_Comments = o.SancComments,
        Sanctioning_ApprovedDate = o.SancDate,
        mailStatus = (string?)null,
    };

    string ApplyOd(Query q)
    {
        static string Status(string code) => Plain(new { status = code });
        var e = ByAuto(q["EmpAutoId"]) ?? ByCode(q["empid"]);
        if (e == null) return "[]";
        DateTime? f = ParseDate(q["FrmDate"]), t = ParseDate(q["ToDate"]);
        TimeSpan? i = ParseTime(q["inTime"]), o = ParseTime(q["outTime"]);
        if (f == null || t == null || i == null || o == null || f + i > t + o) return Status("AlertSelectedintimeandouttime");
        if (f < e.DateOfJoining) return Status("Msg_MannualODDateOFJoining");
        var od = new OdEntry { Emp = e, From = f.Value, To = t.Value, InTime = i.Value, OutTime = o.Value, Applied = DateTime.Today, Reason = q["reason"].Trim() };
        if (ods.Any(x => x.Emp == e && x.Status != Rejected && x.From + x.InTime < od.To + od.OutTime && od.From + od.InTime < x.To + x.OutTime))
            return Status("Manual_AlreadyExists");
        if (leaves.Any(l => l.Emp == e && l.Status == Approved && l.From <= od.To && od.From <= l.To))
            return Status("Leaveentryalreadyavailed");
        od.Id = ++lastId;
        ods.Add(od);
        bool sent = Mail(Emp(e.ReportingTo), $"On-duty entry {od.Id} for your approval", Describe("On-duty entry", od));
        return Status(sent ? "Success" : "SuccessEmailNotSend");
    }

    string DeleteOd(Query q)
    {
        var e = ByAuto(q["EmpAutoID"]);
        var o = ById(ods, q["ManualTimeEntryId"]);
        if (o == null || o.Emp != e || o.Status != Pending) return Plain(new { mailStatus = "-1" });
        ods.Remove(o);
        bool sent = Mail(Emp(e.ReportingTo), $"On-duty entry {o.Id} withdrawn", $"{e.Name} ({e.Code}) has deleted the on-duty entry for {Mdy(o.From)} - {Mdy(o.To)}.");
        return Plain(new { mailStatus = sent ? "1" : "0" });
    }

    // ---- Approvals ----

    // An approver's queue: the records of those whose reporting-to or sanctioning authority they are (a SuperAdmin's:
    // every record), applied within the range.
    static IEnumerable<T> Queue<T>(IEnumerable<T> list, Employee a, DateTime from, DateTime to) where T : Application =>
        list.Where(x => (a.UserGroup == SuperAdmin || x.Emp.ReportingTo == a.AutoId || x.Emp.Sanctioning == a.AutoId) && x.Applied >= from && x.Applied <= to);

    string Counts<T>(List<T> list, Query q, bool withMessage) where T : Application
    {
        var a = ByAuto(q["EmpAutoID"]);
        var mine = a == null ? new List<T>() : Queue(list, a, yearStart, yearEnd).ToList();
        int pending = mine.Count(x => x.Status == Pending), forward = mine.Count(x => x.Status == Forwarded), approved = mine.Count(x => x.Status == Approved);
        return withMessage
            ? Plain(new { borrowMessage = a == null ? "0" : "100", pending, forward, Approved = approved })
            : Plain(new { pending, forward, Approved = approved });
    }

    string ApprovalList<T>(List<T> list, Query q, Func<T, object> row) where T : Application
    {
        var a = ByAuto(q["EmpAutoID"]);
        if (a == null) return "[]";
        DateTime from = ParseDate(q["FromDate"]) ?? yearStart, to = ParseDate(q["ToDate"]) ?? yearEnd;
        return Plain(Queue(list, a, from, to).Where(x => Is(x.Status, q["Status"])).OrderBy(x => x.Id).Select(row));
    }

    object LeaveRow(Application r, string type, decimal days) => new
    {
        LeaveId = r.Id,
        EmpFirstName = r.Emp.Name,
        Employeeid = r.Emp.Code,
        Duration = $"{Mdy(r.From)} - {Mdy(r.To)}",
        NumberOfDays = days.ToString("0.0", Inv),
        r.Reason,
        LeaveType = type,
        LeaveStatus = r.Status,
    };

    object OdRow(OdEntry o) => new
    {
        ondutyID = o.Id,
        empCodeID = o.Emp.Code,
        empFirstname = o.Emp.Name,
        odfromDate = Mdy(o.From),
        odfromTime = Hm(o.InTime),
        odtoDate = Mdy(o.To),
        odtoTime = Hm(o.OutTime),
        odStatus = o.Status,
        odReason = o.Reason,
    };

    string BulkLeave(Query q)
    {
        string[] ids = Ids(q["LeaveApplication_Id"]);
        var (moved, unsent) = MoveAll(leaves, ByAuto(q["empApprovalAutoID"]), ids, q["calledBy"], q["Remarks"], "Leave application");
        string message = moved == 0 ? "Alert_NoRecordFound"
            : !unsent ? "Alert_LeaveSanctionApplicationSaved"
            : ids.Length > 1 ? "Alert_LeaveSanctionApplicationSavedEmailnotsent_Bulk" : "Alert_LeaveSanctionApplicationSavedEmailnotsent";
        return Plain(new { borrowMessage = message });
    }

    string BulkOd(Query q)
    {
        var (moved, unsent) = MoveAll(ods, ByAuto(q["empAutoID"]), Ids(q["odID"]), q["calledBy"], q["strRemarks"], "On-duty entry");
        return Plain(new { responseMessage = moved == 0 ? "Alert_NoRecordFound" : unsent ? "Alert_OndutyApplicationsavedSanctionButemailnotsend" : "Alert_OndutyApplicationsavedSanction" });
    }

    // The app sends no remarks here, and its Status is the list's (empty on Reject): the action is isCalledBy.
    string BulkCompOff(Query q)
    {
        var (moved, unsent) = MoveAll(compOffs, ByAuto(q["EmpAutoID"]), Ids(q["appsID"]), q["isCalledBy"], "", "Comp-off requisition");
        return Plain(new { borrowMessage = moved == 0 ? "Alert_NoRecordFound" : unsent ? "Alert_SavedEmailnotsent" : "Alert_SavedSuccessfully" });
    }

    // The single-record page: "null" is refused (the app says "No records found").
    string SingleLeave(Query q)
    {
        var a = ByAuto(q["empApprovalAutoID"]);
        var l = ById(leaves, q["LeaveApplication_Id"]);
        bool unsent = false;
        if (a == null || l == null || !Move(l, a, q["status"], q["Remarks"], "Leave application", ref unsent)) return "null";
        return Plain(new { borrowMessage = unsent ? "Alert_LeaveSanctionApplicationSavedEmailnotsent" : "Alert_LeaveSanctionApplicationSaved" });
    }

    string SingleOd(Query q)
    {
        var a = ByAuto(q["empAutoid"]);
        var o = ById(ods, q["odId"]);
        bool unsent = false;
        if (o?.Status == Approved) return Plain(new { responseMessage = "Alert_ApprovedOnDutyEntryCannotbeModified" });
        if (a == null || o == null || !Move(o, a, q["status"], q["Remarks"], "On-duty entry", ref unsent)) return "null";
        return Plain(new { responseMessage = unsent ? "Alert_OndutyApplicationsavedSanctionButemailnotsend" : "Alert_OndutyApplicationsavedSanction" });
    }

    (int moved, bool unsent) MoveAll<T>(List<T> list, Employee? a, string[] ids, string action, string remarks, string kind) where T : Application
    {
        int moved = 0;
        bool unsent = false;
        if (a != null)
            foreach (string id in ids)
                if (ById(list, id) is { } r && Move(r, a, action, remarks, kind, ref unsent)) moved++;
        return (moved, unsent);
    }

    // Moves a Pending or Forwarded record on. "Save": the sanctioning authority (or one who is both, or a SuperAdmin)
    // approves, the reporting-to authority forwards; "Reject"; or the status the single-record page names. False when
    // the approver has no part in that step. The approver's name, remarks and date go to the reporting-to trail for
    // the first step (the app shows it as the sanction when there is no second), to the sanctioning trail after.
    bool Move(Application r, Employee a, string action, string remarks, string kind, ref bool unsent)
    {
        bool admin = a.UserGroup == SuperAdmin, rep = admin || r.Emp.ReportingTo == a.AutoId, sanc = admin || r.Emp.Sanctioning == a.AutoId;
        if (!(rep || sanc) || (r.Status != Pending && r.Status != Forwarded)) return false;
        string to = action.Trim().ToLowerInvariant() switch
        {
            "save" => sanc ? Approved : Forwarded,
            "reject" or "rejected" => Rejected,
            "approved" when sanc => Approved,
            "forwarded" when rep => Forwarded,
            "pending" when admin => Pending,
            _ => "",
        };
        if (to == "" || (r.Status == Forwarded && (!sanc || to == Forwarded))) return false;
        string today = Mdy(DateTime.Today);
        if (r.Status == Pending) (r.RepName, r.RepComments, r.RepDate) = (a.Name, remarks.Trim(), today);
        else (r.SancName, r.SancComments, r.SancDate) = (a.Name, remarks.Trim(), today);
        r.Status = to;
        string body = Describe(kind, r) + $"\r\n{to} by {a.Name} on {today}: {remarks.Trim()}";
        if (to == Forwarded && !Mail(Emp(r.Emp.Sanctioning), $"{kind} {r.Id} forwarded for your approval", body)) unsent = true;
        if (!Mail(r.Emp, $"{kind} {r.Id} {to}", body)) unsent = true;
        return true;
    }

    // ---- Helpers ----

    // Mail goes as a file into the outbox (the mail server's replacement); false when it cannot be sent.
    bool Mail(Employee? to, string subject, string body)
    {
        if (to == null || string.IsNullOrWhiteSpace(to.Email)) return false;
        try
        {
            Directory.CreateDirectory(outbox);
            string name = $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{++mailCount:D3}-{Guid.NewGuid().ToString("N")[..6]}.eml";
            File.WriteAllText(Path.Combine(outbox, name), $"From: timecheck@zaldatia.example\r\nTo: {to.Email}\r\nSubject: {subject}\r\n\r\n{body}\r\n");
            return true;
        }
        catch (Exception x) when (x is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    string Describe(string kind, Application r) =>
        $"{kind} {r.Id} of {r.Emp.Name} ({r.Emp.Code}): {Mdy(r.From)} - {Mdy(r.To)}, {r.Reason}. Status: {r.Status}.";

    Employee? ByCode(string code) => seed.Employees.FirstOrDefault(e => Is(e.Code, code.Trim()));

    Employee? ByAuto(string id) => int.TryParse(id.Trim(), out int n) ? Emp(n) : null;

    Employee? Emp(int autoId) => seed.Employees.FirstOrDefault(e => e.AutoId == autoId);

    static T? ById<T>(List<T> list, string id) where T : Application =>
        int.TryParse(id.Trim(), out int n) ? list.FirstOrDefault(x => x.Id == n) : null;

    static string[] Ids(string csv) => csv.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    // A list's date range; 01/01/1900 (or nothing) on either side means no bound there.
    static (DateTime, DateTime) Filter(string from, string to) =>
        (ParseDate(from) is { Year: > 1900 } f ? f : DateTime.MinValue, ParseDate(to) is { Year: > 1900 } t ? t : DateTime.MaxValue);

    bool InYear(DateTime d) => d >= yearStart && d <= yearEnd;

    bool IsOff(DateTime d) => seed.WeeklyOffs.Any(w => Is(w, d.DayOfWeek.ToString()));

    // Holidays are month/day and hold in every year, the active one included.
    bool IsHoliday(DateTime d) => seed.Holidays.Any(h => h.Month == d.Month && h.Day == d.Day);

    static bool Is(string a, string b) => string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

    static string Session(string s, string fallback) => Is(s, FirstHalf) ? FirstHalf : Is(s, SecondHalf) ? SecondHalf : fallback;

    static string Mdy(DateTime d) => d.ToString("MM/dd/yyyy", Inv);

    static string Hm(TimeSpan t) => DateTime.MinValue.Add(t).ToString("hh:mm tt", Inv);

    static string Hms(TimeSpan t) => DateTime.MinValue.Add(t).ToString("HH:mm:ss", Inv);

    // A number without trailing zeros, so that none reads "0.0" where the app compares with "0".
    static decimal Num(decimal d) => decimal.Parse(d.ToString("0.##", Inv), Inv);

    static string Plain(object? o) => JsonSerializer.Serialize(o, Out);

    static string Stripped(object o) => Plain(new[] { o });

    // MM/dd/yyyy, yyyy/MM/dd, with '/', '-' or '.'; any time part dropped.
    static DateTime? ParseDate(string s)
    {
        s = s.Trim();
        int cut = s.IndexOfAny(new[] { ' ', 'T' });
        if (cut > 0) s = s[..cut];
        var p = s.Split('/', '-', '.');
        if (p.Length != 3 || !int.TryParse(p[0], out int a) || !int.TryParse(p[1], out int b) || !int.TryParse(p[2], out int c)) return null;
        var (y, m, d) = p[0].Length == 4 ? (a, b, c) : (c, a, b);
        return y is >= 1 and <= 9999 && m is >= 1 and <= 12 && d >= 1 && d <= DateTime.DaysInMonth(y, m) ? new DateTime(y, m, d) : null;
    }

    // hh:mm[:ss] [AM|PM], or 24-hour; '.' taken as ':'.
    static TimeSpan? ParseTime(string s)
    {
        s = s.Trim().ToUpperInvariant().Replace('.', ':');
        bool pm = s.EndsWith("PM"), am = s.EndsWith("AM");
        if (pm || am) s = s[..^2].Trim();
        var p = s.Split(':');
        int sec = 0;
        if (p.Length is < 2 or > 3 || !int.TryParse(p[0], out int h) || !int.TryParse(p[1], out int min) || (p.Length == 3 && !int.TryParse(p[2], out sec))) return null;
        if (pm && h < 12) h += 12;
        if (am && h == 12) h = 0;
        return h is >= 0 and < 24 && min is >= 0 and < 60 && sec is >= 0 and < 60 ? new TimeSpan(h, min, sec) : null;
    }
}
