#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using evlatra;
using SAPFEWSELib;

namespace ZoomTextSapConnector
{
    public partial class ZtSapForm : Form
    {
        /// <summary>
        /// This name is process-wide, so a second copy started by the same user finds it and
        /// refuses to run.
        /// </summary>
        private const string ZoomTextSapMutexName = "ZoomTextSapMutexName";

        /// <summary>
        /// This is a Windows Forms timer, so Tick runs on the UI thread, and the session and button
        /// code need no locking.
        /// </summary>
        private System.Windows.Forms.Timer _myTimer;
        private GuiApplication _sapApplication;
        private evlatra.ZoomText _zoomText;
        /// <summary>
        /// This is kept in a static field for the life of the process, so the named mutex stays
        /// open and later copies can see it.
        /// </summary>
        private static Mutex _Mutex;

        // Track the open sessions.
        private Dictionary<string,SapSession> _sessions;

        // Localizable resources.
        private System.Resources.ResourceManager _resourceManager;

        // For localization.
        private string _title;

        [DllImport("user32.dll", SetLastError = true)]
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [SuppressMessage("Microsoft.Globalization", "CA2101:SpecifyMarshalingForPInvokeStringArguments", MessageId = "0")]
        [SuppressMessage("Microsoft.Globalization", "CA2101:SpecifyMarshalingForPInvokeStringArguments", MessageId = "1")]
        static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// This only builds the controls; CanRun must succeed before the form is shown.
        /// </summary>
        public ZtSapForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This returns false when another copy holds the mutex or ZoomText cannot be created, and
        /// Main then never shows the form. It must run before any timer tick, because the tick
        /// handler reads _sessions and _zoomText.
        /// </summary>
        public bool CanRun()
        {
            // Create a ResourceManager to retrieve resources.
            _resourceManager = new System.Resources.ResourceManager("ZoomTextSapConnector.Properties.Resources", Assembly.GetExecutingAssembly());

            // _title is used as the caption of every message box below, so it is read first.
            _title = _resourceManager.GetString("Title");

            // The log path is set here, so nothing may call WriteLog before this line.
            Log.InitLog();
            Log.WriteLog("====================================================");

            // Check if another instance of Gui is running
            if (!TryToGetMutex())
            {
                string info = _resourceManager.GetString("AlreadyRunning");

                Log.WriteLog(info);
                MessageBox.Show(info, _title);
                return false;
            }

            try
            {
                // Creating the ZoomText object fails when the magnifier is not running, which is
                // why this is the second check.
                _zoomText = new ZoomTextClass();
            }
            catch (Exception)
            {
                string err = _resourceManager.GetString("ZtIsNotRunning");
                Log.WriteLog(err);
                MessageBox.Show(err, _title);
                return false;
            }

            Log.WriteLog("ZoomText SAP Connector started.");
            // The dictionary is created before the connect attempt, since sessions may be added as
            // soon as a connection exists.
            _sessions = new Dictionary<string, SapSession>();

            // Try to connect to SAP GUI for Windows.
            if (GetSapApp())
            {
                // After a successful connect the button is disabled; it is enabled again only when
                // ActiveSession throws.
                ToggleConnectButton(false);
            }

            // Check SAP GUI for Windows status every quarter second.
            _myTimer = new System.Windows.Forms.Timer();
            _myTimer.Tick += new EventHandler(TimerEventProcessor);
            // At 250 ms the timer ticks four times a second.
            _myTimer.Interval = 250;
            _myTimer.Enabled = true;
            return true;
        }

