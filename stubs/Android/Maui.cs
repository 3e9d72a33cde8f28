// Stand-in for MAUI's Android layer (no Android workload can be installed here). It does the
// platform's part for the app: the main looper, whose dispatcher timers the host fires, the
// app-package files, served from the app's output folder, and the activity lifecycle that creates
// the app's window and makes its page appear and disappear.
using System.Reflection;
using Android.Runtime;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace Android.OS
{
    /// <summary>The app's main thread loop: queued actions and dispatcher timers, run in real time.</summary>
    public sealed class Looper : IDispatcherProvider, IDispatcher
    {
        private readonly Queue<Action> _queue = new();
        private readonly List<Timer> _timers = [];
        private readonly Thread _thread = Thread.CurrentThread;

        public static Looper MainLooper { get; internal set; } = new();

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        public IDispatcher? GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            lock (_queue) _queue.Enqueue(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            var timer = new Timer(_timers) { Interval = delay, IsRepeating = false };
            timer.Tick += (_, _) => action();
            timer.Start();
            return true;
        }

        public IDispatcherTimer CreateTimer() => new Timer(_timers);

        /// <summary>Runs queued actions and due timers until the time is up.</summary>
        public void Run(TimeSpan duration)
        {
            var end = DateTime.UtcNow + duration;
            while (true)
            {
                while (TryDequeue(out var action)) action();
                var next = _timers.MinBy(t => t.Due);   // a timer is listed only while it runs
                var now = DateTime.UtcNow;
                if (next == null || next.Due > end)
                {
                    if (end > now) Thread.Sleep(end - now);
                    return;
                }
                if (next.Due > now) Thread.Sleep(next.Due - now);
                next.Fire();
            }
        }

        private bool TryDequeue(out Action action)
        {
            lock (_queue) return _queue.TryDequeue(out action!);
        }

        private sealed class Timer(List<Timer> timers) : IDispatcherTimer
        {
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning { get; private set; }
            public DateTime Due { get; private set; }
            public event EventHandler? Tick;

            public void Start()
            {
                if (IsRunning) return;
                IsRunning = true;
                Due = DateTime.UtcNow + Interval;
                timers.Add(this);
            }

            public void Stop()
            {
                IsRunning = false;
                timers.Remove(this);
            }

            internal void Fire()
            {
                if (IsRepeating) Due = DateTime.UtcNow + Interval;
                else Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        public static MauiApplication Current { get; private set; } = null!;

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            Android.OS.Looper.MainLooper = new Android.OS.Looper();
            DispatcherProvider.SetCurrent(Android.OS.Looper.MainLooper);
            // FileSystem.SetCurrent is internal; on plain net10.0 its own implementation throws.
            typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, [new AppPackageFileSystem()]);
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }

        private sealed class AppPackageFileSystem : IFileSystem
        {
            public string CacheDirectory => Path.GetTempPath();
            public string AppDataDirectory => AppContext.BaseDirectory;

            public Task<Stream> OpenAppPackageFileAsync(string filename) =>
                Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

            public Task<bool> AppPackageFileExistsAsync(string filename) =>
                Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
        }
    }

    public class MauiAppCompatActivity
    {
        private IWindow? _mauiWindow;

        public Android.Views.Window? Window { get; private set; }

        /// <summary>The app's window that this activity shows.</summary>
        public Controls.Window MauiWindow => (Controls.Window)_mauiWindow!;

        protected virtual void OnCreate()
        {
            Window = new Android.Views.Window();
            var app = MauiApplication.Current;
            _mauiWindow = app.Application.CreateWindow(new ActivationState(new MauiContext(app.Services)));
            _mauiWindow.Created();
        }

        protected virtual void OnResume()
        {
            _mauiWindow!.Resumed();
            _mauiWindow.Activated();
        }

        protected virtual void OnPause()
        {
            _mauiWindow!.Deactivated();
            _mauiWindow.Stopped();
            MauiWindow.Page?.SendDisappearing();
            Window!.ShowSystemBars();
        }

        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        // What Android's activity manager calls as the app starts, leaves and comes back.
        public void PerformCreate() => OnCreate();

        public void PerformResume()
        {
            OnResume();
            OnWindowFocusChanged(true);
        }

        public void PerformPause()
        {
            OnWindowFocusChanged(false);
            OnPause();
        }
    }
}
