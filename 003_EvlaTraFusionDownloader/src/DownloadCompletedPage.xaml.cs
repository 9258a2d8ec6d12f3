/*
 * Shows the download-completed page with install-now and install-later buttons. A click stores the
 * choice in ButtonState and then asks the main window to navigate. The state is set first, so it
 * is already current when Navigate runs. When built with a main window, focus changes on both
 * buttons are reported to that window.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Interaction logic for DownloadCompletedPage.xaml
    /// </summary>
    public partial class DownloadCompletedPage : Page
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        private IMainWindow _mainWindow;

        // Button state property.
        public DownloadCompletedButtonState ButtonState { get; private set; }

        // Button state enumerator.
        public enum DownloadCompletedButtonState
        {
            InstallNow,
            InstallLater
        }

        public DownloadCompletedPage(IMainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            installNowButton.GotKeyboardFocus += mainWindow.ControlGotKeyboardFocus;
            installNowButton.LostKeyboardFocus += mainWindow.ControlLostKeyboardFocus;
            installLaterButton.GotKeyboardFocus += mainWindow.ControlGotKeyboardFocus;
            installLaterButton.LostKeyboardFocus += mainWindow.ControlLostKeyboardFocus;
        }

        /// <summary>
        /// Leaves _mainWindow null and hooks no focus handlers, so button clicks here only record
        /// ButtonState.
        /// </summary>
        public DownloadCompletedPage()
        {
            InitializeComponent();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // Puts keyboard focus on the install-now button as soon as the page loads.
            installNowButton.Focus();
        }

        private void InstallNowButtonClick(object sender, RoutedEventArgs e)
        {
            ButtonState = DownloadCompletedButtonState.InstallNow;
            // Without a main window there is nothing to navigate, so only the stored choice
            // remains.
            if (_mainWindow != null)
                _mainWindow.Navigate();
        }

        private void InstallLaterButtonClick(object sender, RoutedEventArgs e)
        {
            ButtonState = DownloadCompletedButtonState.InstallLater;
            if (_mainWindow != null)
                _mainWindow.Navigate();
        }
    }
}
