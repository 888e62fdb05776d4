/*
 * Shapes for a leave type offered to an employee, the alert code returned after applying for
 * leave, and the answer to a days-applied query.
 */
namespace ZaldaTia.Model
{
    public class LeaveType
    {
        public int LeaveTypeId { get; set; }
        public string LeaveTypeName { get; set; }
        /// <summary>
        /// A string code, not a bool.
        /// </summary>
        public string isValid { get; set; }
        public decimal NoofDaysLeave { get; set; }
        public int payrollConfig { get; set; }
    }
    public class LeaveApplication_Insert
    {
        public string AlertMessage { get; set; }
    }
    public class NumberOfDaysItems
    {
        /// <summary>
        /// Decimal so that half days such as 2.5 fit; the Respon_ members are string flags beside
        /// the numeric ResponseNo.
        /// </summary>
        public decimal difference { get; set; }
        public int ResponseNo { get; set; }
        public string Respon_DateOfjoining { get; set; }
        public string Respon_Applicable { get; set; }
        public string Respon_leaveFallOnCur_year { get; set; }
        public string Respon_ShiftAlloc { get; set; }
        public string Respon_NoLeavePolicyDates { get; set; }
        public string Respon_ExceedSuccessiveDays { get; set; }
        public string Respon_offFrmDate { get; set; }
        public string Respon_offToDate { get; set; }
        public string Respon_Holiday { get; set; }
        public string Off_Holiday { get; set; }
        public decimal Off_HolidayCount { get; set; }
    }
}
