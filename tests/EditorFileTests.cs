using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EdSharp;
using EdSharp.Shell;
using Tests;
using Xunit;

public class EditorFileTests
{
    // Starts a frame as App.Main does over a data folder holding EdSharp.ini (sIni) and sFile (sText).
    // The window state the frame asked for when shown: Xvfb runs no window manager to act on it, and
    // WindowState reads back what the X server holds.
    static object shownState;

    static void WithFrame(string sIni, string sFile, string sText, Action<MdiFrame> check)
    {
        var dir = Path.Combine(Path.GetTempPath(), "edsharp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "EdSharp.ini"), sIni);
        File.WriteAllText(Path.Combine(dir, sFile), sText);
        App.DataDir = dir;
        using (var frame = App.Frame = new MdiFrame())
        {
            frame.Shown += (o, e) => shownState = typeof(Form).GetField("window_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frame);
            frame.Show();
            Application.DoEvents();
            check(frame);
        }
        Directory.Delete(dir, true);
    }

    static T Field<T>(object o, string sName)
    {
        return (T)typeof(MdiFrame).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    [Fact]
    public void FrameHasEightMenusWithKeysAndTheWindowMenuListsWindows()
    {
        using (var ed = new EditorHarness())
        {
            var menus = Field<MenuStrip>(ed.Frame, "menuMain").Items.Cast<ToolStripMenuItem>().ToArray();
            Assert.Equal("File Edit Delete Navigate Query Misc Window Help", string.Join(" ", menus.Select(m => m.Text.Replace("&", ""))));
            Assert.Equal(210, ed.Frame.MenuItems.Count());
            Assert.All(ed.Frame.MenuItems, item => Assert.True(item.ShowShortcutKeys && item.ShortcutKeyDisplayString.Length > 0));
            ed.NewDocument("a").Text = "First";
            ed.NewDocument("b");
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
            Assert.Equal("one", ed.Frame.StatusText);
            ed.Frame.AddMessage("two");
            Assert.Equal("two", ed.Frame.StatusText);
            Assert.Equal("No document", ed.Run("Save"));
            ed.NewDocument("x");
            Assert.Equal("No file", ed.Run("Properties"));
            Assert.Equal("No file", ed.Run("Rename"));
            Assert.Equal(new[] { "one", "two", "No document", "No file" }, ed.Frame.SpokenMessages.Skip(1));
        }
    }

    [Theory]
    [InlineData(" yes ", true)]
    [InlineData("y", true)]
    [InlineData("true", false)]
    public void MaximizeWindowOptionAndSectionBreakAndTitleAtStart(string sMax, bool bMax)
    {
        WithFrame("[Options]\r\nMaximizeWindow=" + sMax + "\r\nSectionBreak=\\n--\\t\r\n", "x.txt", "", frame =>
        {
            Assert.Equal(bMax ? FormWindowState.Maximized : FormWindowState.Normal, shownState);
            if (!bMax) Assert.Equal(new System.Drawing.Size(600, 600), frame.Size);
            Assert.Equal("\n--\t", frame.SectionBreak);
            Assert.Equal("EdSharp", frame.SpokenMessages[0]);
        });
    }

    [Fact]
    public void CompilerDirectoryBecomesCurrentFolder()
    {
        var sOld = Directory.GetCurrentDirectory();
        var sFolder = Path.Combine(Path.GetTempPath(), "edsharp-work-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(sFolder);
        try
        {
            WithFrame("[Data]\r\nCompiler=Mono\r\n", "Mono.ini", "[Data]\r\nDirectory=" + sFolder + "\r\n", frame =>
            {
                Assert.Equal(sFolder, Directory.GetCurrentDirectory());
                Assert.Equal("Folder " + Path.GetFileName(sFolder), frame.SpokenMessages[0]);
            });
        }
        finally
        {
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
            foreach (var item in ed.Frame.MenuItems) item.Click += (o, e) => clicked = (ToolStripMenuItem)o;
            // A command "still running" makes menuItem_Click return at once, so only the clicks are seen.
            typeof(MdiFrame).GetField("bCommandComplete", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ed.Frame, false);
            var process = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var item in ed.Frame.MenuItems)
            {
                var keys = MdiFrame.ParseKeys(item.ShortcutKeyDisplayString);
                var args = new object[] { Message.Create(ed.Box.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero), keys };
                clicked = null;
                Assert.True((bool)process.Invoke(ed.Box, args), item.Text);
                Assert.Same(item, clicked);
            }
            Assert.Equal("text", ed.Box.Text);
        }
    }

    static Control[] All(Control c)
    {
        return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))).ToArray();
    }

    // Dialog steps: type into the input box and press OK; pick the item shown as sItem; press a button.
    static Action<Form> Type(string s)
    {
        return f => { All(f).OfType<TextBox>().First().Text = s; Press("OK")(f); };
    }

    static Action<Form> Pick(string sItem)
    {
        return f => { var lst = All(f).OfType<ListBox>().First(); lst.SelectedIndex = lst.FindStringExact(sItem); Press("OK")(f); };
    }

    static Action<Form> Press(string sButton)
    {
        return f => All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == sButton).PerformClick();
    }

    // Runs a command whose dialogs the steps answer; returns the status bar text.
    static string Run(EditorHarness ed, string sCaption, params Action<Form>[] steps)
    {
        return DialogDriver.Run(() => ed.Run(sCaption), steps);
    }

    [Fact]
    public void TypedDocumentSavedClosedAndReopenedFromRecentFiles()
    {
        using (var ed = new EditorHarness())
        {
            var sFile = Path.Combine(ed.Dir, "note.txt");
            Assert.Equal("New document", ed.Run("New"));
            ed.Box.SelectedText = "line one\nline two";
            Assert.Equal("Saved note.txt", Run(ed, "Save", Type(sFile)));
            Assert.Equal("line one\r\nline two", File.ReadAllText(sFile));
            ed.Box.SelectedText = "!";
            Assert.Equal("Closed note.txt", Run(ed, "Close Window", Press("No")));
            Assert.Null(ed.Frame.ActiveDoc);
            Assert.Equal("note.txt", Run(ed, "Recent Files", Pick(sFile)));
            Assert.Equal("line one\nline two", ed.Box.Text);
            Assert.Equal("note.txt", Run(ed, "Open", Type(sFile)));
            Assert.Single(ed.Frame.MdiChildren);
            Assert.Equal("Cancelled", Run(ed, "Open", Press("Cancel")));
            Assert.Equal("Not found: " + sFile + "x", Run(ed, "Open", Type(sFile + "x")));
            File.Delete(sFile);
            Assert.Equal("No files", ed.Run("Recent Files"));
        }
    }
}
