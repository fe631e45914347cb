/*
 * Implements the File menu's commands for creating, opening, reloading, saving, exporting,
 * renaming, mailing, printing, running, listing and closing documents. The helpers PromptPath,
 * ExistingPath, PickFile and FiledDoc give null when the user cancels or a needed file is missing,
 * after reporting why through Say, so each command just stops on null. Recent files and favorites
 * are lists stored through App's list methods. Closing goes through CloseDocument, which Close,
 * Close All But Current, Exit and the frame's OnFormClosing all share, so one cancelled save
 * prompt stops a multi-window close.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Brinotia;
using EdSharp.Shell;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    partial void RegisterFileCommands()
    {
        commands[this.menuFileNew] = () => { NewDocument("", ""); Say("New document"); };
        commands[this.menuFileNewFromClipboard] = () =>
        {
            var sText = Clipboard.GetText();
            // NewDocument returns the new window, and its title is spoken.
            if (sText.Length == 0) Say("Clipboard empty");
            else Say("New from clipboard " + NewDocument(sText, "").Text);
        };
        commands[this.menuFileOpen] = () => OpenPath(PromptPath("Open", ""));
        commands[this.menuFileOpenOtherFormat] = () =>
        {
            var sPath = ExistingPath(PromptPath("Open Other Format", ""));
            // ExistingPath gives null on a cancel or a missing file, having already said which.
            if (sPath != null) Say(NewDocument(PlainText(sPath), "").Text + " from " + Path.GetFileName(sPath));
        };
        commands[this.menuFileOpenAgain] = () =>
        {
            var doc = FiledDoc();
            if (doc == null) return;
            // The default answer is "Y"; anything else cancels.
            if (Lbc.DialogConfirm("Open Again", "Reload " + doc.Text + " from disk?", "Y") != "Y") Say("Cancelled");
            else
            {
                // Reloading discards the box's unsaved edits and normalizes line breaks to "\n".
                // Modified is then cleared to match the file.
                doc.Box.Text = File.ReadAllText(doc.FilePath).Replace("\r\n", "\n");
                doc.Modified = false;
                Say("Reloaded " + doc.Text);
            }
        };
        commands[this.menuFileRecent] = () => OpenPath(PickFile("Recent Files", "Recent"));
        commands[this.menuFileSetFavorite] = () =>
        {
            var doc = FiledDoc();
            if (doc == null) return;
            // Any entry equivalent to this file is removed and the path is appended, so it appears
            // once, at the end.
            App.WriteList("Favorite", App.ReadList("Favorite").Where(s => !Util.Equiv(s, doc.FilePath)).Concat(new[] { doc.FilePath }));
            Say("Favorite " + doc.Text);
        };
        commands[this.menuFileClearFavorite] = () =>
        {
            var doc = FiledDoc();
            if (doc == null) return;
            var list = App.ReadList("Favorite");
            App.WriteList("Favorite", list.Where(s => !Util.Equiv(s, doc.FilePath)));
            // The report is based on the list as read before it was rewritten.
            Say((list.Any(s => Util.Equiv(s, doc.FilePath)) ? "Cleared favorite " : "Not a favorite: ") + doc.Text);
        };
        commands[this.menuFileListFavorites] = () => OpenPath(PickFile("Favorites", "Favorite"));
        commands[this.menuFileFind] = FindFile;
        // SaveDocument prompts when FilePath is empty, so Save on a new document acts as Save As.
        commands[this.menuFileSave] = () => SaveDocument(ActiveDoc, ActiveDoc.FilePath);
        commands[this.menuFileSaveAs] = () => SaveDocument(ActiveDoc, "");
        commands[this.menuFileSaveCopy] = () =>
        {
            var sPath = PromptPath("Save Copy", ActiveDoc.FilePath);
            if (sPath == null) return;
            // The copy is written with CRLF line breaks; the document keeps its own path.
            File.WriteAllText(sPath, ActiveBox.Text.Replace("\n", "\r\n"));
            Say("Saved copy " + Path.GetFileName(sPath));
        };
        commands[this.menuFileExport] = () =>
        {
            int i = Lbc.DialogPick("Export Format", "Format:", new[] { "Rich Text", "HTML" }, false);
            // A cancelled pick skips the path prompt. The suggested name is the document's path,
            // or "Untitled", with .rtf or .htm as the extension.
            var sPath = i < 0 ? null : PromptPath("Export Format", Path.ChangeExtension(ActiveDoc.FilePath.Length > 0 ? ActiveDoc.FilePath : "Untitled", i == 0 ? ".rtf" : ".htm"));
            if (sPath == null)
            {
                // Only a cancelled pick is reported here, because PromptPath has already said
                // "Cancelled" on its own.
                if (i < 0) Say("Cancelled");
                return;
            }
            if (i == 0) ActiveBox.SaveFile(sPath, RichTextBoxStreamType.RichText);
            else File.WriteAllText(sPath, "<html>\r\n<head><title>" + WebUtility.HtmlEncode(ActiveDoc.Text) + "</title></head>\r\n<body><pre>" + WebUtility.HtmlEncode(ActiveBox.Text).Replace("\n", "\r\n") + "</pre></body>\r\n</html>\r\n");
            Say("Exported " + Path.GetFileName(sPath));
        };
        commands[this.menuFileRename] = () =>
        {
            var doc = FiledDoc();
            // The prompt shows only the file name and resolves the answer against the file's own
            // folder, so a bare name renames in place while a full path moves the file.
            var sPath = doc == null ? null : PromptPath("Rename", Path.GetFileName(doc.FilePath), Path.GetDirectoryName(doc.FilePath));
            if (sPath == null) return;
            // The file is moved first, then the window takes the new path and the path joins the
            // Recent list.
            File.Move(doc.FilePath, sPath);
            doc.SetPath(sPath);
            App.AddToList("Recent", sPath, 20);
            Say("Renamed " + doc.Text);
        };
        commands[this.menuFileProperties] = () =>
        {
            var doc = FiledDoc();
            if (doc == null) return;
            var info = new FileInfo(doc.FilePath);
            // The "g" format gives the short date with the short time.
            Say(info.Length + " bytes, created " + info.CreationTime.ToString("g") + ", modified " + info.LastWriteTime.ToString("g") + ", " + info.Attributes);
        };
        commands[this.menuFileMailBody] = () => Mail(ActiveDoc, "");
        commands[this.menuFileMailAttach] = () =>
        {
            var doc = FiledDoc();
            // An attachment needs a saved file, so FiledDoc must find one.
            if (doc != null) Mail(doc, doc.FilePath);
        };
        commands[this.menuFilePrint] = () =>
        {
            Printer.Print(ActiveDoc.Text, ActiveBox.Text);
            Say("Printed " + ActiveDoc.Text);
        };
        commands[this.menuFileRun] = () =>
        {
            var doc = FiledDoc();
            if (doc == null) return;
            DesktopShell.Open(doc.FilePath);
            Say("Run " + doc.Text);
        };
        commands[this.menuFileCurrentWindows] = () =>
        {
            var docs = this.MdiChildren;
            // −2 marks "no windows", kept apart from a negative result from a cancelled dialog.
            int i = docs.Length == 0 ? -2 : Lbc.DialogPick("Current Windows", "Window:", docs.Select(doc => doc.Text).ToArray(), false);
            if (i == -2) Say("No document");
            else if (i < 0) Say("Cancelled");
            else
            {
                docs[i].Activate();
                Say(docs[i].Text);
            }
        };
        commands[this.menuFileClose] = () =>
        {
            var sTitle = ActiveDoc.Text;
            // The title is read before the window closes.
            if (CloseDocument(ActiveDoc)) Say("Closed " + sTitle);
        };
        commands[this.menuFileCloseAllButCurrentWindow] = () =>
        {
            var current = ActiveDoc;
            var others = this.MdiChildren.OfType<DocumentWindow>().Where(doc => doc != current).ToArray();
            // All stops at the first cancelled close, so windows after it are never asked.
            bool bClosed = others.All(CloseDocument);
            // The current window is activated again, since CloseDocument activates each modified
            // window before prompting.
            current.Activate();
            if (bClosed) Say("Closed " + others.Length + " other windows");
        };
        commands[this.menuFileExit] = () =>
        {
            // ToArray takes a snapshot before closing, because closing windows changes
            // MdiChildren.
            if (this.MdiChildren.OfType<DocumentWindow>().ToArray().All(CloseDocument))
            {
                Say("Exit");
                Close();
            }
        };
    }

    // Prompts for a file name (relative to sFolder, else the current folder); its full path, or null when cancelled or empty.
    private string PromptPath(string sTitle, string sValue, string sFolder = "")
    {
        var s = Lbc.DialogInput(sTitle, "File:", sValue);
        if (string.IsNullOrWhiteSpace(s))
        {
            Say("Cancelled");
            return null;
        }
        // The trimmed answer is combined with sFolder, or with the current folder when sFolder is
        // empty. An absolute answer ignores the folder.
        return Path.GetFullPath(Path.Combine(sFolder, s.Trim()));
    }

    // sPath when that file exists; otherwise says so and gives null.
    private string ExistingPath(string sPath)
    {
        if (sPath != null && !File.Exists(sPath)) Say("Not found: " + sPath);
        return sPath != null && File.Exists(sPath) ? sPath : null;
    }

    private void OpenPath(string sPath)
    {
        sPath = ExistingPath(sPath);
        if (sPath != null) Say(OpenFile(sPath).Text);
    }

    // Picks a file from list sName of section Data; files no longer there are dropped from the list.
    private string PickFile(string sTitle, string sName)
    {
        // Missing files are dropped and the list is rewritten before the pick.
        var files = App.ReadList(sName).Where(File.Exists).ToArray();
        App.WriteList(sName, files);
        // −2 marks an empty list, distinct from a cancelled pick.
        int i = files.Length == 0 ? -2 : Lbc.DialogPick(sTitle, "File:", files, false);
        if (i < 0) Say(i == -2 ? "No files" : "Cancelled");
        return i < 0 ? null : files[i];
    }

    // The active document when it has a file; otherwise says "No file" and gives null.
    private DocumentWindow FiledDoc()
    {
        if (ActiveDoc.FilePath.Length == 0) Say("No file");
        return ActiveDoc.FilePath.Length == 0 ? null : ActiveDoc;
    }

    private void FindFile()
    {
        var sPattern = Lbc.DialogInput("File Find", "Folder and pattern:", "*.txt");
        // The text prompt appears only after a pattern is given; an empty answer to either prompt
        // cancels.
        var sText = string.IsNullOrEmpty(sPattern) ? null : Lbc.DialogInput("File Find", "Text:", "");
        if (string.IsNullOrEmpty(sText))
        {
            Say("Cancelled");
            return;
        }
        // Path splits the answer into a folder and a file mask: "docs\*.txt" searches the full
        // path of docs for "*.txt".
        var sFolder = Path.GetDirectoryName(Path.GetFullPath(sPattern));
        // Only the folder's top level is searched. Each file is read whole and matched without
        // regard to case.
        var files = Directory.GetFiles(sFolder, Path.GetFileName(sPattern)).Where(s => File.ReadAllText(s).IndexOf(sText, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        // The pick list shows names without folders.
        int i = files.Length == 0 ? -2 : Lbc.DialogPick("File Find", "File:", files.Select(s => Path.GetFileName(s)).ToArray(), true);
        if (i >= 0) OpenPath(files[i]);
        else Say(i == -2 ? "Not found: " + sText : "Cancelled");
    }

    // Saves doc to sPath, or to a prompted name when sPath is empty; false when cancelled.
    private bool SaveDocument(DocumentWindow doc, string sPath)
    {
        // Save As suggests only the current file name, which PromptPath resolves against the
        // current folder.
        if (sPath.Length == 0) sPath = PromptPath("Save As", doc.FilePath.Length > 0 ? Path.GetFileName(doc.FilePath) : "");
        if (sPath == null) return false;
        doc.Save(sPath);
        App.AddToList("Recent", sPath, 20);
        Say("Saved " + doc.Text);
        return true;
    }

    // A close of the frame by the user (its close button, the window manager's Alt+F4) offers to save
    // each modified window as Exit does; a Cancel keeps the editor open.
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Only closes by the user prompt. Exit has already closed every window before calling
        // Close, so All over an empty list lets the frame go.
        if (e.CloseReason == CloseReason.UserClosing && !this.MdiChildren.OfType<DocumentWindow>().ToArray().All(CloseDocument)) e.Cancel = true;
        base.OnFormClosing(e);
    }

    // Closes doc, first offering to save its changes; false when that was cancelled.
    private bool CloseDocument(DocumentWindow doc)
    {
        if (doc.Modified)
        {
            doc.Activate();
            var s = Lbc.DialogConfirm("Close Window", "Save changes to " + doc.Text + "?", "Y");
            // An answer of "" cancels. "Y" saves, and a cancelled Save As also cancels the close.
            // Any other answer, such as "N", discards the changes.
            if (s == "" || s == "Y" && !SaveDocument(doc, doc.FilePath))
            {
                Say("Cancelled");
                return false;
            }
        }
        // Modified is cleared before Close, so a window whose changes were declined closes as
        // unmodified.
        doc.Modified = false;
        doc.Close();
        return true;
    }

    private void Mail(DocumentWindow doc, string sAttachment)
    {
        var sTo = Lbc.DialogInput(sAttachment.Length > 0 ? "Mail Attachment" : "Mail Body", "To:", "");
        if (string.IsNullOrWhiteSpace(sTo))
        {
            Say("Cancelled");
            return;
        }
        // A body mail sends the box's text. An attachment mail sends an empty body with the file's
        // path.
        MailClient.Send(sTo.Trim(), doc.Text, sAttachment.Length > 0 ? "" : doc.Box.Text, sAttachment);
        Say("Mailed " + doc.Text + " to " + sTo.Trim());
    }
}
}
