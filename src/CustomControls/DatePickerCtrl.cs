using Xamarin.Forms;

namespace ZaldaTia.CustomControls
{
    // A DatePicker that shows EnterText (e.g. "From Date") until a date is chosen.
    public class DatePickerCtrl : DatePicker
    {
        /// <summary>
        /// A plain property, not a BindableProperty. It can be set in XAML but not data-bound, and
        /// changing it raises no notification.
        /// </summary>
        public string EnterText { get; set; }
    }
}
