/*
 * Shapes for one attendance-report day, with ProcessDate as a DateTime beside the text Date and
 * late and early minutes as ints, and for a clock-in or clock-out answer.
 */
using System;

namespace ZaldaTia.Model
{
    public class ReportItems
    {
        public DateTime ProcessDate { get; set; }
        public string Date { get; set; }
        public string FirstSession { get; set; }
        public string SecondSession { get; set; }
        public string Status { get; set; }
        public string HoursWork { get; set; }
        public string InTime { get; set; }
        public string OutTime { get; set; }
        public int LATEINMIN { get; set; }
        public int EARLYOUTMIN { get; set; }
    }
    public class ClockInAndOutModel
    {
        public string responseMessage { get; set; }
    }
}
