/*
 * Shapes for one leave application as a list row or detail, and for the answer to deleting one;
 * every field is a string except the two authority auto-ids, so dates and day counts are kept as
 * text.
 */
namespace ZaldaTia.Model
{
    public class LeaveItems
    {
        public string LeaveAppID { get; set; }
        public string LeaveType { get; set; }
        public string Status { get; set; }
        public string Duration { get; set; }
        public string NumberofDays { get; set; }
        public string LeaveFromDate { get; set; }
        public string LeaveToDate { get; set; }
        public string LeaveSessionFrom { get; set; }
        public string LeaveSessionTo { get; set; }
        public string Reason { get; set; }
        public string EmployeeCodeID { get; set; }
        public string Employeename { get; set; }
        public int ReportTo_EmpAutoID { get; set; }
        public string ReportTo_Name { get; set; }
        public string ReportTo_Comments { get; set; }
        public string ReportTo_SubmitDate { get; set; }
        public int Sanctioning_EmpAutoID { get; set; }
        public string Sanctioning_name { get; set; }
        public string Sanctioning_Comments { get; set; }
        public string Sanctioning_ApprovedDate { get; set; }
    }
    /// <summary>
    /// The deletion result comes as a string code rather than a bool or number.
    /// </summary>
    public class LeaveStatus
    {
        public string DeletionStatus { get; set; }
    }
}
