// Stand-in for Xamarin.Forms (package Xamarin.Forms): the application, pages and navigation, headless.
// Showing a page calls its OnAppearing, and its OnSizeAllocated once with a phone's portrait size.
// DisplayAlert writes "Alert: <title>: <message>" to standard output and keeps it in Page.Alerts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application current;
        Page mainPage;

        public Application()
        {
            current = this;
        }

        public static Application Current => current;

        public Page MainPage
        {
            get => mainPage;
            set
            {
                mainPage = value;
                Adopt(value);
                value?.SendAppearing();
            }
        }

        /// <summary>
        /// Only OnStart can run here, through SendStart; nothing in this stub sends OnSleep or
        /// OnResume, which Xamarin.Forms calls when the app goes to the background and returns.
        /// </summary>
        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // What the platform head calls once the app has started.
        public void SendStart() => OnStart();

        internal override IEnumerable<Element> ChildElements => new Element[] { mainPage };
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        void InsertPageBefore(Page page, Page before);
    }

    public class Page : VisualElement
    {
        const double PortraitWidth = 360, PortraitHeight = 640;
        static readonly List<string> alerts = new List<string>();
        bool sized;

        public Page()
        {
            Navigation = new NavigationProxy(this);
            ToolbarItems = new ElementCollection<ToolbarItem>(this);
        }

        public string Title { get; set; }
        public FileImageSource Icon { get; set; }
        public Thickness Padding { get; set; }
        public INavigation Navigation { get; }
        public IList<ToolbarItem> ToolbarItems { get; }

        // Each alert shown, as "<title>: <message>".
        public static IReadOnlyList<string> Alerts { get { lock (alerts) return alerts.ToList(); } }

        // Answers the two-button alert from (title, message); when null, the accept button is taken.
        public static Func<string, string, bool> AlertAnswer { get; set; }

        public static void ClearAlerts() { lock (alerts) alerts.Clear(); }

        /// <summary>
        /// The task is already complete on return, while in Xamarin.Forms it completes only once
        /// the user dismisses the dialog.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Record(title, message);
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Record(title, message);
            return Task.FromResult(AlertAnswer?.Invoke(title, message) ?? true);
        }

        static void Record(string title, string message)
        {
            Console.WriteLine("Alert: " + title + ": " + message);
            lock (alerts) alerts.Add(title + ": " + message);
        }

        protected virtual void OnAppearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        internal virtual void SendAppearing()
        {
            OnAppearing();
            if (!sized)
            {
                sized = true;
                SendSizeAllocated(PortraitWidth, PortraitHeight);
            }
        }

        internal override IEnumerable<Element> ChildElements => ToolbarItems;

        // The NavigationPage this page sits in; for a page in none (a popup), the one the app shows.
        internal NavigationPage FindNavigationPage()
        {
            for (Element element = this; element != null; element = element.Parent)
                if (element is NavigationPage navigationPage)
                    return navigationPage;
            return Shown(Application.Current?.MainPage);
        }

        static NavigationPage Shown(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage: return Shown(navigationPage.CurrentPage) ?? navigationPage;
                case MasterDetailPage masterDetail: return Shown(masterDetail.Detail);
                case TabbedPage tabbed: return Shown(tabbed.CurrentPage);
                default: return null;
            }
        }
    }

    // A page's Navigation acts on the NavigationPage the page sits in when it is used.
    sealed class NavigationProxy : INavigation
    {
        readonly Page page;

        public NavigationProxy(Page page) { this.page = page; }

        NavigationPage Target => page.FindNavigationPage()
            ?? throw new InvalidOperationException("This page is in no NavigationPage and the app shows none: there is no stack to act on.");

        public Task PushAsync(Page page) => Target.Push(page);
        public Task<Page> PopAsync() => Target.Pop();
        public void InsertPageBefore(Page page, Page before) => Target.InsertBefore(page, before);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set { content = value; Adopt(value); }
        }

        internal override IEnumerable<Element> ChildElements => base.ChildElements.Concat(new Element[] { content });
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Stack.Add(root);
            Adopt(root);
        }

        public Page CurrentPage => Stack.LastOrDefault();

        internal Task Push(Page page)
        {
            Stack.Add(page);
            Adopt(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (Stack.Count < 2)
                return Task.FromResult<Page>(null);
            var popped = CurrentPage;
            Stack.Remove(popped);
            CurrentPage.SendAppearing();
            return Task.FromResult(popped);
        }

        internal void InsertBefore(Page page, Page before)
        {
            // A before page that is not in the stack makes IndexOf give -1, so List.Insert throws
            // ArgumentOutOfRangeException; Xamarin.Forms throws ArgumentException there.
            Stack.Insert(Stack.IndexOf(before), page);
            Adopt(page);
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        internal override IEnumerable<Element> ChildElements => base.ChildElements.Concat(Stack);
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;
        bool shown;

        public Page Master
        {
            get => master;
            set { master = value; Adopt(value); if (shown) value?.SendAppearing(); }
        }

        public Page Detail
        {
            get => detail;
            set { detail = value; Adopt(value); if (shown) value?.SendAppearing(); }
        }

        public bool IsPresented { get; set; }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            shown = true;
            master?.SendAppearing();
            detail?.SendAppearing();
        }

        internal override IEnumerable<Element> ChildElements => base.ChildElements.Concat(new Element[] { master, detail });
    }

    [ContentProperty("Children")]
    public class TabbedPage : Page
    {
        Page currentPage;
        bool shown;

        public TabbedPage()
        {
            var children = new ElementCollection<Page>(this);
            children.CollectionChanged += (s, e) => { if (currentPage == null && children.Count > 0) CurrentPage = children[0]; };
            Children = children;
        }

        public IList<Page> Children { get; }

        // A tab becoming current is shown.
        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                if (currentPage == value)
                    return;
                currentPage = value;
                if (shown)
                    value?.SendAppearing();
            }
        }

        internal override void SendAppearing()
        {
            base.SendAppearing();
            shown = true;
            currentPage?.SendAppearing();
        }

        internal override IEnumerable<Element> ChildElements => base.ChildElements.Concat(Children);
    }
}
