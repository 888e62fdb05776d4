// Stand-in for Messier16.Forms.Controls (package Messier16.Forms.Controls): the Checkbox, headless; ticking sets Checked,
// which writes back to a binding.
using Xamarin.Forms;

namespace Messier16.Forms.Controls
{
    public class Checkbox : View
    {
        bool isChecked;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                OnPropertyChanged();
            }
        }

        protected override bool IsTwoWayByDefault(string propertyName) => propertyName == nameof(Checked);
    }
}
