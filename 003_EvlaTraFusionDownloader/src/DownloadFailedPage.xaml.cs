/*
 * Shows a download-failed page with a single OK button. The button takes focus on load, reports
 * its focus changes to the main window and, when clicked, returns control through the main
 * window's Navigate.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Interaction logic for DownloadFailedPage.xaml
    /// </summary>
    public partial class DownloadFailedPage : Page
    {
        private IMainWindow _mainWindow;

        public DownloadFailedPage(IMainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            okButton.GotKeyboardFocus += mainWindow.ControlGotKeyboardFocus;
            okButton.LostKeyboardFocus += mainWindow.ControlLostKeyboardFocus;
        }

        /// <summary>
        /// Leaves _mainWindow null, so the OK click relies on the constructor that takes an
        /// IMainWindow.
        /// </summary>
        public DownloadFailedPage()
        {
            InitializeComponent();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            okButton.Focus();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Hands control back to the main window, which decides what comes next.
            _mainWindow.Navigate();
        }
    }
}
