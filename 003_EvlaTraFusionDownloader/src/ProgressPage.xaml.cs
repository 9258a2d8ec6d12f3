/*
 * Displays download progress: the main window pushes a total-progress text, a percentage and a
 * time-remaining text into labels and a progress bar. Two buttons, download-in-background and
 * cancel-update, store the choice in ButtonState and then call the main window's Navigate. Both
 * buttons report their focus changes to the main window.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Interaction logic for ProgressPage.xaml
    /// </summary>
    public partial class ProgressPage : Page
    {
        private IMainWindow _mainWindow;

        public ProgressPage(IMainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            downloadBackgroundButton.GotKeyboardFocus += mainWindow.ControlGotKeyboardFocus;
            downloadBackgroundButton.LostKeyboardFocus += mainWindow.ControlLostKeyboardFocus;
            cancelUpdateButton.GotKeyboardFocus += mainWindow.ControlGotKeyboardFocus;
            cancelUpdateButton.LostKeyboardFocus += mainWindow.ControlLostKeyboardFocus;
        }

        /// <summary>
        /// Leaves _mainWindow null, so both button clicks depend on the other constructor.
        /// </summary>
        public ProgressPage()
        {
            InitializeComponent();
        }

        // Button state enumerator.
        public enum DownloadProgressButtonState
        {
            DownloadBackground,
            CancelUpdate
        }

        // Button state property.
        public DownloadProgressButtonState ButtonState { get; private set; }

        // Exposed to the main window.
        public void ProgressChanged(string totalProgress, double totalPercentage)
        {
            // The text is shown exactly as the caller formatted it.
            lblTotalProgress.Content = totalProgress;
            // WPF keeps Value within the bar's Minimum–Maximum range. With a 0–100 range, 45.5
            // fills just under half of the bar.
            pBarTotalProgress.Value = totalPercentage;
        }

        /// <summary>
        /// Like ProgressChanged, this touches WPF controls, so it must run on the page's UI thread.
        /// </summary>
        public void TimeRemainingChanged(string timeRemaining)
        {
            lblTimeRemaining.Content = timeRemaining;
        }


        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            downloadBackgroundButton.Focus();
        }

        private void DownloadBackgroundButtonClick(object sender, RoutedEventArgs e)
        {
            // Set before Navigate so the main window sees the current choice.
            ButtonState = DownloadProgressButtonState.DownloadBackground;
            _mainWindow.Navigate();
        }

        private void CancelUpdateButtonClick(object sender, RoutedEventArgs e)
        {
            ButtonState = DownloadProgressButtonState.CancelUpdate;
            _mainWindow.Navigate();
        }
    }
}
