// Stand-in for Xamarin.Forms (package Xamarin.Forms): value types, enums, image sources and XAML helper types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace Xamarin.Forms
{
    public struct Color
    {
        public Color(double r, double g, double b, double a = 1)
        {
            R = r; G = g; B = b; A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static Color FromHex(string hex)
        {
            // Only six digits read right: the alpha byte of "#AARRGGBB" is dropped and A stays 1,
            // and "#F00" becomes 0xF00, giving red 0, green 15/255 and blue 0; Xamarin.Forms
            // accepts #RGB, #ARGB, #RRGGBB and #AARRGGBB.
            uint value = uint.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color(((value >> 16) & 0xff) / 255.0, ((value >> 8) & 0xff) / 255.0, (value & 0xff) / 255.0);
        }

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromHex("FFFFFF");
        public static readonly Color Black = FromHex("000000");
        public static readonly Color Red = FromHex("FF0000");
        public static readonly Color Gray = FromHex("808080");
        public static readonly Color LightGray = FromHex("D3D3D3");
        public static readonly Color WhiteSmoke = FromHex("F5F5F5");
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment; Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            Value = value; GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
    }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1 }
    public enum StackOrientation { Vertical, Horizontal }
    [Flags]
    public enum AbsoluteLayoutFlags { None = 0, PositionProportional = 3, All = 15 }
    public enum SeparatorVisibility { Default, None }
    public enum Aspect { AspectFit }
    public enum TargetIdiom { Phone, Tablet, Desktop }

    public abstract class ImageSource : Element
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = stream };

        /// <summary>
        /// Every string becomes a FileImageSource here, while Xamarin.Forms turns an absolute URI
        /// that is not a file into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source) => FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override string ToString() => File;

        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
    }

    public class Keyboard
    {
        public static Keyboard Text { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
    }

    // OnPlatform and OnIdiom resolve for Device.RuntimePlatform and Device.Idiom.
    public class OnPlatform<T>
    {
        public T Android { get; set; }
        public T iOS { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform) =>
            Device.RuntimePlatform == Device.iOS ? onPlatform.iOS : onPlatform.Android;
    }

    public class OnIdiom<T>
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }

        public static implicit operator T(OnIdiom<T> onIdiom) => Device.Idiom == TargetIdiom.Tablet ? onIdiom.Tablet : onIdiom.Phone;
    }

    // Styles are read and kept without effect.
    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class ResourceDictionary : Dictionary<string, object> { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// Both values are fixed, so OnIdiom and OnPlatform always resolve to Phone and Android; in
        /// Xamarin.Forms they come from the running device.
        /// </summary>
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static string RuntimePlatform => Android;

        /// <summary>
        /// Runs the action at once on the calling thread, where Xamarin.Forms queues it for the
        /// main thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();

        /// <summary>
        /// Only prints the URI, where Xamarin.Forms asks the platform to open it.
        /// </summary>
        public static void OpenUri(Uri uri) => Console.WriteLine("OpenUri: " + uri);
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    // Finds the class that a loaded assembly registers with [assembly: Dependency(typeof(...))]; one instance each.
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                if (instances.TryGetValue(typeof(T), out var found))
                    return (T)found;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (DependencyAttribute dependency in assembly.GetCustomAttributes(typeof(DependencyAttribute), false))
                        if (typeof(T).IsAssignableFrom(dependency.Implementor))
                            return (T)(instances[typeof(T)] = Activator.CreateInstance(dependency.Implementor));
                return null;
            }
        }
    }

    public static class Forms
    {
        /// <summary>
        /// Does nothing, while the platform Forms.Init takes platform arguments and prepares
        /// Xamarin.Forms for use.
        /// </summary>
        public static void Init() { }
    }
}
