/*
 * Two attached properties let bindings drive a Control. The string State of InteractionManager
 * moves the control to that named visual state with transitions. The bool State of
 * FocusStateManager gives the control programmatic focus when true, or hands focus to the nearest
 * Control ancestor when false. Both act only in their change callbacks, so re-setting the same
 * value does nothing, and both throw when attached to anything that is not a Control.
 */
using System;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// InteractionManager attached properties.
    /// </summary>
    public class InteractionManager : DependencyObject
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(string), typeof(InteractionManager), new PropertyMetadata(null, (s, e) =>
        {
            var state = (string)e.NewValue;

            // Forward the state update to the visual state manager of the managed visual.
            var control = s as Control;
            if (control != null)
            {
                // The bool result of GoToState is ignored, so a state name the control's template
                // doesn't define is skipped silently.
                VisualStateManager.GoToState(control, state, true);
            }
            else
            {
                // The throw surfaces from inside the property system at the moment the value
                // changes on a non-Control.
                throw new System.InvalidOperationException("This attached property only supports types derived from Control.");
            }
        }));

        public static string GetState(DependencyObject obj)
        {
            return (string)obj.GetValue(StateProperty);
        }

        public static void SetState(DependencyObject obj, string value)
        {
            obj.SetValue(StateProperty, value);
        }        
    }



    /// <summary>
    /// FocusStateManager attached properties.
    /// </summary>
    public class FocusStateManager : DependencyObject
    {
        /// <summary>
        /// The default is false, so setting false first raises no callback; focus moves only once
        /// the value differs from the current one.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", 
            typeof(bool), typeof(FocusStateManager), new PropertyMetadata(false, (s, e) => 
        {
            var state = (bool)e.NewValue;

            // Forward the state update to the visual state manager of the managed visual.
            var control = s as Control;
            if (control != null)
            {
                if (state)
                {
                    control.Focus(FocusState.Programmatic);
                }
                else
                {
                    // Walks up Parent links past non-Control elements such as panels to the first
                    // Control, which takes focus so this one loses it. If no such ancestor exists,
                    // nothing happens.
                    FrameworkElement parent = (FrameworkElement)control.Parent;
                    while(parent!=null && !(parent is Control))
                    {
                        parent = (FrameworkElement)parent.Parent;
                    }
                    if(parent is Control)
                    {
                        ((Control)parent).Focus(FocusState.Programmatic);
                    }
                }
            }
            else
            {
                throw new System.InvalidOperationException("This attached property only supports types derived from Control.");
            }
        }));

        public static bool GetState(DependencyObject obj)
        {
            return (bool)obj.GetValue(StateProperty);
        }

        public static void SetState(DependencyObject obj, bool value)
        {
            obj.SetValue(StateProperty, value);
        }
    }
}
