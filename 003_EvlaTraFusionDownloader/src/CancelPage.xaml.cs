using System;
using System.Windows;
using System.Windows.Controls;

namespace EvlaTra.FusionDownloader
{
    #region Cancel Page Class

    /// <summary>
    /// Page to confirm user's request to cancel.
    /// </summary>
    public partial class CancelPage
    {
        #region Page Members

        /// <summary>
        /// The main window.
        /// </summary>
        private IMainWindow _mainWindow;

        /// <summary>
        /// Enum for keeping track of button state.
        /// </summary>
        public enum CancelButtonState
        {
            /// <summary>
            /// User has clicked yes.
            /// </summary>
            Yes,

            /// <summary>
            /// User has clicked no.
            /// </summary>
            No,
        }

        /// <summary>
        /// Gets the page before this page was loaded.
        /// </summary>
        public Page PreviousPage
        {
            get; private set;
        }

        /// <summary>
        /// Gets the state of the button.
        /// </summary>
        public CancelButtonState ButtonState
        {
            get; private set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a new <see cref="CancelPage"/> class.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="previousPage">The page before this page was loaded.</param>
        public CancelPage(IMainWindow mainWindow, Page previousPage)
        {
            InitializeComponent();

            PreviousPage = previousPage;
            _mainWindow = mainWindow;

            // Only a completed-download page switches the prompt to the update wording. Any other
            // previous page, including null, keeps the XAML text.
            if (PreviousPage is DownloadCompletedPage)
            {
                var text = _mainWindow.ResourceManager.GetString("TextBlockUpdateDownloadCancelPage");

                // A missing or empty resource leaves the default XAML text in place rather than
                // blanking the prompt.
                if (!String.IsNullOrEmpty(text))
                {
                    // ReSharper disable once PossibleNullReferenceException
                    TextBlockCancelPage.Text = text;
                }
            }

            // ReSharper disable once RedundantDelegateCreation
            yesButton.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(mainWindow.ControlGotKeyboardFocus);
            yesButton.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(mainWindow.ControlLostKeyboardFocus);
            noButton.GotKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(mainWindow.ControlGotKeyboardFocus);
            noButton.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(mainWindow.ControlLostKeyboardFocus);
        }

        /// <summary>
        /// This form leaves _mainWindow null, so the buttons only record ButtonState and navigate
        /// nowhere.
        /// </summary>
        public CancelPage()
        {
            InitializeComponent();
        }
        #endregion

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // Yes starts focused so the keyboard acts on it first. With the main constructor, this
            // also fires the main window's focus handler.
            yesButton.Focus();
        }

        /// <summary>
        /// Button handler for the yes button.
        /// </summary>
        /// <param name="sender">The sender button.</param>
        /// <param name="e">Event arguments.</param>
        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            // ButtonState is set before Navigate so the main window can read the choice while it
            // moves on.
            ButtonState = CancelButtonState.Yes;

            if (_mainWindow != null)
            {
                _mainWindow.Navigate();
            }
        }

        /// <summary>
        /// Button handler for the no button.
        /// </summary>
        /// <param name="sender">The sender button.</param>
        /// <param name="e">Event arguments.</param>
        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            // Same order as Yes: state first, then navigation.
            ButtonState = CancelButtonState.No;

            if (_mainWindow != null)
            {
                _mainWindow.Navigate();
            }
        }
    }
    #endregion
}
