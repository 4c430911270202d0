// Stand-in for Windows.ApplicationModel.Resources: strings from Strings/en-US/Resources.resw beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Windows.ApplicationModel.Resources
{
    public sealed partial class ResourceLoader
    {
        static Dictionary<string, string> _strings;

        public ResourceLoader() { }

        public static ResourceLoader GetForCurrentView() => new ResourceLoader();

        /// <summary>The text of the resource named key, or an empty string when there is none.</summary>
        public string GetString(string resource)
        {
            var strings = _strings ??= Load();
            return strings.TryGetValue(resource, out var s) ? s : "";
        }

        static Dictionary<string, string> Load()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Strings", "en-US", "Resources.resw");
            if (!File.Exists(path)) return new Dictionary<string, string>();
            return XDocument.Load(path).Root.Elements("data")
                .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value") ?? "");
        }
    }
}
