/*
 * Tests the attached properties of ButtonClickedEventManager, TappedEventManager,
 * FocusEventManager and TextChangedEventManager, which run a bound ICommand when an element is
 * clicked, tapped, focused or has its text changed. Setting a property a second time must replace
 * the first command rather than add to it, and setting null must stop it.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using GalvoLio.ViewModels;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Xunit;

namespace Tests
{
    /// <summary>The attached behaviours that bind an element's events to a view model's commands.</summary>
    public class ViewModelTests
    {
        /// <summary>The stand-in has no user action that taps: raise Tapped as the host would.</summary>
        static void Tap(UIElement element) =>
            ((TappedEventHandler)typeof(UIElement).GetField("Tapped", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element))?.Invoke(element, new TappedRoutedEventArgs());

        [Fact]
        public void RebindingACommandRunsOnlyTheNewCommand()
        {
            var runs = new List<string>();
            // Each command records its name, so runs shows which commands fired and in what order.
            ICommand Log(string name) => new Command<object>(p => runs.Add(name));

            var button = new Button();
            ButtonClickedEventManager.SetButtonClickedCommand(button, Log("old click"));
            ButtonClickedEventManager.SetButtonClickedCommand(button, Log("click"));
            // The automation peer's Invoke raises Click.
            new ButtonAutomationPeer(button).Invoke();

            var title = new TextBlock();
            TappedEventManager.SetTappedCommand(title, Log("old tap"));
            TappedEventManager.SetTappedCommand(title, Log("tap"));
            Tap(title);

            var address = new TextBox();
            FocusEventManager.SetFocusCommand(address, Log("old focus"));
            FocusEventManager.SetFocusCommand(address, Log("focus"));
            TextChangedEventManager.SetTextChangedCommand(address, Log("old text"));
            TextChangedEventManager.SetTextChangedCommand(address, Log("text"));
            // SetFocus through the peer raises the focus event, and setting Text raises
            // TextChanged.
            new FrameworkElementAutomationPeer(address).SetFocus();
            address.Text = "127.0.0.1";
            // Only the second command of each pair ran, once each.
            Assert.Equal(new[] { "click", "tap", "focus", "text" }, runs);

            // A cleared command runs no more.
            TextChangedEventManager.SetTextChangedCommand(address, null);
            address.Text = "127.0.0.2";
            // The count stays at 4: the text change after clearing ran nothing.
            Assert.Equal(4, runs.Count);
        }
    }
}
