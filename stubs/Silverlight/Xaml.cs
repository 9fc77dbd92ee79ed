/*
 * Stands in for the Silverlight plug-in's runtime: reads the XAML that BattleshipSL ships (the
 * presentation and clr-namespace prefixes, x:Name, x:Key, property attributes, attached
 * properties, property elements, content, event attributes and control templates).
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }

    internal class XamlLoader
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// Presentation types are looked up by simple name among this assembly's public types only,
        /// so a Silverlight type that is not imitated here throws KeyNotFoundException, whereas the
        /// plug-in resolves the presentation namespace across all of its own assemblies.
        /// </summary>
        private static readonly Dictionary<string, Type> PresentationTypes =
            typeof(XamlLoader).Assembly.GetTypes().Where(t => t.IsPublic).ToDictionary(t => t.Name);

        private readonly object _root;
        private readonly Dictionary<string, object> _names;

        private XamlLoader(object root, Dictionary<string, object> names)
        {
            _root = root;
            _names = names;
        }

        /// <summary>Reads a XAML resource of the assembly into the component, or a new object when
        /// component is null; null when there is no such resource.</summary>
        public static object Load(Assembly assembly, string path, object component, Dictionary<string, object> names)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null) return null;
                XDocument document = XDocument.Load(stream);
                document.AddAnnotation(assembly);
                return Load(document.Root, component, names);
            }
        }

        /// <summary>Event attributes are bound to the component's methods.</summary>
        public static object Load(XElement element, object component, Dictionary<string, object> names)
        {
            return new XamlLoader(component, names).Create(element, component);
        }

        private object Create(XElement element, object existing)
        {
            object obj = existing ?? Activator.CreateInstance(ResolveType(element, element.Name));
            Type type = obj.GetType();

            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.Namespace == X)
                {
                    if (name != "Name") continue;
                    _names[attribute.Value] = obj;
                    type.GetProperty("Name")?.SetValue(obj, attribute.Value);
                }
                else if (name.Contains('.'))
                {
                    string[] parts = name.Split('.');
                    var dp = (DependencyProperty)ResolveType(element, Presentation + parts[0]).GetField(parts[1] + "Property").GetValue(null);
                    ((DependencyObject)obj).SetValue(dp, Convert(attribute.Value, dp.PropertyType, element));
                }
                else if (type.GetEvent(name) is EventInfo e)
                {
                    e.AddEventHandler(obj, Delegate.CreateDelegate(e.EventHandlerType, _root, attribute.Value));
                }
                else
                {
                    PropertyInfo property = type.GetProperty(name);
                    property.SetValue(obj, Convert(attribute.Value, property.PropertyType, element));
                }
            }

            if (obj is ControlTemplate template)
            {
                template.Content = element.Elements().Single();
                return obj;
            }

            foreach (XElement child in element.Elements().Where(c => c.Name.LocalName.Contains('.')))
            {
                string[] parts = child.Name.LocalName.Split('.');
                Type owner = ResolveType(child, child.Name.Namespace + parts[0]);
                if (owner.IsInstanceOfType(obj))
                    Fill(obj, type.GetProperty(parts[1]), child.Elements());
                else
                    Fill(owner.GetMethod("Get" + parts[1]).Invoke(null, new[] { obj }), null, child.Elements());
            }

            var content = element.Elements().Where(c => !c.Name.LocalName.Contains('.'));
            if (obj is IDictionary)
                Fill(obj, null, content);
            else if (type.GetCustomAttribute<ContentPropertyAttribute>() is ContentPropertyAttribute c)
                Fill(obj, type.GetProperty(c.Name), content);
            return obj;
        }

        /// <summary>Adds the children to the property's dictionary or list, or sets it to the child.
        /// With no property, obj itself is the dictionary or list.</summary>
        private void Fill(object obj, PropertyInfo property, IEnumerable<XElement> children)
        {
            object target = property == null ? obj : property.GetValue(obj);
            foreach (XElement child in children)
            {
                object value = Create(child, null);
                if (target is IDictionary dictionary)
                    dictionary.Add((string)child.Attribute(X + "Key") ?? (string)child.Attribute(X + "Name") ?? (object)((Style)value).TargetType, value);
                else if (target is IList list)
                    list.Add(value);
                else
                    property.SetValue(obj, value);
            }
        }

        private static Type ResolveType(XElement context, XName name)
        {
            if (name.Namespace == Presentation) return PresentationTypes[name.LocalName];
            // clr-namespace:Namespace[;assembly=Assembly]; without an assembly, the XAML's own
            string[] parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(";assembly=");
            Assembly assembly = parts.Length > 1 ? Assembly.Load(parts[1]) : context.Document.Annotation<Assembly>();
            return assembly.GetType(parts[0] + "." + name.LocalName, true);
        }

        private static object Convert(string value, Type type, XElement context)
        {
            if (type == typeof(Type))
            {
                string[] parts = value.Split(':');
                XNamespace ns = parts.Length > 1 ? context.GetNamespaceOfPrefix(parts[0]) : context.GetDefaultNamespace();
                return ResolveType(context, ns + parts.Last());
            }
            if (type.IsEnum) return Enum.Parse(type, value);
            // Only the #AARRGGBB form is read here: a six-digit #RRGGBB gives alpha zero, so the
            // brush is fully transparent, and a named colour such as Red throws, whereas
            // Silverlight reads #RRGGBB as opaque and accepts named colours.
            if (type == typeof(Brush))
            {
                // #AARRGGBB
                uint argb = uint.Parse(value.TrimStart('#'), NumberStyles.HexNumber);
                return new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            }
            if (type == typeof(object)) return value;
            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
