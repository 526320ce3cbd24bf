// Stands in for the phone's Xamarin.Forms platform: starts the stand-in server and App, follows the shown
// page (Appearing, Disappearing, IsPlatformEnabled), delivers alerts, toasts and app closing, and carries
// out a user's commands, each followed by the screen once the app has finished what the command started.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARSALIX.Services;
using Microsoft.AspNetCore.Builder;
using PanCardView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed class PhoneHost : IAsyncDisposable
    {
        public static PhoneHost Current { get; private set; }

        // How long the UI thread must stay quiet before the screen is drawn, and how long a command may take at most.
        public int QuietMs = 250, CapMs = 15000;
        public string Url { get; }
        public bool Closed { get; private set; }
        public UiThread Ui { get; }

        WebApplication server;
        readonly Capture captured = new Capture();
        readonly TextWriter stdout = Console.Out;
        readonly List<object> alerts = new List<object>();   // AlertArguments or ActionSheetArguments, newest last
        Page root, shown;
        bool stopped;
        static int requests;       // this process's HttpClient requests in flight
        static long lastAnswer;    // when the last one's answer began (its body is read after that, then its await comes back)
        static bool registered;

        PhoneHost(WebApplication server, string url)
        {
            (this.server, Url) = (server, url);
            Console.SetOut(captured);
            Ui = new UiThread { Crashed = Crash, AfterWork = FollowShown };
        }

        /// <summary>Starts the stand-in server on 127.0.0.1:port (0: a free one), points the app at it, sets up
        /// the platform on a new UI thread and creates App there. One host at a time: a running one is stopped.</summary>
        public static async Task<PhoneHost> StartAsync(int port = 0)
        {
            if (Current != null)
                await Current.StopAsync();
            // The requests' answers come back through pool threads: enough from the start that callers blocked on
            // commands (and the in-process server) never hold them up while the pool grows.
            ThreadPool.GetMinThreads(out int workers, out int io);
            ThreadPool.SetMinThreads(Math.Max(workers, 16), Math.Max(io, 16));
            var (server, url) = await Server.CompanyServer.StartAsync(port);
            Environment.SetEnvironmentVariable("SERVER_URL", url);   // before App's type is first touched
            var host = Current = new PhoneHost(server, url);
            host.Ui.Invoke(host.Boot);
            host.Settle();
            return host;
        }

        void Boot()
        {
            Device.PlatformServices = new PlatformServices(Ui);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            if (!registered)
            {
                registered = true;
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<IMessage>(new Toast());
                DependencyService.RegisterSingleton<ICloseApplication>(new Closer());
                CountRequests();
            }
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => alerts.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => alerts.Add(args));
            StartApp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartApp()
        {
            GARSALIX.App.pUrl = Url;    // a second start in one process finds App's settings already read
            var app = new GARSALIX.App();
            // A phone's platform takes a new main page on its UI thread only: one set from another thread is a crash.
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && !Ui.IsCurrent)
                    Crash(new InvalidOperationException("the main page was set off the UI thread"));
            };
            FollowShown();
            app.SendStart();
        }

        public async Task StopAsync()
        {
            if (stopped)
                return;
            stopped = Closed = true;
            if (Current == this)
                Current = null;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Ui.Stop();
            Application.ClearCurrent();
            Environment.SetEnvironmentVariable("DEVICE_NETWORK", null);   // the next phone starts online
            Console.SetOut(stdout);
            await StopServerAsync();
        }

        /// <summary>Stops the stand-in server alone (the app's requests then fail, as with no connection).</summary>
        public async Task StopServerAsync()
        {
            if (server == null)
                return;
            await server.StopAsync();
            await server.DisposeAsync();
            server = null;
        }

        /// <summary>Starts the stand-in server again on the same port; its state is kept.</summary>
        public async Task StartServerAsync() => server = (await Server.CompanyServer.StartAsync(new Uri(Url).Port)).App;

        public ValueTask DisposeAsync() => new ValueTask(StopAsync());

        // ICloseApplication, QuitApplication, or a back press that nothing takes: the app ends, and so does the host.
        internal void CloseApp()
        {
            if (!Closed)
                Console.WriteLine("app closed");
            Closed = true;
        }

        void Crash(Exception e)
        {
            Console.WriteLine($"crash: {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        // Follows the shown page: Disappearing for the old one, IsPlatformEnabled and Appearing for the new.
        void FollowShown()
        {
            var app = Application.Current;
            if (app == null || Closed)
                return;
            Show(ref root, app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage);
            Show(ref shown, Leaf(root));
        }

        static void Show(ref Page old, Page page)
        {
            if (page == old)
                return;
            old?.SendDisappearing();
            old = page;
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        // The page a user sees inside a container: a tab's, the top of a navigation stack, a Shell tab's top
        // page (its first page made when the tab is first shown).
        static Page Leaf(Page page) => page switch
        {
            Shell shell when shell.CurrentItem?.CurrentItem is ShellSection section =>
                Leaf(section.Stack.Count > 1 ? section.Stack.Last() : ((IShellContentController)section.CurrentItem).GetOrCreateContent()),
            NavigationPage nav when nav.CurrentPage != null => Leaf(nav.CurrentPage),
            TabbedPage tabs when tabs.CurrentPage != null => Leaf(tabs.CurrentPage),
            FlyoutPage flyout when flyout.Detail != null => Leaf(flyout.Detail),
            _ => page,
        };

        // The title bar of the container that shows the page: a Shell's, or a NavigationPage's.
        View TitleView(Page page) =>
            root is Shell ? Shell.GetTitleView(page) : page.Parent is NavigationPage ? NavigationPage.GetTitleView(page) : null;

        // The tabs a user sees: a Shell's bottom tabs (unless the page hides them), or a TabbedPage's.
        List<(string Title, bool Current, Action Select)> Tabs()
        {
            if (root is Shell shell && shell.CurrentItem is ShellItem item && Shell.GetTabBarIsVisible(shown))
                return item.Items.Where(s => s.IsVisible).Select(s => (s.Title, s == item.CurrentItem, (Action)(() => item.CurrentItem = s))).ToList();
            if (shown?.Parent is TabbedPage tabbed)
                return tabbed.Children.Select(c => (c.Title, c == tabbed.CurrentPage, (Action)(() => tabbed.CurrentPage = c))).ToList();
            return new List<(string, bool, Action)>();
        }

        Screen Draw()
        {
            FollowShown();
            var screen = new Screen(shown, TitleView(shown));
            var tabs = Tabs();
            if (tabs.Count > 0)
                screen.Lines.Add("tabs: " + string.Join(" ", tabs.Select(t => t.Current ? $"[{t.Title}]" : t.Title)));
            if (alerts.LastOrDefault() is AlertArguments alert)
                screen.Lines.Add($"alert: {alert.Title}\n  {alert.Message}\n  " + Buttons(new[] { alert.Accept, alert.Cancel }));
            else if (alerts.LastOrDefault() is ActionSheetArguments sheet)
                screen.Lines.Add($"sheet: {sheet.Title}\n  " + Buttons(Choices(sheet)));
            return screen;
        }

        static string Buttons(IEnumerable<string> choices) => string.Join(" ", choices.Where(c => c != null).Select(c => $"<{c}>"));

        static IEnumerable<string> Choices(ActionSheetArguments sheet) =>
            new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(c => c != null);

        // Lets the app finish what was started: queued work, its requests to the server and their answers.
        void Settle()
        {
            var clock = Stopwatch.StartNew();
            while (!Closed && clock.ElapsedMilliseconds < CapMs && !(Ui.IsQuiet(QuietMs) && Volatile.Read(ref requests) == 0
                && Environment.TickCount64 - Volatile.Read(ref lastAnswer) >= QuietMs))
                Thread.Sleep(10);
        }

        /// <summary>Carries out one user command; returns what was printed meanwhile (server, devices, toasts),
        /// what the command says if it found nothing, then the screen.</summary>
        public string Command(string line)
        {
            line = (line ?? "").Trim();
            string verb = line.Split(' ')[0].ToLowerInvariant(), rest = line.Substring(verb.Length).Trim(), said = null;
            if (Closed || verb == "quit")
            {
                said = Closed ? "the app is closed\n" : "";
                StopAsync().GetAwaiter().GetResult();
                return captured.Take() + said;
            }
            if (verb == "network")
                said = Network(rest);
            else
                try { said = Ui.Invoke(() => Do(verb, rest)); }
                catch (Exception e) { said = "crash: " + e.Message; }
            Settle();
            string screen = Closed ? "" : Ui.Invoke(() => Draw().ToString());
            if (Closed)
                StopAsync().GetAwaiter().GetResult();
            return captured.Take() + (said != null ? said + "\n" : "") + screen;
        }

        // The device's network: off, the connectivity stand-in says so and the server is stopped, so that no request
        // reaches it; on, both come back (the server's state is kept). Runs off the UI thread, which the server's
        // stopping may need.
        string Network(string state)
        {
            if (state != "off" && state != "on")
                return "network off or network on";
            Environment.SetEnvironmentVariable("DEVICE_NETWORK", state == "off" ? "off" : null);
            Task.Run(() => state == "off" ? StopServerAsync() : server == null ? StartServerAsync() : Task.CompletedTask).GetAwaiter().GetResult();
            return null;
        }

        // One command on the UI thread; returns what to say when it finds nothing (and changes nothing), else null.
        string Do(string verb, string rest)
        {
            Screen screen = Draw();
            if (alerts.Count > 0 && verb != "answer" && verb != "show")
                return "an alert is open: answer it first";
            switch (verb)
            {
                case "show":
                    return null;
                case "tap":
                    return Tap(screen.Targets.FirstOrDefault(t => t.Matches(rest)), rest);
                case "row":
                    string[] parts = rest.Split(' ', 2);
                    if (!int.TryParse(parts[0], out int n) || n < 1 || n > screen.Rows.Count)
                        return $"no row {parts[0]}";
                    Row row = screen.Rows[n - 1];
                    if (parts.Length == 1)
                        row.Tap();
                    return parts.Length == 1 ? null : Tap(row.Targets.FirstOrDefault(t => t.Matches(parts[1])), $"{parts[1]} in row {n}");
                case "type":
                    var (name, input) = screen.Inputs.Where(i => Starts(rest, i.Name)).OrderByDescending(i => i.Name.Length).FirstOrDefault();
                    if (input == null)
                        return $"no field to type in: {rest}";
                    if (!input.IsEnabled || input.IsReadOnly)
                        return $"{name} is not enabled";
                    Type(input, rest.Substring(name.Length).TrimStart());
                    return null;
                case "date":
                    var (pname, picker) = screen.Dates.Where(d => Starts(rest, d.Name)).OrderByDescending(d => d.Name.Length).FirstOrDefault();
                    if (picker == null)
                        return $"no date to pick: {rest}";
                    string text = rest.Substring(pname.Length).Trim();
                    if (!DateTime.TryParseExact(text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                        return $"not a date (dd/MM/yyyy): {text}";
                    if (!picker.IsEnabled || date < picker.MinimumDate || date > picker.MaximumDate)
                        return $"{pname} does not take {text}";
                    picker.Date = date;
                    return null;
                case "tab":
                    var tab = Tabs().FirstOrDefault(t => string.Equals(t.Title?.Trim(), rest, StringComparison.OrdinalIgnoreCase));
                    if (tab.Select == null)
                        return $"no tab: {rest}";
                    tab.Select();
                    return null;
                case "swipe":
                    string[] swipe = rest.Split(' ', 2);
                    if (swipe[0] != "left" && swipe[0] != "right")
                        return "swipe left or swipe right, then a carousel's name if not the lower one";
                    var carousel = swipe.Length == 1 ? screen.Carousels.LastOrDefault() : screen.Carousels.FirstOrDefault(c => c.StyleId == swipe[1].Trim());
                    return carousel == null && swipe.Length > 1 ? $"no carousel to swipe: {swipe[1]}" : Swipe(carousel, swipe[0] == "left");
                case "back":
                    // Android hands the press to the top page (a modal's pops it); when nothing takes it, the app ends.
                    if (!root.SendBackButtonPressed())
                        CloseApp();
                    return null;
                case "answer":
                    return Answer(rest);
                default:
                    return $"unknown command: {verb} (tap, row, type, date, tab, swipe, network, back, answer, show, quit)";
            }
        }

        static string Tap(Target target, string what)
        {
            if (target == null)
                return $"nothing to tap: {what}";
            if (!target.Element.IsEnabled)
                return $"{what} is not enabled";
            target.Tap();
            return null;
        }

        static bool Starts(string text, string name) =>
            !string.IsNullOrEmpty(name) && text.StartsWith(name, StringComparison.OrdinalIgnoreCase) && (text.Length == name.Length || text[name.Length] == ' ');

        // What a user's typing does: the field takes the text (as much as it holds), then the keyboard's return
        // key is pressed (an Entry's Completed, a SearchBar's search).
        static void Type(InputView input, string text)
        {
            input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
            if (input is Entry entry)
                entry.SendCompleted();
            else if (input is SearchBar bar)
                ((ISearchBarController)bar).OnSearchButtonPressed();
        }

        // A swipe on the shown carousel: it moves itself where its panning is on; else the swipe reaches the
        // swipe recognizers in the shown item's view.
        static string Swipe(CardsView cards, bool left)
        {
            if (cards == null)
                return "no carousel to swipe";
            if (cards.IsPanInteractionEnabled)
            {
                cards.Swipe(left);    // at an end of a carousel that does not cycle, it stays
                return null;
            }
            var direction = left ? SwipeDirection.Left : SwipeDirection.Right;
            var found = new List<(View, SwipeGestureRecognizer)>();
            void Collect(Element e)
            {
                if (e is View v)
                    found.AddRange(v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(s => s.Direction.HasFlag(direction)).Select(s => (v, s)));
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            if (cards.CurrentView != null)
                Collect(cards.CurrentView);
            foreach (var (view, swipe) in found)
                swipe.SendSwiped(view, direction);
            return found.Count == 0 ? "the carousel does not take a swipe" : null;
        }

        string Answer(string choice)
        {
            bool Is(string c) => string.Equals(c?.Trim(), choice, StringComparison.OrdinalIgnoreCase);
            switch (alerts.LastOrDefault())
            {
                case AlertArguments alert when Is(alert.Accept) || Is(alert.Cancel):
                    alerts.Remove(alert);
                    alert.SetResult(Is(alert.Accept));
                    return null;
                case ActionSheetArguments sheet when Choices(sheet).Any(Is):
                    alerts.Remove(sheet);
                    sheet.SetResult(Choices(sheet).First(Is));
                    return null;
                case null:
                    return "no alert to answer";
                default:
                    return $"no such choice: {choice}";
            }
        }

        // Counts this process's HttpClient requests in flight, from the HTTP handler's diagnostic events.
        static void CountRequests() => DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                        Interlocked.Increment(ref requests);
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    {
                        Volatile.Write(ref lastAnswer, Environment.TickCount64);
                        Interlocked.Decrement(ref requests);
                    }
                }), (name, a, b) => true);
        }));

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) => this.next = next;
            public void OnNext(T value) => next(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        // What the app, its devices and the server print, kept for the next screen.
        sealed class Capture : TextWriter
        {
            readonly StringBuilder text = new StringBuilder();
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value) { lock (text) text.Append(value); }
            public override void Write(string value) { lock (text) text.Append(value); }
            public string Take() { lock (text) { string s = text.ToString(); text.Clear(); return s; } }
        }

        sealed class Toast : IMessage
        {
            public void ShortAlert(string message) => Console.WriteLine("toast: " + message);
        }

        sealed class Closer : ICloseApplication
        {
            public void closeApplication() => Current?.CloseApp();
        }
    }
}
