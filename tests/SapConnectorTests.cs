/*
 * Drives a ZtSapForm against two per-test temporary folders, _zoomText and _sapGui, whose paths
 * are published through environment variables. Each test writes sessions.txt into _sapGui, with
 * one line per session holding the id, title and status separated by tabs, and then calls the
 * form's timer handler directly, so each poll runs exactly when the test asks. Assertions read the
 * form's private session dictionary and connect button through reflection, and they collect the
 * text after "Speak: " in _zoomText's zoomtext.log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZoomTextSapConnector;

public class SapConnectorTests : IDisposable
{
    const string First = "/app/con[0]/ses[0]", Second = "/app/con[0]/ses[1]";
    /// <summary>
    /// Field initializers run in textual order, so both environment variables are set before the
    /// form is constructed below them.
    /// </summary>
    readonly string _zoomText = Helpers.NewHome("ZOOMTEXT_HOME");
    readonly string _sapGui = Helpers.NewHome("SAPGUI_HOME");
    readonly ZtSapForm _form = new ZtSapForm();

    public SapConnectorTests()
    {
        // Both sessions are written before CanRun and Show, so the form finds them when it starts.
        // First starts with an empty status.
        Sessions(First + "\tEasy Access\t", Second + "\tSales Order\tOrder saved");
        Assert.True(_form.CanRun());
        _form.Show();
    }

    public void Dispose()
    {
        _form.Dispose();
    }

    void Sessions(params string[] lines)
    {
        File.WriteAllLines(Path.Combine(_sapGui, "sessions.txt"), lines);
    }

    void Tick()
    {
        // Passing a null sender calls the same handler the timer would, so one Tick is one poll.
        _form.TimerEventProcessor(null, EventArgs.Empty);
    }

    /// <summary>
    /// The keys are sorted so that assertions do not depend on dictionary order.
    /// </summary>
    string[] Tracked { get { return Helpers.Field<Dictionary<string, SapSession>>(_form, "_sessions").Keys.OrderBy(k => k).ToArray(); } }
    Button Connect { get { return Helpers.Field<Button>(_form, "buttonConnect"); } }
    /// <summary>
    /// When the log is missing, Read gives "" and the array is empty. TrimEnd drops any trailing
    /// carriage return left by the capture.
    /// </summary>
    string[] Spoken { get { return Regex.Matches(Helpers.Read(_zoomText, "zoomtext.log"), "Speak: (.*)").Cast<Match>().Select(m => m.Groups[1].Value.TrimEnd()).ToArray(); } }

    [Fact]
    public void StartConnectsAndTracksTheOpenSessions()
    {
        Assert.Equal(new[] { First, Second }, Tracked);
        Assert.False(Connect.Enabled);
        Assert.Equal("Connected to SAP GUI for Windows", Connect.Text);
    }

    [Fact]
    public void SessionsOpenedAndClosedAreTrackedAtTheNextTick()
    {
        Sessions(Second + "\tSales Order\t", "/app/con[0]/ses[2]\tNew\t");
        Tick();
        Assert.Equal(new[] { Second, "/app/con[0]/ses[2]" }, Tracked);
    }

    [Fact]
    public void NewStatusOfTheActiveSessionIsSpokenOnce()
    {
        // The first tick records the starting state, so only later changes count as new.
        Tick();
        Sessions(First + "\tEasy Access\tDocument 42 saved", Second + "\tSales Order\tOther");
        Tick();
        // The second tick sees no change and must not repeat the message. Clearing the status
        // afterwards must add nothing, which leaves exactly one spoken line.
        Tick();
        Sessions(First + "\tEasy Access\t", Second + "\tSales Order\tOther");
        Tick();
        Assert.Equal(new[] { "Document 42 saved" }, Spoken);
    }

    [Fact]
    public void SayStatusBarSpeaksTheActiveSessionsStatusBar()
    {
        // The program's entry point is run in-process. With First's status still empty, the spoken
        // text is the empty-status message.
        RunProgram(new[] { "SayStatusBar" });
        Sessions(First + "\tEasy Access\tNo changes made");
        RunProgram(new[] { "SayStatusBar" });
        Assert.Equal(new[] { "The status bar is empty.", "No changes made" }, Spoken);

        Sessions(First + "\tEasy Access\tAsked by a second copy");
        Tick();
        // A separate mono process runs the same assembly with SayStatusBar while this form is
        // still open, and the test expects the status line to be spoken twice in total.
        using (Process second = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(ZtSapForm).Assembly.Location + "\" SayStatusBar") { UseShellExecute = false }))
            second.WaitForExit();
        // The test polls for up to 50 × 100 ms, pumping this thread's Windows Forms messages
        // between checks, until four lines have been spoken.
        for (int i = 0; i < 50 && Spoken.Length < 4; i++)
        {
            Application.DoEvents();
            Thread.Sleep(100);
        }
        Assert.Equal(new[] { "The status bar is empty.", "No changes made", "Asked by a second copy", "Asked by a second copy" }, Spoken);
    }

    static void RunProgram(string[] args)
    {
        // Main is invoked with the string array as its single argument.
        typeof(ZtSapForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }

    [Fact]
    public void ConnectButtonReconnectsAfterSapGuiStopped()
    {
        // Renaming the folder makes SAP GUI look gone at the next poll, which should re-enable the
        // button with the not-connected text.
        Directory.Move(_sapGui, _sapGui + ".stopped");
        Tick();
        Assert.True(Connect.Enabled);
        Assert.Equal("Not connected: connect to SAP GUI", Connect.Text);
        // A click while the folder is still missing leaves the form disconnected.
        Connect.PerformClick();
        Assert.True(Connect.Enabled);

        Directory.Move(_sapGui + ".stopped", _sapGui);
        Connect.PerformClick();
        Assert.False(Connect.Enabled);
        Sessions(First + "\tEasy Access\tBack again");
        Tick();
        Assert.Equal(new[] { "Back again" }, Spoken);
    }

    [Fact]
    public void FormClosesWhenTheMagnifierGoesAway()
    {
        // One poll after the magnifier folder disappears is enough for the form to dispose itself.
        Directory.Delete(_zoomText, true);
        Tick();
        Assert.True(_form.IsDisposed);
    }
}
