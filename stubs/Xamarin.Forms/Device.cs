// Stand-in for Xamarin.Forms (not served): Device (platform, main-thread queue the host pumps, timers, named
// font sizes), DependencyService, Command, WeakEventManager, OnPlatform, animations applied as final values.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";
        public const string macOS = "macOS";
        public const string GTK = "GTK";
        public const string Tizen = "Tizen";
        public const string WPF = "WPF";

        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        static int mainThreadId = -1;

        /// <summary>
        /// In this stub RuntimePlatform and Idiom have public setters and start as Android and
        /// Phone. In Xamarin.Forms, RuntimePlatform is read-only and reports the platform the app
        /// really runs on.
        /// </summary>
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        public static IReadOnlyList<string> Flags { get; private set; } = new List<string>();
        public static void SetFlags(IReadOnlyList<string> flags) => Flags = flags;

        // Every Uri the app asked the platform to open (newest last); the host shows or follows them.
        public static readonly List<Uri> OpenedUris = new List<Uri>();
        public static event EventHandler<Uri> UriOpened;

        public static void OpenUri(Uri uri)
        {
            lock (OpenedUris) OpenedUris.Add(uri);
            UriOpened?.Invoke(null, uri);
        }

        // ---- main thread: work posted here runs when the host (or a test) pumps ----

        public static bool IsInvokeRequired => mainThreadId != -1 && Thread.CurrentThread.ManagedThreadId != mainThreadId;

        // Declares the calling thread the main thread (the first PumpMainThread call does this too).
        public static void SetMainThread() => mainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Xamarin.Forms hands the action to the platform UI thread. This stub only queues it, so
        /// it runs only when PumpMainThread is called on whichever thread the host uses.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            queue.Enqueue(action);
            signal.Release();
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var tcs = new TaskCompletionSource<object>();
            BeginInvokeOnMainThread(() => { try { action(); tcs.SetResult(null); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() => { try { tcs.SetResult(func()); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            var tcs = new TaskCompletionSource<object>();
            BeginInvokeOnMainThread(async () => { try { await funcTask(); tcs.SetResult(null); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task;
        }

        public static bool HasMainThreadWork => !queue.IsEmpty;

        // Runs the queued main-thread work (including work queued while running) and returns how many actions ran.
        public static int PumpMainThread(int maxActions = 10000)
        {
            if (mainThreadId == -1) SetMainThread();
            int ran = 0;
            while (ran < maxActions && queue.TryDequeue(out var action))
            {
                signal.Wait(0);
                ran++;
                action();
            }
            return ran;
        }

        // Blocks until main-thread work is queued or the timeout passes; true when there is work.
        public static bool WaitForMainThreadWork(TimeSpan timeout)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (queue.IsEmpty)
            {
                var left = timeout - clock.Elapsed;
                if (left <= TimeSpan.Zero || !signal.Wait(left)) return !queue.IsEmpty;
                if (!queue.IsEmpty) signal.Release(); // else the count of work that ran before it was counted: used up here
            }
            return true;
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            Timer timer = null;
            timer = new Timer(_ =>
            {
                BeginInvokeOnMainThread(() =>
                {
                    if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else timer.Dispose();
                });
            }, null, interval, Timeout.InfiniteTimeSpan);
        }

        // ---- fonts ----

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size, targetElementType, false);

        /// <summary>
        /// Here the sizes come from one fixed table, whatever the platform, element type or
        /// useOldSizes. Xamarin.Forms takes them from the platform, so its values differ between
        /// devices.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default: return targetElementType != null && typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 14;
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }
    }

    // ---- DependencyService ----

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly object gate = new object();
        static readonly List<Type> implementors = new List<Type>();
        static readonly Dictionary<Type, Type> registered = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (gate)
            {
                if (singletons.TryGetValue(typeof(T), out var existing) && fetchTarget == DependencyFetchTarget.GlobalInstance) return (T)existing;
                var type = Find(typeof(T));
                if (type == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(type);
                var instance = (T)Activator.CreateInstance(type);
                singletons[typeof(T)] = instance;
                return instance;
            }
        }

        public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class => Get<T>(fallbackFetchTarget);

        public static void Register<T>() where T : class { lock (gate) registered[typeof(T)] = typeof(T); }
        public static void Register<T, TImpl>() where T : class where TImpl : class, T { lock (gate) { registered[typeof(T)] = typeof(TImpl); singletons.Remove(typeof(T)); } }
        public static void RegisterSingleton<T>(T instance) where T : class { lock (gate) singletons[typeof(T)] = instance; }

        static Type Find(Type target)
        {
            if (registered.TryGetValue(target, out var t)) return t;
            var hit = registered.Values.FirstOrDefault(target.IsAssignableFrom);
            if (hit != null) return hit;
            Scan();
            return implementors.FirstOrDefault(target.IsAssignableFrom);
        }

        static void Scan()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.Add(assembly) || assembly.IsDynamic) continue;
                try
                {
                    foreach (var attr in assembly.GetCustomAttributes<DependencyAttribute>())
                        if (attr.Implementor != null && !implementors.Contains(attr.Implementor)) implementors.Add(attr.Implementor);
                }
                catch (Exception) { }
            }
        }
    }

    // ---- commands ----

    public class Command : ICommand
    {
        readonly Func<object, bool> canExecute;
        readonly Action<object> execute;

        public Command(Action<object> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public event EventHandler CanExecuteChanged;
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValid(o)) execute((T)o); })
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => { if (IsValid(o)) execute((T)o); }, o => IsValid(o) && canExecute((T)o))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        static bool IsValid(object o)
        {
            if (o == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            return o is T;
        }
    }

    public class WeakEventManager
    {
        readonly Dictionary<string, List<(WeakReference target, MethodInfo method)>> handlers = new Dictionary<string, List<(WeakReference, MethodInfo)>>();

        public void AddEventHandler<TEventArgs>(EventHandler<TEventArgs> handler, [CallerMemberName] string eventName = null) where TEventArgs : EventArgs
            => Add(eventName, handler);
        public void AddEventHandler(EventHandler handler, [CallerMemberName] string eventName = null) => Add(eventName, handler);
        public void RemoveEventHandler<TEventArgs>(EventHandler<TEventArgs> handler, [CallerMemberName] string eventName = null) where TEventArgs : EventArgs
            => Remove(eventName, handler);
        public void RemoveEventHandler(EventHandler handler, [CallerMemberName] string eventName = null) => Remove(eventName, handler);

        void Add(string eventName, Delegate handler)
        {
            if (string.IsNullOrEmpty(eventName)) throw new ArgumentNullException(nameof(eventName));
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (handlers)
            {
                if (!handlers.TryGetValue(eventName, out var list)) handlers[eventName] = list = new List<(WeakReference, MethodInfo)>();
                list.Add((handler.Target == null ? null : new WeakReference(handler.Target), handler.Method));
            }
        }

        void Remove(string eventName, Delegate handler)
        {
            lock (handlers)
            {
                if (!handlers.TryGetValue(eventName, out var list)) return;
                int i = list.FindIndex(h => h.method == handler.Method && (h.target == null ? handler.Target == null : ReferenceEquals(h.target.Target, handler.Target)));
                if (i >= 0) list.RemoveAt(i);
            }
        }

        public void HandleEvent(object sender, object args, string eventName)
        {
            List<(object target, MethodInfo method)> toCall = new List<(object, MethodInfo)>();
            lock (handlers)
            {
                if (!handlers.TryGetValue(eventName, out var list)) return;
                list.RemoveAll(h => h.target != null && !h.target.IsAlive);
                foreach (var h in list) toCall.Add((h.target?.Target, h.method));
            }
            foreach (var (target, method) in toCall)
                if (target != null || method.IsStatic) method.Invoke(target, new[] { sender, args });
        }
    }

    // ---- OnPlatform ----

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        T android, ios, winPhone, @default;
        bool hasAndroid, hasIos, hasWinPhone, hasDefault;

        public IList<On> Platforms { get; } = new List<On>();
        public T Android { get => android; set { android = value; hasAndroid = true; } }
        public T iOS { get => ios; set { ios = value; hasIos = true; } }
        [Obsolete("WinPhone is obsolete as of version 2.3.0. Please use Platforms instead.")]
        public T WinPhone { get => winPhone; set { winPhone = value; hasWinPhone = true; } }
        public T Default { get => @default; set { @default = value; hasDefault = true; } }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                    return TypeConversion.TryConvert(on.Value, typeof(T), out var v) ? (T)v : default(T);
            if (Device.RuntimePlatform == Device.Android && onPlatform.hasAndroid) return onPlatform.android;
            if (Device.RuntimePlatform == Device.iOS && onPlatform.hasIos) return onPlatform.ios;
            return onPlatform.hasDefault ? onPlatform.@default : default(T);
        }
    }

    [ContentProperty(nameof(Value))]
    public class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public interface IConfigPlatform { }

    // ---- animations: no frames, final values at once ----

    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class Animation
    {
        readonly List<(Animation animation, double beginAt, double finishAt)> children = new List<(Animation, double, double)>();
        readonly Action<double> step;
        readonly double start, end;
        readonly Action finished;

        public Animation() { }

        public Animation(Action<double> callback, double start = 0.0, double end = 1.0, Easing easing = null, Action finished = null)
        {
            step = callback; this.start = start; this.end = end; this.finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation) => children.Add((animation, beginAt, finishAt));
        public Animation Insert(double beginAt, double finishAt, Animation animation) { Add(beginAt, finishAt, animation); return this; }

        public Animation WithConcurrent(Animation animation, double beginAt = 0.0, double finishAt = 1.0)
        {
            children.Add((animation, beginAt, finishAt));
            return this;
        }

        public Animation WithConcurrent(Action<double> callback, double start = 0.0, double end = 1.0, Easing easing = null, double beginAt = 0.0, double finishAt = 1.0)
        {
            children.Add((new Animation(callback, start, end, easing), beginAt, finishAt));
            return this;
        }

        internal void RunToEnd()
        {
            step?.Invoke(end);
            foreach (var c in children) c.animation.RunToEnd();
            finished?.Invoke();
        }

        /// <summary>
        /// Commit applies each step's end value at once, runs the children too without regard to
        /// beginAt or finishAt, and ignores rate, length, easing and repeat. It then calls finished
        /// with 1.0 and false. Xamarin.Forms instead runs frames over length milliseconds.
        /// </summary>
        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            RunToEnd();
            finished?.Invoke(1.0, false);
        }

    }

    public static class AnimationExtensions
    {
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
            => animation.Commit(self, name, rate, length, easing, finished, repeat);

        /// <summary>
        /// Only end reaches the callback, and start is never used. Xamarin.Forms calls it with
        /// values that run from start to end over time.
        /// </summary>
        public static void Animate(this IAnimatable self, string name, Action<double> callback, double start, double end, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            callback(end);
            finished?.Invoke(end, false);
        }

        public static void Animate(this IAnimatable self, string name, Action<double> callback, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            callback(1.0);
            finished?.Invoke(1.0, false);
        }

        /// <summary>
        /// Both always return false in this stub. In Xamarin.Forms they tell whether an animation
        /// with that handle was aborted or is running.
        /// </summary>
        public static bool AbortAnimation(this IAnimatable self, string handle) => false;
        public static bool AnimationIsRunning(this IAnimatable self, string handle) => false;
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Each of these sets the final value at once, ignores length and easing, and returns a
        /// completed task of false. In Xamarin.Forms the task completes when the animation ends,
        /// with true if it was cancelled.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) { view.Opacity = opacity; return Task.FromResult(false); }
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x; view.TranslationY = y;
            return Task.FromResult(false);
        }
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Task.FromResult(false); }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Task.FromResult(false); }
        public static Task<bool> RotateYTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.RotationY = rotation; return Task.FromResult(false); }
        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) { view.Layout(bounds); return Task.FromResult(false); }
        /// <summary>
        /// This is an empty, plain static method here. In Xamarin.Forms CancelAnimations is an
        /// extension method that stops the view's running animations.
        /// </summary>
        public static void CancelAnimations(VisualElement view) { }
    }
}

namespace Xamarin.Forms.Internals
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration) action(item);
        }

        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item)
        {
            int i = 0;
            foreach (var element in enumerable) { if (Equals(element, item)) return i; i++; }
            return -1;
        }
    }

    // A SynchronizationContext that posts to Device's main-thread queue (the host may install it on its main thread).
    public sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Device.BeginInvokeOnMainThread(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (!Device.IsInvokeRequired) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Device.BeginInvokeOnMainThread(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}

namespace Xamarin.Forms.Extensions
{
    public static class ColorExtensions
    {
        public static string ToHexString(this Color color) => color.ToHex();
    }
}
