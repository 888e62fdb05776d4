// Stand-in for ImageCircle.Forms.Plugin (package Xam.Plugins.Forms.ImageCircle): an Image drawn in a circle, headless.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public float BorderThickness { get; set; }
        public Color BorderColor { get; set; } = Color.White;
    }
}
