// Stands in for the phone's Xamarin.Forms platform: the one UI thread (its message loop, timers and
// SynchronizationContext) and the platform services that Xamarin.Forms asks of a phone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    // The UI thread: runs posted work and due timers one at a time, and is the SynchronizationContext where
    // the pages' awaits come back.
    public sealed class UiThread : SynchronizationContext
    {
        readonly object gate = new object();
        readonly Queue<Action> work = new Queue<Action>();
        readonly List<(DateTime Due, TimeSpan Every, Func<bool> Tick)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly Thread thread;
        bool stopping, busy;
        long lastWork;

        public Action AfterWork;            // runs on the UI thread after each piece of work
        public Action<Exception> Crashed;   // an exception that nothing in the app caught

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;
        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action action)
        {
            lock (gate) { work.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public void StartTimer(TimeSpan every, Func<bool> tick)
        {
            lock (gate) { timers.Add((DateTime.UtcNow + every, every, tick)); Monitor.PulseAll(gate); }
        }

        // Runs f on the UI thread and waits for it (at most timeoutMs; then it goes on there alone).
        public T Invoke<T>(Func<T> f, int timeoutMs = 30000)
        {
            if (IsCurrent)
                return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.WaitAsync(TimeSpan.FromMilliseconds(timeoutMs)).GetAwaiter().GetResult();
        }

        public void Invoke(Action a) => Invoke(() => { a(); return 0; });

        // True when nothing is queued or running and no posted work has run for quietMs. Timer ticks do not
        // count, and timers that come due later are not waited for.
        public bool IsQuiet(int quietMs)
        {
            lock (gate)
                return work.Count == 0 && !busy && clock.ElapsedMilliseconds - lastWork >= quietMs;
        }

        public void Stop()
        {
            lock (gate) { stopping = true; Monitor.PulseAll(gate); }
            if (!IsCurrent)
                thread.Join(2000);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next = null;
                bool isTimer = false;
                lock (gate)
                {
                    while (next == null)
                    {
                        if (stopping)
                            return;
                        DateTime now = DateTime.UtcNow;
                        int due = timers.FindIndex(t => t.Due <= now);
                        if (work.Count > 0)
                            next = work.Dequeue();
                        else if (isTimer = due >= 0)
                        {
                            var t = timers[due];
                            timers.RemoveAt(due);
                            next = () => { if (t.Tick()) StartTimer(t.Every, t.Tick); };
                        }
                        else
                            Monitor.Wait(gate, timers.Count == 0 ? TimeSpan.FromMilliseconds(500) : timers.Min(t => t.Due) - now);
                    }
                    busy = true;
                }
                try
                {
                    next();
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    lock (gate) { busy = false; lastWork = isTimer ? lastWork : clock.ElapsedMilliseconds; }
                }
            }
        }
    }

    // What Xamarin.Forms asks of the phone: an Android phone whose main thread is the host's UI thread.
    sealed class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;
        public PlatformServices(UiThread ui) => this.ui = ui;

        public bool IsInvokeRequired => !ui.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => ui.Enqueue(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => ui.StartTimer(interval, callback);
        public Ticker CreateTicker() => new UiTicker(ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri);
        public void QuitApplication() => PhoneHost.Current?.CloseApp();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no app storage on the stand-in phone");
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14,
        };

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await new HttpClient().GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken) : null;
        }
    }

    // Animation frames every 16 ms on the UI thread.
    sealed class UiTicker : Ticker
    {
        readonly UiThread ui;
        bool on;
        public UiTicker(UiThread ui) => this.ui = ui;
        protected override void DisableTimer() => on = false;
        protected override void EnableTimer()
        {
            if (!on && (on = true))
                ui.StartTimer(TimeSpan.FromMilliseconds(16), () => { if (on) SendSignals(); return on; });
        }
    }

    // A 1080 x 1920 pixel screen at density 3, upright.
    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    // The phone's system resources: none that this app reads.
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
