/*
 * Starts the app on a navigation stack rooted at the Index page, and from OnStart onward listens
 * for network changes reported by the connectivity plugin. On each change, if the current main
 * page is not of type MainPage, the whole stack is replaced by a fresh Index page. This happens
 * whether the device went online or offline.
 */
using System;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace ZaldaTia
{
    public class App : Application                          
    {
        /// <summary>
        /// Static navigation handle that other code can read. The internal setter limits assignment
        /// to this assembly.
        /// </summary>
        public static INavigation NavigationPage { get; internal set; }
        public App()
        {
            MainPage = new NavigationPage(new Index());
        }

        protected override void OnStart()
        {
            // The handler is attached only when the app starts, so connectivity changes before
            // OnStart are not seen.
            CrossConnectivity.Current.ConnectivityChanged += HandleConnectivityChanged;
        }
        void HandleConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Compares the runtime type of the page currently shown, not its content. A
            // NavigationPage wrapper is therefore its own type here.
            var mType = MainPage.GetType();
            if (e.IsConnected && mType != typeof(MainPage))
            {
                MainPage = new NavigationPage(new Index());
            }
            else if (!e.IsConnected && mType != typeof(MainPage))
            {
                MainPage = new NavigationPage(new Index());
            }
        }
        protected override void OnSleep()
        {
        }       

        protected override void OnResume()
        {
        }
    }
}
