/*
 * Popup page built from compiled XAML, whose label shows the string passed to its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;
using Rg.Plugins.Popup.Pages;

namespace ZaldaTia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCalendarPopup : PopupPage
    {
        public MyCalendarPopup(string dateTime)
        {
            // This must run first, because lblLeaveType stays null until the XAML controls are
            // built.
            InitializeComponent();
            lblLeaveType.Text = dateTime;

        }

    }
}
