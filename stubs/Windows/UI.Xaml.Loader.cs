// Stand-in for the XAML loading of Application.LoadComponent: elements, names, event handlers, plain values and one-way bindings; other markup extensions, styles and resources are left out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Windows.UI.Xaml.Markup;

namespace Windows.UI.Xaml
{
    public partial class Application
    {
        /// <summary>
        /// Reads the .xaml that resourceLocator names (ms-appx:///X.xaml, beside the program) into
        /// component: creates each element, sets the component's field of each x:Name, hooks each
        /// event attribute to the component's method of that name and sets plain attribute values.
        /// The app's own types (xmlns "using:...") are found through the app's IXamlMetadataProvider.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = Path.Combine(AppContext.BaseDirectory, resourceLocator.AbsolutePath.TrimStart('/'));
            new XamlLoader(component).Fill(component, XDocument.Load(path).Root);
        }
    }

    sealed class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] Namespaces = { "Windows.UI.Xaml.Controls", "Windows.UI.Xaml.Controls.Primitives", "Windows.UI.Xaml" };
        readonly object _component;

        internal XamlLoader(object component) { _component = component; }

        internal void Fill(object target, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                SetAttribute(target, element, attribute);
            foreach (var child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddChild(target, Create(child));
                }
                else if (!child.Name.LocalName.EndsWith(".Resources"))
                {
                    // A property element: its one element is the property's value.
                    var property = FrameworkProperty(target.GetType(), child.Name.LocalName.Substring(dot + 1));
                    object value = Create(child.Elements().Single());
                    property.SetValue(target, value);
                    if (value is FrameworkElement fe) fe.Parent = target as DependencyObject;
                }
            }
        }

        object Create(XElement element)
        {
            object created = Activator.CreateInstance(FindType(element.Name.NamespaceName, element.Name.LocalName, element));
            Fill(created, element);
            return created;
        }

        static Type FindType(string xmlns, string name, XElement context)
        {
            if (xmlns == Presentation)
            {
                var type = Namespaces.Select(ns => typeof(Application).Assembly.GetType(ns + "." + name)).FirstOrDefault(t => t != null);
                if (type != null) return type;
            }
            else if (xmlns.StartsWith("using:"))
            {
                var xamlType = ((IXamlMetadataProvider)Application.Current).GetXamlType(xmlns.Substring(6) + "." + name);
                if (xamlType != null) return xamlType.UnderlyingType;
            }
            throw new InvalidOperationException("Unknown XAML type " + name + " (" + xmlns + ") at " + context.Name);
        }

        void SetAttribute(object target, XElement element, XAttribute attribute)
        {
            string name = attribute.Name.LocalName, value = attribute.Value;
            if (attribute.Name.NamespaceName == Xaml)
            {
                if (name == "Name")
                {
                    _component.GetType().GetField(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(_component, target);
                    if (_component is FrameworkElement component) component.Names[value] = target;
                }
                return;
            }
            var binding = Regex.Match(value, @"^\{Binding (\w+), Mode=OneWay\}$");
            if (binding.Success && target is FrameworkElement bound)
            {
                bound.Bindings.Add(new OneWayBinding(bound, target.GetType().GetProperty(name), binding.Groups[1].Value));
                return;
            }
            // Other namespaces (design-time, compatibility) and other markup extensions are left out.
            if (attribute.Name.NamespaceName != "" || value.StartsWith("{")) return;

            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                // An attached property: Owner.Property="value" calls Owner.SetProperty(target, value).
                var setter = FindType(Presentation, name.Substring(0, dot), element)
                    .GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public);
                setter.Invoke(null, new[] { target, Convert(value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            var ev = target.GetType().GetEvent(name);
            if (ev != null)
            {
                var method = _component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new InvalidOperationException(_component.GetType() + " has no method " + value + " for " + name);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, _component, method));
                return;
            }
            var property = target.GetType().GetProperty(name)
                ?? throw new InvalidOperationException(target.GetType() + " has no property or event " + name);
            property.SetValue(target, Convert(value, property.PropertyType));
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return value;
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Uri)) return new Uri(value, UriKind.RelativeOrAbsolute);
            return global::System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A child goes into the parent's Children, Items, Content or Child, the first it has.</summary>
        static void AddChild(object parent, object child)
        {
            var property = new[] { "Children", "Items", "Content", "Child" }.Select(n => FrameworkProperty(parent.GetType(), n)).First(p => p != null);
            if (property.GetValue(parent) is IList list && property.Name != "Content")
                list.Add(child);
            else
                property.SetValue(parent, child);
            if (child is FrameworkElement fe) fe.Parent = parent as DependencyObject;
        }

        /// <summary>The property as the framework declares it, not as a derived class of the app may hide it.</summary>
        static PropertyInfo FrameworkProperty(Type type, string name) =>
            type.GetProperties().FirstOrDefault(p => p.Name == name && p.DeclaringType.Assembly == typeof(Application).Assembly);
    }

    public partial class FrameworkElement
    {
        internal readonly List<OneWayBinding> Bindings = new List<OneWayBinding>();

        /// <summary>Updates the bindings of the element and of the elements within it that have no DataContext of their own.</summary>
        static void Bind(object element)
        {
            if (element is FrameworkElement fe) fe.Bindings.ForEach(b => b.Update());
            foreach (var child in Children(element).Where(c => (c as FrameworkElement)?.DataContext == null)) Bind(child);
        }
    }

    /// <summary>
    /// {Binding Path, Mode=OneWay}: the property takes the value of Path from the nearest DataContext
    /// (the element's own, else its nearest parent's), and again whenever that raises PropertyChanged for Path.
    /// </summary>
    sealed class OneWayBinding
    {
        readonly FrameworkElement _target;
        readonly PropertyInfo _property;
        readonly string _path;
        object _source;

        internal OneWayBinding(FrameworkElement target, PropertyInfo property, string path) { _target = target; _property = property; _path = path; }

        internal void Update()
        {
            if (_source is INotifyPropertyChanged old) old.PropertyChanged -= OnSourceChanged;
            _source = null;
            for (var element = _target; element != null && _source == null; element = element.Parent as FrameworkElement)
                _source = element.DataContext;
            if (_source is INotifyPropertyChanged source) source.PropertyChanged += OnSourceChanged;
            if (_source != null) Set();
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _path) Set();
        }

        void Set() => _property.SetValue(_target, _source.GetType().GetProperty(_path).GetValue(_source));
    }
}
