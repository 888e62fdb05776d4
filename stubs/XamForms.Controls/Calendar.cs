// Stand-in for XamForms.Controls (package XamForms.Controls): the Calendar, headless. It keeps the month shown (StartDate)
// and its SpecialDates; SendDateClicked, SendLeftArrowClicked and SendRightArrowClicked are the user's taps.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class DateTimeEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public enum TextAlign { Start, Center, End }

    public class Pattern
    {
        public float WidthPercent { get; set; }
        public float HightPercent { get; set; }
        public Color Color { get; set; }
        public Color TextColor { get; set; }
        public string Text { get; set; }
        public int TextSize { get; set; }
        public TextAlign TextAlign { get; set; }
    }

    public class BackgroundPattern
    {
        public BackgroundPattern(int columns) { }
        public List<Pattern> Pattern { get; set; }
    }

    public class SpecialDate
    {
        public SpecialDate(DateTime date) { Date = date; }
        public DateTime Date { get; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public BackgroundPattern BackgroundPattern { get; set; }
    }

    public class Calendar : View
    {
        public DateTime StartDate { get; set; } = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinDate { get; set; }
        public DateTime? MaxDate { get; set; }
        public bool DisableDatesLimitToMaxMinRange { get; set; }
        public bool EnableTitleMonthYearView { get; set; }
        public DayOfWeek StartDay { get; set; }
        public List<SpecialDate> SpecialDates { get; set; }
        public string TitleLabelFormat { get; set; }
        public string DatesFontFamily { get; set; }
        public string DisabledFontFamily { get; set; }
        public string TitleLabelFontFamily { get; set; }
        public string WeekdaysFontFamily { get; set; }
        public string SelectedFontFamily { get; set; }
        public string DatesFontFamilyOutsideMonth { get; set; }
        public Color BorderColor { get; set; }
        public Color DisabledBorderColor { get; set; }
        public Color WeekdaysTextColor { get; set; }
        public Color WeekdaysBackgroundColor { get; set; }
        public Color DatesBackgroundColorOutsideMonth { get; set; }
        public Color DisabledTextColor { get; set; }
        public Color DisabledBackgroundColor { get; set; }
        public Color SelectedBackgroundColor { get; set; }
        public int BorderWidth { get; set; }
        public int OuterBorderWidth { get; set; }
        public int DisabledBorderWidth { get; set; }
        public int SelectedBorderWidth { get; set; }
        public FontAttributes DatesFontAttributes { get; set; }
        public FontAttributes DisabledFontAttributes { get; set; }
        public FontAttributes SelectedFontAttributes { get; set; }
        public FontAttributes WeekdaysFontAttributes { get; set; }
        public FontAttributes DatesFontAttributesOutsideMonth { get; set; }
        public double DatesFontSize { get; set; }
        public double WeekdaysFontSize { get; set; }
        public double DisabledFontSize { get; set; }
        public double SelectedFontSize { get; set; }
        public double TitleLabelFontSize { get; set; }

        public event EventHandler<DateTimeEventArgs> DateClicked;
        public event EventHandler<DateTimeEventArgs> LeftArrowClicked;
        public event EventHandler<DateTimeEventArgs> RightArrowClicked;

        /// <summary>
        /// Takes any date, with no check against MinDate or MaxDate; in XamForms.Controls the dates
        /// outside that range are shown disabled and cannot be tapped.
        /// </summary>
        public void SendDateClicked(DateTime date)
        {
            SelectedDate = date;
            DateClicked?.Invoke(this, new DateTimeEventArgs { DateTime = date });
        }

        public void SendLeftArrowClicked()
        {
            StartDate = StartDate.AddMonths(-1);
            LeftArrowClicked?.Invoke(this, new DateTimeEventArgs { DateTime = StartDate });
        }

        public void SendRightArrowClicked()
        {
            StartDate = StartDate.AddMonths(1);
            RightArrowClicked?.Invoke(this, new DateTimeEventArgs { DateTime = StartDate });
        }
    }
}
