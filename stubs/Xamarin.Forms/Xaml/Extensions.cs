// Stand-in for Xamarin.Forms.Xaml: LoadFromXaml finds the embedded .xaml whose x:Class is the calling type and builds
// it onto the given instance (see XamlLoader.cs); XamlParseException reports "<resource>(line,col): <what>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Unlike Xamarin.Forms, whose XamlParseException also carries the XML line info in an XmlInfo
    /// property, this one keeps the resource, line and column only in its message text.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public static class Extensions
    {
        // per assembly: x:Class -> (resource name, text); Text null marks an x:Class declared by two resources
        static readonly Dictionary<Assembly, Dictionary<string, (string Name, string Text)>> byClass =
            new Dictionary<Assembly, Dictionary<string, (string, string)>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            var (name, text) = Find(callingType);
            XamlLoader.Load(view, text, name, callingType.Assembly, false);
            return view;
        }

        /// <summary>
        /// Resources are matched here only by their x:Class, whereas Xamarin.Forms first looks up a
        /// type's resource through XamlResourceIdAttribute.
        /// </summary>
        static (string, string) Find(Type type)
        {
            Dictionary<string, (string Name, string Text)> map;
            lock (byClass)
                if (!byClass.TryGetValue(type.Assembly, out map))
                {
                    map = new Dictionary<string, (string, string)>();
                    foreach (var res in type.Assembly.GetManifestResourceNames())
                    {
                        if (!res.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)) continue;
                        string text, cls;
                        using (var s = type.Assembly.GetManifestResourceStream(res))
                        using (var r = new StreamReader(s)) text = r.ReadToEnd();
                        try
                        {
                            using (var x = XmlReader.Create(new StringReader(text)))
                            {
                                x.MoveToContent();
                                cls = x.GetAttribute("Class", XamlLoader.XNs);
                            }
                        }
                        catch (XmlException e) { throw new XamlParseException($"{res}({e.LineNumber},{e.LinePosition}): {e.Message}", e); }
                        if (cls == null) continue;
                        map[cls] = map.TryGetValue(cls, out var other) ? (other.Name + ", " + res, null) : (res, text);
                    }
                    byClass[type.Assembly] = map;
                }
            if (!map.TryGetValue(type.FullName, out var hit))
                throw new XamlParseException($"No embedded .xaml resource with x:Class=\"{type.FullName}\" in assembly {type.Assembly.GetName().Name}");
            if (hit.Text == null)
                throw new XamlParseException($"x:Class=\"{type.FullName}\" is declared by more than one resource: {hit.Name}");
            return hit;
        }
    }
}
