using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelreRio.Host
{
    /// <summary>
    /// The Forms platform's part, headless: what Forms.Init and the renderers do on a phone. It is the main thread's
    /// single-thread SynchronizationContext (work waits in a queue until <see cref="Pump"/> runs it), the
    /// IPlatformServices, and the renderers' duties: creating the current Shell page, enabling pages, answering alert,
    /// action-sheet and prompt requests. The thread that calls <see cref="Start"/> (or <see cref="Init"/>) is the main
    /// thread: pump and drive the app only from it. Starting again gives a fresh app; Preferences, SecureStorage and
    /// <see cref="SavedProperties"/> stay, as on the same device (StandIn.Reset() clears the device), and stay between
    /// runs where StandIn.KeepStateIn keeps them.
    /// </summary>
    public sealed partial class HeadlessPlatform : SynchronizationContext, IPlatformServices, IDisposable
    {
        static readonly object _subscriber = new object();
        static bool _subscribed;
        static int _httpInFlight;

        readonly object _lock = new object();
        readonly Queue<(SendOrPostCallback Callback, object State, bool Background)> _queue = new Queue<(SendOrPostCallback, object, bool)>();
        readonly SemaphoreSlim _signal = new SemaphoreSlim(0);
        readonly List<Timer> _timers = new List<Timer>();
        readonly Thread _mainThread = Thread.CurrentThread;
        int _operations;
        bool _disposed;
        Page _mainPage;
        DateTime _lastActivity = DateTime.UtcNow;

        /// <summary>The running platform (the last one started).</summary>
        public static new HeadlessPlatform Current { get; private set; }

        /// <summary>Application.Properties as the app saved them; kept across restarts in one process, and in the file
        /// properties.json of <see cref="StandIn.StateDirectory"/> when the device's state is kept between runs.</summary>
        public static Dictionary<string, object> SavedProperties { get; } = new Dictionary<string, object>();

        public Application App { get; private set; }

        /// <summary>Replies for the next dialogs, in order: "OK", "Cancel", a button's text, a prompt's text.</summary>
        public Queue<string> Answers { get; } = new Queue<string>();

        /// <summary>Every dialog the app showed, oldest first.</summary>
        public List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>Pumping and settling end after this long in any case.</summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>No main-thread work for this long counts as idle.</summary>
        public TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(100);

        /// <summary>A running async void (a command) that posts nothing for this long no longer holds up settling: it may
        /// wait for a long delay or for the user.</summary>
        public TimeSpan BusyGrace { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>Sets up the Forms platform on the calling thread, which becomes the main thread.</summary>
        public static HeadlessPlatform Init(string runtimePlatform = Device.Android)
        {
            Current?.Dispose();
            var platform = new HeadlessPlatform { RuntimePlatform = runtimePlatform };
            Current = platform;
            SetSynchronizationContext(platform);
            Device.PlatformServices = platform;
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            SubscribeOnce();
            return platform;
        }

        /// <summary>Init, then creates the app (as the head's LoadApplication does), sends start and settles.</summary>
        public static HeadlessPlatform Start(Func<Application> createApp, string runtimePlatform = Device.Android)
        {
            var platform = Init(runtimePlatform);
            platform.App = createApp();
            platform.Refresh();
            platform.App.SendStart();
            platform.Settle();
            return platform;
        }

        public void Dispose()
        {
            // As the head's renderers do when the activity goes and its views detach, the pages shown disappear (and
            // drop what they subscribed to): the top modal page and the Shell's page under it.
            CurrentPage?.SendDisappearing();
            (Application.Current?.MainPage as Shell)?.CurrentPage?.SendDisappearing();
            lock (_lock)
            {
                _disposed = true;
                _timers.ForEach(t => t.Dispose());
                _timers.Clear();
                _queue.Clear();
            }
            if (_mainPage is Shell shell)
                shell.Navigated -= OnShellNavigated;
        }

        #region Main thread

        public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, false);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == _mainThread)
            {
                d(state);
                return;
            }
            var done = new TaskCompletionSource<bool>();
            Post(_ =>
            {
                d(state);
                done.SetResult(true);
            }, null);
            done.Task.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        void Enqueue(SendOrPostCallback d, object state, bool background)
        {
            lock (_lock)
            {
                if (_disposed)
                    return;
                _queue.Enqueue((d, state, background));
            }
            _signal.Release();
        }

        bool RunOne()
        {
            (SendOrPostCallback Callback, object State, bool Background) item;
            lock (_lock)
            {
                if (_queue.Count == 0)
                    return false;
                item = _queue.Dequeue();
            }
            if (!item.Background)
                _lastActivity = DateTime.UtcNow;
            SetSynchronizationContext(this);
            item.Callback(item.State);
            Refresh();
            return true;
        }

        void CheckMainThread()
        {
            if (Thread.CurrentThread != _mainThread)
                throw new InvalidOperationException("Drive the headless platform from its main thread (the one that started it).");
        }

        /// <summary>
        /// Runs queued main-thread work until <paramref name="until"/> holds or the timeout (default
        /// <see cref="SettleTimeout"/>) passes; returns whether it held. An exception thrown by the work (e.g. by an async
        /// void command) comes out of here, as it would crash the app on a device.
        /// </summary>
        public bool Pump(Func<bool> until, TimeSpan? timeout = null)
        {
            CheckMainThread();
            // The caller's own work (a tap's command, a navigation) counts as main-thread work, as a queued item does:
            // pages it navigated to are created before the queue's next item runs.
            Refresh();
            var watch = Stopwatch.StartNew();
            while (true)
            {
                while (RunOne())
                {
                    if (until())
                        return true;
                }
                Refresh();
                if (until())
                    return true;
                var left = (timeout ?? SettleTimeout) - watch.Elapsed;
                if (left <= TimeSpan.Zero)
                    return false;
                _signal.Wait(TimeSpan.FromMilliseconds(Math.Min(20, left.TotalMilliseconds)));
            }
        }

        /// <summary>
        /// Pumps until the app is idle: no queued work for <see cref="QuietPeriod"/>, no HTTP request in flight, and no
        /// running async void unless a dialog waits for its answer or it has been quiet for <see cref="BusyGrace"/>.
        /// Timer ticks do not count as work.
        /// </summary>
        public bool Settle(TimeSpan? timeout = null)
        {
            _lastActivity = DateTime.UtcNow;
            return Pump(() =>
            {
                lock (_lock)
                {
                    if (_queue.Count > 0)
                        return false;
                }
                var quiet = DateTime.UtcNow - _lastActivity;
                return quiet >= QuietPeriod && Volatile.Read(ref _httpInFlight) <= 0
                    && (Volatile.Read(ref _operations) <= 0 || Dialogs.Any(d => d.IsOpen) || quiet >= BusyGrace);
            }, timeout);
        }

        /// <summary>Runs an async action on the main thread, pumps until it ends and settles; rethrows its exception.</summary>
        public void Run(Func<Task> action, TimeSpan? timeout = null)
        {
            CheckMainThread();
            var task = action();
            if (!Pump(() => task.IsCompleted, timeout))
                throw new TimeoutException("The action did not finish in time.");
            task.GetAwaiter().GetResult();
            Settle();
        }

        #endregion

        #region Renderers' part

        bool _creatingContent;

        /// <summary>
        /// What renderers do as the app navigates: enable the main page, create the current ShellContent's page, enable
        /// the pages on the stacks. Runs after each piece of main-thread work and on each Shell navigation.
        /// </summary>
        public void Refresh()
        {
            var main = Application.Current?.MainPage;
            if (main != _mainPage)
            {
                if (_mainPage is Shell old)
                    old.Navigated -= OnShellNavigated;
                if (main is Shell shell)
                    shell.Navigated += OnShellNavigated;
                _mainPage = main;
            }
            if (main == null)
                return;
            var pages = new List<Page> { main };
            if (main is Shell current && current.CurrentItem?.CurrentItem is ShellSection section)
            {
                // A page being created may already navigate (a popup from its view model's constructor): it is not
                // created a second time meanwhile.
                if (!_creatingContent)
                {
                    _creatingContent = true;
                    try { pages.Add(((IShellContentController)section.CurrentItem)?.GetOrCreateContent()); }
                    finally { _creatingContent = false; }
                }
                pages.AddRange(section.Stack);
            }
            pages.AddRange(main.Navigation.NavigationStack);
            pages.AddRange(main.Navigation.ModalStack);
            foreach (var page in pages.Where(p => p != null && !p.IsPlatformEnabled))
                page.IsPlatformEnabled = true;
        }

        void OnShellNavigated(object sender, ShellNavigatedEventArgs e) => Refresh();

        /// <summary>The page the user sees: the top modal page, else the Shell's current page (inside a NavigationPage, its
        /// current page).</summary>
        public Page CurrentPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                var page = main?.Navigation.ModalStack.LastOrDefault() ?? (main is Shell shell ? shell.CurrentPage : main);
                while (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                return page;
            }
        }

        /// <summary>The Shell location, e.g. "//main/home/detail".</summary>
        public string Location => (Application.Current?.MainPage as Shell)?.CurrentState?.Location?.OriginalString;

        #endregion

        #region Dialogs

        /// <summary>An alert, action sheet or prompt the app showed, and the answer it got.</summary>
        public sealed class Dialog
        {
            internal Func<string, string> Resolve;
            internal int Touched;

            /// <summary>alert, actionsheet or prompt.</summary>
            public string Kind { get; internal set; }

            public string Title { get; internal set; }

            public string Message { get; internal set; }

            public IReadOnlyList<string> Buttons { get; internal set; }

            /// <summary>The reply given (the button's text, or the prompt's text); null while the dialog is open.</summary>
            public string Answer { get; internal set; }

            public bool IsOpen => Answer == null;

            public override string ToString() =>
                $"{Kind} \"{Title}\"{(string.IsNullOrEmpty(Message) ? "" : ": " + Message)} [{string.Join("|", Buttons)}] -> {Answer ?? "(open)"}";
        }

        /// <summary>Answers the oldest open dialog with <paramref name="text"/> (a button's text, "OK"/"Cancel", or a
        /// prompt's text), or queues it for the next one; then settles.</summary>
        public void Answer(string text)
        {
            var open = Dialogs.FirstOrDefault(d => d.IsOpen);
            if (open != null)
            {
                open.Touched = _command;
                open.Answer = open.Resolve(text);
            }
            else
            {
                Answers.Enqueue(text);
                _notes.Add($"no dialog is open: \"{text}\" answers the next one");
            }
            Settle();
        }

        static void SubscribeOnce()
        {
            if (_subscribed)
                return;
            _subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(_subscriber, Page.AlertSignalName, (page, args) =>
                Current?.Show("alert", args.Title, args.Message, new[] { args.Accept, args.Cancel }, text =>
                {
                    var accept = Same(text, args.Accept) || (!Same(text, args.Cancel) && IsYes(text));
                    args.SetResult(accept);
                    return (accept ? args.Accept : args.Cancel) ?? text;
                }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = (args.Buttons ?? new string[0]).Concat(new[] { args.Destruction, args.Cancel }).ToArray();
                Current?.Show("actionsheet", args.Title, null, buttons, text =>
                {
                    var choice = buttons.FirstOrDefault(b => Same(text, b)) ?? text;
                    args.SetResult(choice);
                    return choice;
                });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(_subscriber, Page.PromptSignalName, (page, args) =>
                Current?.Show("prompt", args.Title, args.Message, new[] { args.Accept, args.Cancel }, text =>
                {
                    var cancelled = Same(text, args.Cancel);
                    args.SetResult(cancelled ? null : text);
                    return cancelled ? args.Cancel : text;
                }));
            // Counts the app's HTTP requests in flight, so that settling waits for their answers.
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key.EndsWith(".Start", StringComparison.Ordinal))
                            Interlocked.Increment(ref _httpInFlight);
                        else if (e.Key.EndsWith(".Stop", StringComparison.Ordinal))
                            Interlocked.Decrement(ref _httpInFlight);
                    }), name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
                }
            }));
        }

        void Show(string kind, string title, string message, string[] buttons, Func<string, string> resolve)
        {
            var dialog = new Dialog { Kind = kind, Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToArray(), Resolve = resolve, Touched = _command };
            lock (_lock)
            {
                Dialogs.Add(dialog);
            }
            if (Answers.Count > 0)
                dialog.Answer = resolve(Answers.Dequeue());
        }

        static bool IsYes(string text) => new[] { "ok", "yes", "true", "accept", "sí", "si", "aceptar" }.Contains(text?.Trim().ToLowerInvariant());

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _onNext;

            public Observer(Action<T> onNext)
            {
                _onNext = onNext;
            }

            public void OnNext(T value) => _onNext(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }

        #endregion

        #region IPlatformServices

        public string RuntimePlatform { get; private set; }

        public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Post(_ => action(), null);

        public Ticker CreateTicker() => new InstantTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption, in that enum order.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            new double[] { 14, 10, 12, 16, 20, 16, 22, 24, 18, 12 }[(int)size];

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("The headless host loads no images from the network.");

        /// <summary>The app's isolated storage (Forms keeps its image cache there): a folder in the device's cache directory.</summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore(Path.Combine(StandIn.CacheDirectory, "isolated"));

        sealed class IsolatedStore : IIsolatedStorageFile
        {
            readonly string _root;

            public IsolatedStore(string root) => _root = root;

            string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        public void OpenUriAction(Uri uri) => StandIn.Record("open uri: " + uri);

        public void QuitApplication() => StandIn.Record("app: quit");

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));

        /// <summary>A one-shot timer, re-armed after each callback that returns true; callbacks run on the main thread.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Enqueue(__ =>
            {
                lock (_lock)
                {
                    _timers.Remove(timer);
                }
                timer.Dispose();
                if (callback())
                    StartTimer(interval, callback);
            }, null, true));
            lock (_lock)
            {
                if (_disposed)
                    return;
                _timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Animations end at once: once enabled, the ticker signals frames in a loop.</summary>
        sealed class InstantTicker : Ticker
        {
            bool _enabled;

            protected override void EnableTimer()
            {
                _enabled = true;
                for (var frame = 0; _enabled && frame < 10000; frame++)
                    SendSignals(16);
                if (_enabled)
                    SendFinish();
            }

            protected override void DisableTimer() => _enabled = false;
        }

        sealed class HeadlessDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(360, 780);

            public override double ScalingFactor => 3;
        }

        public sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        public sealed class PropertiesStore : IDeserializer
        {
            static string KeptFile => StandIn.StateDirectory == null ? null : Path.Combine(StandIn.StateDirectory, "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                lock (SavedProperties)
                {
                    if (File.Exists(KeptFile))
                        return Task.FromResult<IDictionary<string, object>>(StandIn.FromTyped(JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(KeptFile))));
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(SavedProperties));
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (SavedProperties)
                {
                    SavedProperties.Clear();
                    foreach (var pair in properties)
                        SavedProperties[pair.Key] = pair.Value;
                    if (KeptFile != null)
                        File.WriteAllText(KeptFile, JsonSerializer.Serialize(StandIn.ToTyped(SavedProperties)));
                }
                return Task.CompletedTask;
            }
        }

        #endregion
    }
}
