/*
 * Login page that binds to a LoginViewModel and rearranges its own layout whenever its size
 * changes. OnSizeAllocated rebuilds the five star-sized rows of innerGrid from orientation and
 * device idiom. It then moves the same four views into rows 1 to 4, so the row weights decide how
 * much height each control gets. The background image and the login button size also switch with
 * orientation. The hardware back button is swallowed so that the page stays on screen.
 */
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using ZaldaTia.Model;
using ZaldaTia.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldaTia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        BaseAddress ba = new BaseAddress();
        DataService objCom = new DataService();

        private double width;
        private double height;

        public Index()
        {
            InitializeComponent();

           BindingContext = new LoginViewModel(Navigation);
        }

        private void txtUserID_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void txtpassword_TextChanged(object sender, TextChangedEventArgs e)
        {

        }


        /// <summary>
        /// Returning true tells Xamarin.Forms the press was handled, so the page is not popped off
        /// the navigation stack.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            return true;
        }

        /// <summary>
        /// Runs on every layout pass; the cached size stops the grid from being rebuilt unless the
        /// width or height has changed.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Landscape branch. Rows are cleared first so the five rows added below replace
                // the old ones instead of stacking onto them.
                if (width > height)
                {
                    innerGrid.RowDefinitions.Clear();
                    innerGrid.ColumnDefinitions.Clear();

                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        // Star heights are shares of the grid height. Android tablets weight the
                        // rows 1.2, 1.4, 0.6, 0.8, 0.7 (sum 4.7), so row 1 with the controls gets
                        // 1.4/4.7, about 30%. Other tablets sum to 4.1.
                        if (Device.RuntimePlatform == "Android")
                        {
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.4, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.7, GridUnitType.Star) });
                        }
                        else
                        {
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) });
                            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
                        }
                    }
                    else
                    {
                        // Phone landscape weights sum to 5.8, so row 0, which none of the four
                        // views below is put into, takes 2/5.8, about 34% of the height.
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        // Only phones get this top margin in landscape; tablets keep whatever
                        // margin the button already has.
                        btnForgotPassword.Margin = new Thickness(0, 30, 0, 0);
                    }

                    // Each view is removed before being added again with new row positions, so
                    // each appears once in the grid.
                    innerGrid.Children.Remove(slayoutControls);
                    innerGrid.Children.Remove(btnForgotPassword);
                    innerGrid.Children.Remove(gridLoginbtn);
                    innerGrid.Children.Remove(btnSettings);

                    // Desktop gets a larger round login button in landscape; in portrait the size
                    // is always 80 regardless of idiom.
                    if (Device.Idiom == TargetIdiom.Desktop)
                    {
                        btnLogin.HeightRequest = 80;
                        btnLogin.WidthRequest = 80;
                    }
                    else
                    {
                        btnLogin.HeightRequest = 60;
                        btnLogin.WidthRequest = 60;
                    }
                    loginbg.Source = "loginhorizon.png";

                    // Column 0, rows 1 to 4: controls, forgot-password link, login button grid,
                    // settings button, in that order for both orientations.
                    innerGrid.Children.Add(slayoutControls, 0, 1);
                    innerGrid.Children.Add(btnForgotPassword, 0, 2);
                    innerGrid.Children.Add(gridLoginbtn, 0, 3);
                    innerGrid.Children.Add(btnSettings, 0, 4);

                    // Set only here and never reset in the portrait branch, so the tighter spacing
                    // stays after turning back to portrait.
                    innerslayout.Spacing = 5;
                }
                else
                {
                    innerGrid.RowDefinitions.Clear();
                    innerGrid.ColumnDefinitions.Clear();

                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        // Tablet portrait weights sum to 10, so the controls row gets 3/10 and
                        // each of the two 1.5 rows gets 15%.
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });
                    }
                    else
                    {
                        innerGrid.RowDefinitions.Clear();
                        innerGrid.ColumnDefinitions.Clear();

                        // Phone portrait weights sum to 10.9; the forgot-password row gets the
                        // largest share, 3.3/10.9, about 30%.
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3.3, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.8, GridUnitType.Star) });
                        innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        // Set only in phone portrait and not undone by any branch, so it also
                        // stays in effect after a later rotation.
                        btnForgotPassword.VerticalOptions = LayoutOptions.StartAndExpand;
                        btnForgotPassword.Margin = new Thickness(0, 30, 0, 0);
                    }

                    innerGrid.Children.Remove(slayoutControls);
                    innerGrid.Children.Remove(btnForgotPassword);
                    innerGrid.Children.Remove(gridLoginbtn);
                    innerGrid.Children.Remove(btnSettings);
                    // The background image is chosen by orientation and replaced on every
                    // orientation change.
                    loginbg.Source = "login.png";

                    btnLogin.HeightRequest = 80;
                    btnLogin.WidthRequest = 80;


                    innerGrid.Children.Add(slayoutControls, 0, 1);
                    innerGrid.Children.Add(btnForgotPassword, 0, 2);
                    innerGrid.Children.Add(gridLoginbtn, 0, 3);
                    innerGrid.Children.Add(btnSettings, 0, 4);

                }
            }
        }
    }
}
