// The phone's part of ZaldaTia, as a platform head is: initialise Xamarin.Forms, create the app, start it, and print the
// page it shows: its type and title, then each element with a name or a text, with its type, name and text or value.
using System;
using System.Linq;
using Xamarin.Forms;

Forms.Init();
var app = new ZaldaTia.App();
app.SendStart();

var page = app.MainPage;
while (page is NavigationPage navigationPage)
    page = navigationPage.CurrentPage;
Console.WriteLine(page.GetType().FullName + " \"" + page.Title + "\"");
Print(page, 1);

static void Print(Element element, int depth)
{
    foreach (var child in element.LogicalChildren)
    {
        var value = new[] { "Text", "Date", "Time", "SelectedItem", "Checked" }
            .Select(name => child.GetType().GetProperty(name)?.GetValue(child)).FirstOrDefault(v => v != null);
        if (child.StyleId != null || value != null)
            Console.WriteLine(new string(' ', depth * 2) + child.GetType().Name + (child.StyleId != null ? " " + child.StyleId : "") + (value != null ? ": " + value : ""));
        Print(child, depth + 1);
    }
}
