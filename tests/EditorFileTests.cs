/*
 * Checks the frame and the File menu: menus and shortcuts, the status bar and spoken messages,
 * startup options read from an ini file, and file commands from saving and reopening through
 * mailing, printing and closing. Most tests drive an EditorHarness; the startup tests build their
 * own frame with WithFrame over a fresh data folder. Dialog answers are built as Action<Form>
 * steps by Type, Pick and Press. These search the dialog's nested controls with All and are handed
 * in order to DialogDriver.Run through Run. Some tests reach private frame state by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EdSharp;
using EdSharp.Shell;
using Xunit;

public class EditorFileTests
{
    // The window state the frame asked for when shown: Xvfb runs no window manager to act on it, and
    // WindowState reads back what the X server holds.
    static object shownState;

    // Starts a frame as App.Main does over a data folder holding EdSharp.ini (sIni) and sFile (sText).
    static void WithFrame(string sIni, string sFile, string sText, Action<MdiFrame> check)
    {
        // A GUID-named folder keeps each run's data apart from every other run.
        var dir = Path.Combine(Path.GetTempPath(), "edsharp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "EdSharp.ini"), sIni);
        File.WriteAllText(Path.Combine(dir, sFile), sText);
        // The data folder is set before the frame is constructed, in the same order as App.Main.
        App.DataDir = dir;
        using (var frame = App.Frame = new MdiFrame())
        {
            // Form's private window_state field is read when Shown fires.
            frame.Shown += (o, e) => shownState = typeof(Form).GetField("window_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frame);
            frame.Show();
            // Pumps pending messages so that Shown is raised before check runs.
            Application.DoEvents();
            check(frame);
        }
        // Runs only after the using block has disposed the frame.
        Directory.Delete(dir, true);
    }

    [Fact]
    public void FrameHasEightMenusWithKeysAndTheWindowMenuListsWindows()
    {
        using (var ed = new EditorHarness())
        {
            var menus = ed.Frame.MainMenuStrip.Items.Cast<ToolStripMenuItem>().ToArray();
            // Ampersands that mark access keys are stripped before the top-level captions are
            // compared.
            Assert.Equal("File Edit Delete Navigate Query Misc Window Help", string.Join(" ", menus.Select(m => m.Text.Replace("&", ""))));
            // There are 210 commands, and each shows a non-empty shortcut text.
            Assert.Equal(210, ed.Frame.MenuItems.Count());
            Assert.All(ed.Frame.MenuItems, item => Assert.True(item.ShowShortcutKeys && item.ShortcutKeyDisplayString.Length > 0));
            ed.NewDocument("a").Text = "First";
            ed.NewDocument("b");
            // Menu 6 is Window. It is dropped down and events are pumped before its items are
            // read. Each document's entry ends with its title, "First" for the retitled one and
            // "Untitled" for the other.
            menus[6].ShowDropDown();
            Application.DoEvents();
            var titles = menus[6].DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
            Assert.Contains(titles, t => t.EndsWith("First"));
            Assert.Contains(titles, t => t.EndsWith("Untitled"));
            menus[6].HideDropDown();
        }
    }

    [Fact]
    public void StatusBarShowsEachMessageAndSilentCommandsAreNotSaid()
    {
        using (var ed = new EditorHarness())
        {
            ed.Frame.AddMessage("one");
            // AddMessage sets the status bar and also adds its text to SpokenMessages.
            Assert.Equal("one", ed.Frame.StatusText);
            Assert.Equal("No document", ed.Run("Save"));
            ed.NewDocument("x");
            Assert.Equal("No file", ed.Run("Properties"));
            Assert.Equal("No file", ed.Run("Rename"));
            // Skip(1) passes the startup message. Of the two "No file" results only one is spoken,
            // because Rename is silent.
            Assert.Equal(new[] { "one", "No document", "No file" }, ed.Frame.SpokenMessages.Skip(1));
        }
    }

    [Theory]
    [InlineData(" yes ", true)]
    [InlineData("y", true)]
    [InlineData("true", false)]
    public void MaximizeWindowOptionAndSectionBreakAndTitleAtStart(string sMax, bool bMax)
    {
        // The ini's SectionBreak holds a backslash-n and a backslash-t, which the frame turns into
        // a newline and a tab. A MaximizeWindow of " yes " or "y" maximizes the frame; "true" does
        // not.
        WithFrame("[Options]\r\nMaximizeWindow=" + sMax + "\r\nSectionBreak=\\n--\\t\r\n", "x.txt", "", frame =>
        {
            Assert.Equal(bMax ? FormWindowState.Maximized : FormWindowState.Normal, shownState);
            // When not maximized, the frame is 600 by 600.
            if (!bMax) Assert.Equal(new System.Drawing.Size(600, 600), frame.Size);
            Assert.Equal("\n--\t", frame.SectionBreak);
            // The first spoken message at startup is the program name.
            Assert.Equal("EdSharp", frame.SpokenMessages[0]);
        });
    }

    [Fact]
    public void CompilerDirectoryBecomesCurrentFolder()
    {
        // The current directory belongs to the whole process, so it is saved here and restored in
        // finally for later tests.
        var sOld = Directory.GetCurrentDirectory();
        var sFolder = Path.Combine(Path.GetTempPath(), "edsharp-work-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(sFolder);
        try
        {
            // Compiler=Mono points the frame at Mono.ini in the data folder. That file's Directory
            // becomes the current folder and is announced first.
            WithFrame("[Data]\r\nCompiler=Mono\r\n", "Mono.ini", "[Data]\r\nDirectory=" + sFolder + "\r\n", frame =>
            {
                Assert.Equal(sFolder, Directory.GetCurrentDirectory());
                Assert.Equal("Folder " + Path.GetFileName(sFolder), frame.SpokenMessages[0]);
            });
        }
        finally
        {
            // Restored even when an assertion fails.
            Directory.SetCurrentDirectory(sOld);
        }
    }

    [Fact]
    public void EachShortcutKeyRunsItsItemFromTheDocument()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("text");
            ToolStripMenuItem clicked = null;
            // Each item's Click records its sender, to show which item a key reached.
            foreach (var item in ed.Frame.MenuItems) item.Click += (o, e) => clicked = (ToolStripMenuItem)o;
            // A command "still running" makes menuItem_Click return at once, so only the clicks are seen.
            typeof(MdiFrame).GetField("bCommandComplete", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ed.Frame, false);
            // ProcessCmdKey is protected, so it is invoked by reflection on the document box.
            var process = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var item in ed.Frame.MenuItems)
            {
                var keys = MdiFrame.ParseKeys(item.ShortcutKeyDisplayString);
                // 0x100 is WM_KEYDOWN. Its wParam carries only the key code, while the full keys,
                // modifiers included, go in the second argument.
                var args = new object[] { Message.Create(ed.Box.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero), keys };
                clicked = null;
                // The key must be handled, and it must click exactly its own item; item.Text names
                // the item if it fails.
                Assert.True((bool)process.Invoke(ed.Box, args), item.Text);
                Assert.Same(item, clicked);
            }
            // No command ran and no key was typed, so the text is unchanged.
            Assert.Equal("text", ed.Box.Text);
        }
    }

    static Control[] All(Control c)
    {
        // Returns every nested control below c, but not c itself, depth first.
        return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))).ToArray();
    }

    // Dialog steps: type into the input box and press OK; pick the item shown as sItem; press a button.
    static Action<Form> Type(string s)
    {
        // Fills the first text box found, then presses OK.
        return f => { All(f).OfType<TextBox>().First().Text = s; Press("OK")(f); };
    }

    static Action<Form> Pick(string sItem)
    {
        // FindStringExact gives -1 when sItem is absent, which leaves nothing selected when OK is
        // pressed.
        return f => { var lst = All(f).OfType<ListBox>().First(); lst.SelectedIndex = lst.FindStringExact(sItem); Press("OK")(f); };
    }

    static Action<Form> Press(string sButton)
    {
        // Matches the button text with access-key ampersands removed; First throws if no button
        // matches.
        return f => All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == sButton).PerformClick();
    }

    // Runs a command whose dialogs the steps answer; returns the status bar text.
    static string Run(EditorHarness ed, string sCaption, params Action<Form>[] steps)
    {
        // Steps are handed over in the order the command's dialogs appear.
        return DialogDriver.Run(() => ed.Run(sCaption), steps);
    }

    [Fact]
    public void TypedDocumentSavedClosedAndReopenedFromRecentFiles()
    {
        using (var ed = new EditorHarness())
        {
            var sFile = Path.Combine(ed.Dir, "note.txt");
            Assert.Equal("New document", ed.Run("New"));
            // The text goes into the new document through SelectedText.
            ed.Box.SelectedText = "line one\nline two";
            // Saving an untitled document asks for a path, and the lines are written with CRLF.
            Assert.Equal("Saved note.txt", Run(ed, "Save", Type(sFile)));
            Assert.Equal("line one\r\nline two", File.ReadAllText(sFile));
            ed.Box.SelectedText = "!";
            // After the "!" edit, Close asks to save, and No drops the change.
            Assert.Equal("Closed note.txt", Run(ed, "Close Window", Press("No")));
            Assert.Null(ed.Frame.ActiveDoc);
            // Picking from Recent Files reopens the saved text, with CRLF read back as "\n" and
            // without the "!".
            Assert.Equal("note.txt", Run(ed, "Recent Files", Pick(sFile)));
            Assert.Equal("line one\nline two", ed.Box.Text);
            // Opening a file that is already open adds no second window.
            Assert.Equal("note.txt", Run(ed, "Open", Type(sFile)));
            Assert.Single(ed.Frame.MdiChildren);
            // A missing path is reported with the path as typed.
            Assert.Equal("Not found: " + sFile + "x", Run(ed, "Open", Type(sFile + "x")));
            File.Delete(sFile);
            // Once the file is deleted, Recent Files reports that it has nothing to list.
            Assert.Equal("No files", ed.Run("Recent Files"));
        }
    }

    [Fact]
    public void NewFromClipboardOpenOtherFormatAndOpenAgain()
    {
        using (var ed = new EditorHarness())
        {
            Clipboard.SetText("clip");
            // The new document takes the clipboard text and the Untitled title.
            Assert.Equal("New from clipboard Untitled", ed.Run("New from Clipboard"));
            Assert.Equal("clip", ed.Box.Text);
            var sPage = Path.Combine(ed.Dir, "page.htm");
            File.WriteAllText(sPage, "<html><style>p {}</style><h1>Title</h1><p>A &amp; B</p></html>");
            // The HTML is turned into text: the style block is dropped, the heading and paragraph
            // become lines, and "&amp;" becomes "&".
            Assert.Equal("Untitled from page.htm", Run(ed, "Open Other Format", Type(sPage)));
            Assert.Equal("Title\nA & B", ed.Box.Text);
            // A document made from another format has no file, so there is nothing to reload.
            Assert.Equal("No file", ed.Run("Open Again"));
            var sFile = Path.Combine(ed.Dir, "a.txt");
            File.WriteAllText(sFile, "disk");
            Run(ed, "Open", Type(sFile));
            ed.Box.Text = "changed";
            // With unsaved changes, Open Again asks first. No cancels; Yes reloads from disk and
            // clears Modified.
            Assert.Equal("Cancelled", Run(ed, "Open Again", Press("No")));
            Assert.Equal("Reloaded a.txt", Run(ed, "Open Again", Press("Yes")));
            Assert.Equal("disk", ed.Box.Text);
            Assert.False(ed.Frame.ActiveDoc.Modified);
        }
    }

    [Fact]
    public void FavoritesAreSetListedAndCleared()
    {
        using (var ed = new EditorHarness())
        {
            var sFile = Path.Combine(ed.Dir, "fav.txt");
            File.WriteAllText(sFile, "f");
            Run(ed, "Open", Type(sFile));
            // A favorite is kept by path, so after the window closes, picking the path reopens the
            // file.
            Assert.Equal("Favorite fav.txt", ed.Run("Set Favorite"));
            ed.Run("Close Window");
            Assert.Equal("fav.txt", Run(ed, "List Favorites", Pick(sFile)));
            // Clear Favorite acts on the active document's file. A second clear finds it gone.
            Assert.Equal("Cleared favorite fav.txt", ed.Run("Clear Favorite"));
            Assert.Equal("Not a favorite: fav.txt", ed.Run("Clear Favorite"));
            // The favorites are stored in the list that App.ReadList reads.
            Assert.Empty(App.ReadList("Favorite"));
        }
    }

    [Fact]
    public void FileFindOpensAPickedFileHoldingTheText()
    {
        using (var ed = new EditorHarness())
        {
            File.WriteAllText(Path.Combine(ed.Dir, "one.txt"), "no");
            File.WriteAllText(Path.Combine(ed.Dir, "two.txt"), "a Needle here");
            File.WriteAllText(Path.Combine(ed.Dir, "three.log"), "needle");
            var sPattern = Path.Combine(ed.Dir, "*.txt");
            // There are three steps: the file pattern, the text, then a pick among the matches.
            // The match ignores case, and three.log falls outside the pattern.
            Assert.Equal("two.txt", Run(ed, "File Find", Type(sPattern), Type("needle"), Pick("two.txt")));
            Assert.Equal("Not found: hay", Run(ed, "File Find", Type(sPattern), Type("hay")));
            // Cancel on the first prompt stops the command.
            Assert.Equal("Cancelled", Run(ed, "File Find", Press("Cancel")));
        }
    }

    [Fact]
    public void SaveAsCopyExportRenameAndProperties()
    {
        using (var ed = new EditorHarness())
        {
            string a = Path.Combine(ed.Dir, "a.txt"), b = Path.Combine(ed.Dir, "b.txt"), c = Path.Combine(ed.Dir, "c.txt");
            ed.NewDocument("one\ntwo");
            // Save As retitles the document, while Save Copy writes b.txt and keeps the title
            // a.txt.
            Assert.Equal("Saved a.txt", Run(ed, "Save As", Type(a)));
            Assert.Equal("Saved copy b.txt", Run(ed, "Save Copy", Type(b)));
            Assert.Equal("a.txt", ed.Frame.ActiveDoc.Text);
            Assert.Equal("one\r\ntwo", File.ReadAllText(b));
            // Export asks for a format, then a path. HTML wraps the text in a pre block, and the
            // RTF file starts with the RTF header.
            Assert.Equal("Exported a.htm", Run(ed, "Export Format", Pick("HTML"), Type(Path.Combine(ed.Dir, "a.htm"))));
            Assert.Contains("<pre>one\r\ntwo</pre>", File.ReadAllText(Path.Combine(ed.Dir, "a.htm")));
            Assert.Equal("Exported a.rtf", Run(ed, "Export Format", Pick("Rich Text"), Type(Path.Combine(ed.Dir, "a.rtf"))));
            Assert.StartsWith("{\\rtf", File.ReadAllText(Path.Combine(ed.Dir, "a.rtf")));
            // A bare name is placed beside the current file, here in ed.Dir, and the old file is
            // gone.
            Assert.Equal("Renamed c.txt", Run(ed, "Rename", Type("c.txt")));
            Assert.False(File.Exists(a));
            Assert.Equal(c, ed.Frame.ActiveDoc.FilePath);
            // A failing command's exception is said, though Rename is silent.
            var sError = Run(ed, "Rename", Type(b));
            Assert.Equal(sError, ed.Frame.SpokenMessages.Last());
            Assert.True(File.Exists(c));
            // The 8 bytes are "one\r\ntwo": 3 + 2 + 3.
            Assert.StartsWith("8 bytes, created ", ed.Run("Properties"));
        }
    }

    [Fact]
    public void MailPrintAndRunGoToTheirStandIns()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("body\ntext");
            // The typed address is trimmed. MailClient records each message, showing newlines in
            // the body as backslash-n.
            Assert.Equal("Mailed Untitled to jan@example.org", Run(ed, "Mail Body", Type(" jan@example.org ")));
            Assert.EndsWith("mail to jan@example.org subject Untitled body body\\ntext", MailClient.Messages.Last());
            // Attaching a document needs a saved file.
            Assert.Equal("No file", ed.Run("Mail Attachment"));
            // Print sends 9 characters, the length of "body\ntext".
            Assert.Equal("Printed Untitled", ed.Run("Print"));
            Assert.Equal("print Untitled 9 characters", Printer.Jobs.Last());
            var sFile = Path.Combine(ed.Dir, "m.txt");
            Run(ed, "Save", Type(sFile));
            Run(ed, "Mail Attachment", Type("ann@example.org"));
            // After saving, the attachment is the file path and the body is left empty.
            Assert.Equal("mail to ann@example.org subject m.txt attachment " + sFile + " body ", MailClient.Messages.Last());
            Assert.Equal("Run m.txt", ed.Run("Run"));
            // Run asks the desktop shell to open the saved file.
            Assert.Equal("shell open " + sFile, DesktopShell.Requests.Last());
        }
    }

    [Fact]
    public void CurrentWindowsAndClosingOfferToSave()
    {
        using (var ed = new EditorHarness())
        {
            var first = ed.NewDocument("1");
            first.Text = "First";
            var second = ed.NewDocument("2");
            // Three documents are open, and only the third is modified. Current Windows picks one
            // by title and activates it.
            ed.NewDocument("3").Modified = true;
            Assert.Equal("First", Run(ed, "Current Windows", Pick("First")));
            Assert.Same(first, ed.Frame.ActiveDoc);
            first.Modified = true;
            // Closing a modified window asks to save. Cancel keeps all three windows. Yes on an
            // untitled document then asks for a path and saves before closing.
            Assert.Equal("Cancelled", Run(ed, "Close Window", Press("Cancel")));
            Assert.Equal(3, ed.Frame.MdiChildren.Length);
            var sFile = Path.Combine(ed.Dir, "first.txt");
            Assert.Equal("Closed First", Run(ed, "Close Window", Press("Yes"), Type(sFile)));
            Assert.Equal("1", File.ReadAllText(sFile));
            second.Activate();
            // Closing the others asks about the modified third document. Cancel closes nothing,
            // and No closes it unsaved, leaving only second.
            Assert.Equal("Cancelled", Run(ed, "Close All but Current Window", Press("Cancel")));
            Assert.Same(second, ed.Frame.ActiveDoc);
            Assert.Equal("Closed 1 other windows", Run(ed, "Close All but Current Window", Press("No")));
            Assert.Equal(new Form[] { second }, ed.Frame.MdiChildren);
            second.Modified = true;
            // Exit with a modified document can be cancelled, and the frame stays shown.
            Assert.Equal("Cancelled", Run(ed, "Exit EdSharp", Press("Cancel")));
            Assert.True(ed.Frame.Visible);
            // A close of the frame by the user (close button, window manager) offers to save as Exit does.
            Assert.Equal("Cancelled", DialogDriver.Run(() => { ed.Frame.Close(); return ed.Frame.StatusText; }, Press("Cancel")));
            Assert.True(ed.Frame.Visible);
            // The menu item is clicked directly. No exits without saving, and the frame says
            // "Exit" and is disposed.
            DialogDriver.Run(() => { ed.Item("Exit EdSharp").PerformClick(); return 0; }, Press("No"));
            Assert.Equal("Exit", ed.Frame.SpokenMessages.Last());
            Assert.True(ed.Frame.IsDisposed);
        }
    }
}
