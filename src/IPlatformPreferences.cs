/*
 * Stores one string under the Preferences key ServerAddress, behind an interface registered with
 * DependencyService; getString gives an empty string until saveString has stored a value.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(ZaldaTia.PlatformPreferences))]
namespace ZaldaTia
{
    // The saved server address, "address[:port]".
    public interface IPlatformPreferences
    {
        string getString();
        void saveString(string value);
    }

    public class PlatformPreferences : IPlatformPreferences
    {
        const string key = "ServerAddress";

        public string getString()
        {
            return Preferences.Get(key, "");
        }

        public void saveString(string value)
        {
            Preferences.Set(key, value);
        }
    }
}
