/*
 * Contract for the host window: localized strings, keyboard-focus handlers that recolor control
 * borders, and a Navigate step driven by the current page.
 */
using System.Resources;
using System.Windows.Input;

namespace EvlaTra.FusionDownloader
{
    public interface IMainWindow
    {
        ResourceManager ResourceManager { get; set; }

        void ControlGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e);

        void ControlLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e);

        void Navigate();
    }
}
