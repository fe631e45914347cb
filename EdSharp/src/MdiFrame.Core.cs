using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    // Each shortcut key maps to its item; ProcessCmdKey runs it before the focused control sees the
    // key (plain Enter and Tab included), since WinForms refuses such keys as ShortcutKeys.
    private readonly Dictionary<Keys, ToolStripMenuItem> keyItems = new Dictionary<Keys, ToolStripMenuItem>();
    // What each item does; each menu's file adds its own in its Register...Commands method.
    private Dictionary<ToolStripMenuItem, Action> commands;
    // The tag of the command that is running ("frame speak", "child silent", ...).
    private string commandTag = "frame speak";
    // Every message said, in order (Extra Speech Log shows them).
    public readonly List<string> SpokenMessages = new List<string>();

    public MenuStrip CreateMainMenu()
    {
        return new MenuStrip();
    }

    public ToolStripMenuItem CreateMenu(string sCaption)
    {
        return new ToolStripMenuItem(sCaption);
    }

    public ToolStripMenuItem CreateMenuItem(string sCaption, string sKey, EventHandler handler, string sTag)
    {
        var item = new ToolStripMenuItem(sCaption);
        item.Tag = sTag;
        item.Click += handler;
        var keyString = sKey.Replace("&", "");
        item.ShortcutKeyDisplayString = keyString;
        item.ShowShortcutKeys = true;
        keyItems[ParseKeys(keyString)] = item;
        return item;
    }

    // "Control+Shift+N" gives Keys.Control | Keys.Shift | Keys.N; "Alt+D7", "Enter", "Alt+Back".
    public static Keys ParseKeys(string sKey)
    {
        Keys keys = Keys.None;
        foreach (var part in sKey.Split('+'))
            keys |= part == "Control" ? Keys.Control : (Keys)Enum.Parse(typeof(Keys), part, true);
        return keys;
    }

    public StatusStrip CreateStatusBar()
    {
        var bar = new StatusStrip();
        bar.Items.Add(new ToolStripStatusLabel());
        return bar;
    }

    public string StatusText
    {
        get { return this.statusBar.Items[0].Text; }
    }

    // Shows a message in the status bar only.
    public void ShowStatus(string sText)
    {
        this.statusBar.Items[0].Text = sText;
    }

    // Says a message (speech) and shows it in the status bar; while option ExtraSpeech is N (Extra
    // Speech Toggle), only shows it.
    public void AddMessage(string sText)
    {
        if (App.ReadOption("ExtraSpeech", "Y") == "Y")
        {
            SpokenMessages.Add(sText);
            Brinotia.Acc.Say(sText);
        }
        ShowStatus(sText);
    }

    // Reports a command's result: said for a "speak" command, only shown for a "silent" one.
    public void Say(string sText)
    {
        if (commandTag.Contains("silent")) ShowStatus(sText);
        else AddMessage(sText);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        ToolStripMenuItem item;
        if (keyItems.TryGetValue(keyData, out item))
        {
            item.PerformClick();
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    public IEnumerable<ToolStripMenuItem> MenuItems
    {
        get { return this.menuMain.Items.Cast<ToolStripMenuItem>().SelectMany(menu => menu.DropDownItems.OfType<ToolStripMenuItem>().Where(item => item.Tag is string)); }
    }

    partial void RegisterFileCommands();
    partial void RegisterEditCommands();
    partial void RegisterDeleteCommands();
    partial void RegisterNavigateCommands();
    partial void RegisterQueryCommands();
    partial void RegisterMiscCommands();
    partial void RegisterWindowCommands();
    partial void RegisterHelpCommands();
    // The Key Describer hook: sets bHandled when the item was described instead of run.
    partial void DescribeCommand(ToolStripMenuItem item, ref bool bHandled);

    private void menuItem_Click(object sender, EventArgs e)
    {
        var item = (ToolStripMenuItem)sender;
        if (commands == null)
        {
            commands = new Dictionary<ToolStripMenuItem, Action>();
            RegisterFileCommands();
            RegisterEditCommands();
            RegisterDeleteCommands();
            RegisterNavigateCommands();
            RegisterQueryCommands();
            RegisterMiscCommands();
            RegisterWindowCommands();
            RegisterHelpCommands();
        }
        bool bHandled = false;
        DescribeCommand(item, ref bHandled);
        if (bHandled || !this.bCommandComplete) return;
        commandTag = (string)item.Tag;
        if (commandTag.StartsWith("child") && ActiveDoc == null)
        {
            AddMessage("No document");
            return;
        }
        Action command;
        if (!commands.TryGetValue(item, out command))
        {
            Say("Not available: " + item.Text.Replace("&", ""));
            return;
        }
        this.bCommandComplete = false;
        try
        {
            command();
        }
        catch (Exception ex)
        {
            AddMessage(ex.Message);
        }
        finally
        {
            this.bCommandComplete = true;
        }
    }

    //
    // Document windows
    //

    public DocumentWindow ActiveDoc
    {
        get { return this.ActiveMdiChild as DocumentWindow; }
    }

    public RichTextBox ActiveBox
    {
        get { return ActiveDoc == null ? null : ActiveDoc.Box; }
    }

    public DocumentWindow NewDocument(string sText, string sPath)
    {
        var doc = new DocumentWindow(sText, sPath);
        // The default font and color (Set Default Font and Color) apply to every new window.
        var font = App.ReadOption("DefaultFont", "").Split(',');
        float size;
        if (font.Length == 2 && float.TryParse(font[1], out size)) doc.Box.Font = new System.Drawing.Font(font[0], size);
        var color = App.ReadOption("DefaultColor", "");
        if (color.Length > 0) doc.Box.ForeColor = System.Drawing.Color.FromName(color);
        doc.MdiParent = this;
        doc.Show();
        doc.Activate();
        doc.Box.Focus();
        return doc;
    }

    // The window that holds sPath, or null.
    public DocumentWindow FindDocument(string sPath)
    {
        return this.MdiChildren.OfType<DocumentWindow>().FirstOrDefault(doc => doc.FilePath.Length > 0 && Util.Equiv(doc.FilePath, sPath));
    }

    // Opens sPath in a new window, or activates the window that already holds it.
    public DocumentWindow OpenFile(string sPath)
    {
        sPath = Path.GetFullPath(sPath);
        var doc = FindDocument(sPath);
        if (doc == null)
        {
            // The encoding is found from the byte-order mark, as File.ReadAllText does (UTF-8 without one).
            using (var reader = new StreamReader(sPath, new UTF8Encoding(false), true))
            {
                doc = NewDocument(reader.ReadToEnd(), sPath);
                doc.FileEncoding = reader.CurrentEncoding;
            }
        }
        else doc.Activate();
        App.AddToList("Recent", sPath, 20);
        return doc;
    }

    //
    // Text helpers shared by the commands
    //

    // The selected text, or the whole document when nothing is selected.
    public string SelectionOrDocument()
    {
        var box = ActiveBox;
        return box.SelectionLength > 0 ? box.SelectedText : box.Text;
    }

    // Replaces the selection, or the whole document when nothing is selected, and selects the result.
    public void ReplaceSelectionOrDocument(string sText)
    {
        var box = ActiveBox;
        if (box.SelectionLength == 0) box.SelectAll();
        int start = box.SelectionStart;
        box.SelectedText = sText;
        box.Select(start, sText.Length);
    }

    // The lines the selection touches, or the cursor's line, selected whole (without the final line break).
    public string SelectCurrentLines()
    {
        var box = ActiveBox;
        // Hard lines: GetLineFromCharIndex counts a wrapped line's pieces as lines; and Mono's
        // SelectionLength counts each line break as two characters, SelectedText does not.
        int start = HardLineStart(box.Text, box.SelectionStart);
        int stop = HardLineEnd(box.Text, box.SelectionStart + Math.Max(box.SelectedText.Length - 1, 0));
        box.Select(start, stop - start);
        return box.SelectedText;
    }
}

/// <summary>
/// A document window: an MDI child holding one RichTextBox. It knows its file path (empty for a
/// new one) and whether it was modified; its title is the file's name, or "Untitled".
/// </summary>
public class DocumentWindow : Form
{
    public readonly RichTextBox Box = new RichTextBox();
    public string FilePath;
    // The encoding its file was read in, which Save writes; UTF-8 for a new window.
    public Encoding FileEncoding = new UTF8Encoding(false);

    public DocumentWindow(string sText, string sPath)
    {
        Box.Dock = DockStyle.Fill;
        Box.AcceptsTab = true;
        Box.DetectUrls = false;
        Box.HideSelection = false;
        // Lines end in "\n" in the box (Mono's keeps a "\r\n" it is given); Save writes "\r\n".
        Box.Text = sText.Replace("\r\n", "\n");
        Box.Modified = false;
        Controls.Add(Box);
        SetPath(sPath);
    }

    public bool Modified
    {
        get { return Box.Modified; }
        set { Box.Modified = value; }
    }

    public void SetPath(string sPath)
    {
        FilePath = sPath ?? "";
        Text = FilePath.Length == 0 ? "Untitled" : Path.GetFileName(FilePath);
    }

    // Mono leaves an MDI child's title bar as it was when its text changes: have it painted again (WM_NCPAINT).
    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        if (!IsHandleCreated) return;
        var m = Message.Create(Handle, 0x85, (IntPtr)1, IntPtr.Zero);
        WndProc(ref m);
    }

    public void Save(string sPath)
    {
        File.WriteAllText(sPath, Box.Text.Replace("\n", "\r\n"), FileEncoding);
        SetPath(sPath);
        Modified = false;
    }
}
}
