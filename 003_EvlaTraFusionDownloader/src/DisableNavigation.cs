/*
 * Adds a bool attached property for a Frame. When the property changes, the frame's navigation bar
 * is hidden and a Navigated handler is attached. That handler drops a back-journal entry after
 * each navigation, so the user cannot step back through earlier pages.
 */
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;

namespace EvlaTra.FusionDownloader
{
    public static class DisableNavigation
    {
        /// <summary>
        /// Defaults to false, and the callback runs only when the value changes, so setting it to
        /// true in markup is what attaches the handler.
        /// </summary>
        public static readonly DependencyProperty DisableProperty =
            DependencyProperty.RegisterAttached("Disable", typeof(bool), typeof(DisableNavigation),
            new PropertyMetadata(false, DisableChanged));

        public static bool GetDisable(DependencyObject o)
        {
            return (bool)o.GetValue(DisableProperty);
        }

        public static void SetDisable(DependencyObject o, bool value)
        {
            o.SetValue(DisableProperty, value);
        }

        public static void DisableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast means the property may only be set on a Frame.
            Frame f = (Frame)sender;
            f.Navigated += DontNavigate;
            f.NavigationUIVisibility = NavigationUIVisibility.Hidden;
        }

        public static void DontNavigate(object sender, NavigationEventArgs e)
        {
            Frame f = (Frame)sender;
            // Removes the newest back entry, which after a navigation is the page just left.
            f.NavigationService.RemoveBackEntry();
        }
    }
}
