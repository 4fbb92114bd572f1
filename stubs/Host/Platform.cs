// Part of the stand-in for the Android host: the Xamarin.Forms platform of this machine. A main
// thread runs a loop on which BeginInvokeOnMainThread, timers and await continuations run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolmeLor.Host
{
    /// <summary>The app's main thread: runs queued actions in order, one at a time.</summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        public Thread Thread { get; }

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == Thread;

        public void Post(Action action) => Queue.Add(action);

        public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new AggregateException(error);
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Console.WriteLine("[unhandled] " + e); }
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop Loop;
        readonly HashSet<Timer> Timers = new HashSet<Timer>();

        public PlatformServices(MainLoop loop)
        {
            Loop = loop;
        }

        public bool IsInvokeRequired => !Loop.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas on Android this follows the device's dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Loop.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Loop.Post(() =>
            {
                lock (Timers)
                    if (!Timers.Contains(timer))
                        return;
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (Timers) { Timers.Remove(timer); timer.Dispose(); }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Stops every timer started so far, as the end of the app's process does.</summary>
        public void StopTimers()
        {
            lock (Timers)
            {
                foreach (var timer in Timers)
                    timer.Dispose();
                Timers.Clear();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Title: case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Ticker CreateTicker() => new LoopTicker(Loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// Throws here, whereas Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the address, whereas Android opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Always a zero size here, whereas Android measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));
    }

    class LoopTicker : Ticker
    {
        readonly MainLoop Loop;
        Timer Timer;

        public LoopTicker(MainLoop loop)
        {
            Loop = loop;
        }

        protected override void EnableTimer() =>
            Timer = new Timer(_ => Loop.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => Timer?.Dispose();
    }

    /// <summary>A landscape tablet of 1280 x 800 device-independent units.</summary>
    class TabletInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed values here, whereas Android reads them from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1920, 1200);
        public override Size ScaledScreenSize => new Size(1280, 800);
        public override double ScalingFactor => 1.5;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The INativeMethods of this machine, registered as Android's NativeMethods would be.
    /// </summary>
    class HostNativeMethods : RalsaRio.INativeMethods
    {
        public void OpenScheme(string url) => Console.WriteLine("[open] " + url);

        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentCulture;

        public string GetVersion() => typeof(App).Assembly.GetName().Version.ToString();

        /// <summary>No job resizes an image; the bytes are handed back as they are.</summary>
        public byte[] ResizeImage(byte[] imageData, float width, float height, int quality, int rotate = 0) => imageData;
    }
}
