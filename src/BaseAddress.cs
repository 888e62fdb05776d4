/*
 * Looks up the platform preferences service through the Xamarin.Forms DependencyService and reads
 * the saved server address string from it, giving null when no implementation is registered.
 */
using Xamarin.Forms;

namespace ZaldaTia
{
    public class BaseAddress 
    {
       IPlatformPreferences prefs;
        string ipAddressDetails = "";


        public IPlatformPreferences getPreferenceDetails()
        {
            prefs = DependencyService.Get<IPlatformPreferences>();
            return prefs;

        }

        public string getConfiguredIPAddressDetails()
        {
            prefs = getPreferenceDetails();
            if (prefs == null)
            {

                ipAddressDetails = null;
            }
            else
            {
                ipAddressDetails = prefs.getString();
            }

            return ipAddressDetails;
        }

    }
}
