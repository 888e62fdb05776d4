// Stand-in for Xamarin.Forms (package Xamarin.Forms): the element tree and the layouts. Headless: layouts only keep their children.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        Element parent;
        internal Dictionary<string, object> NameScope;

        public Element Parent
        {
            get => parent;
            set { parent = value; SetInheritedContext(value?.BindingContext); }
        }

        public string StyleId { get; set; }

        // The element's children in the tree (a layout's children, a page's content, a navigation stack...).
        public IEnumerable<Element> LogicalChildren => ChildElements.Where(child => child != null);

        internal virtual IEnumerable<Element> ChildElements => Enumerable.Empty<Element>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToList())
                child.SetInheritedContext(BindingContext);
        }

        internal void Adopt(Element child)
        {
            if (child != null)
                child.Parent = this;
        }
    }

    public static class NameScopeExtensions
    {
        /// <summary>
        /// Looks only at this element's own NameScope and gives default when it has none;
        /// Xamarin.Forms searches up through the parents for a name scope and throws
        /// InvalidOperationException when none is found.
        /// </summary>
        public static T FindByName<T>(this Element element, string name) =>
            element.NameScope != null && element.NameScope.TryGetValue(name, out var found) ? (T)found : default(T);
    }

    // A collection whose items become children of its owner.
    class ElementCollection<T> : ObservableCollection<T> where T : Element
    {
        readonly Element owner;

        public ElementCollection(Element owner) { this.owner = owner; }

        /// <summary>
        /// Removing or clearing items leaves the old child's Parent set; Xamarin.Forms sets a
        /// removed child's Parent to null.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            owner.Adopt(item);
        }
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public double HeightRequest { get; set; }
        public double WidthRequest { get; set; }
        public Color BackgroundColor { get; set; }
        public Style Style { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        /// <summary>
        /// Always true, and nothing takes focus; in Xamarin.Forms Focus returns whether the
        /// platform gave the element focus.
        /// </summary>
        public bool Focus() => true;

        protected virtual void OnSizeAllocated(double width, double height) { }

        /// <summary>
        /// No layout pass runs here, so OnSizeAllocated is called only through SendSizeAllocated;
        /// Xamarin.Forms calls it whenever layout sets the element's size.
        /// </summary>
        internal void SendSizeAllocated(double width, double height) => OnSizeAllocated(width, height);
    }

    public class View : VisualElement
    {
        public View()
        {
            GestureRecognizers = new ObservableCollection<IGestureRecognizer>();
        }

        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        internal override IEnumerable<Element> ChildElements => GestureRecognizers.OfType<Element>();
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public event EventHandler Tapped;

        // The user's tap on the view that holds this recognizer.
        public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout()
        {
            Children = CreateChildren();
        }

        public IList<T> Children { get; }

        internal virtual IList<T> CreateChildren() => new ElementCollection<T>(this);

        internal override IEnumerable<Element> ChildElements => base.ChildElements.Concat(Children);
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static double AutoSize = -1;

        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.AttachedValues["AbsoluteLayout.LayoutBounds"] = bounds;
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.AttachedValues["AbsoluteLayout.LayoutFlags"] = flags;
    }

    public interface IGridList<T> : IList<T> where T : View
    {
        void Add(View view, int left, int top);
    }

    public class Grid : Layout<View>
    {
        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public new IGridList<View> Children => (IGridList<View>)base.Children;
        public RowDefinitionCollection RowDefinitions { get; set; }
        public ColumnDefinitionCollection ColumnDefinitions { get; set; }
        public double RowSpacing { get; set; }

        internal override IList<View> CreateChildren() => new GridChildren(this);

        public static void SetRow(BindableObject bindable, int value) => bindable.AttachedValues["Grid.Row"] = value;
        public static void SetColumn(BindableObject bindable, int value) => bindable.AttachedValues["Grid.Column"] = value;
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.AttachedValues["Grid.ColumnSpan"] = value;

        sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Grid owner) : base(owner) { }

            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                Add(view);
            }
        }
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public sealed class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition> { }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        View content;

        public View Content
        {
            get => content;
            set { content = value; Adopt(value); }
        }

        internal override IEnumerable<Element> ChildElements => base.ChildElements.Concat(new Element[] { content });
    }

    public class Frame : ContentView
    {
        public bool HasShadow { get; set; }
        public float CornerRadius { get; set; }
        public Color OutlineColor { get; set; }
    }

    public class ScrollView : ContentView { }
}
