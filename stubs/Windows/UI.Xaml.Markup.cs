// Stand-in for Windows.UI.Xaml.Markup: the type information through which the XAML loader finds the app's own types.
using System;

namespace Windows.UI.Xaml.Markup
{
    public partial interface IXamlType
    {
        string FullName { get; }
        Type UnderlyingType { get; }
        object ActivateInstance();
    }

    public partial interface IXamlMetadataProvider
    {
        IXamlType GetXamlType(Type type);
        IXamlType GetXamlType(string fullName);
        XmlnsDefinition[] GetXmlnsDefinitions();
    }

    public partial interface IComponentConnector
    {
        void Connect(int connectionId, object target);
    }

    public partial struct XmlnsDefinition
    {
        public string Namespace;
    }
}
