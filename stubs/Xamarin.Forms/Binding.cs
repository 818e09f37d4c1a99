// Stand-in for Xamarin.Forms: Binding / BindingBase / IValueConverter and the binding engine that keeps a target
// property in step with a path on a source object (INotifyPropertyChanged at each step, write-back for TwoWay).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// The library's BindingBase also carries FallbackValue and TargetNullValue, and this stub has
    /// neither. A path that cannot be read always gives the property's default, and a null result
    /// gives null, or the default for a value type.
    /// </summary>
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        /// <summary>
        /// Paths are split only on dots and indexed properties are refused when read. A step such
        /// as Items[0], which the library's bindings accept, therefore fails here and the binding
        /// falls back to the default.
        /// </summary>
        internal string[] Parts()
        {
            var p = (Path ?? "").Trim();
            if (p == "" || p == ".") return new string[0];
            var parts = p.Split('.');
            for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
            return parts;
        }

        // the value this binding reads from a given source (used e.g. by Picker.ItemDisplayBinding)
        internal object Evaluate(object source)
        {
            object v = source;
            foreach (var part in Parts()) if (v == null || !BindingExpression.TryRead(v, part, out v)) return null;
            if (Converter != null) v = Converter.Convert(v, typeof(object), ConverterParameter, CultureInfo.CurrentUICulture);
            return StringFormat != null ? string.Format(StringFormat, v) : v;
        }
    }

    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly string[] parts;
        readonly List<(INotifyPropertyChanged src, PropertyChangedEventHandler h)> subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool busy, detached;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding; parts = binding.Parts();
        }

        public BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
        public bool UsesContext => binding.Source == null;

        object Source => binding.Source ?? (property == BindableObject.BindingContextProperty ? target.InheritedContext : target.BindingContext);

        public void Detach() { detached = true; Unsubscribe(); }

        void Unsubscribe()
        {
            foreach (var (src, h) in subs) src.PropertyChanged -= h;
            subs.Clear();
        }

        public void Apply()
        {
            if (detached) return;
            Unsubscribe();
            var mode = Mode;
            bool listen = mode == BindingMode.OneWay || mode == BindingMode.TwoWay;
            object v = Source;
            bool ok = true;
            for (int i = 0; i < parts.Length && ok; i++)
            {
                if (v == null) { ok = false; break; }
                if (listen && v is INotifyPropertyChanged npc) Listen(npc, parts[i]);
                ok = TryRead(v, parts[i], out v);
            }
            if (mode == BindingMode.OneWayToSource) { if (parts.Length > 0) TargetChanged(); return; }
            if (!ok) { Set(property.DefaultValue); return; }
            if (binding.Converter != null) v = binding.Converter.Convert(v, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (binding.StringFormat != null) v = string.Format(binding.StringFormat, v);
            if (v == null) { Set(property.ReturnType.IsValueType ? property.DefaultValue : null); return; }
            if (ValueConverter.TryConvert(v, property.ReturnType, out var c)) Set(c);
        }

        void Set(object value)
        {
            busy = true;
            try { target.SetFromBinding(property, value); } finally { busy = false; }
        }

        void Listen(INotifyPropertyChanged src, string part)
        {
            PropertyChangedEventHandler h = (s, e) =>
            {
                if (busy || detached || !(string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)) return;
                Internals.UiLoop.RunOnUi(Apply);
            };
            src.PropertyChanged += h;
            subs.Add((src, h));
        }

        // the target property changed (not through this binding): write back for TwoWay / OneWayToSource
        public void TargetChanged()
        {
            var mode = Mode;
            if (busy || detached || parts.Length == 0 || (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource)) return;
            object obj = Source;
            for (int i = 0; i < parts.Length - 1; i++) if (obj == null || !TryRead(obj, parts[i], out obj)) return;
            if (obj == null) return;
            var pi = FindProperty(obj.GetType(), parts[parts.Length - 1]);
            if (pi == null || !pi.CanWrite || pi.GetIndexParameters().Length > 0) return;
            object v = target.GetValue(property);
            if (binding.Converter != null) v = binding.Converter.ConvertBack(v, pi.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (v == null ? (pi.PropertyType.IsValueType && Nullable.GetUnderlyingType(pi.PropertyType) == null) : !ValueConverter.TryConvert(v, pi.PropertyType, out v)) return;
            busy = true;
            try { pi.SetValue(obj, v); } finally { busy = false; }
        }

        internal static bool TryRead(object obj, string name, out object value)
        {
            value = null;
            var pi = FindProperty(obj.GetType(), name);
            if (pi == null || !pi.CanRead || pi.GetIndexParameters().Length > 0) return false;
            value = pi.GetValue(obj);
            return true;
        }

        // most derived public instance property of that name (hidden properties do not make it ambiguous)
        internal static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null) return pi;
            }
            return null;
        }
    }

    // conversions between source and target types (bindings, SetValue of near types, style setters from code)
    internal static class ValueConverter
    {
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value)) return true;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null) return TryConvert(value, under, out result);
            if (type == typeof(string)) { result = value.ToString(); return true; }
            try
            {
                if (type.IsEnum)
                {
                    if (value is string es) { result = Enum.Parse(type, es.Trim(), true); return true; }
                    if (value is IConvertible) { result = Enum.ToObject(type, value); return true; }
                    return false;
                }
                foreach (var m in Implicits(type, value.GetType()))
                {
                    result = m.Invoke(null, new[] { value });
                    return true;
                }
                if (value is string s && s.Trim() == "" && type.IsPrimitive) return false;
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is TargetInvocationException)
            {
            }
            result = null;
            return false;
        }

        static IEnumerable<MethodInfo> Implicits(Type to, Type from)
        {
            foreach (var t in new[] { to, from })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        yield return m;
        }
    }
}
