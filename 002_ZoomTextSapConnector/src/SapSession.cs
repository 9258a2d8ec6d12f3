using System;
using System.Resources;

using SAPFEWSELib;

namespace ZoomTextSapConnector
{
    /// <summary>
    /// Speaks the status-bar messages of one SAP GUI session through ZoomText.
    /// </summary>
    public class SapSession
    {
        private GuiSession _session;
        private evlatra.ZoomText _zoomText;
        private ResourceManager _resourceManager;

        // The status-bar text seen at the last tick.
        private string _lastStatusText = "";

        public SapSession(GuiSession session, evlatra.ZoomText zoomText, ResourceManager resourceManager)
        {
            _session = session;
            _zoomText = zoomText;
            _resourceManager = resourceManager;
        }

        private string StatusBarText()
        {
            return ((GuiStatusbar)_session.FindById("wnd[0]/sbar")).Text;
        }

        /// <summary>
        /// Speaks the status-bar text when it is not empty and differs from the last tick's.
        /// </summary>
        public void OnTimer()
        {
            if (null == _session) return;
            string text = StatusBarText();
            if (text.Length > 0 && text != _lastStatusText)
            {
                _zoomText.Speech.Speak(text);
            }
            _lastStatusText = text;
        }

        public void SayStatusBar()
        {
            if (null == _session) return;
            string text = StatusBarText();
            _zoomText.Speech.Speak(text.Length > 0 ? text : _resourceManager.GetString("StatusBarEmpty"));
        }

        /// <summary>
        /// Lets go of the session; nothing reaches it afterwards.
        /// </summary>
        public void Exit()
        {
            _session = null;
        }
    }
}
