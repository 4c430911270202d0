using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Markup;

namespace GalvoLio.GalvoLio_XamlTypeInfo
{
    /// <summary>
    /// The app's XAML type information: a type of the app (or of a library it loads) by its full
    /// name, with an activator for the loader.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        readonly Dictionary<Type, IXamlType> _xamlTypes = new Dictionary<Type, IXamlType>();

        public IXamlType GetXamlTypeByType(Type type)
        {
            IXamlType xamlType;
            lock (_xamlTypes)
            {
                if (!_xamlTypes.TryGetValue(type, out xamlType))
                {
                    _xamlTypes[type] = xamlType = new XamlUserType(type);
                }
            }
            return xamlType;
        }

        public IXamlType GetXamlTypeByName(string typeName)
        {
            Type type = typeof(XamlTypeInfoProvider).Assembly.GetType(typeName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            return type == null ? null : GetXamlTypeByType(type);
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlUserType : IXamlType
    {
        readonly Type _underlyingType;

        public XamlUserType(Type underlyingType)
        {
            _underlyingType = underlyingType;
        }

        public string FullName { get { return _underlyingType.FullName; } }
        public Type UnderlyingType { get { return _underlyingType; } }
        public object ActivateInstance() { return Activator.CreateInstance(_underlyingType); }
    }
}
