// Stand-in for SAP GUI's scripting objects (namespace SAPFEWSELib) and its ROT wrapper
// (namespace SapROTWr); not the real host. SAP GUI "runs" while the folder named by SAPGUI_HOME
// exists. Its sessions are the lines of SAPGUI_HOME/sessions.txt: Id, a tab, Name, a tab, the
// status-bar text; the first line is the active session.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPFEWSELib
{
    public delegate void GuiSessionEventHandler(GuiSession session);

    public class GuiApplication
    {
        private List<GuiSession> _sessions = SapGui.ReadSessions().Select(s => new GuiSession(s[0], s[1])).ToList();

        public event GuiSessionEventHandler CreateSession;
        public event GuiSessionEventHandler DestroySession;

        /// <summary>
        /// One connection holding every session.
        /// </summary>
        public IEnumerable Children { get { return new[] { new GuiConnection(_sessions.ToList()) }; } }

        /// <summary>
        /// Rereads sessions.txt, raising DestroySession and CreateSession for the Ids it lost and
        /// gained. Throws once SAP GUI has stopped.
        /// </summary>
        public GuiSession ActiveSession
        {
            get
            {
                List<string[]> lines = SapGui.ReadSessions();
                foreach (GuiSession gone in _sessions.Where(s => !lines.Any(l => l[0] == s.Id)))
                {
                    if (DestroySession != null) DestroySession(gone);
                }
                var current = new List<GuiSession>();
                foreach (string[] line in lines)
                {
                    GuiSession session = _sessions.FirstOrDefault(s => s.Id == line[0]);
                    if (session == null)
                    {
                        session = new GuiSession(line[0], line[1]);
                        if (CreateSession != null) CreateSession(session);
                    }
                    session.Name = line[1];
                    current.Add(session);
                }
                _sessions = current;
                return _sessions.FirstOrDefault();
            }
        }
    }

    public class GuiConnection
    {
        internal GuiConnection(IEnumerable sessions)
        {
            Children = sessions;
        }

        public IEnumerable Children { get; private set; }
    }

    public class GuiSession
    {
        internal GuiSession(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }

        public string Name { get; internal set; }

        public object FindById(string id)
        {
            if (id != "wnd[0]/sbar") throw new COMException("The control could not be found by id: " + id);
            return new GuiStatusbar(Id);
        }
    }

    public class GuiStatusbar
    {
        private readonly string _sessionId;

        internal GuiStatusbar(string sessionId)
        {
            _sessionId = sessionId;
        }

        /// <summary>
        /// Read from sessions.txt on each call; throws once the session is gone.
        /// </summary>
        public string Text
        {
            get
            {
                string[] line = SapGui.ReadSessions().FirstOrDefault(l => l[0] == _sessionId);
                if (line == null) throw new COMException("The session is gone: " + _sessionId);
                return line[2];
            }
        }
    }

    static class SapGui
    {
        public static string Home { get { return Environment.GetEnvironmentVariable("SAPGUI_HOME") ?? ""; } }

        public static bool Running { get { return Home.Length > 0 && Directory.Exists(Home); } }

        public static List<string[]> ReadSessions()
        {
            if (!Running) throw new COMException("SAP GUI is not running.");
            string file = Path.Combine(Home, "sessions.txt");
            if (!File.Exists(file)) return new List<string[]>();
            return File.ReadAllLines(file).Where(l => l.Trim().Length > 0)
                .Select(l => (l + "\t\t").Split('\t')).ToList();
        }
    }
}

namespace SapROTWr
{
    public class CSapROTWrapper
    {
        /// <summary>
        /// The running SAP GUI's entry, or null when it is not running.
        /// </summary>
        public object GetROTEntry(string name)
        {
            return name == "SAPGUI" && SAPFEWSELib.SapGui.Running ? new SapGuiEntry() : null;
        }
    }

    public class SapGuiEntry
    {
        public object GetScriptingEngine()
        {
            return new SAPFEWSELib.GuiApplication();
        }
    }
}
