// Stand-in for Xamarin.Forms Device, the UI thread, DependencyService, MessagingCenter and Command.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// Always "Android" in this stub, and OS below is always Android. In Xamarin.Forms both
        /// report the platform the app is running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static TargetPlatform OS => TargetPlatform.Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        // Uris the app asked the system to open, in order.
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// Only records the Uri in OpenedUris and opens nothing. Xamarin.Forms hands the Uri to the
        /// platform to open.
        /// </summary>
        public static void OpenUri(Uri uri)
        {
            lock (OpenedUris)
                OpenedUris.Add(uri);
        }

        public static void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

        internal static void BeginInvokeOnMainThreadIfNeeded(Action action)
        {
            if (UiLoop.IsOnLoop || !UiLoop.Started)
                action();
            else
                UiLoop.Post(action);
        }

        /// <summary>
        /// Uses one fixed table on every platform and ignores targetElementType and useOldSizes.
        /// Xamarin.Forms asks the platform, so its sizes can differ by platform and element type.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes = false)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());

        /// <summary>
        /// Always returns the Android argument. Xamarin.Forms picks the value for the platform it
        /// is running on.
        /// </summary>
        public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => Android;
    }

    // The one UI thread: a loop with a SynchronizationContext, so that awaits on it come back to it.
    public static class UiLoop
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Context context = new Context();
        static Thread thread;
        static int busy, operations;
        static long lastActivity;
        static readonly object startLock = new object();

        // Errors thrown on the loop (an async void handler that failed); the app keeps running, as a stand-in host.
        public static List<Exception> Errors { get; } = new List<Exception>();

        // Extra "waiting for the user" checks (e.g. an open popup); the app counts as idle while one is true.
        public static List<Func<bool>> WaitingForUser { get; } = new List<Func<bool>>();

        public static bool Started => thread != null;
        public static bool IsOnLoop => Thread.CurrentThread == thread;
        public static SynchronizationContext SynchronizationContext => context;

        static void Start()
        {
            lock (startLock)
            {
                if (thread != null)
                    return;
                thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                thread.Start();
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    lock (Errors)
                        Errors.Add(e);
                    Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
                }
                finally
                {
                    Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
                    Interlocked.Decrement(ref busy);
                }
            }
        }

        public static void Post(Action action)
        {
            Start();
            Interlocked.Increment(ref busy);
            Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
            queue.Add(action);
        }

        public static Task<T> RunAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action run = () =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            };
            if (IsOnLoop)
                run();
            else
                Post(run);
            return tcs.Task;
        }

        // Runs the delegate on the UI thread and waits for it (exceptions come back to the caller).
        public static void Run(Action action) => Run(() => { action(); return true; });

        public static T Run<T>(Func<T> func)
        {
            if (IsOnLoop)
                return func();
            try { return RunAsync(func).GetAwaiter().GetResult(); }
            catch (AggregateException e) { throw e.InnerException; }
        }

        // Waits until the app is idle: nothing queued or running on the UI thread, no async void handler still running
        // (unless it awaits the user: an open alert or a WaitingForUser check), for `quiet` time. False on timeout.
        public static bool WaitIdle(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            var q = quiet ?? TimeSpan.FromMilliseconds(150);
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            while (DateTime.UtcNow < end)
            {
                bool waitingUser = Alert.Open.Count > 0 || WaitingForUser.Any(f => f());
                bool idle = Volatile.Read(ref busy) == 0 && (Volatile.Read(ref operations) <= 0 || waitingUser);
                if (idle && DateTime.UtcNow.Ticks - Interlocked.Read(ref lastActivity) >= q.Ticks)
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        sealed class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref operations);
                Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    // Registry of platform implementations: Register, or [assembly: Dependency(typeof(X))] in any loaded assembly.
    public static class DependencyService
    {
        static readonly List<Type> types = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public static void Register<T>() where T : class => Register(typeof(T));

        static void Register(Type t)
        {
            lock (types)
                if (!types.Contains(t))
                    types.Add(t);
        }

        static void Scan()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(a) || a.IsDynamic)
                    continue;
                try
                {
                    foreach (var d in a.GetCustomAttributes<DependencyAttribute>())
                        Register(d.Implementor);
                }
                catch (Exception) { }
            }
        }

        public static T Get<T>() where T : class
        {
            lock (types)
            {
                if (instances.TryGetValue(typeof(T), out var found))
                    return (T)found;
                var impl = Find(typeof(T));
                if (impl == null)
                {
                    Scan();
                    impl = Find(typeof(T));
                }
                if (impl == null)
                    return null;
                var instance = Activator.CreateInstance(impl, true);
                instances[typeof(T)] = instance;
                return (T)instance;
            }
        }

        static Type Find(Type t) => types.LastOrDefault(x => t.IsAssignableFrom(x));
    }

    // Publish/subscribe by message name and sender type; subscribers are called at once on the sending thread.
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type Sender, Args;
            public Action<object, object> Callback;
        }

        static readonly List<Subscription> subs = new List<Subscription>();

        static void Add(object subscriber, string message, Type sender, Type args, Action<object, object> callback)
        {
            lock (subs)
                subs.Add(new Subscription { Subscriber = new WeakReference(subscriber), Message = message, Sender = sender, Args = args, Callback = callback });
        }

        static void Send(string message, Type sender, Type args, object source, object arg)
        {
            List<Subscription> hit;
            lock (subs)
                hit = subs.Where(s => s.Subscriber.IsAlive && s.Message == message && s.Sender == sender && s.Args == args).ToList();
            foreach (var s in hit)
                s.Callback(source, arg);
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, (s, a) => { if (source == null || s == source) callback((TSender)s); });


        public static void Send<TSender>(TSender sender, string message) where TSender : class => Send(message, typeof(TSender), null, sender, null);
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null) { this.execute = execute; this.canExecute = canExecute; }
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }

        /// <summary>
        /// Nothing in this stub raises CanExecuteChanged. In Xamarin.Forms, ChangeCanExecute raises
        /// it so that bound buttons update their enabled state.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);
        public void Execute(object parameter) => execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Cast(o))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => canExecute(Cast(o))) { }
        /// <summary>
        /// The parameter goes through TypeConversion.To, and null becomes default(T). So a
        /// Command&lt;int&gt; given "3" runs with 3, and given null runs with 0. Xamarin.Forms runs
        /// only for a parameter that already is a T (or null, for reference and nullable types);
        /// otherwise it does nothing and CanExecute returns false.
        /// </summary>
        static T Cast(object o) => o == null ? default(T) : (T)TypeConversion.To(o, typeof(T));
    }
}
