using System.Linq;
using System.Reflection;
using GalvoLio.DataModel;
using Windows.UI.Xaml.Controls;

namespace GalvoLio
{
    /// <summary>
    /// The scan options flyouts' link to their scan settings (bindings are not loaded): each combo
    /// box of the panel whose Tag names a setting X lists XCollection and shows X, and a choice
    /// made in it is set to X.
    /// </summary>
    internal static class ScanOptionsPanel
    {
        public static void Show(Panel panel, ScanSettings settings)
        {
            foreach (ComboBox combo in panel.Children.OfType<ComboBox>())
            {
                string setting = (string)combo.Tag;
                combo.ItemsSource = Setting(settings, setting + "Collection").GetValue(settings);
                combo.SelectedIndex = combo.Items.IndexOf(Setting(settings, setting).GetValue(settings));
            }
        }

        /// <summary>
        /// A choice can change other settings (a source has its own resolutions), so the panel is
        /// shown again.
        /// </summary>
        public static void Choose(ComboBox combo, Panel panel, ScanSettings settings)
        {
            if (combo.SelectedIndex >= 0)
            {
                Setting(settings, (string)combo.Tag).SetValue(settings, combo.SelectedItem);
                Show(panel, settings);
            }
        }

        private static PropertyInfo Setting(ScanSettings settings, string name)
        {
            return settings.GetType().GetProperty(name);
        }
    }
}
