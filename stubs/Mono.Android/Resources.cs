// Stand-in for Android's resource table and layout inflater: the started app's resources, embedded
// in the assembly of its Application class (Resources/values/strings.xml, Resources/layout/*.xml),
// with the ids of that assembly's designer class Resource (nested String, Layout, Id, Drawable...).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Views;

namespace Android.Content.Res
{
    internal sealed class ResourceTable
    {
        /// <summary>Ids of strings that have no designer field, apart from the app's own (0x7f...).</summary>
        private const int OwnStringIds = 0x7e000000;

        private static readonly Dictionary<Assembly, ResourceTable> Tables = new Dictionary<Assembly, ResourceTable>();
        private static readonly Dictionary<string, Type> ViewTypes = new Dictionary<string, Type>();
        private static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";

        private readonly Assembly _assembly;
        private readonly Type _designer;
        private readonly List<string> _names = new List<string>();
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
        private readonly ConcurrentDictionary<string, Dictionary<string, int>> _ids = new ConcurrentDictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);

        private ResourceTable(Assembly assembly)
        {
            _assembly = assembly;
            _designer = assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested);
            using var stream = assembly.GetManifestResourceStream("Resources/values/strings.xml");
            if (stream == null)
                return;
            foreach (var entry in XDocument.Load(stream).Root.Elements("string"))
            {
                var name = (string)entry.Attribute("name");
                _names.Add(name);
                _strings[name] = Unescape(entry.Value);
            }
        }

        /// <summary>The table of the started app; none before an application is made.</summary>
        public static ResourceTable Current
        {
            get
            {
                var assembly = App.Application.Context?.GetType().Assembly;
                if (assembly == null)
                    return null;
                lock (Tables)
                {
                    if (!Tables.TryGetValue(assembly, out var table))
                        Tables[assembly] = table = new ResourceTable(assembly);
                    return table;
                }
            }
        }

        private static string Unescape(string text)
            => System.Text.RegularExpressions.Regex.Replace(text, @"\\(['""n\\])", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);

        /// <summary>The designer's ids of one resource type by name, read once.</summary>
        private Dictionary<string, int> Ids(string type) => _ids.GetOrAdd(type, _ =>
            (_designer?.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase))
                 ?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? Enumerable.Empty<FieldInfo>())
            .ToDictionary(f => f.Name, f => (int)f.GetValue(null)));

        private string NameOf(string type, int id) => Ids(type).FirstOrDefault(entry => entry.Value == id).Key;

        /// <summary>The designer's value for the name, else for a string of strings.xml an id of its own, else 0.</summary>
        public int Identifier(string name, string type)
        {
            if (Ids(type).TryGetValue(name, out var id))
                return id;
            var index = type == "string" ? _names.IndexOf(name) : -1;
            return index < 0 ? 0 : OwnStringIds + index;
        }

        public string String(int id)
        {
            var name = NameOf("string", id)
                       ?? (id >= OwnStringIds && id - OwnStringIds < _names.Count ? _names[id - OwnStringIds] : null);
            return name != null && _strings.TryGetValue(name, out var text) ? text : null;
        }

        /// <summary>
        /// The views of the shipped layout with that id, made by their types with their element's
        /// attributes and given the ids of their designer fields (of Android.Resource for
        /// "@android:id/..."); null where no such layout is shipped.
        /// </summary>
        public View Inflate(int layoutId, Context context)
        {
            var name = NameOf("layout", layoutId);
            using var stream = name == null ? null : _assembly.GetManifestResourceStream($"Resources/layout/{name}.xml");
            return stream == null ? null : Create(XDocument.Load(stream).Root, context);
        }

        private View Create(XElement element, Context context)
        {
            var type = ViewType(element.Name.LocalName)
                       ?? throw new InvalidOperationException($"Layout element {element.Name.LocalName}: no such view class");
            var view = (View)Activator.CreateInstance(type, context, new ElementAttributes(element));
            var id = (string)element.Attribute(AndroidXml + "id");
            var name = id?.Substring(id.IndexOf('/') + 1);
            if (id != null)
                view.Id = id.StartsWith("@android:", StringComparison.Ordinal)
                    ? (int)typeof(global::Android.Resource.Id).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null)
                    : Identifier(name, "id");
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child, context));
            return view;
        }

        /// <summary>A simple name is an android.widget or android.view class; a qualified one is matched with the .NET type's full name (a leading "com." aside) or its registered Java name.</summary>
        private static Type ViewType(string name)
        {
            lock (ViewTypes)
            {
                if (!ViewTypes.TryGetValue(name, out var type))
                    ViewTypes[name] = type = FindViewType(name);
                return type;
            }
        }

        private static Type FindViewType(string name)
        {
            var names = name.Contains('.')
                ? new[] { name, name.StartsWith("com.", StringComparison.Ordinal) ? name.Substring(4) : name }
                : new[] { "Android.Widget." + name, "Android.Views." + name };
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).FirstOrDefault(t => typeof(View).IsAssignableFrom(t)
                && (names.Contains(t.FullName, StringComparer.OrdinalIgnoreCase) || t.GetCustomAttribute<Runtime.RegisterAttribute>()?.Name == name));
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }

    /// <summary>The attributes of a layout element, as a view's (Context, IAttributeSet) constructor reads them.</summary>
    internal sealed class ElementAttributes : Java.Lang.Object, Util.IAttributeSet
    {
        private readonly XElement _element;
        public ElementAttributes(XElement element) { _element = element; }
        public string GetAttributeValue(string @namespace, string name) => (string)_element.Attribute(XName.Get(name, @namespace ?? ""));
    }
}