        private bool ZoomTextIsRunning()
        {
            // The magnifier counts as present only while a top-level window of this class exists;
            // the title is not checked.
            IntPtr hWnd = FindWindow("ZT11MainWindow", null);
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// This returns true when this process already holds the mutex, or when no mutex of that
        /// name existed and one was created now. It returns false when the name is already open
        /// elsewhere or creation fails.
        /// </summary>
        public static bool TryToGetMutex()
        {
            // If the mutex has been obtained, then return.
            if (_Mutex != null)
            {
                return true;
            }

            // The mutex has not been obtained, so create one with the mutex name.
            try
            {
                Mutex.OpenExisting(ZoomTextSapMutexName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                try
                {
                    // The mutex is not owned at creation; its existence alone marks the running
                    // copy. A copy started at the same moment may have created it first: then
                    // createdNew is false and this copy does not run.
                    bool createdNew;
                    Mutex mutex = new Mutex(false, ZoomTextSapMutexName, out createdNew);
                    if (!createdNew)
                    {
                        mutex.Dispose();
                        return false;
                    }
                    _Mutex = mutex;
                    // The running copy takes the commands of later copies (see SendToRunningCopy).
                    new Thread(ListenForCommands) { IsBackground = true }.Start();
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Passes a command to the copy that runs, through a pipe of the mutex's name. A copy
        /// started with a command has no connector form of its own. Nothing happens when no copy
        /// answers within a second.
        /// </summary>
        public static void SendToRunningCopy(string command)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", ZoomTextSapMutexName, PipeDirection.Out))
            {
                try
                {
                    pipe.Connect(1000);
                }
                catch (TimeoutException)
                {
                    return;
                }
                using (StreamWriter writer = new StreamWriter(pipe)) writer.WriteLine(command);
            }
        }

        /// <summary>
        /// Runs for the life of the running copy: each command from SendToRunningCopy goes to the
        /// connector form open in this process, on that form's thread.
        /// </summary>
        private static void ListenForCommands()
        {
            try
            {
                while (true)
                {
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(ZoomTextSapMutexName, PipeDirection.In))
                    {
                        pipe.WaitForConnection();
                        ZtSapForm form = Application.OpenForms.Count > 0 ? Application.OpenForms[0] as ZtSapForm : null;
                        if (new StreamReader(pipe).ReadLine() == "SayStatusBar" && form != null) form.BeginInvoke(new MethodInvoker(form.SayStatusBar));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("ListenForCommands: " + ex.Message);
            }
        }

        public void SayStatusBar()
        {
            // When ZoomText has gone, the connector closes itself instead of speaking.
            if (!ZoomTextIsRunning())
            {
                Close();
                return;
            }
            // While disconnected, nothing is spoken until the button reconnects.
            if (null == _sapApplication) return;
            GuiSession session = null;
            // _sapApplication.ActiveSession is null if the server is not available.
            try
            {
                session = _sapApplication.ActiveSession as GuiSession;
            }
            catch (Exception)
            {
                // Not available. Change program status and button status to disconnected.
                _sapApplication = null;
                ToggleConnectButton(true);
                return;
            }
            // Only sessions recorded through SapCreateSession are spoken; other session IDs are
            // ignored.
            if (null == session) return;
            string SessionID = session.Id;
            if (_sessions.ContainsKey(SessionID))
            {
                try
                {
                    _sessions[SessionID].SayStatusBar();
                }
                catch (Exception)
                {
                    // _sessions[SessionID] can be null if the server is not available.
                }
            }
        }

        public void Exit()
        {
            Close();
        }

        public void SapCreateSession(GuiSession session)
        {
            Log.WriteLog("SapCreateSession: " + session.Name);
            SapSession newSession = new SapSession(session, _zoomText, _resourceManager);
            // Dictionary.Add throws if a session with the same Id is already tracked.
            _sessions.Add(session.Id, newSession);
        }

        public void SapDestroySession(GuiSession session)
        {
            Log.WriteLog("SapDestroySession: " + session.Name);
            string SessionID = session.Id;
            if (_sessions.ContainsKey(SessionID))
            {
                // The session is shut down before its entry is dropped, so nothing remains that
                // could still reach it.
                _sessions[SessionID].Exit();
                _sessions.Remove(SessionID);
            }
        }

        /// <summary>
        /// This runs every 250 ms. It closes the form when ZoomText is gone, marks the form
        /// disconnected when SAP stops answering, and otherwise passes the tick to the active
        /// tracked session.
        /// </summary>
        public void TimerEventProcessor(Object sender, EventArgs e)
        {
            if (!ZoomTextIsRunning())
            {
                Close();
                return;
            }
            if (null == _sapApplication) return;
            GuiSession session = null;
            // _sapApplication.ActiveSession is null if the server is not available.
            try
            {
                session = _sapApplication.ActiveSession as GuiSession;
            }
            catch (Exception)
            {
                // Not available. Change program status and button status to disconnected.
                _sapApplication = null;
                ToggleConnectButton(true);
                return;
            }
            if (null == session) return;
            string SessionID = session.Id;
            if (_sessions.ContainsKey(SessionID))
            {
                try
                {
                    _sessions[SessionID].OnTimer();
                }
                catch (Exception)
                {
                    // _sessions[SessionID] can be null if the server is not available.
                }
            }
        }

        /// <summary>
        /// Connects to SAP GUI through its ROT entry, hooks its session events and starts tracking
        /// the sessions already open. On any failure it logs it, leaves _sapApplication null and
        /// returns false.
        /// </summary>
        private bool GetSapApp()
        {
            try
            {
                object rotEntry = new SapROTWr.CSapROTWrapper().GetROTEntry("SAPGUI");
                _sapApplication = (GuiApplication)rotEntry.GetType().InvokeMember("GetScriptingEngine", BindingFlags.InvokeMethod, null, rotEntry, null);
                _sapApplication.CreateSession += SapCreateSession;
                _sapApplication.DestroySession += SapDestroySession;
                foreach (GuiConnection connection in _sapApplication.Children)
                {
                    foreach (GuiSession session in connection.Children)
                    {
                        if (!_sessions.ContainsKey(session.Id)) SapCreateSession(session);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLog("GetSapApp: SAP GUI is not available: " + ex.Message);
                _sapApplication = null;
                return false;
            }
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (GetSapApp())
            {
                ToggleConnectButton(false);
            }
        }

        /// <summary>
        /// Passing true means disconnected: the button becomes clickable and shows the
        /// "NotConnected" text.
        /// </summary>
        private void ToggleConnectButton(bool enabled)
        {
            buttonConnect.Enabled = enabled;
            buttonConnect.Text = enabled ? _resourceManager.GetString("NotConnected") : _resourceManager.GetString("Connected");
        }
    }
}
