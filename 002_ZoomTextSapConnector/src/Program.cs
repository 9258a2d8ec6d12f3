using System;
using System.Windows.Forms;

namespace ZoomTextSapConnector
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ZtSapForm connectorForm = null;
            // Any argument makes this call a command rather than starting the form, and the
            // process returns right after.
            if (args.Length > 0)
            {
                // Command line options:
                // 1) SayStatusBar: ask the open connector form to speak the status bar text.
                if ((args[0] == "SayStatusBar") && (Application.OpenForms.Count > 0))
                {
                    connectorForm = Application.OpenForms[0] as ZtSapForm;
                    connectorForm.SayStatusBar();
                }
                // A new process has no forms: the command goes to the copy that runs.
                else ZtSapForm.SendToRunningCopy(args[0]);
                return;
            }
            // No command line options, start a new ZtSapForm.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            connectorForm = new ZtSapForm();
            if (connectorForm != null)
            {
                // The message loop starts only when CanRun passes; otherwise the process ends
                // after any message shown in CanRun.
                if (connectorForm.CanRun()) Application.Run(connectorForm);
            }
        }
    }
}
