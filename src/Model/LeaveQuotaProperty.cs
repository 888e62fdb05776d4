/*
 * Shapes a leave-quota answer: three lists whose row classes are alike, each with a type name and
 * its day count as text, plus one height value per list that arrives with the data and is not
 * computed here.
 */
using System.Collections.Generic;

namespace ZaldaTia.Model
{
    public class allThreeLeaveTypes
    {
        public List<LeaveQuotaProperty> leaveTable { get; set; }
        public List<LOPLeaveQuota> LOPTable { get; set; }
        public List<OthersLeaveQuota> OtherTable { get; set; }
        public int LeaveListHeight { get; set; }
        public int LOPListHeight { get; set; }
        public int OthersListHeight { get; set; }
    }
    public class LeaveQuotaProperty
    {
        public string LeaveType { get; set; }
        public string NumberOfDays { get; set; }
    }
    public class LOPLeaveQuota
    {
        public string LeaveType { get; set; }
        public string NumberOfDays { get; set; }
    }
    public class OthersLeaveQuota
    {
        public string LeaveType { get; set; }
        public string NumberOfDays { get; set; }
    }
    public class BalanceLeaves
    {
    }
}
