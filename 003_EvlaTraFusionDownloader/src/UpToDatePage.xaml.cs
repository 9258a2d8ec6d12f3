/*
 * Shows an up-to-date page with a single OK button. The button is focused on load, reports its
 * focus changes to the main window and, when clicked, calls the main window's Navigate.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Interaction logic for UpToDatePage.xaml
    /// </summary>
    public partial class UpToDatePage : Page
    {
        private IMainWindow _mainWindow;

        public UpToDatePage(IMainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            okButton.GotKeyboardFocus += mainWindow.ControlGotKeyboardFocus;
            okButton.LostKeyboardFocus += mainWindow.ControlLostKeyboardFocus;
        }
        
        /// <summary>
        /// Leaves _mainWindow null and hooks no focus handlers.
        /// </summary>
        public UpToDatePage()
        {
            InitializeComponent();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            okButton.Focus();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the page having been built with a main window.
            _mainWindow.Navigate();
        }
    }
}
