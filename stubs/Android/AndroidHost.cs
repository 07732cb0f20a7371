// Stands in for the Android runtime under Xamarin.Forms: the main looper, Device's platform services and the
// display of pages and renderers, as text lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using ViewStates = global::Android.Views.ViewStates;

namespace Xamarin.Forms.Platform.Android
{
    public static class AndroidHost
    {
        static readonly object gate = new object();
        static BlockingCollection<Action> queue;
        static Thread ui;
        static bool subscribed, refreshPending;
        static Application application;
        static List<Page> shown = new List<Page>();
        static readonly HashSet<Page> attached = new HashSet<Page>();
        static readonly Dictionary<Element, Attachment> renderers = new Dictionary<Element, Attachment>();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public static List<string> Output { get; } = new List<string>();
        public static Func<string, string, string, string, bool> AlertAnswer { get; set; } = (title, message, accept, cancel) => accept != null;
        public static Func<string, string[], string> ActionSheetAnswer { get; set; } = (title, buttons) => buttons.FirstOrDefault();

        public static void Launch(global::Android.App.Activity activity, global::Android.OS.Bundle bundle = null)
        {
            Start();
            Run(() => activity.PerformCreate(bundle));
        }

        public static void Run(Action a) => Run<object>(() => { a(); return null; });

        public static T Run<T>(Func<T> f)
        {
            if (Thread.CurrentThread == ui)
                return f();
            Start();
            T result = default;
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { result = f(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            done.Wait();
            error?.Throw();
            return result;
        }

        // A condition that throws counts as not yet true, until the last try.
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < timeoutMs)
            {
                try { if (Run(condition)) return true; }
                catch (Exception) { }
                Thread.Sleep(20);
            }
            return Run(condition);
        }

        public static Page CurrentPage => Run(() => Chain().LastOrDefault());

