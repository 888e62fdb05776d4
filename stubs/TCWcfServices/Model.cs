// Stand-in for the TimeCheck server (TCWcfServices.svc), not the real one: the seed's shape and the records it keeps.
namespace TCWcfServices;

public class Seed
{
    public string YearSettingId { get; set; } = "1";
    public string ShiftStart { get; set; } = "09:00 AM";
    public string ShiftEnd { get; set; } = "06:00 PM";
    public List<string> WeeklyOffs { get; set; } = new();
    public List<Holiday> Holidays { get; set; } = new();
    public List<LeaveTypeDef> LeaveTypes { get; set; } = new();
    public List<Employee> Employees { get; set; } = new();
    public List<SeedCompOff> CompOffRequisitions { get; set; } = new();
    public List<SeedPunches> Punches { get; set; } = new();
}

public class Holiday
{
    public int Month { get; set; }
    public int Day { get; set; }
}

public class LeaveTypeDef
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public decimal Quota { get; set; }
}

public class Employee
{
    public string Code { get; set; } = "";
    public string Password { get; set; } = "";
    public int AutoId { get; set; }
    public string Name { get; set; } = "";
    public string Designation { get; set; } = "";
    public string UserGroup { get; set; } = "";
    public string Level { get; set; } = "";
    public string Grade { get; set; } = "";
    public DateTime DateOfJoining { get; set; }
    public int ReportingTo { get; set; }
    public int Sanctioning { get; set; }
    public string Email { get; set; } = "";
    public string FatherName { get; set; } = "";
    public string MotherName { get; set; } = "";
    public string Address { get; set; } = "";
    public string BloodGroup { get; set; } = "";
    public bool ClockInRequired { get; set; }
    public bool HasSpecialRights { get; set; }
    public string DateFormat { get; set; } = "dd/MM/yyyy";
    public byte[]? Photo { get; set; }
}

public class SeedCompOff
{
    public string Employee { get; set; } = "";
    public int DayOffset { get; set; }
    public decimal Days { get; set; }
    public string Reason { get; set; } = "";
    public string Status { get; set; } = "Pending";
}

public class SeedPunches
{
    public string Employee { get; set; } = "";
    public List<int> DayOffsets { get; set; } = new();
    public string In { get; set; } = "";
    public string Out { get; set; } = "";
    public string Location { get; set; } = "";
}

// A leave application, an on-duty entry or a comp-off requisition: what the approval workflow moves on.
public class Application
{
    public int Id { get; set; }
    public Employee Emp { get; set; } = null!;
    public DateTime From { get; set; }
    public DateTime To { get; set; }
    public DateTime Applied { get; set; }
    public string Reason { get; set; } = "";
    public string Status { get; set; } = "Pending";
    public string? RepName { get; set; }
    public string? RepComments { get; set; }
    public string? RepDate { get; set; }
    public string? SancName { get; set; }
    public string? SancComments { get; set; }
    public string? SancDate { get; set; }
}

public class LeaveApp : Application
{
    public LeaveTypeDef Type { get; set; } = null!;
    public string SessionFrom { get; set; } = "";
    public string SessionTo { get; set; } = "";
    public decimal Days { get; set; }
}

public class OdEntry : Application
{
    public TimeSpan InTime { get; set; }
    public TimeSpan OutTime { get; set; }
}

public class CompOff : Application
{
    public decimal Days { get; set; }
}

public class Punch
{
    public TimeSpan? In { get; set; }
    public TimeSpan? Out { get; set; }
    public string InLoc { get; set; } = "";
    public string OutLoc { get; set; } = "";
    public string InLat { get; set; } = "";
    public string InLong { get; set; } = "";
    public string OutLat { get; set; } = "";
    public string OutLong { get; set; } = "";
}
