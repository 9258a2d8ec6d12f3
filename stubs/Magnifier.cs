// Stand-in for the magnifier's automation objects (namespace evlatra); not the real host.
// The magnifier "runs" while the folder named by ZOOMTEXT_HOME exists. Its script configuration
// is ZOOMTEXT_HOME/scripts.txt (flag letters, a tab, the script; flags: e enabled, c component,
// g global, u has settings), its settings ZOOMTEXT_HOME/settings.txt (name=value), and what it
// would show or say is appended to ZOOMTEXT_HOME/zoomtext.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace evlatra
{
    public class ZoomText
    {
        public ZoomText()
        {
            if (!Host.Running)
                throw new COMException("The magnifier is not running.");
        }

        public IScriptConfiguration2 ScriptConfiguration { get { return new ScriptConfiguration(); } }

        public IScriptManager ScriptManager { get { return new ScriptManager(); } }

        public Settings Settings { get { return new Settings(); } }

        public Speech Speech { get { return new Speech(); } }
    }

    public class ZoomTextClass : ZoomText
    {
    }

    public interface IScriptConfiguration2
    {
        string GetFirstScript();
        string GetNextScript(string script);
        int GetScriptType(string script);
        IScriptInformation GetScriptComponentInformation(string progID);
        IScriptInformation GetScriptFileInformation(string path);
        void RegisterScriptComponent(string progID);
        void RegisterScriptFile(string path);
        void UnregisterScript(string script);
        void EnableScript(string script);
        void DisableScript(string script);
        bool ScriptEnabled(string script);
        bool ScriptHasUI(string script);
        bool ScriptInitialized(string script);
        void ScriptDisplayUI(string script);
        bool ScriptIsGlobal(string script);
        bool RequireAdmin { get; set; }
        void ChangeScriptLoadOrder(string script, int delta);
    }

    public interface IScriptManager
    {
        void EnableTriggersForScript(string script);
        void DisableTriggersForScript(string script);
    }

    public interface IScriptInformation
    {
        string Date { get; }
        string Version { get; }
        string Description { get; }
        string Author { get; }
        string Address1 { get; }
        string Address2 { get; }
        string Address3 { get; }
        string Email { get; }
        string Website { get; }
        string Phone { get; }
        string Copyright { get; }
    }

    public class Settings
    {
        public string UiCulture { get { return Host.Setting("UiCulture", "en-US"); } }
        public string ProgramFolder { get { return Host.Home; } }
        public string MyScriptsFolder { get { return Path.Combine(Host.Home, "MyScripts"); } }
        public string SampleScriptsFolder { get { return Path.Combine(Host.Home, "SampleScripts"); } }
        public string SharedScriptsFolder { get { return Path.Combine(Host.Home, "SharedScripts"); } }

        public string GetScriptSetting(string name, string defaultValue)
        {
            return Host.Setting(name, defaultValue);
        }

        public void SetScriptSetting(string name, string value)
        {
            Host.SetSetting(name, value);
        }
    }

    public class Speech
    {
        public void Speak(string text)
        {
            Host.Log("Speak: " + text);
        }
    }

    class ScriptManager : IScriptManager
    {
        public void EnableTriggersForScript(string script) { Host.Log("EnableTriggersForScript: " + script); }
        public void DisableTriggersForScript(string script) { Host.Log("DisableTriggersForScript: " + script); }
    }

    class ScriptInformation : IScriptInformation
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        public ScriptInformation(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && !_fields.ContainsKey(line.Substring(0, colon).Trim()))
                    _fields.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }
        }

        private string Field(string name)
        {
            string value;
            return _fields.TryGetValue(name, out value) ? value : "";
        }

        public string Date { get { return Field("Date"); } }
        public string Version { get { return Field("Version"); } }
        public string Description { get { return Field("Description"); } }
        public string Author { get { return Field("Author"); } }
        public string Address1 { get { return Field("Address1"); } }
        public string Address2 { get { return Field("Address2"); } }
        public string Address3 { get { return Field("Address3"); } }
        public string Email { get { return Field("Email"); } }
        public string Website { get { return Field("Website"); } }
        public string Phone { get { return Field("Phone"); } }
        public string Copyright { get { return Field("Copyright"); } }
    }

    /// <summary>
    /// Every call reads scripts.txt afresh, and every change writes it back at once.
    /// </summary>
    class ScriptConfiguration : IScriptConfiguration2
    {
        private static string ScriptsFile { get { return Path.Combine(Host.Home, "scripts.txt"); } }

        private static List<string[]> Read()
        {
            if (!File.Exists(ScriptsFile)) return new List<string[]>();
            return File.ReadAllLines(ScriptsFile).Where(l => l.Contains("\t"))
                .Select(l => l.Split(new[] { '\t' }, 2)).ToList();
        }

        private static void Write(List<string[]> scripts)
        {
            File.WriteAllLines(ScriptsFile, scripts.Select(s => s[0] + "\t" + s[1]));
        }

        private static int IndexOf(List<string[]> scripts, string script)
        {
            int index = scripts.FindIndex(s => string.Equals(s[1], script, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new ArgumentException("Script not registered: " + script);
            return index;
        }

        private static bool HasFlag(string script, char flag)
        {
            List<string[]> scripts = Read();
            return scripts[IndexOf(scripts, script)][0].IndexOf(flag) >= 0;
        }

        private static void SetFlag(string script, char flag, bool on)
        {
            List<string[]> scripts = Read();
            string[] entry = scripts[IndexOf(scripts, script)];
            entry[0] = entry[0].Replace(flag.ToString(), "") + (on ? flag.ToString() : "");
            Write(scripts);
        }

        /// <summary>
        /// A relative script path is taken from the magnifier's folder.
        /// </summary>
        private static string FilePath(string script)
        {
            return Path.Combine(Host.Home, script.Replace('\\', Path.DirectorySeparatorChar));
        }

        private static void Register(string flags, string script)
        {
            List<string[]> scripts = Read();
            if (scripts.Any(s => string.Equals(s[1], script, StringComparison.OrdinalIgnoreCase))) return;
            scripts.Add(new[] { flags, script });
            Write(scripts);
        }

        public string GetFirstScript()
        {
            List<string[]> scripts = Read();
            return scripts.Count > 0 ? scripts[0][1] : null;
        }

        public string GetNextScript(string script)
        {
            List<string[]> scripts = Read();
            int index = IndexOf(scripts, script) + 1;
            return index < scripts.Count ? scripts[index][1] : null;
        }

        public int GetScriptType(string script) { return HasFlag(script, 'c') ? 1 : 0; }

        public IScriptInformation GetScriptComponentInformation(string progID)
        {
            IndexOf(Read(), progID);
            return new ScriptInformation(new string[0]);
        }

        public IScriptInformation GetScriptFileInformation(string path)
        {
            return new ScriptInformation(File.ReadAllLines(FilePath(path)));
        }

        public void RegisterScriptComponent(string progID) { Register("c", progID); }

        public void RegisterScriptFile(string path) { Register("", path); }

        public void UnregisterScript(string script)
        {
            List<string[]> scripts = Read();
            scripts.RemoveAt(IndexOf(scripts, script));
            Write(scripts);
        }

        public void EnableScript(string script) { SetFlag(script, 'e', true); }
        public void DisableScript(string script) { SetFlag(script, 'e', false); }
        public bool ScriptEnabled(string script) { return HasFlag(script, 'e'); }
        public bool ScriptHasUI(string script) { return HasFlag(script, 'u'); }
        public bool ScriptIsGlobal(string script) { return HasFlag(script, 'g'); }

        public bool ScriptInitialized(string script)
        {
            return HasFlag(script, 'c') || File.Exists(FilePath(script));
        }

        public void ScriptDisplayUI(string script)
        {
            IndexOf(Read(), script);
            Host.Log("ScriptDisplayUI: " + script);
        }

        public bool RequireAdmin
        {
            get { return bool.Parse(Host.Setting("RequireAdmin", "False")); }
            set { Host.SetSetting("RequireAdmin", value.ToString()); }
        }

        /// <summary>
        /// A positive delta moves the script towards the start of the load order.
        /// </summary>
        public void ChangeScriptLoadOrder(string script, int delta)
        {
            List<string[]> scripts = Read();
            int index = IndexOf(scripts, script);
            string[] entry = scripts[index];
            scripts.RemoveAt(index);
            scripts.Insert(Math.Max(0, Math.Min(scripts.Count, index - delta)), entry);
            Write(scripts);
        }
    }

    static class Host
    {
        public static string Home { get { return Environment.GetEnvironmentVariable("ZOOMTEXT_HOME") ?? ""; } }

        public static bool Running { get { return Home.Length > 0 && Directory.Exists(Home); } }

        private static string SettingsFile { get { return Path.Combine(Home, "settings.txt"); } }

        private static List<string> SettingLines()
        {
            return File.Exists(SettingsFile) ? File.ReadAllLines(SettingsFile).ToList() : new List<string>();
        }

        public static string Setting(string name, string defaultValue)
        {
            string line = SettingLines().LastOrDefault(l => l.StartsWith(name + "="));
            return line == null ? defaultValue : line.Substring(name.Length + 1);
        }

        public static void SetSetting(string name, string value)
        {
            List<string> lines = SettingLines();
            lines.RemoveAll(l => l.StartsWith(name + "="));
            lines.Add(name + "=" + value);
            File.WriteAllLines(SettingsFile, lines);
        }

        public static void Log(string line)
        {
            File.AppendAllText(Path.Combine(Home, "zoomtext.log"), line + Environment.NewLine);
        }
    }
}
