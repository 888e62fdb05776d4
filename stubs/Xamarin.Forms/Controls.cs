// Stand-in for Xamarin.Forms (package Xamarin.Forms): the controls, headless. The Send*/Activate/BeginRefresh members are the user's actions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Label : View
    {
        public string Text { get; set; }
        public FontAttributes FontAttributes { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command");
        ICommand command;

        public string Text { get; set; }
        public double FontSize { get; set; }
        public event EventHandler Clicked;

        // A Button with a Command is enabled as the Command's CanExecute says.
        public ICommand Command
        {
            get => command;
            set
            {
                if (command != null)
                    command.CanExecuteChanged -= OnCanExecuteChanged;
                command = value;
                if (command != null)
                    command.CanExecuteChanged += OnCanExecuteChanged;
                OnCanExecuteChanged(this, EventArgs.Empty);
            }
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => IsEnabled = command?.CanExecute(null) ?? true;

        // The user's tap: runs the Command (when it can execute), then raises Clicked.
        public void SendClicked()
        {
            if (!IsEnabled)
                return;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public Command(Action execute) : this(execute, () => true) { }
        public Command(Action execute, Func<bool> canExecute)
        {
            this.execute = _ => execute();
            this.canExecute = _ => canExecute();
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute(parameter);
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// oldTextValue is dropped, so there is no OldTextValue, which Xamarin.Forms'
        /// TextChangedEventArgs has.
        /// </summary>
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            NewTextValue = newTextValue;
        }

        public string NewTextValue { get; }
    }

    // Entry and Editor: typing sets Text, which raises TextChanged and writes back to a binding.
    public abstract class InputView : View
    {
        string text;

        public string Text
        {
            get => text;
            set
            {
                if (text == value)
                    return;
                var old = text;
                text = value;
                OnPropertyChanged();
                TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }

        public Keyboard Keyboard { get; set; }
        public string Placeholder { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;

        protected override bool IsTwoWayByDefault(string propertyName) => propertyName == nameof(Text);
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public class Editor : InputView { }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
        public Color Color { get; set; }
    }

    public class BoxView : View { }

    public class Picker : View
    {
        int selectedIndex = -1;

        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => SelectedIndex = Math.Min(selectedIndex, Items.Count - 1);
            Items = items;
        }

        public string Title { get; set; }
        public IList<string> Items { get; }
        public event EventHandler SelectedIndexChanged;

        // The user's pick sets SelectedIndex (or SelectedItem); a change raises SelectedIndexChanged.
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                value = Math.Max(-1, Math.Min(value, Items.Count - 1));
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedItem));
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get => selectedIndex >= 0 ? Items[selectedIndex] : null;
            set => SelectedIndex = Items.IndexOf(value as string);
        }

        /// <summary>
        /// Only SelectedIndex writes back here; in Xamarin.Forms SelectedItem is two-way by default
        /// as well.
        /// </summary>
        protected override bool IsTwoWayByDefault(string propertyName) => propertyName == nameof(SelectedIndex);
    }

    public class DateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both dates are dropped; Xamarin.Forms' DateChangedEventArgs exposes them as OldDate and
        /// NewDate.
        /// </summary>
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;

        public string Format { get; set; }
        public event EventHandler<DateChangedEventArgs> DateSelected;

        // The user's choice of a date; a change raises DateSelected.
        public DateTime Date
        {
            get => date;
            set
            {
                // Only the time of day is cut off; this stub has no MinimumDate or MaximumDate,
                // which Xamarin.Forms' DatePicker clamps Date to.
                value = value.Date;
                if (date == value)
                    return;
                var old = date;
                date = value;
                OnPropertyChanged();
                DateSelected?.Invoke(this, new DateChangedEventArgs(old, value));
            }
        }

        protected override bool IsTwoWayByDefault(string propertyName) => propertyName == nameof(Date);
    }

    public class TimePicker : View
    {
        TimeSpan time;

        public string Format { get; set; }

        public TimeSpan Time
        {
            get => time;
            set
            {
                if (time == value)
                    return;
                time = value;
                OnPropertyChanged();
            }
        }

        protected override bool IsTwoWayByDefault(string propertyName) => propertyName == nameof(Time);
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) { SelectedItem = selectedItem; }

        public object SelectedItem { get; }
    }

    public class ListView : View
    {
        object selectedItem;

        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public int RowHeight { get; set; }
        public bool HasUnevenRows { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        // The user's tap on a row sets SelectedItem, which raises ItemSelected.
        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value))
                    return;
                selectedItem = value;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        // The user's pull to refresh.
        public void BeginRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        // The rows as shown: a cell per item from ItemTemplate, with the item as its BindingContext.
        public IReadOnlyList<Cell> TemplatedItems
        {
            get
            {
                var cells = new List<Cell>();
                foreach (var item in ItemsSource ?? Enumerable.Empty<object>())
                {
                    // Without an ItemTemplate this stub makes a ViewCell holding a Label;
                    // Xamarin.Forms makes a TextCell with the item's text.
                    var cell = ItemTemplate?.CreateContent() as Cell ?? new ViewCell { View = new Label { Text = Convert.ToString(item) } };
                    cell.Parent = this;
                    cell.BindingContext = item;
                    // Every read of TemplatedItems builds fresh cells and raises Appearing on
                    // each; Xamarin.Forms keeps the cells in one list and raises Appearing when a
                    // cell is shown.
                    cell.SendAppearing();
                    cells.Add(cell);
                }
                return cells;
            }
        }
    }

    public abstract class Cell : Element
    {
        public event EventHandler Appearing;

        internal void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set { view = value; Adopt(value); }
        }

        internal override IEnumerable<Element> ChildElements => new Element[] { view };
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate; }

        public object CreateContent() => loadTemplate();
    }

    /// <summary>
    /// This stub's MenuItem has no Command, so Activate only raises Clicked; in Xamarin.Forms
    /// activation also runs the item's Command.
    /// </summary>
    public class MenuItem : Element
    {
        public string Text { get; set; }
        public event EventHandler Clicked;

        // The user's tap on the item.
        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ToolbarItem : MenuItem { }

    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
    }

    public class Span
    {
        public string Text { get; set; }
        public Color ForegroundColor { get; set; }
    }
}
