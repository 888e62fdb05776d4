/*
 * Declares an Editor subclass that adds no members and changes nothing.
 */
using Xamarin.Forms;

namespace ZaldaTia.CustomControls
{
    public class MyEditor : Editor
    {
    }
}
