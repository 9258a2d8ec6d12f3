/*
 * Exercises the Form1 of ScriptManager against a temporary home folder published as ZOOMTEXT_HOME,
 * holding a MyScripts folder with one script file and a scripts.txt whose lines each hold flags, a
 * tab and a script path. Start disposes any earlier form and shows a new one, which loads that
 * list. Tests press buttons, tick rows and invoke private handlers through reflection, then check
 * the rows, the info pane, the rewritten scripts.txt, settings.txt, and commands recorded in
 * zoomtext.log. The thread cultures are captured at construction and restored in Dispose, because
 * starting the form can switch the UI culture.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ScriptManager;
using Xunit;

public class ScriptManagerTests : IDisposable
{
    readonly string _home = Helpers.NewHome("ZOOMTEXT_HOME");
    readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
    readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
    Form1 _form;

    public ScriptManagerTests()
    {
        Directory.CreateDirectory(Path.Combine(_home, "MyScripts"));
        File.WriteAllText(Path.Combine(_home, "MyScripts", "Sample.szx"), "Version: 1.0\nWebsite: http://www.example.com/\n");
        // The three entries are Sample.szx with flags "eu", Missing.szx with no flags and no file
        // on disk, and Sample.Component with flags "ecg". Later assertions expect rows 0 and 2 to
        // be checked and row 1 to be shown in red.
        File.WriteAllLines(Path.Combine(_home, "scripts.txt"),
            new[] { "eu\tMyScripts\\Sample.szx", "\tMyScripts\\Missing.szx", "ecg\tSample.Component" });
    }

    public void Dispose()
    {
        if (_form != null) _form.Dispose();
        Thread.CurrentThread.CurrentCulture = _culture;
        Thread.CurrentThread.CurrentUICulture = _uiCulture;
    }

    void Start()
    {
        // Disposing the earlier form lets a test start twice, which is how the move test checks
        // that the order was saved.
        if (_form != null) _form.Dispose();
        _form = new Form1();
        _form.Show();
    }

    ListView List { get { return Helpers.Field<ListView>(_form, "listviewScripts"); } }
    string[] Rows { get { return List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); } }
    string Info { get { return Helpers.Field<RichTextBox>(_form, "rtextInfo").Text; } }
    string Scripts { get { return Helpers.Read(_home, "scripts.txt"); } }
    string Log { get { return Helpers.Read(_home, "zoomtext.log"); } }

    Button Button(string name)
    {
        return Helpers.Field<Button>(_form, name);
    }

    /// <summary>
    /// Every row is set, so rows left out are deselected. Select() with no arguments clears the
    /// selection.
    /// </summary>
    void Select(params int[] rows)
    {
        for (int i = 0; i < List.Items.Count; i++)
            List.Items[i].Selected = rows.Contains(i);
    }

    [Fact]
    public void StartListsTheScriptsInTheMagnifiersCulture()
    {
        File.WriteAllText(Path.Combine(_home, "settings.txt"), "UiCulture=de-DE\n");
        Start();
        Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
        Assert.Equal(new[] { "Sample.szx", "Missing.szx", "Sample.Component" }, Rows);
        Assert.Equal(new[] { true, false, true }, List.Items.Cast<ListViewItem>().Select(i => i.Checked));
        Assert.Equal(new[] { false, true, false }, List.Items.Cast<ListViewItem>().Select(i => i.ForeColor == Color.Red));
        Assert.Contains(ScriptMan.ScriptInfo_Version + "\t\t1.0", Info);
    }

    [Fact]
    public void AttachRegistersTheChosenScript()
    {
        string chosen = Path.Combine(_home, "MyScripts", "Other.szx");
        Start();
        // PerformClick returns only once the attach dialog is done. A Windows Forms timer fires on
        // this thread's message loop while the dialog runs, so it can find the open AttachScript
        // dialog, set the path and press OK.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += delegate
        {
            AttachScript dialog = Application.OpenForms.OfType<AttachScript>().FirstOrDefault();
            if (dialog == null) return;
            timer.Stop();
            Helpers.Call(dialog, "SetScript", chosen);
            Helpers.Field<Button>(dialog, "buttonOK").PerformClick();
        };
        timer.Start();
        Button("buttonAttach").PerformClick();
        timer.Dispose();
        // The new entry is appended with empty flags: a tab, the full chosen path, then a newline.
        Assert.EndsWith("\t" + chosen + Environment.NewLine, Scripts);
        Assert.Equal(chosen, List.SelectedItems[0].Text);
    }

    [Fact]
    public void DetachUnregistersTheSelectedScript()
    {
        Start();
        Select(1, 2);
        Assert.False(Button("buttonDetach").Enabled, "a global script among several can't be detached");
        Select(1);
        Button("buttonDetach").PerformClick();
        Assert.DoesNotContain("Missing.szx", Scripts);
        Assert.Equal(new[] { "Sample.szx", "Sample.Component" }, Rows);
    }

    [Fact]
    public void ButtonsAndCheckBoxesEnableAndDisableScripts()
    {
        Start();
        Select(1);
        Button("buttonEnable").PerformClick();
        Assert.Contains("e\tMyScripts\\Missing.szx", Scripts);
        Assert.Contains("EnableTriggersForScript: MyScripts\\Missing.szx", Log);
        Assert.True(List.Items[1].Checked);
        Button("buttonDisable").PerformClick();
        // With its "e" removed, Missing.szx's line has no flags, so a tab follows the newline
        // directly.
        Assert.Contains(Environment.NewLine + "\tMyScripts\\Missing.szx", Scripts);
        Assert.False(List.Items[1].Checked);

        List.Items[0].Checked = false;
        // Unchecking row 0 removes "e" from "eu", leaving "u". Rechecking appends it again, so the
        // flags become "ue" rather than "eu".
        Assert.StartsWith("u\tMyScripts\\Sample.szx", Scripts);
        Assert.Contains("DisableTriggersForScript: MyScripts\\Sample.szx", Log);
        List.Items[0].Checked = true;
        Assert.StartsWith("ue\tMyScripts\\Sample.szx", Scripts);
    }

    [Fact]
    public void SelectionDecidesWhatIsOfferedAndShown()
    {
        Start();
        Select(2);
        Assert.False(Button("buttonDetach").Enabled, "a global script can't be detached");
        Assert.False(Button("buttonEdit").Enabled);
        Select(1);
        Assert.True(Button("buttonEnable").Enabled);
        Assert.False(Button("buttonDisable").Enabled);
        Assert.False(Button("buttonSettings").Enabled);
        // Missing.szx has no file, so no info can be read for it.
        Assert.Equal(ScriptMan.Info_InfoNotFound, Info);

        // With two rows selected, Enable applies to both. Sample.szx already has "e", so only
        // Missing.szx's line changes.
        Select(0, 1);
        Assert.Equal(ScriptMan.Info_MultipleScripts, Info);
        Button("buttonEnable").PerformClick();
        Assert.Contains("e\tMyScripts\\Missing.szx", Scripts);
        Assert.True(List.Items[0].Checked && List.Items[1].Checked);
        Select();
        Assert.Equal(ScriptMan.Info_NoScriptSelected, Info);
    }

    [Fact]
    public void MovedScriptKeepsItsPlaceInTheLoadOrder()
    {
        Start();
        Assert.False(Button("buttonUP").Enabled, "the first row can't move up");
        // Moving row 0 down swaps the first two rows. Two more moves, down and then up, bring
        // Missing.szx back to the top before Start reloads the list.
        Button("buttonDown").PerformClick();
        Assert.Equal(new[] { "Missing.szx", "Sample.szx", "Sample.Component" }, Rows);
        Assert.True(Button("buttonUP").Enabled);
        Button("buttonDown").PerformClick();
        Assert.False(Button("buttonDown").Enabled, "the last row can't move down");
        Button("buttonUP").PerformClick();
        Start();
        Assert.Equal(new[] { "Missing.szx", "Sample.szx", "Sample.Component" }, Rows);
    }

    [Fact]
    public void SettingsOpensTheScriptsOwnDialog()
    {
        Start();
        Button("buttonSettings").PerformClick();
        Assert.Contains("ScriptDisplayUI: MyScripts\\Sample.szx", Log);
    }

    [Fact]
    public void RequireAdminCheckBoxIsStored()
    {
        Start();
        Helpers.Field<CheckBox>(_form, "checkBoxRequireAdmin").Checked = true;
        Assert.Contains("RequireAdmin=True", Helpers.Read(_home, "settings.txt"));
    }

    [Fact]
    public void HelpAsksTheMagnifierForTheTopic()
    {
        Start();
        Button("buttonHelp").PerformClick();
        Assert.Contains("ZoomTextHelpDisplayTopicMessage 1549", Log);
    }

    [Fact]
    public void LinkInTheInfoPaneOpensTheBrowser()
    {
        // A shell script under the browser's executable name is put first on PATH. It writes its
        // first argument to opened.txt, and that file shows which link the form launched.
        string browser = Path.Combine(_home, "IExplore.exe");
        File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > \"" + _home + "/opened.txt\"\n");
        Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", _home + ":" + path);
        try
        {
            Start();
            Helpers.Call(_form, "rtextInfo_LinkClicked", null, new LinkClickedEventArgs("http://www.example.com/"));
            // The launch runs in another process, so the test polls for up to about five seconds
            // for the file to appear.
            for (int i = 0; i < 50 && Helpers.Read(_home, "opened.txt") == ""; i++) Thread.Sleep(100);
            Assert.Equal("http://www.example.com/\n", Helpers.Read(_home, "opened.txt"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void StartPlacesTheWindowWhereTheCommandLineSays()
    {
        // A separate mono process receives the x and y values in two argument styles, dash with
        // equals and slash with colon.
        var start = new ProcessStartInfo("mono", "\"" + typeof(Form1).Assembly.Location + "\" -xPos=70 /yPos:60") { UseShellExecute = false };
        using (Process program = Process.Start(start))
        {
            // An xwininfo tree line for the "Script Manager" window ends its geometry as
            // WIDTHxHEIGHT+X+Y, so the match requires the window to sit at +70+60.
            var placed = new Regex(@"""Script Manager"": \(\)\s+\d+x\d+\+70\+60\s");
            string window = "";
            try
            {
                // The window tree is polled up to 100 times, 200 ms apart, because the window may
                // take time to appear.
                for (int i = 0; i < 100 && !placed.IsMatch(window); i++)
                {
                    Thread.Sleep(200);
                    var query = new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    using (Process xwininfo = Process.Start(query))
                    {
                        window = xwininfo.StandardOutput.ReadToEnd();
                        xwininfo.WaitForExit();
                    }
                }
            }
            finally
            {
                // The process is killed in finally, so its window does not outlive the test even
                // when polling fails.
                program.Kill();
            }
            Assert.Matches(placed, window);
        }
    }
}
