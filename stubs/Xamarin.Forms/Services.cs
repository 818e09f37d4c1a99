// Stand-in for Xamarin.Forms: Device, DependencyService / DependencyAttribute, MessagingCenter, Command,
// Forms.Init, Xaml.XamlCompilationAttribute and the PlatformConfiguration namespace.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        /// <summary>
        /// Always reports Phone in this stub, unlike Xamarin.Forms, which reports the idiom of the
        /// device the app is running on, such as Tablet.
        /// </summary>
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        /// <summary>
        /// Always reports "Android" in this stub, unlike Xamarin.Forms, which reports the platform
        /// the app is actually running on. OnPlatform&lt;T&gt; values therefore resolve to their
        /// Android entry.
        /// </summary>
        public static string RuntimePlatform => Android;
        internal static IReadOnlyList<string> Flags = new string[0];

        // stand-in storage: the addresses the app asked the phone to open
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

        // the callback runs on the UI thread after each interval while it returns true
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiLoop.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose();
            }), null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Only records the address in OpenedUris and opens nothing, unlike Xamarin.Forms, which
        /// asks the operating system to open the URI in a browser or another app.
        /// </summary>
        public static void OpenUri(Uri uri) { lock (OpenedUris) OpenedUris.Add(uri); }

        public static void SetFlags(IReadOnlyList<string> flags) => Flags = flags;

        /// <summary>
        /// Gives fixed sizes and ignores the target element type, unlike Xamarin.Forms, which asks
        /// the platform for the size of the named font for that kind of element.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    // implementations are registered by type; Get<T> gives one shared instance per implementation type
    public static class DependencyService
    {
        static readonly List<(Type service, Type impl)> registered = new List<(Type, Type)>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            Type impl;
            lock (registered)
            {
                impl = registered.LastOrDefault(r => r.service == typeof(T)).impl
                    ?? registered.LastOrDefault(r => typeof(T).IsAssignableFrom(r.impl)).impl;
                if (impl == null) return null;
                if (!instances.TryGetValue(impl, out var o)) instances[impl] = o = Activator.CreateInstance(impl, true);
                return (T)o;
            }
        }

        public static void Register<T>() where T : class => Add(typeof(T), typeof(T));
        public static void Register<T, TImpl>() where T : class where TImpl : class, T => Add(typeof(T), typeof(TImpl));

        static void Add(Type service, Type impl) { lock (registered) registered.Add((service, impl)); }

        internal static void RegisterFrom(Assembly assembly)
        {
            foreach (var a in assembly.GetCustomAttributes<DependencyAttribute>())
                if (a.Implementor != null) Add(a.Implementor, a.Implementor);
        }
    }

    // stand-in form of the platform's Forms.Init: reads [assembly: Dependency(...)] from the given assemblies
    public static class Forms
    {
        public static void Init(params Assembly[] assemblies)
        {
            foreach (var a in assemblies ?? new Assembly[0]) DependencyService.RegisterFrom(a);
        }
    }

    public static class MessagingCenter
    {
        sealed class Sub
        {
            public object Subscriber; public string Message; public Type SenderType, ArgsType; public object Source;
            public Action<object, object> Callback;
        }

        /// <summary>
        /// Each subscriber is kept by a strong reference in this list until Unsubscribe removes it,
        /// unlike Xamarin.Forms' MessagingCenter, which holds only weak references to subscribers
        /// so that an object nobody else holds can still be collected.
        /// </summary>
        static readonly List<Sub> subs = new List<Sub>();

        public static void Send<TSender>(TSender sender, string message) where TSender : class => Deliver(typeof(TSender), null, sender, message, null);
        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Deliver(typeof(TSender), typeof(TArgs), sender, message, args);

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), null);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> cb)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (subs) subs.Add(new Sub { Subscriber = subscriber, Message = message, SenderType = sender, ArgsType = args, Source = source, Callback = cb });
        }

        static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (subs) subs.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.SenderType == sender && s.ArgsType == args);
        }

        static void Deliver(Type senderType, Type argsType, object sender, string message, object args)
        {
            List<Sub> targets;
            lock (subs)
                targets = subs.Where(s => s.Message == message && s.ArgsType == argsType && s.SenderType.IsAssignableFrom(senderType)
                    && (s.Source == null || ReferenceEquals(s.Source, sender))).ToList();
            foreach (var s in targets)
            {
                bool still;
                lock (subs) still = subs.Contains(s);
                if (still) s.Callback(sender, args);
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public Command(Action<object> execute) : this(execute, null) { }
        public Command(Action execute) : this(execute == null ? null : new Action<object>(_ => execute())) { }
        public Command(Action execute, Func<bool> canExecute)
            : this(execute == null ? null : new Action<object>(_ => execute()), canExecute == null ? null : new Func<object, bool>(_ => canExecute())) { }
        public Command(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);
        public void Execute(object parameter) => execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Arg(o))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Arg(o)), o => canExecute(Arg(o))) { }
        static T Arg(object o) => o == null ? default(T) : o is T t ? t : ValueConverter.TryConvert(o, typeof(T), out var c) ? (T)c : throw new InvalidCastException($"Command<{typeof(T).Name}> got a {o.GetType().Name}.");
    }
}

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    // the app only imports this namespace
    public sealed class Android { }
}
