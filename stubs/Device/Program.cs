// The host's part (the device): starts the app as Android would, plays its user from standard input one command a line, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Plugin.CurrentActivity;
using Plugin.LatestVersion;
using Plugin.Media;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

/// <summary>
/// Drives the app as a scripted user: it launches the MainLauncher activity, then runs one command
/// per standard-input line, printing the screen at start and after each, until input ends, quit is
/// read or no activity is left. Commands feeding the device (a push message, opening the newest
/// notification, network access, the camera's file) run on the calling thread, the rest on the UI
/// loop, and each then waits for that loop to go idle. Find looks only at what is visible, an open
/// popup, the menu when presented and the shown page, following just the current child of
/// navigation, tabbed and master-detail pages plus every tab of a shown tabbed page, and matches
/// StyleId, then shown value, then page type name, then a page field of that name; a key ending in
/// #N takes the N-th match. Screen prints that tree indented, then the alert, toasts, opened links,
/// store openings, calls, notifications and loop errors, clearing toasts, links, calls and errors
/// so each shows once.
/// </summary>
public static class Program
{
    static Context System => Android.App.Application.Context;
    static int storeOpenings;

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Console.WriteLine(Screen());
            if (ActivityTask.Top == null)
            {
                Console.WriteLine("(the app closed)");
                break;
            }
        }
        Stop();
    }

    // The user taps the app's icon: the activity marked MainLauncher starts.
    public static void Start()
    {
        var launcher = Assembly.Load("SellaLor.Android").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        System.StartActivity(new Intent(System, launcher));
        UiLoop.WaitIdle();
    }

    // The user swipes the app away: its activities finish.
    public static void Stop()
    {
        UiLoop.Run(() => { while (ActivityTask.Top != null) ActivityTask.Top.Finish(); });
    }

    public static void Run(string line)
    {
        var words = line.Trim().Split(' ', 2);
        string command = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
        var args = rest.Split(' ', 2);
        string name = args[0], value = args.Length > 1 ? args[1] : "";
        switch (command)
        {
            case "notify":
                FirebaseMessagingService.Receive(new RemoteMessage(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")));
                break;
            case "open-notification": ((NotificationManager)System.GetSystemService(Context.NotificationService)).OpenNewest(); break;
            case "network": Connectivity.NetworkAccess = rest == "off" ? NetworkAccess.None : NetworkAccess.Internet; break;
            case "camera": CrossMedia.HandedFile = Path.GetFullPath(rest); break;
            default: UiLoop.Run(() => Act(command, rest, name, value)); break;
        }
        UiLoop.WaitIdle();
    }

    static void Act(string command, string rest, string name, string value)
    {
        switch (command)
        {
            case "tap": Tap(Find(rest)); break;
            case "type":
                if (Find(name) is InputView input) input.Text = value;
                else ((dynamic)Find(name)).Type(value);
                break;
            case "pick":
                // the picker's name or, for one without, its shown value (which may hold spaces)
                var key = Shown().SelectMany(Visible).SelectMany(e => new[] { e.StyleId, Value(e) }).Where(k => k != null && rest.StartsWith(k + " ")).OrderBy(k => k.Length).FirstOrDefault();
                if (key != null) (name, value) = (key, rest.Substring(key.Length + 1));
                var picker = (Picker)Find(name);
                picker.SelectedIndex = int.TryParse(value, out var index) ? index : picker.DisplayedItems.ToList().IndexOf(value);
                break;
            case "date": ((DatePicker)Find(name)).Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
            case "check":
                if (Find(name) is Switch toggle) toggle.IsToggled = value == "on";
                else ((dynamic)Find(name)).IsChecked = value == "on";
                break;
            case "item": ((dynamic)Find(name)).SendItemTapped(int.Parse(value)); break;
            case "swipe": ((dynamic)Find(name)).SwipeItem(int.Parse(value)); break;
            case "answer": Alert.Current.Answer(rest); break;
            case "back": CrossCurrentActivity.Current.Activity.OnBackPressed(); break;
            case "menu":
                ((MasterDetailPage)Application.Current.MainPage).IsPresented = true;
                if (rest != "") Tap(Find(rest));
                break;
            default: throw new ArgumentException("unknown command " + command);
        }
    }

    // A button is clicked, a view with a tap gesture tapped, a list row tapped (the nearest of these around the element).
    static void Tap(Element element)
    {
        for (var e = element; e != null; e = e.Parent)
        {
            if (e is Page tab && tab.Parent is TabbedPage tabs) { tabs.CurrentPage = tab; return; }
            if (e is Button button) { button.SendClicked(); return; }
            if (e is MenuItem item) { item.Activate(); return; }
            var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps?.Count > 0) { taps.ForEach(g => g.SendTapped((View)e)); return; }
            if (Row(e) >= 0) { ((dynamic)e.Parent).SendItemTapped(Row(e)); return; }
        }
        throw new ArgumentException("nothing to tap there");
    }

    static int Row(Element e)
    {
        var rows = e.Parent?.GetType().GetProperty("Rows")?.GetValue(e.Parent) as IEnumerable<object>;
        return rows?.ToList().IndexOf(e) ?? -1;
    }

    // What the user sees: an open popup, the menu when shown, the page.
    static IEnumerable<Element> Shown()
    {
        var menu = Application.Current.MainPage as MasterDetailPage;
        return new Element[] { PopupNavigation.Instance.PopupStack.LastOrDefault(), menu?.IsPresented == true ? menu.Master : null, Application.Current.ShownPage }
            .Where(e => e != null);
    }

    static Element Find(string key)
    {
        var visible = Shown().SelectMany(Visible).ToList();
        visible.AddRange(visible.OfType<TabbedPage>().SelectMany(t => t.Children).Except(visible).ToList());
        // KEY#N: the N-th of that name or text (tabs of one title, repeated links)
        int hash = key.LastIndexOf('#'), skip = hash > 0 && int.TryParse(key.Substring(hash + 1), out int nth) ? nth - 1 : 0;
        key = skip > 0 || key.EndsWith("#1") ? key.Substring(0, hash) : key;
        return visible.Where(e => e.StyleId == key).Skip(skip).FirstOrDefault() ?? visible.Where(e => Value(e) == key).Skip(skip).FirstOrDefault()
            ?? visible.FirstOrDefault(e => e is Page && e.GetType().Name == key)
            // a page built in code: its field of that name, as x:Name gives one
            ?? visible.OfType<Page>().Select(p => p.GetType().GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(p)).OfType<Element>().FirstOrDefault(visible.Contains)
            ?? throw new ArgumentException("nothing named or showing " + key);
    }

    static IEnumerable<Element> Visible(Element e)
    {
        if (e is VisualElement { IsVisible: false })
            return Enumerable.Empty<Element>();
        return new[] { e }.Concat(Children(e).SelectMany(Visible));
    }

    // Of a page that holds pages, the one shown.
    static List<Element> Children(Element e)
    {
        var children = e is MasterDetailPage m ? new Element[] { m.Detail } : e is NavigationPage n ? new Element[] { n.CurrentPage }
            : e is TabbedPage t ? new Element[] { t.CurrentPage } : e.LogicalChildren;
        return children.Where(c => c != null).ToList();
    }

    static string Value(Element e) => e switch
    {
        Page page => page.Title,
        Picker p => $"{p.DisplayedItems.ElementAtOrDefault(p.SelectedIndex)} of [{string.Join(", ", p.DisplayedItems)}]",
        DatePicker d => d.Date.ToString("yyyy-MM-dd"),
        Switch s => s.IsToggled ? "on" : "off",
        CheckBox c => c.IsChecked ? "on" : "off",
        Image i => i.Source?.ToString(),
        Button b when string.IsNullOrEmpty(b.Text) => b.ImageSource?.ToString(),
        Label l when l.FormattedText != null => l.FormattedText.ToString(),
        InputView v when string.IsNullOrEmpty(v.Text) => v.Placeholder == null ? null : "(" + v.Placeholder + ")",
        _ => e.GetType().GetProperties().FirstOrDefault(p => p.Name == "Text")?.GetValue(e) as string
    };

    static void Print(StringBuilder screen, Element e, int level)
    {
        if (e is VisualElement { IsVisible: false })
            return;
        string line = e is MasterDetailPage || e is NavigationPage || e is TabbedPage ? null
            : e is Page page ? $"page {e.GetType().Name} \"{page.Title}\""
            : Row(e) >= 0 ? $"item {Row(e)}:{(Value(e) != null ? " " + Value(e) : "")}"
            : e.StyleId != null || Value(e) != null ? $"{e.GetType().Name}{(e.StyleId != null ? " " + e.StyleId : "")}{(Value(e) != null ? ": " + Value(e) : "")}" : null;
        if (line != null)
            screen.Append(' ', 2 * level).AppendLine(line);
        foreach (var child in Children(e))
            Print(screen, child, line != null ? level + 1 : level);
        if (e is TabbedPage tabs)
            screen.Append(' ', 2 * level).AppendLine($"tabs: {string.Join(" | ", tabs.Children.Select(c => c.Title))}");
    }

    public static string Screen()
    {
        return UiLoop.Run(() =>
        {
            var screen = new StringBuilder();
            var shown = Shown().ToList();
            foreach (var e in shown.AsEnumerable().Reverse())
            {
                if (e != Application.Current.ShownPage)
                    screen.AppendLine(e is Rg.Plugins.Popup.Pages.PopupPage ? "popup:" : "menu:");
                Print(screen, e, e == Application.Current.ShownPage ? 0 : 1);
            }
            var alert = Alert.Current;
            if (alert != null)
                screen.AppendLine($"alert: {alert.Title}: {alert.Message} [{string.Join("] [", alert.Buttons)}]");
            Android.Widget.Toast.Shown.ForEach(t => screen.AppendLine("toast: " + t));
            Android.Widget.Toast.Shown.Clear();
            // what opened outside the app: a link, the app's store page, the dialler
            lock (Device.OpenedUris)
            {
                Device.OpenedUris.ForEach(u => screen.AppendLine("opened: " + u));
                Device.OpenedUris.Clear();
            }
            for (; storeOpenings < LatestVersionImplementation.StoreOpenings; storeOpenings++)
                screen.AppendLine("opened: the app's store page");
            lock (PhoneCallTask.Calls)
            {
                PhoneCallTask.Calls.ForEach(n => screen.AppendLine("call: " + n));
                PhoneCallTask.Calls.Clear();
            }
            foreach (var n in ((NotificationManager)System.GetSystemService(Context.NotificationService)).Notifications)
                screen.AppendLine($"notification: {n.Title}: {n.Text}");
            lock (UiLoop.Errors)
            {
                UiLoop.Errors.ForEach(e => screen.AppendLine("error: " + e.Message));
                UiLoop.Errors.Clear();
            }
            return screen.ToString().TrimEnd();
        });
    }
}
