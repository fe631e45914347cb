/*
 * Registers the Help menu's commands and the Key Describer hook that intercepts command clicks.
 * Each Help command is a lambda stored in the shared commands table under its menu item, reports
 * its result through Say, and can end early by throwing the exception that Stop builds. While
 * KeyDescriber is on, DescribeCommand turns a click into a spoken description and records it in
 * KeyRepeat, KeyString, KeyIndex and LastDescription. The Key Describer command resets those same
 * fields whenever it toggles.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Brinotia;
using EdSharp.Shell;

// The version About says (and Changes.txt lists).
[assembly: AssemblyVersion("1.0.0.0")]

namespace EdSharp
{
public partial class MdiFrame : Form
{
    /// <summary>
    /// Fills commands with one action per Help item; a Stop thrown inside an action ends it with
    /// that message instead of a result.
    /// </summary>
    partial void RegisterHelpCommands()
    {
        commands[this.menuHelpAbout] = () =>
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The version is the AssemblyVersion attribute above, and the date is the short-date
            // form of the assembly file's last write time.
            var s = "EdSharp version " + assembly.GetName().Version + ", " + File.GetLastWriteTime(assembly.Location).ToShortDateString();
            Lbc.DialogShow(Title, s);
            Say(s);
        };
        commands[this.menuHelpDocumentation] = () =>
        {
            DesktopShell.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EdSharp.htm"));
            Say("Documentation");
        };
        commands[this.menuHelpHistoryOfChanges] = () =>
        {
            OpenFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Changes.txt"));
            Say("History of Changes");
        };
        commands[this.menuHelpKeyDescriber] = () =>
        {
            KeyDescriber = !KeyDescriber;
            // Clearing the describer's memory keeps the first description after a toggle from
            // counting as a repeat of one made before it.
            LastDescription = KeyString = "";
            KeyRepeat = 0;
            KeyIndex = -1;
            Say("Key Describer " + (KeyDescriber ? "on" : "off"));
        };
        commands[this.menuHelpHotKeySummary] = () =>
        {
            // Each line holds the owning menu's text with its & markers removed, the caption and
            // the shortcut, for example "File, Save: Ctrl+S".
            var lines = MenuItems.Select(item => item.OwnerItem.Text.Replace("&", "") + ", " + Caption(item) + ": " + item.ShortcutKeyDisplayString).ToList();
            NewDocument(string.Join("\n", lines), "");
            Say(lines.Count + " commands");
        };
        commands[this.menuHelpAlternateMenu] = () =>
        {
            var items = MenuItems.ToList();
            // The labels are built from items in the same order, so the picked index selects the
            // matching menu item.
            var item = items[Pick("Command", items.Select(x => Caption(x) + " (" + x.ShortcutKeyDisplayString + ")").ToList(), true, "")];
            this.bCommandComplete = true;
            item.PerformClick();
        };
        commands[this.menuHelpContextMenu] = () =>
        {
            var doc = ActiveDoc;
            if (doc.FilePath.Length == 0) throw Stop("No file");
            var verbs = new[] { "open", "edit", "print" };
            var verb = verbs[Pick("Action", verbs, false, "")];
            DesktopShell.Open(doc.FilePath, verb);
            Say(verb + " " + doc.Text);
        };
        commands[this.menuHelpSendToMenu] = () =>
        {
            var doc = ActiveDoc;
            if (doc.FilePath.Length == 0) throw Stop("No file");
            var folder = Path.Combine(App.DataDir, Environment.ExpandEnvironmentVariables(App.ReadOption("SendToFolder", "SendTo")));
            // The targets are sorted by full path, and a missing folder gives an empty list, which
            // Pick turns into "No send-to targets".
            var targets = Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder).OrderBy(s => s).ToList() : new System.Collections.Generic.List<string>();
            var target = targets[Pick("Send to", targets.Select(Path.GetFileName).ToList(), false, "No send-to targets")];
            // A folder target gets a copy of the file that overwrites any file of the same name;
            // any other entry is handed to the shell with the verb "sendto <target>".
            if (Directory.Exists(target)) File.Copy(doc.FilePath, Path.Combine(target, Path.GetFileName(doc.FilePath)), true);
            else DesktopShell.Open(doc.FilePath, "sendto " + target);
            Say("Sent to " + Path.GetFileName(target));
        };
        commands[this.menuHelpElevateVersion] = () =>
        {
            if (!Confirm("Download and run the newest version?")) throw Stop("Cancelled");
            var address = new Uri(App.ReadOption("ElevateUrl", ""));
            // The download goes into the temp folder under the last segment of the address's path.
            var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(address.LocalPath));
            using (var client = new WebClient()) client.DownloadFile(address, file);
            DesktopShell.Open(file);
            Say("Running " + Path.GetFileName(file));
        };
    }

    // Key Describer: while it is on, a command (by its key or its item) says its name, key and menu
    // instead of running; its own key still runs it, to turn it off.
    partial void DescribeCommand(ToolStripMenuItem item, ref bool bHandled)
    {
        // currentItem is set before the early return, so Title shows the running command's caption
        // even while the describer is off.
        currentItem = item;
        if (!KeyDescriber || item == this.menuHelpKeyDescriber) return;
        var s = Caption(item) + ", " + item.ShortcutKeyDisplayString + ", " + item.OwnerItem.Text.Replace("&", "") + " menu";
        // Describing the same item several times in a row gives KeyRepeat values of 0, 1, 2, and a
        // different item sets it back to 0.
        KeyRepeat = s == LastDescription ? KeyRepeat + 1 : 0;
        KeyString = item.ShortcutKeyDisplayString;
        KeyIndex = MenuItems.ToList().IndexOf(item);
        LastDescription = s;
        AddMessage(s);
        // Marking the click as handled is what keeps the described command from running.
        bHandled = true;
    }
}
}
