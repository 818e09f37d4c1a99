// Stand-in for Xamarin.Forms: BindableProperty and BindableObject (value store with precedence levels,
// bindings, styles, triggers, dynamic resources, inherited BindingContext).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal readonly BindingPropertyChangedDelegate Changed;

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode, BindingPropertyChangedDelegate changed)
        {
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType;
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Changed = changed;
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue) && ValueConverter.TryConvert(defaultValue, returnType, out var c)) defaultValue = c;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// The library's Create also takes validateValue, propertyChanging, coerceValue and
        /// defaultValueCreator callbacks, which this stub lacks.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        // compact form used inside this assembly
        internal static BindableProperty P<TDecl, TRet>(string name, object def = null, BindingMode mode = BindingMode.OneWay, BindingPropertyChangedDelegate changed = null)
            => new BindableProperty(name, typeof(TRet), typeof(TDecl), def, mode, changed);

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    /// <summary>
    /// The library's BindableObject also has a PropertyChanging event raised before each change.
    /// This stub has none, so only PropertyChanged is raised.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        // value levels, highest precedence first
        internal const int LTrigger = 0, LLocal = 1, LStyle = 2, LInherit = 3;

        internal sealed class Slot
        {
            public readonly object[] V = new object[4];
            public readonly bool[] Has = new bool[4];
            public BindingExpression Binding;
            public string DynamicKey;
        }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();

        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.P<BindableObject, object>("BindingContext", changed: (b, o, n) => b.BindingContextDidChange());

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        public object GetValue(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s))
                for (int i = 0; i < 4; i++) if (s.Has[i]) return s.V[i];
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (slots.TryGetValue(property, out var s))
            {
                s.DynamicKey = null;
                if (s.Binding != null && s.Binding.Mode != BindingMode.TwoWay && s.Binding.Mode != BindingMode.OneWayToSource)
                { s.Binding.Detach(); s.Binding = null; }
            }
            SetAt(property, value, LLocal, false);
        }

        public void ClearValue(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var s)) return;
            s.DynamicKey = null;
            ClearAt(property, LLocal);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            // Any BindingBase other than Binding is rejected here with ArgumentNullException,
            // while the library also accepts other kinds such as TemplateBinding.
            if (!(binding is Binding b)) throw new ArgumentNullException(nameof(binding));
            var s = Get(targetProperty);
            s.Binding?.Detach();
            s.DynamicKey = null;
            s.Binding = new BindingExpression(this, targetProperty, b);
            s.Binding.Apply();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        // ---- internals used by bindings, styles, triggers, resources and element trees ----
        Slot Get(BindableProperty p)
        {
            if (!slots.TryGetValue(p, out var s)) slots[p] = s = new Slot();
            return s;
        }

        internal void SetAt(BindableProperty p, object value, int level, bool fromBinding)
        {
            if (value != null && !p.ReturnType.IsInstanceOfType(value))
            {
                if (!ValueConverter.TryConvert(value, p.ReturnType, out var c))
                    throw new ArgumentException($"Value of type {value.GetType().Name} is not valid for {p}");
                value = c;
            }
            else if (value == null && p.ReturnType.IsValueType && Nullable.GetUnderlyingType(p.ReturnType) == null)
                value = p.DefaultValue;
            var s = Get(p);
            var old = GetValue(p);
            s.V[level] = value; s.Has[level] = true;
            Changed(p, s, old, fromBinding);
        }

        internal void ClearAt(BindableProperty p, int level)
        {
            if (!slots.TryGetValue(p, out var s) || !s.Has[level]) return;
            var old = GetValue(p);
            s.V[level] = null; s.Has[level] = false;
            Changed(p, s, old, false);
        }

        void Changed(BindableProperty p, Slot s, object old, bool fromBinding)
        {
            var now = GetValue(p);
            if (Equals(old, now)) return;
            if (!fromBinding) s.Binding?.TargetChanged();
            p.Changed?.Invoke(this, old, now);
            OnPropertyChanged(p.PropertyName);
        }

        internal void SetFromBinding(BindableProperty p, object value) => SetAt(p, value, LLocal, true);

        internal object InheritedContext => slots.TryGetValue(BindingContextProperty, out var s) ? s.V[LInherit] : null;

        internal void SetInheritedContext(object context)
        {
            SetAt(BindingContextProperty, context, LInherit, false);
            if (slots.TryGetValue(BindingContextProperty, out var s)) s.Binding?.Apply();
        }

        void BindingContextDidChange()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, Slot>>(slots))
                if (kv.Key != BindingContextProperty && kv.Value.Binding != null && kv.Value.Binding.UsesContext) kv.Value.Binding.Apply();
            PropagateContext(BindingContext);
            OnBindingContextChanged();
        }

        internal virtual void PropagateContext(object context) { }

        // dynamic resources: the value is looked up by key through FindResource (overridden by Element)
        internal void SetDynamic(BindableProperty p, string key)
        {
            var s = Get(p);
            s.Binding?.Detach(); s.Binding = null;
            s.DynamicKey = key;
            ResolveDynamic(p, s);
        }

        internal void RefreshDynamicResources()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, Slot>>(slots))
                if (kv.Value.DynamicKey != null) ResolveDynamic(kv.Key, kv.Value);
        }

        void ResolveDynamic(BindableProperty p, Slot s)
        {
            var key = s.DynamicKey;
            if (FindResource(key, out var v)) { SetAt(p, v, LLocal, false); s.DynamicKey = key; }
        }

        internal virtual bool FindResource(string key, out object value)
        {
            value = null;
            var app = Application.Current;
            return app != null && app.HasResources && app.Resources.TryGetValue(key, out value);
        }

        // styles: setters live on the style level; triggers on the trigger level
        internal void ApplyStyle(Style oldStyle, Style newStyle)
        {
            if (oldStyle != null) foreach (var st in oldStyle.AllSetters()) ClearAt(st.Property, LStyle);
            if (newStyle != null) foreach (var st in newStyle.AllSetters()) if (st.Property != null) SetAt(st.Property, st.Value, LStyle, false);
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }
}
