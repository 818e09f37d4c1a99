// Stand-in for Xamarin.Forms.Xaml: the run-time XAML reader. Two passes: first every object of the
// tree is created and its x:Name registered (and the root's field of that name filled, so handlers fired during load see
// them); then attributes (document order), property elements and content are applied and children added to parents.
// DataTemplate subtrees are built afresh on each CreateContent, with their own name scope falling back to the page's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms", McNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        const BindingFlags Declared = BindingFlags.Public | BindingFlags.DeclaredOnly;

        sealed class Scope
        {
            public INameScope Names; public Scope Parent;
            public object Find(string name) => Names.FindByName(name) ?? Parent?.Find(name);
        }

        readonly string res;            // resource name, for messages
        readonly object root;           // x:Class instance: event handlers and fields live on it
        readonly Assembly asm;          // calling assembly
        readonly bool test;             // scratch-test switch: no handler binding, project-only x:Static may be missing
        readonly HashSet<XNamespace> ignorable;
        readonly Scope scope;
        readonly List<object> stack;    // objects being applied, outermost first (StaticResource, TargetType, OnPlatform<T>)
        readonly Dictionary<XElement, object> made = new Dictionary<XElement, object>();
        readonly HashSet<XElement> valueOnly = new HashSet<XElement>();
        readonly HashSet<XAttribute> consumed = new HashSet<XAttribute>();

        XamlLoader(string res, object root, Assembly asm, bool test, HashSet<XNamespace> ignorable, Scope scope, IEnumerable<object> stack)
        {
            this.res = res; this.root = root; this.asm = asm; this.test = test; this.ignorable = ignorable;
            this.scope = scope; this.stack = new List<object>(stack);
        }

        internal static void Load(object root, string xml, string resName, Assembly asm, bool test)
        {
            XDocument doc;
            try { doc = XDocument.Parse(xml, LoadOptions.SetLineInfo); }
            catch (XmlException e) { throw new XamlParseException($"{resName}({e.LineNumber},{e.LinePosition}): {e.Message}", e); }
            var ign = new HashSet<XNamespace>();
            foreach (var e in doc.Root.DescendantsAndSelf())
                foreach (var p in ((string)e.Attribute(XName.Get("Ignorable", McNs)) ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    if (e.GetNamespaceOfPrefix(p) is XNamespace ns) ign.Add(ns);
            var l = new XamlLoader(resName, root, asm, test, ign, new Scope { Names = new NameScope() }, new object[0]);
            var type = l.TypeOf(doc.Root);
            if (!type.IsInstanceOfType(root)) throw l.Err(doc.Root, $"the root element {type.FullName} does not match {root.GetType().FullName}");
            if (root is BindableObject bo) NameScope.SetNameScope(bo, l.scope.Names);
            l.Create(doc.Root, root);
            l.Apply(doc.Root, root);
        }

        internal XamlParseException Err(XObject at, string what, Exception inner = null)
        {
            var li = (IXmlLineInfo)at;
            return new XamlParseException($"{res}({li.LineNumber},{li.LinePosition}): {what}", inner);
        }

        static bool IsPropertyElement(XElement e) => e.Name.LocalName.Contains(".");
        bool Ignored(XElement e) => ignorable.Contains(e.Name.Namespace);
        IEnumerable<XElement> Children(XElement e) => e.Elements().Where(c => !Ignored(c));
        bool IsTemplate(XElement e) => !IsPropertyElement(e) && typeof(DataTemplate).IsAssignableFrom(TypeOf(e));

        // ---- pass 1: create objects, register names ----

        void Create(XElement e, object obj)
        {
            made[e] = obj;
            var name = (string)e.Attribute(XName.Get("Name", XNs));
            if (name != null)
            {
                try { scope.Names.RegisterName(name, obj); }
                catch (ArgumentException ex) { throw Err(e, $"x:Name \"{name}\" is used twice", ex); }
                if (obj is Element el) el.StyleId = name;
                // The Xamarin.Forms loader registers names but leaves the root's fields to the
                // generated code, which reads them with FindByName after loading. This stub fills
                // a matching field on the root type or a base type while objects are still being
                // created. Template scopes and test runs skip this.
                if (scope.Parent == null && !test)
                    for (var t = root.GetType(); t != null; t = t.BaseType)
                        if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                        {
                            if (f.FieldType.IsInstanceOfType(obj)) f.SetValue(root, obj);
                            break;
                        }
            }
            if (valueOnly.Contains(e)) return;
            foreach (var c in Children(e))
                if (IsPropertyElement(c)) { foreach (var g in Children(c)) if (!IsTemplate(g)) Create(g, New(g)); }
                else if (!IsTemplate(c)) Create(c, New(c));
        }

        object New(XElement e)
        {
            var t = TypeOf(e);
            var site = new Site(e, null, e.Name.LocalName, e);
            if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && ContentPropertyOf(t) == null)
            {
                valueOnly.Add(e);     // <Color x:Key="Primary">#190D38</Color>
                return ConvertString(e.Value.Trim(), t, site);
            }
            try
            {
                if (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
                // no default constructor (Style, Trigger): match constructor parameters to attributes by name
                var attrs = e.Attributes().Where(a => a.Name.Namespace == XNamespace.None).ToList();
                foreach (var ctor in t.GetConstructors())
                {
                    var ps = ctor.GetParameters();
                    var args = ps.Select(p => attrs.FirstOrDefault(a => string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (ps.Length == 0 || args.Any(a => a == null)) continue;
                    consumed.UnionWith(args);
                    return ctor.Invoke(ps.Select((p, i) => ConvertString(args[i].Value, p.ParameterType, new Site(e, null, p.Name, args[i]))).ToArray());
                }
            }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Err(e, $"cannot create {t.Name}: {Inner(ex)}", ex); }
            throw Err(e, $"{t.FullName} has no default constructor and no constructor matching its attributes");
        }

        // ---- pass 2: apply attributes and children ----

        object ValueOf(XElement e)
        {
            if (IsTemplate(e)) return MakeTemplate(e);
            var obj = made[e];
            Apply(e, obj);
            return obj;
        }

        void Apply(XElement e, object obj)
        {
            if (valueOnly.Contains(e)) return;
            stack.Add(obj);
            try
            {
                var attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration && !consumed.Contains(a) && !ignorable.Contains(a.Name.Namespace)
                                                      && a.Name.Namespace != McNs && !IsDirective(a)).ToList();
                // Setter/Trigger: Value is converted to the type of Property, so Property goes first
                var value = attrs.FirstOrDefault(a => a.Name == "Value");
                if (value != null && attrs.Any(a => a.Name == "Property")) { attrs.Remove(value); attrs.Add(value); }
                foreach (var a in attrs) ApplyAttribute(e, obj, a);
                int content = 0;
                foreach (var c in Children(e))
                    if (IsPropertyElement(c)) ApplyPropertyElement(e, obj, c);
                    else AddContent(e, obj, c, content++);
                if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value))
                {
                    var cp = ContentPropertyOf(obj.GetType()) ?? throw Err(e, $"{obj.GetType().Name} takes no text content");
                    SetMember(e, obj, cp, e.Value.Trim(), e);
                }
            }
            finally { stack.RemoveAt(stack.Count - 1); }
        }

        bool IsDirective(XAttribute a)
        {
            if (a.Name.Namespace != XNs) return false;
            switch (a.Name.LocalName)
            {
                case "Name": case "Key": case "Class": case "FieldModifier": case "TypeArguments": return true;
                // Xamarin.Forms also accepts directives such as x:Arguments and x:FactoryMethod.
                // Here any x: attribute other than these five throws, so a type without a default
                // constructor can only be built from attributes named like its constructor
                // parameters.
                default: throw Err(a, $"x:{a.Name.LocalName} is not supported");
            }
        }

        void ApplyAttribute(XElement e, object obj, XAttribute a)
        {
            var name = a.Name.LocalName;
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : a.Name.Namespace, name.Substring(0, dot), a, Type.EmptyTypes);
                name = name.Substring(dot + 1);
                if (!owner.IsInstanceOfType(obj))
                {
                    var bp = AttachedProperty(owner, name) ?? throw Err(a, $"{owner.Name} has no attached property {name}");
                    Assign(new Site(e, obj, name, a), bp, null, bp.ReturnType, a.Value);
                    return;
                }
            }
            else if (a.Name.Namespace != XNamespace.None) throw Err(a, $"unknown attribute {a.Name}");
            if (FindEvent(obj.GetType(), name) is EventInfo ev) { Wire(obj, ev, a.Value, a); return; }
            SetMember(e, obj, name, a.Value, a);
        }

        void SetMember(XElement e, object obj, string name, string raw, XObject at)
        {
            var (bp, p) = FindMember(obj.GetType(), name);
            if (bp == null && p == null) throw Err(at, $"{obj.GetType().Name} has no property or event {name}");
            Assign(new Site(e, obj, name, at), bp, p, p?.PropertyType ?? bp.ReturnType, raw);
        }

        void ApplyPropertyElement(XElement e, object obj, XElement pe)
        {
            var name = pe.Name.LocalName;
            int dot = name.IndexOf('.');
            var owner = ResolveType(pe.Name.Namespace, name.Substring(0, dot), pe, Type.EmptyTypes);
            name = name.Substring(dot + 1);
            BindableProperty bp; PropertyInfo p = null;
            if (owner.IsInstanceOfType(obj)) (bp, p) = FindMember(obj.GetType(), name);
            else bp = AttachedProperty(owner, name);
            if (bp == null && p == null) throw Err(pe, $"{obj.GetType().Name} has no property {owner.Name}.{name}");
            var site = new Site(e, obj, name, pe);
            var type = ValueType(ref site, p?.PropertyType ?? bp.ReturnType);
            var items = Children(pe).ToList();
            if (items.Count == 0 && !string.IsNullOrWhiteSpace(pe.Value)) { Assign(site, bp, p, type, pe.Value.Trim()); return; }
            var values = items.Select(ValueOf).ToList();
            try
            {
                if (values.Count == 1 && (p?.CanWrite ?? true) && TryConvert(values[0], type, site, out var v)) { Set(site, bp, p, v); return; }
                var current = p != null ? p.GetValue(obj) : (obj as BindableObject)?.GetValue(bp);
                if (current == null || current is string) throw Err(pe, $"cannot set {owner.Name}.{name} ({type.Name}) from {string.Join(", ", values.Select(x => x?.GetType().Name ?? "null"))}");
                for (int i = 0; i < values.Count; i++) AddItem(current, values[i], items[i]);
            }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Err(pe, $"{owner.Name}.{name}: {Inner(ex)}", ex); }
        }

        void AddContent(XElement e, object obj, XElement c, int index)
        {
            var value = ValueOf(c);
            try
            {
                if (obj is ResourceDictionary) { AddItem(obj, value, c); return; }
                var cp = ContentPropertyOf(obj.GetType());
                if (cp == null)
                {
                    if (AddMethod(obj, value) == null && !(obj is IList)) throw Err(c, $"{obj.GetType().Name} takes no content ({c.Name.LocalName})");
                    AddItem(obj, value, c);
                    return;
                }
                var (bp, p) = FindMember(obj.GetType(), cp);
                if (bp == null && p == null) throw Err(c, $"content property {cp} not found on {obj.GetType().Name}");
                var site = new Site(e, obj, cp, c);
                var type = ValueType(ref site, p?.PropertyType ?? bp.ReturnType);
                if (index == 0 && (p?.CanWrite ?? true) && TryConvert(value, type, site, out var v)) { Set(site, bp, p, v); return; }
                var current = p != null ? p.GetValue(obj) : (obj as BindableObject)?.GetValue(bp);
                if (current == null || current is string || (AddMethod(current, value) == null && !(current is IList)))
                    throw Err(c, $"{obj.GetType().Name}.{cp} cannot take {c.Name.LocalName}" + (index > 0 ? " (only one child allowed)" : ""));
                AddItem(current, value, c);
            }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Err(c, $"adding {c.Name.LocalName} to {obj.GetType().Name}: {Inner(ex)}", ex); }
        }

        void AddItem(object collection, object item, XElement at)
        {
            if (collection is ResourceDictionary rd)
            {
                var key = (string)at.Attribute(XName.Get("Key", XNs));
                if (key != null) { rd.Add(key, item); return; }
                if (AddMethod(rd, item) is MethodInfo m) { m.Invoke(rd, new[] { item }); return; }   // implicit Style, StyleSheet
                if (item is StyleSheets.StyleSheet) return;
                throw Err(at, $"{at.Name.LocalName} in a ResourceDictionary needs an x:Key");
            }
            if (AddMethod(collection, item) is MethodInfo add) add.Invoke(collection, new[] { item });
            else if (collection is IList list) list.Add(item);
            else throw Err(at, $"{collection.GetType().Name} cannot take {at.Name.LocalName}");
        }

        static MethodInfo AddMethod(object collection, object item) =>
            collection.GetType().GetMethods().Concat(collection.GetType().GetInterfaces().SelectMany(i => i.GetMethods()))
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && !m.IsStatic
                                     && (item == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(item)));

        void Wire(object obj, EventInfo ev, string handler, XObject at)
        {
            if (test) return;
            Delegate d = null;
            for (var t = root.GetType(); t != null && d == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == handler && (d = Delegate.CreateDelegate(ev.EventHandlerType, root, m, false)) != null) break;
            if (d == null) throw Err(at, $"no method {handler} matching event {ev.Name} ({ev.EventHandlerType.Name}) on {root.GetType().FullName}");
            ev.AddEventHandler(obj, d);
        }

        object MakeTemplate(XElement e)
        {
            if (e.Attributes().FirstOrDefault(a => !a.IsNamespaceDeclaration && a.Name.Namespace != XNs) is XAttribute bad)
                throw Err(bad, $"unsupported attribute {bad.Name} on DataTemplate");
            var content = Children(e).ToList();
            if (content.Count != 1) throw Err(e, "a DataTemplate needs exactly one child");
            var ancestors = stack.ToArray();
            var parent = scope;
            Func<object> build = () =>
            {
                var l = new XamlLoader(res, root, asm, test, ignorable, new Scope { Names = new NameScope(), Parent = parent }, ancestors);
                var obj = l.New(content[0]);
                if (obj is BindableObject bo) NameScope.SetNameScope(bo, l.scope.Names);
                l.Create(content[0], obj);
                l.Apply(content[0], obj);
                return obj;
            };
            if (test) build();   // scratch test: check the template's XAML now
            return new DataTemplate(build);
        }

        // ---- members ----

        static (BindableProperty, PropertyInfo) FindMember(Type type, string name)
        {
            PropertyInfo p = null;
            for (var t = type; t != null && p == null; t = t.BaseType) p = t.GetProperty(name, Declared | BindingFlags.Instance);
            return (AttachedProperty(type, name), p);
        }

        static BindableProperty AttachedProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(name + "Property", Declared | BindingFlags.Static) is FieldInfo f && f.FieldType == typeof(BindableProperty))
                    return (BindableProperty)f.GetValue(null);
            return null;
        }

        static EventInfo FindEvent(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetEvent(name, Declared | BindingFlags.Instance) is EventInfo ev) return ev;
            return null;
        }

        static string ContentPropertyOf(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetCustomAttributes(typeof(ContentPropertyAttribute), false).FirstOrDefault() is ContentPropertyAttribute a) return a.Name;
            return null;
        }

        void Set(Site s, BindableProperty bp, PropertyInfo p, object value)
        {
            if (bp != null && s.Obj is BindableObject bo) bo.SetValue(bp, value);
            else if (p != null && p.CanWrite) p.SetValue(s.Obj, value);
            else throw Err(s.At, $"{s.Obj.GetType().Name}.{s.Prop} is read-only");
        }

        // assigns an attribute value (plain string or markup extension) or an already built object
        void Assign(Site s, BindableProperty bp, PropertyInfo p, Type type, string text)
        {
            type = ValueType(ref s, type);
            try
            {
                var m = ParseMarkup(text, s);
                if (m == null) { Set(s, bp, p, Convert(text.StartsWith("{}") ? text.Substring(2) : text, type, s)); return; }
                if (m.Name == "DynamicResource")
                {
                    var key = m.Text("Key", 0, this, s) ?? throw Err(s.At, "DynamicResource needs a key");
                    if (bp == null || !(s.Obj is Element el)) throw Err(s.At, $"{s.Obj.GetType().Name}.{s.Prop} is not a bindable property of an Element (DynamicResource)");
                    el.SetDynamicResource(bp, key);
                    return;
                }
                var value = Evaluate(m, s, type);
                if (value is BindingBase b && !typeof(BindingBase).IsAssignableFrom(type))
                {
                    if (bp == null || !(s.Obj is BindableObject bo)) throw Err(s.At, $"{s.Obj.GetType().Name}.{s.Prop} is not a bindable property (Binding)");
                    bo.SetBinding(bp, b);
                    return;
                }
                Set(s, bp, p, Convert(value, type, s));
            }
            catch (Exception ex) when (!(ex is XamlParseException)) { throw Err(s.At, $"setting {s.Obj.GetType().Name}.{s.Prop}: {Inner(ex)}", ex); }
        }

        // Setter.Value / Trigger.Value take the type of their Property; On.Value the T of the enclosing OnPlatform<T>
        Type ValueType(ref Site s, Type declared)
        {
            if (declared != typeof(object) || s.Prop != "Value") return declared;
            if (s.Obj.GetType().GetProperty("Property")?.GetValue(s.Obj) is BindableProperty bp)
            {
                s = new Site(s.E, s.Obj, bp.PropertyName, s.At);   // converted as that property (FontSize="Large")
                return bp.ReturnType;
            }
            int i = stack.IndexOf(s.Obj);
            var parent = i > 0 ? stack[i - 1].GetType() : null;
            return parent != null && parent.IsGenericType && parent.GetGenericArguments().Length == 1 ? parent.GetGenericArguments()[0] : declared;
        }

        static string Inner(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            return ex.GetType().Name + ": " + ex.Message;
        }

        // ---- types ----

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly HashSet<Assembly> referencesLoaded = new HashSet<Assembly>();
        /// <summary>
        /// Only these four x: primitives resolve here, and any other x: element gives an
        /// unknown-type error. Xamarin.Forms also knows others, such as x:Object, x:Char and
        /// x:Int64.
        /// </summary>
        static readonly string[] XPrimitives = { "String", "Double", "Int32", "Boolean" };
        static readonly string[] PopupNamespaces = { "Rg.Plugins.Popup.Pages", "Rg.Plugins.Popup.Animations", "Rg.Plugins.Popup.Services", "Rg.Plugins.Popup.Enums", "Rg.Plugins.Popup" };

        Type TypeOf(XElement e)
        {
            var args = (string)e.Attribute(XName.Get("TypeArguments", XNs));
            var targs = args == null ? Type.EmptyTypes
                : args.Split(',').Select(a => TypeName(a.Trim(), e, e.Attribute(XName.Get("TypeArguments", XNs)))).ToArray();
            return ResolveType(e.Name.Namespace, e.Name.LocalName, e, targs);
        }

        // "prefix:Name" or "Name" (default namespace of e)
        Type TypeName(string name, XElement e, XObject at)
        {
            int c = name.IndexOf(':');
            var ns = c < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(name.Substring(0, c)) ?? throw Err(at, $"unknown prefix in {name}");
            return ResolveType(ns, name.Substring(c + 1), at, Type.EmptyTypes);
        }

        Type ResolveType(XNamespace ns, string local, XObject at, Type[] args)
        {
            var t = FindType(ns.NamespaceName, local, args.Length);
            if (t == null) throw Err(at, $"unknown type {local} in xmlns \"{ns.NamespaceName}\"");
            return args.Length > 0 ? t.MakeGenericType(args) : t;
        }

        Type FindType(string ns, string local, int arity)
        {
            if (arity > 0) local += "`" + arity;
            string[] names;
            var forms = ns == FormsNs;
            // Xamarin.Forms maps xmlns URIs to CLR namespaces through XmlnsDefinitionAttribute.
            // Here only the forms URI, clr-namespace:, x: and one fixed URI are known, and the
            // forms URI searches just these two namespaces in the assembly of BindableObject.
            if (forms) names = new[] { "Xamarin.Forms." + local, "Xamarin.Forms.StyleSheets." + local };
            else if (ns.StartsWith("clr-namespace:")) names = new[] { ns.Substring(14).Split(';')[0].Trim() + "." + local };
            else if (ns == "http://rotorgames.com") names = PopupNamespaces.Select(p => p + "." + local).ToArray();
            else if (ns == XNs) return XPrimitives.Contains(local) ? Type.GetType("System." + local) : null;   // x:String, x:Double ...
            else return null;
            lock (typeCache)
                foreach (var n in names)
                {
                    if (typeCache.TryGetValue(n, out var hit)) return hit;
                    var found = forms ? typeof(BindableObject).Assembly.GetType(n) : Assemblies().Select(a => a.GetType(n)).FirstOrDefault(x => x != null);
                    if (found != null) return typeCache[n] = found;
                }
            return null;
        }

        IEnumerable<Assembly> Assemblies()
        {
            if (referencesLoaded.Add(asm))
                foreach (var r in asm.GetReferencedAssemblies())
                    try { Assembly.Load(r); } catch (Exception) { /* a reference that cannot load holds no XAML types */ }
            return new[] { asm }.Concat(AppDomain.CurrentDomain.GetAssemblies());
        }
    }
}
