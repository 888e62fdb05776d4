/*
 * Plain data types that carry values from the service. They hold an email status, the signed-in
 * employee's profile and settings, attendance totals with clock-in and clock-out details, leave
 * totals for the current year and month, and id–name pairs for employee categories and parent
 * levels. None of them has any logic. Dates, coordinates and flags such as hasSpecialRights are
 * kept as strings, so any parsing happens where they are used.
 */
namespace ZaldaTia
{
    public class EmailStatus
    {
        public string Status { get; set; }
    }
    public class Prop_CommonParameters
    {
        public string LevelRights { get; set; }
        public string EmpCodeId { get; set; }
        public string EmpFirstName { get; set; }
        public string Usergroup { get; set; }
        public string Parentid { get; set; }
        public int Empautoid { get; set; }
        public string Grade { get; set; }
        /// <summary>
        /// Stored as text. DataService.DateTimeConvertion takes its date layout as a format string
        /// of this same kind.
        /// </summary>
        public string dateformat { get; set; }
        public string dateofjoining { get; set; }
        public string active_yearID { get; set; }
        public string FY_StartDate { get; set; }
        public string FY_EndDate { get; set; }
        /// <summary>
        /// Raw image bytes. Nothing here checks their encoding or size.
        /// </summary>
        public byte[] image { get; set; }
        public string hasSpecialRights { get; set; }
        public string approvalprivilege { get; set; }
        public bool isMobileClockInOutEnabled { get; set; }
    }
    
    public class PresentDays
    {
        /// <summary>
        /// Totals are decimal, so fractional day counts are kept exactly. responseCode is an int
        /// carried alongside them.
        /// </summary>
        public decimal totPresentDays { get; set; }
        public decimal totLeaveDays { get; set; }
        public decimal totAbsentDays { get; set; }
        public int responseCode { get; set; }
        public decimal totOffDays { get; set; }
        public decimal totworkingDays { get; set; }
        public decimal totHolidayDays { get; set; }
        public string ClockInTime { get; set;}
        public string ClockOutTime { get; set;}
        public bool isEnableClockIn { get; set;}
        public bool isEnableClockOut { get; set;}
         public string ClockInLocName { get; set; }
        public string ClockOutLocName { get; set; }
        /// <summary>
        /// Latitude and longitude are strings, so any numeric use needs parsing.
        /// </summary>
        public string ClockInLatValue { get; set;}
        public string ClockOutLatValue { get; set;}
        public string ClockInLongValue { get; set;}
        public string ClockOutLongValue { get; set;}
    }
    public class CurrentYearAvailedLeaves
    {
        public decimal totLeaveAvailed_CurrentYear { get; set; }
        public decimal totLeaveAvailed_CurrentMonth { get; set; }
        public decimal totLeavePending_CurrentMonth { get; set; }
        public int responseCode { get; set; }
    }
    /// <summary>
    /// Each of these two types is an id–name pair, for example for filling a picker.
    /// </summary>
    public class EmployeeCategory
{
    public string CategoryName { get; set; }
    public int CategoryId { get; set;}
}
    public class ParentLevelDetails
{
    public string name { get; set; }
    public int id { get; set; }
}
}
