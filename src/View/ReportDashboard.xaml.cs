/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
namespace ZaldaTia.View {
    using System;
    using ZaldaTia.ViewModel;
    using Xamarin.Forms;

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ReportDashboard : Xamarin.Forms.ContentPage {

        public ReportDashboard() {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            this.InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e) {
        }
    }
}
