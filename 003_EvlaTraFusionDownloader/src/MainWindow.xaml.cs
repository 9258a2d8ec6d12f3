/*
 * Reads a download URL from a text file in the working directory, downloads that one file with
 * FileDownloader, and drives a page-based window and a tray icon through the process.
 * MainWindowLoaded reads the URL, derives the target file name and calls StartDownload, which
 * builds the tray icon and its menu and starts the downloader. Downloader events then feed
 * progress, a time-remaining average and the final page. Navigate reads the current page's
 * ButtonState and closes, hides, opens the cancel prompt, resumes or launches the downloaded
 * package. When the package process exits, an installer process is started, and the window closes
 * when that one exits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EvlaTra.FusionDownloader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window, IMainWindow, IDisposable
    {
        #region member variables

        /// <summary>
        /// Name of the file, looked up in the current working directory, whose first line is the
        /// download URL; a missing file or an empty first line makes MainWindowLoaded close the
        /// window.
        /// </summary>
        private const string UrlFileName = @"FusionUpdateURL.txt";

        /// <summary>
        /// Single downloader for the window's lifetime; the constructor attaches its event
        /// handlers, and Dispose stops it and then disposes it.
        /// </summary>
        private readonly FileDownloader _downloader = new FileDownloader();

        /// <summary>
        /// Tray icon, null until StartDownload creates it; DownloaderStarted and
        /// UpdateNotifyIconText skip it while it is null.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _notifyIcon;

        /// <summary>
        /// Paused state captured by Cancel when leaving the progress page, so that declining the
        /// cancel resumes only a download that was running before.
        /// </summary>
        private bool _isPause;

        /// <summary>
        /// Window visibility captured on load and by Cancel; after a declined cancel it decides
        /// whether the progress page is shown again or the window is hidden again.
        /// </summary>
        private bool _isVisible;

        /// <summary>
        /// Page the frame last navigated to, set in MainFrameNavigated; progress and time-remaining
        /// text are pushed to it only when it is a ProgressPage.
        /// </summary>
        private System.Windows.Controls.Page _currentPage;

        /// <summary>
        /// Runs while a download is active; Pause, success and a confirmed cancel disable it, and
        /// Resume enables it again.
        /// </summary>
        private System.Windows.Forms.Timer _timerTimeRemaining;

        /// <summary>
        /// Seconds-remaining estimates, one per progress event, collected between timer ticks and
        /// then averaged and cleared by UpdateTimeRemaining.
        /// </summary>
        private List<int> _remainingTimeCounter = new List<int>();

        /// <summary>
        /// Guards _remainingTimeCounter, because progress events add to the list while
        /// UpdateTimeRemaining reads it and clears it.
        /// </summary>
        private object _locker = new object(); // For speed calculation

        /// <summary>
        /// Last formatted time-remaining text; UpdateNotifyIconText reuses it so the tray tooltip
        /// shows the same value as the progress page.
        /// </summary>
        private string _timeRemainingText;

        /// <summary>
        /// Tray menu items are kept as fields so Pause and Resume can swap their visibility, and so
        /// success or failure can disable them.
        /// </summary>
        private System.Windows.Forms.MenuItem _menuItemPause;

        private System.Windows.Forms.MenuItem _menuItemResume;

        private System.Windows.Forms.MenuItem _menuItemDownloadProgress;

        /// <summary>
        /// DownloaderCompleted shows the failure page only while this is still false; StartDownload
        /// clears it and the success handler sets it.
        /// </summary>
        private bool _isDownloadSucceeded;

        /// <summary>
        /// Full path expected for the downloaded file, built from the trailing part of the URL;
        /// when it is empty, Install Now just closes the window.
        /// </summary>
        private string _targetFileName;

        #endregion member variables

        #region constructors

        public MainWindow()
        {
            InitializeComponent();
            // Several lookups below append an empty-string fallback, because GetString returns
            // null for a missing key.
            this.ResourceManager = new ResourceManager("EvlaTra.FusionDownloader.Properties.Localization.Resources", Assembly.GetExecutingAssembly());
            // Handlers are attached here, before StartDownload can start the downloader, so the
            // first Started and progress events reach them.
            this._downloader.Started += this.DownloaderStarted;
            this._downloader.ProgressChanged += this.DownloaderProgressChanged;
            this._downloader.Completed += this.DownloaderCompleted;
            this._downloader.FileDownloadSucceeded += this.DownloaderOnFileDownloadSucceeded;

            this._downloader.SupportsProgress = true;
            this._downloader.DeleteCompletedFilesAfterCancel = false;

            // Timer Remaining
            this._timerTimeRemaining = new System.Windows.Forms.Timer { Interval = 3000 };
            this._timerTimeRemaining.Tick += this.TimerTimeRemainingTick;
            // StartDownload enables it; until then no time-remaining ticks run.
            this._timerTimeRemaining.Enabled = false;
        }

        #endregion constructors

        /// <summary>
        /// Releases the timer, the tray menu items and the downloader; the downloader is stopped
        /// before it is disposed.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed-disposal path does any work; when called with false there is nothing to
        /// release.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing) { return; }
            
            if (this._timerTimeRemaining != null)
            {
                this._timerTimeRemaining.Stop();
                this._timerTimeRemaining.Dispose();
                // Set to null so a second Dispose call skips the timer that was already disposed.
                this._timerTimeRemaining = null;
            }

            if (this._menuItemDownloadProgress != null) this._menuItemDownloadProgress.Dispose();

            if (this._menuItemPause != null) this._menuItemPause.Dispose();

            if (this._menuItemResume != null) this._menuItemResume.Dispose();

            if (this._downloader == null) return;
            
            this._downloader.Stop();
            this._downloader.Dispose();
        }

        public ResourceManager ResourceManager { get; set; }

        /// <summary>
        /// Returns the first line of the URL file, or null when the file is missing or empty,
        /// because ReadLine returns null at the end of the stream.
        /// </summary>
        private string GetUrl()
        {
            string path = Path.Combine(System.Environment.CurrentDirectory, UrlFileName);
            if (!File.Exists(path)) return null;

            string result;
            StreamReader reader = null;
            try
            {
                // FileShare.ReadWrite allows the read even while another process has the file open
                // for writing; disposing the reader in the finally block also closes this stream.
                var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                reader = new StreamReader(fs);
                result = reader.ReadLine();
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Shows a 2-second balloon when the download starts and then refreshes the tooltip; it
        /// does nothing while the tray icon does not yet exist.
        /// </summary>
        private void DownloaderStarted(object sender, EventArgs e)
        {
            if (this._notifyIcon == null) return;

            this._notifyIcon.BalloonTipText = this.ResourceManager.GetString("NotifyIconBalloonTipText") ?? string.Empty;
            this._notifyIcon.ShowBalloonTip(2000);

            this.UpdateNotifyIconText();
        }

        /// <summary>
        /// Converts a WPF image to a GDI+ bitmap by encoding it as BMP into memory and reading the
        /// bytes back.
        /// </summary>
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream))
                {
                    // A GDI+ Bitmap built from a stream needs that stream to stay open; the copy
                    // made here outlives both the stream and the temporary bitmap.
                    return new System.Drawing.Bitmap(bitmap);
                }
            }
        }

        /// <summary>
        /// Loads an image from the application's Resources folder through a pack URI.
        /// </summary>
        private static BitmapImage LoadImageFromResource(string imageName)
        {
            var image = new BitmapImage();
            image.BeginInit();
            string path = "pack://application:,,,/Resources/" + imageName;
            image.UriSource = new Uri(path);
            // With OnLoad the whole image is decoded at EndInit, so the returned image doesn't
            // depend on an open source.
            image.CacheOption = BitmapCacheOption.OnLoad;

            image.EndInit();
            return image;
        }

        /// <summary>
        /// Builds the tray icon and its menu, points the downloader at the working directory and
        /// starts it; any exception is logged and, if the downloader isn't busy, the failure page
        /// is queued.
        /// </summary>
        private void StartDownload()
        {
            try
            {
                var imageFileSource = LoadImageFromResource("Files-Download-File-icon.png");
                var convertedBitmap = BitmapImage2Bitmap(imageFileSource);

                // GetHicon creates an unmanaged icon handle that Icon.FromHandle does not take
                // ownership of; MainWindowClosing frees it with DestroyIcon.
                var hIcon = convertedBitmap.GetHicon();
                convertedBitmap.Dispose();
                var icon = System.Drawing.Icon.FromHandle(hIcon);

                System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();

                this._menuItemDownloadProgress = new System.Windows.Forms.MenuItem(ResourceManager.GetString("MenuItemTextDownloadProgress"));
                this._menuItemDownloadProgress.Click += new EventHandler(MenuItemDownloadProgressOnClick);
                contextMenu.MenuItems.Add(this._menuItemDownloadProgress);

                this._menuItemPause = new System.Windows.Forms.MenuItem(ResourceManager.GetString("MenuItemTextPause"));
                this._menuItemPause.Click += new EventHandler(this.MenuItemPauseOnClick);
                contextMenu.MenuItems.Add(this._menuItemPause);

                // The Resume item starts hidden; Pause and Resume swap which of the two items is
                // visible.
                this._menuItemResume = new System.Windows.Forms.MenuItem(ResourceManager.GetString("MenuItemTextDownload")) { Visible = false };
                this._menuItemResume.Click += new EventHandler(this.MenuItemResumeOnClick);
                contextMenu.MenuItems.Add(this._menuItemResume);

                System.Windows.Forms.MenuItem menuItemCancel = new System.Windows.Forms.MenuItem(ResourceManager.GetString("MenuItemTextCancel"));
                menuItemCancel.Click += new EventHandler(this.MenuItemCancelOnClick);
                contextMenu.MenuItems.Add(menuItemCancel);

                // initialize the notify icon
                this._notifyIcon = new System.Windows.Forms.NotifyIcon
                {
                    Icon = icon,
                    Visible = true,
                    ContextMenu = contextMenu
                };

                // Double-clicking the tray icon opens a new progress page; MainFrameNavigated then
                // shows the window and activates it.
                this._notifyIcon.DoubleClick +=
                    delegate
                    {
                        var navigationService = mainFrame.NavigationService;
                        ProgressPage progressPage = new ProgressPage(this);
                        navigationService.Navigate(progressPage);
                    };

                // The file is saved into the working directory, which is the same folder that
                // _targetFileName is built from.
                this._downloader.LocalDirectory = Directory.GetCurrentDirectory();

                this._menuItemDownloadProgress.Enabled = true;
                this._menuItemResume.Enabled = true;
                this._menuItemPause.Enabled = true;

                this._timerTimeRemaining.Enabled = true;
                // Cleared before Start so that a Completed event from this run isn't taken for a
                // success.
                this._isDownloadSucceeded = false;
                this._downloader.Start();
                // Formats the first time-remaining text, which is 0 seconds because no estimates
                // exist yet, before the tooltip text uses it.
                UpdateTimeRemaining();

                this.UpdateNotifyIconText();

            }
            catch (Exception ex)
            {
                Log.Instance.WriteLog(ex, "StartDownload: restory=");
                // A download that never started would leave the progress page waiting for ever, so
                // the failure page follows the progress page that MainWindowLoaded shows next.
                if (!this._downloader.IsBusy)
                    this.Dispatcher.BeginInvoke(new Action(() => this.mainFrame.NavigationService.Navigate(new DownloadFailedPage(this))));
            }
        }

        /// <summary>
        /// Acts on the current page's button choice. It can close the window, hide it to the tray,
        /// open the cancel prompt or launch the downloaded package. From the cancel page it can
        /// also return to a fresh copy of the page the prompt replaced. Any exception is logged and
        /// otherwise ignored.
        /// </summary>
        public void Navigate()
        {
            try
            {
                var currentPage = this.mainFrame.Content as System.Windows.Controls.Page;
                if (currentPage == null) return;

                var navigationService = this.mainFrame.NavigationService;

                // UpToDatePage
                if (currentPage is UpToDatePage)
                {
                    // Close Click
                    Close();
                    return;
                }

                // ProgressPage
                if (currentPage is ProgressPage)
                {
                    var progressPage = currentPage as ProgressPage;
                    // Background hides the window only while the download is busy or paused and
                    // the window is in the Normal state; any other button state opens the cancel
                    // prompt.
                    if (progressPage != null && progressPage.ButtonState == ProgressPage.DownloadProgressButtonState.DownloadBackground)
                    {
                        // hide window
                        if ((this._downloader.IsBusy || this._downloader.IsPaused) && WindowState == WindowState.Normal)
                        {
                            WindowState = WindowState.Minimized;
                            this.Hide();
                        }
                    }
                    else
                    {
                        this.Cancel();
                    }
                    return;
                }

                // DownloadCompletedPage
                if (currentPage is DownloadCompletedPage)
                {
                    var downloadCompletedPage = currentPage as DownloadCompletedPage;
                    if (downloadCompletedPage != null && downloadCompletedPage.ButtonState == DownloadCompletedPage.DownloadCompletedButtonState.InstallNow)
                    {
                        // Install Now needs the target file to exist; when it doesn't, or when
                        // starting the process fails, the window just closes.
                        FileInfo fileInfo = string.IsNullOrEmpty(this._targetFileName) ? null : new FileInfo(this._targetFileName);
                        if (fileInfo != null && fileInfo.Exists)
                        {
                            // start the unpackaging process
                            try
                            {
                                // EnableRaisingEvents must be true for Exited to fire, and Exited
                                // leads on to the installer step.
                                Process unpackagingProcess = new Process { EnableRaisingEvents = true };
                                unpackagingProcess.Exited += this.UnpackagingProcessOnExited;

                                // The runas verb together with shell execute asks Windows to run
                                // the package elevated.
                                ProcessStartInfo startInfo = new ProcessStartInfo
                                {
                                    FileName = fileInfo.FullName,
                                    WorkingDirectory = Directory.GetCurrentDirectory(),
                                    Arguments = "/s /r",
                                    UseShellExecute = true,
                                    Verb = "runas"
                                };
                                unpackagingProcess.StartInfo = startInfo;
                                unpackagingProcess.Start();
                                // The window is hidden rather than closed, so the Exited handlers
                                // can still run and close it later.
                                this._notifyIcon.Visible = false;
                                WindowState = WindowState.Minimized;
                                Hide();
                                return;
                            }
                            catch (Exception ex)
                            {
                                Log.Instance.WriteLog(ex, "Navigate: start Unpackaging Process");
                            }
                        }
                    }
                    Close();
                    return;
                }

                // DownloadFailedPage
                if (currentPage is DownloadFailedPage)
                {
                    Close();
                    return;
                }

                // CancelPage
                if (currentPage is CancelPage)
                {
                    var cancelPage = currentPage as CancelPage;

                    // Yes stops the timer and the downloader and then closes the window; any other
                    // choice returns to a fresh copy of the page the cancel prompt replaced.
                    if (cancelPage != null && cancelPage.ButtonState == CancelPage.CancelButtonState.Yes)
                    {
                        // Stop downloading
                        this._timerTimeRemaining.Enabled = false;
                        this._downloader.Stop();
                        Close();
                        return;
                    }
                    else
                    {
                        // Resumes only if the download wasn't paused when Cancel captured its
                        // state, and shows the progress page only if the window was visible at
                        // that time.
                        if (cancelPage.PreviousPage is ProgressPage)
                        {
                            if (!this._isPause) Resume();

                            if (this._isVisible)
                            {
                                ProgressPage progressPage = new ProgressPage(this);
                                navigationService.Navigate(progressPage);
                            }
                        }
                        else if (cancelPage.PreviousPage is UpToDatePage)
                        {
                            UpToDatePage upToDatePage = new UpToDatePage(this);
                            navigationService.Navigate(upToDatePage);
                        }
                        else if (cancelPage.PreviousPage is DownloadCompletedPage)
                        {
                            DownloadCompletedPage downloadCompletedPage = new DownloadCompletedPage(this);
                            navigationService.Navigate(downloadCompletedPage);
                        }
                        else if (cancelPage.PreviousPage is DownloadFailedPage)
                        {
                            DownloadFailedPage downloadFailedPage = new DownloadFailedPage(this);
                            navigationService.Navigate(downloadFailedPage);
                        }

                        // A window that was hidden when Cancel captured _isVisible is minimized
                        // and hidden again.
                        if (!this._isVisible && WindowState == WindowState.Normal)
                        {
                            WindowState = WindowState.Minimized;
                            this.Hide();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.WriteLog(ex, "Navigate");
            }
        }

        /// <summary>
        /// Runs when the package process exits: starts the installer executable from the working
        /// directory with elevation, or closes the window if that file isn't there.
        /// </summary>
        private void UnpackagingProcessOnExited(object sender, EventArgs eventArgs)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(Path.Combine(Directory.GetCurrentDirectory(), "FusionInstaller.exe"));
                if (fileInfo.Exists)
                {
                    Process fusionInstallerProcess = new Process { EnableRaisingEvents = true };
                    fusionInstallerProcess.Exited += this.FusionInstallerProcessOnExited;

                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = fileInfo.FullName,
                        WorkingDirectory = Directory.GetCurrentDirectory(),
                        Arguments = "-update",
                        UseShellExecute = true,
                        Verb = "runas"
                    };
                    fusionInstallerProcess.StartInfo = startInfo;
                    fusionInstallerProcess.Start();
                }
                else
                {
                    // Process.Exited is raised on a thread-pool thread, so Close is marshalled to
                    // the UI thread through the dispatcher.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(this.Close));
                }
            }
            catch (Exception ex)
            {
                Log.Instance.WriteLog(ex, "UnpackagingProcessOnExited: start FusionInstaller Process");
            }
        }

        /// <summary>
        /// Closes the window once the installer exits, again through the dispatcher because Exited
        /// arrives off the UI thread.
        /// </summary>
        private void FusionInstallerProcessOnExited(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(this.Close));
        }

        /// <summary>
        /// Highlights the focused button, check box or slider by painting its parent Border red;
        /// controls that aren't directly inside a Border are left as they are.
        /// </summary>
        public void ControlGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!(e.Source is System.Windows.Controls.Button) &&
                !(e.Source is System.Windows.Controls.Slider) &&
                !(e.Source is System.Windows.Controls.CheckBox)) return;

            var button = e.Source as System.Windows.Controls.Button;

            if (button != null)
            {
                if (!(button.Parent is System.Windows.Controls.Border)) return;

                System.Windows.Controls.Border border = (System.Windows.Controls.Border)button.Parent;
                border.BorderBrush = System.Windows.Media.Brushes.Red;
            }
            else
            {
                var checkBox = e.Source as System.Windows.Controls.CheckBox;
                if (checkBox != null)
                {
                    if (!(checkBox.Parent is System.Windows.Controls.Border)) return;

                    System.Windows.Controls.Border border = (System.Windows.Controls.Border)checkBox.Parent;
                    border.BorderBrush = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    // Any source that gets here passed the type check and isn't a button or a
                    // check box, so it is a slider.
                    var slider = e.Source as System.Windows.Controls.Slider;
                    if (!(slider.Parent is System.Windows.Controls.Border)) return;

                    System.Windows.Controls.Border border = (System.Windows.Controls.Border)slider.Parent;
                    border.BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Restores the parent Border when focus leaves: transparent for image buttons, the close
        /// button, check boxes and sliders, and white for other text buttons.
        /// </summary>
        public void ControlLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!(e.Source is System.Windows.Controls.Button) &&
                !(e.Source is System.Windows.Controls.Slider) &&
                !(e.Source is System.Windows.Controls.CheckBox)) return;

            var button = e.Source as System.Windows.Controls.Button;

            if (button != null)
            {
                if (!(button.Parent is System.Windows.Controls.Border)) return;

                System.Windows.Controls.Border border = (System.Windows.Controls.Border)button.Parent;
                if (button.Content is System.Windows.Controls.Image)
                {
                    border.BorderBrush = System.Windows.Media.Brushes.Transparent;
                }
                else
                {
                    border.BorderBrush = button.Name == "cancelButtonX" ? System.Windows.Media.Brushes.Transparent : System.Windows.Media.Brushes.White;
                }
            }
            else
            {
                var checkBox = e.Source as System.Windows.Controls.CheckBox;
                if (checkBox != null)
                {
                    if (!(checkBox.Parent is System.Windows.Controls.Border)) return;

                    System.Windows.Controls.Border border = (System.Windows.Controls.Border)checkBox.Parent;
                    border.BorderBrush = System.Windows.Media.Brushes.Transparent;
                }
                else
                {
                    var slider = e.Source as System.Windows.Controls.Slider;
                    if (!(slider.Parent is System.Windows.Controls.Border)) return;

                    System.Windows.Controls.Border border = (System.Windows.Controls.Border)slider.Parent;
                    border.BorderBrush = System.Windows.Media.Brushes.Transparent;
                }
            }
        }

        private void CancelButtonXClick(object sender, RoutedEventArgs e)
        {
            this.Cancel();
        }

        /// <summary>
        /// Opens the cancel prompt and brings the window forward; if the prompt is already showing,
        /// it only brings the window forward.
        /// </summary>
        private void Cancel()
        {
            if (this._currentPage is CancelPage)
            {
                Show();
                WindowState = WindowState.Normal;
                Activate();
                Focus();
                return;
            }

            // State is captured only from the progress page, because Navigate uses it only when
            // returning there.
            if (this._currentPage is ProgressPage)
            {
                this._isVisible = IsVisible;
                this._isPause = this._downloader.IsPaused;
            }

            var navigationService = mainFrame.NavigationService;
            // The cancel page keeps the page it replaced, so Navigate can rebuild that page when
            // the cancel is declined.
            CancelPage cancelPage = new CancelPage(this, this._currentPage);
            navigationService.Navigate(cancelPage);

            Show();
            WindowState = WindowState.Normal;
            Activate();
            Focus();

        }

        /// <summary>
        /// Lets the user drag the window by its caption panel.
        /// </summary>
        private void CaptionStackPanelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Every frame navigation records the new page, refreshes a progress page at once and
        /// brings the window forward, so pages opened from tray or downloader events become
        /// visible.
        /// </summary>
        private void MainFrameNavigated(object sender, NavigationEventArgs e)
        {
            this._currentPage = (System.Windows.Controls.Page)e.Content;
            if (this._currentPage is ProgressPage)
            {
                this.UpdateTimeRemaining();
                this.UpdateTotalProgress();
            }

            Show();
            WindowState = WindowState.Normal;
            Activate();
            Focus();

        }

        /// <summary>
        /// Startup path: attaches the focus handlers to the close button, reads the URL, closes at
        /// once when there is none, derives the target file name, starts the download and shows the
        /// progress page.
        /// </summary>
        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            this._isVisible = IsVisible;

            // add event for the last button
            this.cancelButtonX.GotKeyboardFocus += this.ControlGotKeyboardFocus;
            this.cancelButtonX.LostKeyboardFocus += this.ControlLostKeyboardFocus;

            var navigationService = mainFrame.NavigationService;

            var url = GetUrl();
            if (string.IsNullOrEmpty(url))
            {
                Close();
                return;
            }

            this._downloader.Files.Clear();
            this._downloader.Files.Add(new FileDownloader.FileInfo(url));

            // Everything after the fixed prefix becomes the file name; for example, a URL ending
            // in pkg.exe gives the current directory plus pkg.exe. Groups.Count is 2 because it
            // holds the whole match plus the name group, and a URL without the prefix leaves the
            // name empty.
            var regex = new Regex(@"http://liveupdate.downloads.example/(?<name>.*)$");
            var match = regex.Match(url);
            if (match.Success && match.Groups.Count == 2)
            {
                this._targetFileName = Path.Combine(Environment.CurrentDirectory, match.Groups[1].ToString());
            }
            else
            {
                this._targetFileName = string.Empty;
            }

            StartDownload();
            ProgressPage progressPage = new ProgressPage(this);
            if (navigationService != null) navigationService.Navigate(progressPage);
        }

        private void MainWindowClosing(object sender, CancelEventArgs e)
        {
            // The tray icon and the icon handle made for it in StartDownload go with the window.
            if (this._notifyIcon != null)
            {
                IntPtr hIcon = this._notifyIcon.Icon.Handle;
                this._notifyIcon.Dispose();
                NativeMethods.DestroyIcon(hIcon);
            }
            Log.Instance.Close();
        }

        private void TimerTimeRemainingTick(object sender, EventArgs e)
        {
            UpdateTimeRemaining();
        }

        /// <summary>
        /// Averages the estimates gathered since the last call, clears them and formats the result;
        /// with no estimates the text shows 0 seconds.
        /// </summary>
        private void UpdateTimeRemaining()
        {
            // Get Average Time Remaining
            int remainingTime;
            lock (this._locker)
            {
                // Average works on ints and the cast truncates the result; for example, 130 and
                // 121 give 125.5, which is stored as 125.
                remainingTime = this._remainingTimeCounter.Count == 0 ? 0 : (int)this._remainingTimeCounter.Average();

                this._remainingTimeCounter.Clear();
            }

            // Update Time Remaining
            var secondText = this.ResourceManager.GetString("TimeRemainingText_Sec") ?? string.Empty;
            var minuteText = this.ResourceManager.GetString("TimeRemainingText_Minute_Sec") ?? string.Empty;

            // A value under a minute uses the seconds format, and anything else uses minutes and
            // seconds; for example, 125 is formatted as 2 and 5.
            this._timeRemainingText = remainingTime < 60 ? string.Format(secondText, remainingTime) : string.Format(minuteText, remainingTime / 60, remainingTime % 60);

            var progressPage = this._currentPage as ProgressPage;
            // The text is pushed only to the current progress page; the tooltip picks up the
            // stored text on its next refresh.
            if (progressPage != null) progressPage.TimeRemainingChanged(this._timeRemainingText);
        }

        /// <summary>
        /// Formats the bytes done, the total size and the percentage for the current progress page;
        /// a NaN percentage is shown as 0.
        /// </summary>
        private void UpdateTotalProgress()
        {
            if (!(this._currentPage is ProgressPage)) return;

            var progressText = this.ResourceManager.GetString("TotalProgressText") ?? string.Empty;
            var totalPercentage = double.IsNaN(this._downloader.TotalPercentage()) ? 0 : this._downloader.TotalPercentage();
            string progress = string.Format(progressText, FileDownloader.FormatSizeDecimal(this._downloader.TotalProgress), FileDownloader.FormatSizeDecimal(this._downloader.TotalSize), totalPercentage);

            ((ProgressPage)this._currentPage).ProgressChanged(progress, totalPercentage);
        }

        /// <summary>
        /// The tray tooltip shows the total percentage, with NaN shown as 0, and the last
        /// time-remaining text.
        /// </summary>
        private void UpdateNotifyIconText()
        {
            var totalPercentage = this._downloader.TotalPercentage();
            var notifyIconText = this.ResourceManager.GetString("NotifyIconText") ?? string.Empty;
            var text = string.Format(notifyIconText, double.IsNaN(totalPercentage) ? 0 : totalPercentage, this._timeRemainingText);
            if (this._notifyIcon != null)
            {
                // NotifyIcon.Text throws for strings longer than 63 characters, so longer
                // localized text is cut to 63.
                this._notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
            }
        }

        /// <summary>
        /// Each progress event adds one estimate: the remaining size divided by the current speed,
        /// or 0 while the speed is 0, which also avoids a division by zero; for example, 6,000,000
        /// left at 50,000 gives 120.
        /// </summary>
        private void DownloaderProgressChanged(object sender, EventArgs e)
        {
            lock (this._locker)
            {
                this._remainingTimeCounter.Add(this._downloader.DownloadSpeed > 0 ? (int)((this._downloader.TotalSize - this._downloader.TotalProgress) / this._downloader.DownloadSpeed) : 0);
            }

            UpdateTotalProgress();
            this.UpdateNotifyIconText();
        }

        /// <summary>
        /// Success handler: disables the tray actions, shows the completed page, stops the timer,
        /// and brings the window back even if it was hidden or minimized.
        /// </summary>
        private void DownloaderOnFileDownloadSucceeded(object sender, EventArgs eventArgs)
        {
            this._isDownloadSucceeded = true;

            this._menuItemDownloadProgress.Enabled = false;
            this._menuItemPause.Enabled = false;
            this._menuItemResume.Enabled = false;

            var navigationService = mainFrame.NavigationService;
            var downloadCompletedPage = new DownloadCompletedPage(this);
            if (navigationService != null)
                navigationService.Navigate(downloadCompletedPage);

            this._timerTimeRemaining.Enabled = false;

            if (!this.IsVisible)
                Show();

            if (this.WindowState == WindowState.Minimized)
                this.WindowState = System.Windows.WindowState.Normal;

            Activate();
            Focus();
        }

        /// <summary>
        /// Failure path: disables the tray actions and shows the failure page.
        /// </summary>
        private void DownloadFailed()
        {
            this._menuItemDownloadProgress.Enabled = false;
            this._menuItemPause.Enabled = false;
            this._menuItemResume.Enabled = false;

            var navigationService = mainFrame.NavigationService;
            var downloadFailedPage = new DownloadFailedPage(this);
            if (navigationService != null)
                navigationService.Navigate(downloadFailedPage);
        }

        /// <summary>
        /// Completed leads to the failure page unless the success handler has already set the flag.
        /// </summary>
        private void DownloaderCompleted(object sender, EventArgs e)
        {
            if (this._isDownloadSucceeded) return;

            this.DownloadFailed();
        }

        // for NotifyIcon
        private void MenuItemDownloadProgressOnClick(object sender, EventArgs eventArgs)
        {
            // Refreshes the stored texts before opening the progress page; MainFrameNavigated
            // pushes fresh values to the page once it arrives.
            this.UpdateTimeRemaining();
            this.UpdateTotalProgress();

            var navigationService = mainFrame.NavigationService;
            ProgressPage progressPage = new ProgressPage(this);
            navigationService.Navigate(progressPage);
        }

        /// <summary>
        /// Pause and Resume keep the tray menu, the time-remaining timer and the downloader in step
        /// with each other.
        /// </summary>
        private void Pause()
        {
            this._menuItemPause.Visible = false;
            this._menuItemResume.Visible = true;

            this._timerTimeRemaining.Enabled = false;

            this._downloader.Pause();
        }

        /// <summary>
        /// Navigate also calls this when a cancel is declined and the download wasn't paused
        /// beforehand.
        /// </summary>
        private void Resume()
        {
            this._menuItemPause.Visible = true;
            this._menuItemResume.Visible = false;

            this._timerTimeRemaining.Enabled = true;

            this._downloader.Resume();
        }

        private void MenuItemPauseOnClick(object sender, EventArgs eventArgs)
        {
            this.Pause();
            if (WindowState == WindowState.Normal) Focus();
        }

        private void MenuItemResumeOnClick(object sender, EventArgs eventArgs)
        {
            this.Resume();
            if (WindowState == WindowState.Normal) Focus();
        }

        private void MenuItemCancelOnClick(object sender, EventArgs eventArgs)
        {
            Cancel();
        }
    }
}
