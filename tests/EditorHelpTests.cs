/*
 * Drives the Help menu commands, each test in a fresh EditorHarness with no documents and an empty
 * data folder of its own. Commands run by caption, and the ones that open dialogs go through
 * EditorMiscTests.Run, which answers them. Results are read from the status text, the active box,
 * or the last request recorded by DesktopShell.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EdSharp.Shell;
using Xunit;

public class EditorHelpTests
{
    [Fact]
    public void AboutSaysNameVersionAndDate()
    {
        using (var ed = new EditorHarness())
        {
            // The About box is a message box, so the answer "OK" closes it; the status text starts
            // with the name and version, and the rest after the comma is not checked.
            Assert.StartsWith("EdSharp version 1.0.0.0, ", EditorMiscTests.Run(ed, "About", "OK"));
        }
    }

    [Fact]
    public void DocumentationAndHistoryOfChangesOpenTheShippedFiles()
    {
        using (var ed = new EditorHarness())
        {
            Assert.Equal("Documentation", ed.Run("Documentation"));
            Assert.EndsWith("EdSharp.htm", DesktopShell.Requests.Last());
            // Each recorded request reads "shell open " followed by a path, so cutting that prefix
            // leaves the file path, which has to exist on disk.
            Assert.True(File.Exists(DesktopShell.Requests.Last().Substring("shell open ".Length)));
            ed.Run("History of Changes");
            Assert.StartsWith("History of Changes", ed.Box.Text);
        }
    }

    [Fact]
    public void KeyDescriberSaysCommandsInsteadOfRunning()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("text");
            Assert.Equal("Key Describer on", ed.Run("Key Describer"));
            // While the describer is on, a command reports its caption, key and menu instead of
            // running, so the Unwrap below leaves WordWrap true.
            Assert.Equal("Word Wrap, Control+W, Misc menu", ed.Run("Word Wrap"));
            ed.Run("Unwrap");
            Assert.True(ed.Box.WordWrap);
            Assert.Equal("Unwrap, Control+Shift+W, Misc menu", ed.Frame.LastDescription);
            Assert.Equal("Control+Shift+W", ed.Frame.KeyString);
            Assert.Equal("Key Describer off", ed.Run("Key Describer"));
            ed.Run("Unwrap");
            Assert.False(ed.Box.WordWrap);
        }
    }

    [Fact]
    public void HotkeySummaryAndAlternateMenuListEveryCommand()
    {
        using (var ed = new EditorHarness())
        {
            Assert.Equal("210 commands", ed.Run("Hotkey Summary"));
            Assert.Contains("\nMisc, Word Wrap: Control+W\n", ed.Box.Text);
            // The pick list item is matched by its exact text, the caption with its key in
            // parentheses; choosing it runs Unwrap on the active box.
            Assert.Equal("Unwrap", EditorMiscTests.Run(ed, "Alternate Menu", "Unwrap (Control+Shift+W)"));
            Assert.False(ed.Box.WordWrap);
            Assert.Equal("Cancelled", EditorMiscTests.Run(ed, "Alternate Menu", (object)null));
        }
    }

    [Fact]
    public void ContextAndSendToMenusActOnTheFile()
    {
        using (var ed = new EditorHarness())
        {
            Assert.Equal("No document", ed.Run("Context Menu"));
            var file = Path.Combine(ed.Dir, "c.txt");
            File.WriteAllText(file, "c");
            ed.Frame.OpenFile(file);
            Assert.Equal("print c.txt", EditorMiscTests.Run(ed, "Context Menu", "print"));
            Assert.Equal("shell print " + file, DesktopShell.Requests.Last());
            Assert.Equal("No send-to targets", ed.Run("SendTo Menu"));
            // Send-to targets are the folders under SendTo in the data folder; picking one copies
            // the open file into it.
            Directory.CreateDirectory(Path.Combine(ed.Dir, "SendTo", "Backup"));
            Assert.Equal("Sent to Backup", EditorMiscTests.Run(ed, "SendTo Menu", "Backup"));
            Assert.True(File.Exists(Path.Combine(ed.Dir, "SendTo", "Backup", "c.txt")));
        }
    }

    [Fact]
    public void ElevateVersionDownloadsAndRunsTheInstaller()
    {
        using (var ed = new EditorHarness())
        using (var server = new UpdateServer(ed.Dir, 8762))
        {
            File.WriteAllText(Path.Combine(ed.Dir, "Setup.exe"), "installer");
            EdSharp.App.WriteOption("ElevateUrl", server.Url + "Setup.exe");
            // "N" at the confirm box stops before any download; "Y" fetches the file named by
            // ElevateUrl into the temp folder and opens it through DesktopShell.
            Assert.Equal("Cancelled", EditorMiscTests.Run(ed, "Elevate Version", "N"));
            Assert.Equal("Running Setup.exe", EditorMiscTests.Run(ed, "Elevate Version", "Y"));
            Assert.Equal("shell open " + Path.Combine(Path.GetTempPath(), "Setup.exe"), DesktopShell.Requests.Last());
            Assert.Equal("installer", File.ReadAllText(Path.Combine(Path.GetTempPath(), "Setup.exe")));
        }
    }
}
