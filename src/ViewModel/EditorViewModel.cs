/*
 * Holds a bindable placeholder and text pair for an editor, with the placeholder taken from the
 * constructor message; both setters notify only on a real change, through SetProperty.
 */
using Xamarin.Forms;

namespace ZaldaTia.ViewModel
{
    public class EditorViewModel : BaseViewModel
    {
        protected string placeholder;
        protected string text;
        public EditorViewModel(string message)
        {
            Placeholder = message;
        }

        public string Placeholder
        {
            get { return placeholder; }
            set { SetProperty(ref placeholder, value); }
        }
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }
    }
}