        public static void RunLoop()
        {
            var thread = ui;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        public static void Stop()
        {
            lock (gate)
                queue?.CompleteAdding();
        }

        public static void Print(string line)
        {
            lock (Output)
                Output.Add(line);
            Console.WriteLine(line);
        }

        static void Start()
        {
            lock (gate)
            {
                if (queue != null && !queue.IsAddingCompleted)
                    return;
                var q = queue = new BlockingCollection<Action>();
                var ready = new ManualResetEventSlim();
                ui = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new UiContext());
                    ready.Set();
                    // An exception nobody catches on the UI thread is printed and the loop goes on.
                    foreach (var action in q.GetConsumingEnumerable())
                    {
                        try { action(); }
                        catch (Exception e)
                        {
                            // Unlike Android, where an uncaught exception on the main thread ends
                            // the app, the exception is only printed and the next queued action
                            // runs.
                            Print($"Exception {e.GetType().Name}: {e.Message}");
                            Console.Error.WriteLine(e);
                        }
                    }
                }) { IsBackground = true, Name = "UI" };
                ui.Start();
                ready.Wait();
            }
        }

        // Work posted once the loop is stopped is dropped, as on a finished looper.
        internal static void Post(Action action)
        {
            var q = queue;
            try { q?.Add(action); }
            catch (InvalidOperationException) { }
        }

        internal static void Init()
        {
            Start();
            // The app's own folder always exists on Android (on Linux, Personal is HOME/Documents).
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            // Only renderer attributes are registered, whereas Forms.Init on Android also
            // registers exported cells, image source handlers and fonts.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            if (subscribed)
                return;
            subscribed = true;
            // No dialog is shown: AlertAnswer gives the result at once, and by default it accepts
            // whenever an accept button exists, where Android waits for the user's tap.
            MessagingCenter.Subscribe<Page, AlertArguments>(gate, Page.AlertSignalName, (page, a) =>
            {
                Print($"Alert {a.Title} | {a.Message}");
                Post(() => a.SetResult(AlertAnswer(a.Title, a.Message, a.Accept, a.Cancel)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(gate, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = (a.Buttons ?? Enumerable.Empty<string>()).ToArray();
                Print($"ActionSheet {a.Title} | {string.Join(" | ", buttons)}");
                // By default the first button is chosen without a tap; with no buttons the result
                // is the cancel text.
                Post(() => a.SetResult(ActionSheetAnswer(a.Title, buttons) ?? a.Cancel));
            });
        }

        internal static void Load(Application app)
        {
            if (application != null)
            {
                application.PropertyChanged -= ApplicationChanged;
                application.ModalPushed -= ModalChanged;
                application.ModalPopped -= ModalChanged;
            }
            Application.Current = application = app;
            app.PropertyChanged += ApplicationChanged;
            app.ModalPushed += ModalChanged;
            app.ModalPopped += ModalChanged;
            Refresh();
            Post(app.SendStart);
        }

        static void ApplicationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                ScheduleRefresh();
        }

        static void ModalChanged(object sender, ModalEventArgs e) => ScheduleRefresh();

        // The pages shown, outermost first: the top modal page or MainPage, then each container's current page.
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            if (application == null)
                return chain;
            var modals = application.NavigationProxy.ModalStack;
            for (var page = modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        static void ScheduleRefresh()
        {
            if (refreshPending)
                return;
            refreshPending = true;
            Post(Refresh);
        }

        static void Refresh()
        {
            refreshPending = false;
            var chain = Chain();
            var left = shown.Where(p => !chain.Contains(p)).Reverse().ToList();
            var entered = chain.Where(p => !shown.Contains(p)).ToList();
            var oldTop = shown.LastOrDefault();
            shown = chain;
            foreach (var page in left)
            {
                page.SendDisappearing();
                SetVisibility(page, false);
            }
            var top = chain.LastOrDefault();
            if (top != null && top != oldTop)
                Print($"Page {top.GetType().Name} {top.Title}");
            foreach (var page in entered)
                if (!Attach(page))
                    SetVisibility(page, true);
            foreach (var page in entered)
                page.SendAppearing();
        }

        // The first time a page is shown, it and its elements are enabled and their renderers created.
        static bool Attach(Page page)
        {
            if (!attached.Add(page))
                return false;
            page.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "CurrentPage")
                    ScheduleRefresh();
            };
            page.DescendantAdded += (s, e) => Realize(page, e.Element);
            page.DescendantRemoved += (s, e) => Unrealize(e.Element);
            page.IsPlatformEnabled = true;
            foreach (var element in page.Descendants().ToList())
                Realize(page, element);
            return true;
        }

        static Page OwnerPage(Element element)
        {
            var parent = element.Parent;
            while (parent != null && !(parent is Page))
                parent = parent.Parent;
            return parent as Page;
        }

        // Enables the element and, for one of this page's own elements with a registered renderer, creates it.
        static void Realize(Page page, Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is Page || OwnerPage(element) != page || renderers.ContainsKey(element))
                return;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null)
                return;
            var ctor = type.GetConstructor(new[] { typeof(global::Android.Content.Context) });
            var renderer = (IVisualElementRenderer)(ctor != null ? ctor.Invoke(new object[] { Forms.Context }) : Activator.CreateInstance(type));
            var attachment = new Attachment { Renderer = renderer, Page = page };
            renderers[element] = attachment;
            renderer.SetElement((VisualElement)element);
            // A change of IsVisible on the element or on one of its containers shows or hides the native view.
            attachment.Handler = (s, e) =>
            {
                if (e.PropertyName == nameof(VisualElement.IsVisible) && shown.Contains(page))
                    renderer.View.DispatchVisibilityChanged(renderer.View, ((VisualElement)s).IsVisible ? ViewStates.Visible : ViewStates.Gone);
            };
            for (var e = element; e != null; e = e == page ? null : e.Parent)
            {
                e.PropertyChanged += attachment.Handler;
                attachment.Watched.Add(e);
            }
            if (shown.Contains(page))
                Dispatch(attachment, element, true);
        }

        static void Unrealize(Element element)
        {
            if (!renderers.Remove(element, out var attachment))
                return;
            foreach (var e in attachment.Watched)
                e.PropertyChanged -= attachment.Handler;
            attachment.Renderer.Dispose();
        }

        static void SetVisibility(Page page, bool pageShown)
        {
            foreach (var pair in renderers.Where(r => r.Value.Page == page).ToList())
                Dispatch(pair.Value, pair.Key, pageShown);
        }

        static void Dispatch(Attachment attachment, Element element, bool pageShown)
        {
            var visible = pageShown && attachment.Watched.All(e => !(e is VisualElement v) || v.IsVisible);
            var view = attachment.Renderer.View;
            view.DispatchVisibilityChanged(view, visible ? ViewStates.Visible : ViewStates.Gone);
        }

        sealed class Attachment
        {
            public IVisualElementRenderer Renderer;
            public Page Page;
            public PropertyChangedEventHandler Handler;
            public readonly List<Element> Watched = new List<Element>();
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => Thread.CurrentThread != ui;
            /// <summary>
            /// Fixed to Light, whereas Android reads the night mode from the device configuration.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => Post(action);
            public Ticker CreateTicker() => new HostTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore();
            /// <summary>
            /// Only printed; Android starts an activity to view the URI.
            /// </summary>
            public void OpenUriAction(Uri uri) => Print("OpenUri " + uri);
            public void QuitApplication() => Stop();

            // Android's text sizes, in sp.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
                NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16, NamedSize.Title => 24, _ => 14
            };

            // One line of text at most a phone's width.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 411), 40));

            // Each run of the callback is posted to the UI loop; it runs again after the interval while it returns true.
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        lock (timers) { timers.Remove(timer); timer.Dispose(); }
                }));
                lock (timers)
                    timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        sealed class HostTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => Post(() => SendSignals(16)), null, 16, 16);
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }

        sealed class HostDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed values instead of the display metrics Android reports: 1080 / 2.625 ≈ 411.4
            /// wide and 1920 / 2.625 ≈ 731.4 high in scaled units.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override double ScalingFactor => 2.625;
            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, NamedSize.Large), (Device.Styles.SubtitleStyleKey, NamedSize.Medium),
                    (Device.Styles.BodyStyleKey, NamedSize.Default), (Device.Styles.CaptionStyleKey, NamedSize.Small),
                    (Device.Styles.ListItemTextStyleKey, NamedSize.Default), (Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small) })
                    resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
                return resources;
            }
        }

        // The app's isolated storage: the folder ".isolated-storage" of the personal folder.
        sealed class IsolatedStore : IIsolatedStorageFile
        {
            static string Full(string path) =>
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), ".isolated-storage", path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
