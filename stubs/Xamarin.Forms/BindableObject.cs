// Stand-in for Xamarin.Forms (package Xamarin.Forms): bindable objects and {Binding}. Headless: properties are plain values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Keeps no property values itself: each property is an ordinary CLR property of the subclass,
    /// found by name through reflection, whereas Xamarin.Forms stores bindable values behind
    /// BindableProperty with SetValue and GetValue.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        object bindingContext;
        bool hasOwnContext;
        readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
        internal readonly Dictionary<string, object> AttachedValues = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => bindingContext;
            set { hasOwnContext = value != null; SetContext(value); }
        }

        internal void SetInheritedContext(object context)
        {
            if (!hasOwnContext)
                SetContext(context);
        }

        void SetContext(object context)
        {
            if (ReferenceEquals(bindingContext, context))
                return;
            bindingContext = context;
            foreach (var binding in new List<Binding>(bindings.Values))
                binding.Attach(context);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (propertyName != null && bindings.TryGetValue(propertyName, out var binding))
                binding.WriteBack();
        }

        // Entry.Text, Editor.Text, Picker.SelectedIndex, DatePicker.Date, TimePicker.Time and Checkbox.Checked write back.
        protected virtual bool IsTwoWayByDefault(string propertyName) => false;

        internal void SetBinding(string propertyName, string path)
        {
            var property = GetType().GetProperty(propertyName) ?? throw new ArgumentException("No property " + propertyName + " on " + GetType().Name);
            if (bindings.TryGetValue(propertyName, out var old))
                old.Attach(null);
            var binding = new Binding(this, property, path, IsTwoWayByDefault(propertyName));
            bindings[propertyName] = binding;
            binding.Attach(bindingContext);
        }
    }

    public sealed class BindableProperty
    {
        BindableProperty(string propertyName) { PropertyName = propertyName; }

        public string PropertyName { get; }

        /// <summary>
        /// Keeps only the name; Xamarin.Forms' Create also takes the return and declaring types and
        /// a default value.
        /// </summary>
        public static BindableProperty Create(string propertyName) => new BindableProperty(propertyName);
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path) =>
            self.SetBinding(targetProperty.PropertyName, path);
    }

    // One {Binding path} from a target property to its BindingContext; dotted paths follow each step's PropertyChanged.
    sealed class Binding
    {
        readonly BindableObject target;
        readonly PropertyInfo property;
        readonly string[] steps;
        readonly bool twoWay;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        object source;
        bool applying;

        public Binding(BindableObject target, PropertyInfo property, string path, bool twoWay)
        {
            this.target = target;
            this.property = property;
            this.twoWay = twoWay;
            steps = string.IsNullOrEmpty(path) || path == "." ? new string[0] : path.Split('.');
        }

        public void Attach(object newSource)
        {
            foreach (var item in watched)
                item.PropertyChanged -= OnSourceChanged;
            watched.Clear();
            source = newSource;
            Apply();
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || Array.IndexOf(steps, e.PropertyName) >= 0)
                Attach(source);
        }

        void Apply()
        {
            if (source == null)
                return;
            object value = source;
            for (int i = 0; ; i++)
            {
                if (value is INotifyPropertyChanged notifier && !watched.Contains(notifier))
                {
                    notifier.PropertyChanged += OnSourceChanged;
                    watched.Add(notifier);
                }
                if (i == steps.Length)
                    break;
                var step = value.GetType().GetProperty(steps[i]);
                if (step == null)
                    return;
                value = step.GetValue(value);
                if (value == null && i < steps.Length - 1)
                    return;
            }
            applying = true;
            try { property.SetValue(target, TypeConversion.Convert(value, property.PropertyType)); }
            finally { applying = false; }
        }

        /// <summary>
        /// Writing back depends only on IsTwoWayByDefault; unlike Xamarin.Forms' Binding there is
        /// no Mode, converter or string format to set.
        /// </summary>
        public void WriteBack()
        {
            if (!twoWay || applying || source == null || steps.Length == 0)
                return;
            object owner = source;
            for (int i = 0; i < steps.Length - 1 && owner != null; i++)
                owner = owner.GetType().GetProperty(steps[i])?.GetValue(owner);
            var last = owner?.GetType().GetProperty(steps[steps.Length - 1]);
            if (last != null && last.CanWrite)
                last.SetValue(owner, TypeConversion.Convert(property.GetValue(target), last.PropertyType));
        }
    }
}
