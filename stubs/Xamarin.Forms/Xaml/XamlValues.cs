// Stand-in for Xamarin.Forms.Xaml: attribute text to typed values (the type converters of XAML) and the markup
// extensions the app uses: Binding, StaticResource, DynamicResource, OnPlatform, OnIdiom, x:Static/Reference/Null/Type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        // where a value goes: element (for xmlns prefixes), target object, property name, and the node for messages
        readonly struct Site
        {
            public readonly XElement E; public readonly object Obj; public readonly string Prop; public readonly XObject At;
            public Site(XElement e, object obj, string prop, XObject at) { E = e; Obj = obj; Prop = prop; At = at; }
        }

        sealed class Markup
        {
            public string Name;
            public readonly List<KeyValuePair<string, object>> Args = new List<KeyValuePair<string, object>>();

            // named argument `key`, else the positional argument number `pos` (-1: none)
            public object Arg(string key, int pos)
            {
                foreach (var a in Args) if (string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase)) return a.Value;
                var positional = Args.Where(a => a.Key == null).ToList();
                return pos >= 0 && pos < positional.Count ? positional[pos].Value : null;
            }

            public string Text(string key, int pos, XamlLoader l, Site s)
            {
                var v = Arg(key, pos);
                return v is Markup m ? (string)l.Convert(l.Evaluate(m, s, typeof(string)), typeof(string), s) : (string)v;
            }
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex Hex = new Regex("^#([0-9a-fA-F]{3,4}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8})$");

        // ---- markup extensions ----

        Markup ParseMarkup(string text, Site s)
        {
            if (!text.StartsWith("{") || text.StartsWith("{}")) return null;
            int i = 0;
            var m = ParseMarkup(text, ref i, s);
            if (text.Substring(i).Trim().Length > 0) throw Err(s.At, $"text after the markup extension in {text}");
            return m;
        }

        Markup ParseMarkup(string t, ref int i, Site s)
        {
            int st = ++i;
            while (i < t.Length && !char.IsWhiteSpace(t[i]) && t[i] != '}' && t[i] != ',') i++;
            var m = new Markup { Name = t.Substring(st, i - st) };
            while (true)
            {
                while (i < t.Length && char.IsWhiteSpace(t[i])) i++;
                if (i >= t.Length) throw Err(s.At, $"unterminated markup extension {t}");
                if (t[i] == '}') { i++; return m; }
                if (t[i] == ',') { i++; continue; }
                var v = ReadValue(t, ref i, s);
                if (i < t.Length && t[i] == '=' && v is string key) { i++; m.Args.Add(new KeyValuePair<string, object>(key, ReadValue(t, ref i, s))); }
                else m.Args.Add(new KeyValuePair<string, object>(null, v));
            }
        }

        object ReadValue(string t, ref int i, Site s)
        {
            while (i < t.Length && char.IsWhiteSpace(t[i])) i++;
            object v;
            if (i < t.Length && t[i] == '{') v = ParseMarkup(t, ref i, s);
            else if (i < t.Length && (t[i] == '\'' || t[i] == '"'))
            {
                int st = i + 1, end = t.IndexOf(t[i], st);
                if (end < 0) throw Err(s.At, $"unterminated quote in {t}");
                v = t.Substring(st, end - st);
                i = end + 1;
            }
            else
            {
                int st = i;
                while (i < t.Length && t[i] != ',' && t[i] != '}' && t[i] != '=') i++;
                return t.Substring(st, i - st).Trim();
            }
            while (i < t.Length && char.IsWhiteSpace(t[i])) i++;
            return v;
        }

        void Only(Markup m, Site s, params string[] keys)
        {
            foreach (var a in m.Args)
                if (a.Key != null && !keys.Contains(a.Key, StringComparer.OrdinalIgnoreCase)) throw Err(s.At, $"{m.Name} has no argument {a.Key}");
        }

        object Eval(object v, Site s, Type type) => v is Markup m ? Evaluate(m, s, type) : v;

        object Evaluate(Markup m, Site s, Type type)
        {
            int c = m.Name.IndexOf(':');
            var ns = c < 0 ? s.E.GetDefaultNamespace() : s.E.GetNamespaceOfPrefix(m.Name.Substring(0, c));
            var name = m.Name.Substring(c + 1);
            if (name.EndsWith("Extension")) name = name.Substring(0, name.Length - 9);
            if (ns == XNs)
                switch (name)
                {
                    case "Null": return null;
                    case "Type": return TypeName(m.Text("TypeName", 0, this, s), s.E, s.At);
                    case "Reference":
                        var refName = m.Text("Name", 0, this, s);
                        return scope.Find(refName) ?? throw Err(s.At, $"x:Reference: no element named {refName}");
                    case "Static":
                        var member = m.Text("Member", 0, this, s) ?? "";
                        int dot = member.LastIndexOf('.');
                        if (dot < 0) throw Err(s.At, $"x:Static needs Type.Member: {member}");
                        Type owner;
                        // When the test flag is set and the type before the last dot cannot be
                        // resolved, this stub gives null for x:Static, whereas the library throws
                        // a XamlParseException for a type it cannot find.
                        try { owner = TypeName(member.Substring(0, dot), s.E, s.At); }
                        catch (XamlParseException) when (test) { return null; }   // project type missing from the scratch test
                        var mn = member.Substring(dot + 1);
                        var f = owner.GetField(mn, BindingFlags.Public | BindingFlags.Static);
                        var p = owner.GetProperty(mn, BindingFlags.Public | BindingFlags.Static);
                        if (f == null && p == null) throw Err(s.At, $"x:Static: {owner.Name} has no static member {mn}");
                        return f != null ? f.GetValue(null) : p.GetValue(null);
                }
            else if (ns == FormsNs)
                switch (name)
                {
                    case "Binding":
                        // Only these six named arguments are accepted here, so a Binding that uses
                        // FallbackValue or TargetNullValue throws in this stub, while the
                        // library's Binding extension accepts both.
                        Only(m, s, "Path", "Mode", "StringFormat", "Source", "Converter", "ConverterParameter");
                        var mode = m.Text("Mode", -1, this, s);
                        return new Binding(m.Text("Path", 0, this, s) ?? ".",
                            mode == null ? BindingMode.Default : (BindingMode)ConvertString(mode, typeof(BindingMode), s),
                            (IValueConverter)Convert(Eval(m.Arg("Converter", -1), s, typeof(IValueConverter)), typeof(IValueConverter), s),
                            Eval(m.Arg("ConverterParameter", -1), s, typeof(object)),
                            m.Text("StringFormat", -1, this, s),
                            Eval(m.Arg("Source", -1), s, typeof(object)));
                    case "StaticResource":
                        var key = m.Text("Key", 0, this, s);
                        for (int i = stack.Count - 1; i >= 0; i--)
                        {
                            var rd = stack[i] as ResourceDictionary ?? ResourcesOf(stack[i]);
                            if (rd != null && rd.TryGetValue(key, out var v)) return v;
                        }
                        if (Application.Current?.Resources is ResourceDictionary app && app.TryGetValue(key, out var av)) return av;
                        throw Err(s.At, $"StaticResource not found for key {key}");
                    case "OnPlatform":
                        Only(m, s, "Android", "iOS", "UWP", "macOS", "Default");
                        // The Android value, else Default, is always chosen and the other platform
                        // arguments are ignored, whereas the library picks the value that matches
                        // Device.RuntimePlatform.
                        return Eval(m.Arg("Android", -1) ?? m.Arg("Default", -1) ?? throw Err(s.At, "OnPlatform has no Android or Default value"), s, type);
                    case "OnIdiom":
                        Only(m, s, "Phone", "Tablet", "Desktop", "TV", "Watch", "Default");
                        // Likewise the Phone value, else Default, is always used, whereas the
                        // library chooses the argument that matches Device.Idiom.
                        return Eval(m.Arg("Phone", -1) ?? m.Arg("Default", -1) ?? throw Err(s.At, "OnIdiom has no Phone or Default value"), s, type);
                    case "DynamicResource":
                        throw Err(s.At, "DynamicResource can only set a bindable property");
                }
            // Only the built-in names above are known here; the library also resolves a custom
            // markup extension through its xmlns prefix to a type implementing IMarkupExtension
            // and uses its ProvideValue, where this stub throws.
            throw Err(s.At, $"unknown markup extension {m.Name}");
        }

        static ResourceDictionary ResourcesOf(object o)
        {
            var p = o.GetType().GetProperty("Resources", BindingFlags.Public | BindingFlags.Instance);
            return p != null && p.PropertyType == typeof(ResourceDictionary) ? (ResourceDictionary)p.GetValue(o) : null;
        }

        // ---- conversions ----

        object Convert(object v, Type t, Site s) =>
            TryConvert(v, t, s, out var r) ? r : throw Err(s.At, $"cannot convert {v?.GetType().Name ?? "null"} to {t.Name} for {s.Prop}");

        bool TryConvert(object v, Type t, Site s, out object r)
        {
            r = v;
            if (v == null) return !t.IsValueType || Nullable.GetUnderlyingType(t) != null;
            if (t.IsInstanceOfType(v)) return true;
            if (v is string str) { r = ConvertString(str, t, s); return true; }
            var op = Implicit(v.GetType(), t);
            if (op != null) { r = op.Invoke(null, new[] { v }); return true; }
            if (v is IConvertible && (t.IsPrimitive || t == typeof(decimal)))
                try { r = System.Convert.ChangeType(v, t, Inv); return true; } catch (InvalidCastException) { }
            return false;
        }

        static MethodInfo Implicit(Type from, Type to) =>
            from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        object ConvertString(string str, Type t, Site s)
        {
            if (t == typeof(string) || t == typeof(object)) return str;
            t = Nullable.GetUnderlyingType(t) ?? t;
            var v = str.Trim();
            object r = null;
            try
            {
                if (t.IsEnum) r = Enum.Parse(t, v, true);
                else if (t == typeof(bool)) r = bool.Parse(v);
                else if (t == typeof(double) && s.Prop == "FontSize" && !double.TryParse(v, NumberStyles.Float, Inv, out _))
                    r = Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), v, true), s.Obj is Element ? s.Obj.GetType() : typeof(Label));
                else if (t.IsPrimitive || t == typeof(decimal)) r = System.Convert.ChangeType(v, t, Inv);
                else if (t == typeof(Color)) r = v.StartsWith("#") ? (Hex.IsMatch(v) ? (object)Color.FromHex(v) : null) : Named(t, v);
                else if (t == typeof(Thickness))
                {
                    var n = Nums(v);
                    r = n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : n.Length == 4 ? new Thickness(n[0], n[1], n[2], n[3]) : (object)null;
                }
                else if (t == typeof(CornerRadius))
                {
                    var n = Nums(v);
                    r = n.Length == 1 ? new CornerRadius(n[0], n[0], n[0], n[0]) : n.Length == 4 ? new CornerRadius(n[0], n[1], n[2], n[3]) : (object)null;
                }
                else if (t == typeof(GridLength)) r = Length(v);
                else if (t == typeof(RowDefinitionCollection))
                {
                    var c = new RowDefinitionCollection();
                    foreach (var p in v.Split(',')) c.Add(new RowDefinition { Height = Length(p.Trim()) });
                    r = c;
                }
                else if (t == typeof(ColumnDefinitionCollection))
                {
                    var c = new ColumnDefinitionCollection();
                    foreach (var p in v.Split(',')) c.Add(new ColumnDefinition { Width = Length(p.Trim()) });
                    r = c;
                }
                else if (t == typeof(Rectangle)) { var n = Nums(v); r = n.Length == 4 ? new Rectangle(n[0], n[1], n[2], n[3]) : (object)null; }
                else if (t == typeof(Point)) { var n = Nums(v); r = n.Length == 2 ? new Point(n[0], n[1]) : (object)null; }
                else if (t == typeof(LayoutOptions) || t == typeof(Keyboard)) r = Named(t, v);
                else if (typeof(ImageSource).IsAssignableFrom(t)) { var src = ImageSource.FromFile(v); r = t.IsInstanceOfType(src) ? src : null; }
                else if (t == typeof(Uri)) r = new Uri(v, UriKind.RelativeOrAbsolute);
                else if (t.IsAssignableFrom(typeof(List<string>))) r = v.Split(',').Select(x => x.Trim()).ToList();   // On Platform="Android, iOS"
                else if (t == typeof(Type)) r = TypeName(v, s.E, s.At);
                else if (t == typeof(BindableProperty)) r = PropertyNamed(v, s);
                else if (t.Name == "ButtonContentLayout")   // "Right,5": image position, spacing
                {
                    var parts = v.Split(',');
                    var ctor = t.GetConstructors().First(x => x.GetParameters().Length == 2);
                    r = ctor.Invoke(new[] { Enum.Parse(ctor.GetParameters()[0].ParameterType, parts[0].Trim(), true), parts.Length > 1 ? double.Parse(parts[1], Inv) : 10.0 });
                }
                else if (Implicit(typeof(string), t) is MethodInfo op) r = op.Invoke(null, new object[] { v });
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidOperationException) { r = null; }
            return r ?? throw Err(s.At, $"cannot convert \"{str}\" to {t.Name}" + (s.Prop != null ? $" for {s.Prop}" : ""));
        }

        static double[] Nums(string v) => v.Split(',').Select(x => double.Parse(x.Trim(), NumberStyles.Float, Inv)).ToArray();

        static GridLength Length(string v) =>
            string.Equals(v, "auto", StringComparison.OrdinalIgnoreCase) ? GridLength.Auto
            : v.EndsWith("*") ? new GridLength(v == "*" ? 1 : double.Parse(v.TrimEnd('*'), NumberStyles.Float, Inv), GridUnitType.Star)
            : new GridLength(double.Parse(v, NumberStyles.Float, Inv));

        // a public static field or property of type t by name (Color.Red, LayoutOptions.FillAndExpand, Keyboard.Numeric)
        static object Named(Type t, string name)
        {
            var f = t.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.FieldType == t && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (f != null) return f.GetValue(null);
            var p = t.GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.PropertyType == t && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return p?.GetValue(null);
        }

        // Setter/Trigger Property="TextColor" against the nearest TargetType, or "Owner.Prop"
        BindableProperty PropertyNamed(string v, Site s)
        {
            Type owner = null;
            int dot = v.LastIndexOf('.');
            if (dot > 0) owner = TypeName(v.Substring(0, dot), s.E, s.At);
            else
                for (int i = stack.Count - 1; i >= 0 && owner == null; i--)
                    owner = stack[i].GetType().GetProperty("TargetType", BindingFlags.Public | BindingFlags.Instance)?.GetValue(stack[i]) as Type;
            if (owner == null) throw Err(s.At, $"no TargetType to resolve property {v}");
            return AttachedProperty(owner, v.Substring(dot + 1)) ?? throw Err(s.At, $"{owner.Name} has no bindable property {v.Substring(dot + 1)}");
        }
    }
}
