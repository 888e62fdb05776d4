/*
 * Code-behind for the forgot-password page: the constructor builds the view, asks for focus on the
 * user-ID entry and binds a new ForgotPasswordViewModel. A text-changed handler caps the user ID
 * at 15 characters. A size handler re-adds the inner grid and progress bar to the outer grid, with
 * row spacing and image height chosen by orientation.
 */
using ZaldaTia.ViewModel;
using ZaldaTia.Model;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZaldaTia
{
	public partial class ForgotPassword : ContentPage
    {
        /// <summary>
        /// Last size seen by OnSizeAllocated; both start at 0, so the first nonzero allocation
        /// passes the change check.
        /// </summary>
        double width;
        double height;

        public ForgotPassword ()
		{
			InitializeComponent ();
            txtUserID.Focus();
            BindingContext = new ForgotPasswordViewModel();
           
		}

        private  void txtUserID_TextChanged(object sender, TextChangedEventArgs e)
        {
		    if(e.NewTextValue!=null && e.NewTextValue.Length > 15)
            {
                 // Setting Text raises TextChanged again with the 15-character value, which passes
                 // the check; e.g. pasting 20 characters keeps the first 15 and shows one alert.
                 txtUserID.Text = e.NewTextValue.Substring(0, 15);
                 DisplayAlert("Alert", "Maximum length of user id is 15", "OK");
                return;
            }
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);


            // Runs the layout only when the size really changes, since OnSizeAllocated can fire
            // repeatedly with the same values.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Width greater than height counts as landscape; a square size takes the portrait
                // branch.
                if (width > height)
                {   // Landscape
                    outerGrid.RowDefinitions.Clear();

                    outerGrid.Children.Remove(innerGrid);
                    outerGrid.Children.Remove(progressbar);

                    innerGrid.Padding = 20;
                    innerGrid.RowSpacing = 10;
                    bgImg.HeightRequest = 100;
                    outerGrid.Children.Add(innerGrid, 0, 0);
                    outerGrid.Children.Add(progressbar, 0, 0);
                }
                else
                {   //Portrait
                    outerGrid.RowDefinitions.Clear();

                    outerGrid.Children.Remove(innerGrid);
                    outerGrid.Children.Remove(progressbar);

                    innerGrid.Padding = 20;
                    innerGrid.RowSpacing = 20;
                    bgImg.HeightRequest = 130;

                    outerGrid.Children.Add(innerGrid, 0, 0);
                    outerGrid.Children.Add(progressbar, 0, 0);
                }
            }
        }

    }
}
