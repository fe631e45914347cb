/*
 * Implements the Edit menu's commands on the active RichTextBox, along with the line, indentation
 * and chunk helpers that the Delete part also calls. Per-box state lives in dictionaries keyed by
 * the text box: the Start Selection mark, the last completed range, and an undo history. A history
 * is created when the frame first activates a box; its TextChanged handler records each earlier
 * text, and UndoRedo restores texts with a Busy flag set so the restore is not recorded as a new
 * edit. Line-based commands give ChangeLines a transform of the affected lines; ChangeLines
 * replaces those lines and then restores the selection or cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brinotia;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    // Start Selection's mark and the last completed range, per text box; Indent Mode's state.
    private readonly Dictionary<RichTextBox, int> selectionMarks = new Dictionary<RichTextBox, int>();
    // (Mono's SelectionLength counts a line break as two characters: lengths come from SelectedText.)
    private readonly Dictionary<RichTextBox, Point> completedRanges = new Dictionary<RichTextBox, Point>();
    /// <summary>
    /// indentMode swaps which of Enter New Line and Indent New Line copies the current line's
    /// indentation.
    /// </summary>
    private bool indentMode;

    partial void RegisterEditCommands()
    {
        commands[this.menuEditSelectAll] = () => { ActiveBox.SelectAll(); Say("Select all"); };
        // A zero length collapses the selection to its start.
        commands[this.menuEditUnselectAll] = () => { ActiveBox.SelectionLength = 0; Say("Unselect all"); };
        commands[this.menuEditCopy] = () => CopyOrCut(false, false);
        commands[this.menuEditCut] = () => CopyOrCut(true, false);
        commands[this.menuEditCopyAppend] = () => CopyOrCut(false, true);
        commands[this.menuEditCutAppend] = () => CopyOrCut(true, true);
        commands[this.menuEditCopyRichText] = () =>
        {
            var box = ActiveBox;
            if (box.SelectionLength == 0) { Say("No selection"); return; }
            var data = new DataObject();
            // Setting both RTF and plain text lets programs without rich text still paste the
            // words. Passing true to SetDataObject keeps the data on the clipboard after the
            // editor exits.
            data.SetData(DataFormats.Rtf, box.SelectedRtf);
            data.SetData(DataFormats.Text, box.SelectedText);
            Clipboard.SetDataObject(data, true);
            Say("Copy rich text");
        };
        commands[this.menuEditPaste] = () =>
        {
            if (!Clipboard.ContainsText()) { Say("Clipboard empty"); return; }
            ActiveBox.Paste();
            Say("Paste");
        };
        commands[this.menuEditPasteFile] = () =>
        {
            var sFile = AskText("Paste File", "File:", "");
            if (sFile == null) return;
            if (!File.Exists(sFile)) { Say("File not found: " + sFile); return; }
            // Windows line breaks become "\n" to match the box's text. The file replaces the
            // selection or goes in at the cursor.
            ActiveBox.SelectedText = File.ReadAllText(sFile).Replace("\r\n", "\n");
            Say("Paste " + Path.GetFileName(sFile));
        };
        commands[this.menuEditUndo] = () => UndoRedo(true);
        commands[this.menuEditRedo] = () => UndoRedo(false);
        // The mark is per box, so each window keeps its own start.
        commands[this.menuEditStartSelection] = () => { selectionMarks[ActiveBox] = ActiveBox.SelectionStart; Say("Start selection"); };
        commands[this.menuEditCompleteSelection] = () =>
        {
            var box = ActiveBox;
            int mark;
            if (!selectionMarks.TryGetValue(box, out mark)) { Say("No start of selection"); return; }
            // The range runs from whichever of mark and cursor comes first. With the mark at 10
            // and the cursor at 4, this selects 6 characters from 4.
            int pos = box.SelectionStart, start = Math.Min(mark, pos);
            box.Select(start, Math.Abs(pos - mark));
            // The Point holds the pair (start, length) for Reselect.
            completedRanges[box] = new Point(start, Math.Abs(pos - mark));
            Say("Complete selection, " + Math.Abs(pos - mark) + " characters");
        };
        commands[this.menuEditReselect] = () =>
        {
            Point range;
            if (!completedRanges.TryGetValue(ActiveBox, out range)) { Say("No selection to reselect"); return; }
            ActiveBox.Select(range.X, range.Y);
            Say("Reselect, " + range.Y + " characters");
        };
        commands[this.menuEditCopyAll] = () =>
        {
            if (ActiveBox.TextLength == 0) { Say("No text"); return; }
            Clipboard.SetText(ActiveBox.Text);
            Say("Copy all");
        };
        commands[this.menuEditSelectChunk] = () =>
        {
            var box = ActiveBox;
            // With a selection, this finds the next run of non-blank characters after the
            // selection's end, measured by SelectedText's length. Without a selection, ChunkAt
            // finds the chunk at the cursor.
            var chunk = box.SelectionLength > 0 ? new Regex(@"\S+").Match(box.Text, box.SelectionStart + box.SelectedText.Length) : ChunkAt(box.Text, box.SelectionStart);
            if (!chunk.Success) { Say("No chunk"); return; }
            box.Select(chunk.Index, chunk.Length);
            Say(chunk.Value);
        };
        commands[this.menuEditAppendFromClipboard] = () =>
        {
            var sText = Clipboard.GetText();
            if (sText.Length == 0) { Say("Clipboard empty"); return; }
            ActiveBox.AppendText(sText);
            Say("Append " + sText.Length + " characters");
        };
        commands[this.menuEditQuote] = () =>
        {
            // The prefix comes from option QuotePrefix and defaults to "> "; Unquote reads the
            // same option, so the two undo each other.
            var sPrefix = App.ReadOption("QuotePrefix", "> ");
            int n = ChangeLines(lines => lines.Select(line => sPrefix + line));
            Say("Quote " + n + " lines");
        };
        commands[this.menuEditUnquote] = () =>
        {
            var sPrefix = App.ReadOption("QuotePrefix", "> ");
            // Only lines that begin with the prefix lose it; other lines stay as they are.
            int n = ChangeLines(lines => lines.Select(line => line.StartsWith(sPrefix) ? line.Substring(sPrefix.Length) : line));
            Say("Unquote " + n + " lines");
        };
        commands[this.menuEditUpperCase] = () => ChangeCase(s => s.ToUpper(), "Upper case");
        commands[this.menuEditLowerCase] = () => ChangeCase(s => s.ToLower(), "Lower case");
        // Each run of word characters gets an uppercase first letter and a lowercase rest, so
        // "hELLO wORLD" becomes "Hello World".
        commands[this.menuEditProperCase] = () => ChangeCase(s => Regex.Replace(s, @"\w+", m => m.Value.Substring(0, 1).ToUpper() + m.Value.Substring(1).ToLower()), "Proper case");
        // Characters that are not uppercase go through char.ToUpper, which leaves digits and
        // punctuation unchanged.
        commands[this.menuEditSwapCase] = () => ChangeCase(s => new string(s.Select(c => char.IsUpper(c) ? char.ToLower(c) : char.ToUpper(c)).ToArray()), "Swap case");
        commands[this.menuEditYieldEncoding] = () =>
        {
            var aNames = new[] { "utf-8", "utf-16", "utf-16BE", "utf-32", "windows-1252", "iso-8859-1", "us-ascii" };
            int i = PickItem("Yield Encoding", "Encoding:", aNames, false);
            if (i < 0) return;
            // The text is turned into UTF-8 bytes and those bytes are read back with the chosen
            // encoding. The characters are therefore reinterpreted, not converted: with
            // windows-1252, a character that takes two UTF-8 bytes comes back as two characters.
            ReplaceSelectionOrDocument(Encoding.GetEncoding(aNames[i]).GetString(Encoding.UTF8.GetBytes(SelectionOrDocument())));
            Say(aNames[i]);
        };
        commands[this.menuEditJoinLines] = () =>
        {
            var sText = SelectionOrDocument();
            // The pattern matches a line break, with blanks around it, only between two non-blank
            // characters. A blank line therefore has no \S next to its breaks, and paragraph gaps
            // survive the join. The count is taken before the replacement.
            int n = Regex.Matches(sText, @"(?<=\S)[ \t]*\n[ \t]*(?=\S)").Count;
            ReplaceSelectionOrDocument(Regex.Replace(sText, @"(?<=\S)[ \t]*\n[ \t]*(?=\S)", " "));
            Say("Join " + n + " lines");
        };
        commands[this.menuEditHardLineBreak] = () =>
        {
            var sWidth = AskText("Hard Line Break", "Width:", "72");
            int iWidth;
            if (sWidth == null) return;
            // A width must be a whole number of at least 1.
            if (!int.TryParse(sWidth, out iWidth) || iWidth < 1) { Say("Not a width: " + sWidth); return; }
            // Each hard line is broken on its own, so existing breaks stay.
            var lines = SelectionOrDocument().Split('\n').Select(line => BreakLine(line, iWidth)).ToArray();
            ReplaceSelectionOrDocument(string.Join("\n", lines));
            Say("Width " + iWidth);
        };
        commands[this.menuEditEnterNewLine] = () => NewLine(this.indentMode);
        commands[this.menuEditIndentNewLine] = () => NewLine(!this.indentMode);
        commands[this.menuEditIndentNewLinePrior] = () =>
        {
            var box = ActiveBox;
            // This inserts a new line above the current one, with the current line's indentation.
            // The cursor ends after that indentation on the new line.
            int start = HardLineStart(box.Text, box.SelectionStart);
            var sIndent = Indentation(box.Text, start);
            box.Select(start, 0);
            box.SelectedText = sIndent + "\n";
            box.Select(start + sIndent.Length, 0);
        };
        commands[this.menuEditIndent] = () =>
        {
            var sUnit = App.ReadOption("IndentUnit", "    ");
            ChangeLines(lines => lines.Select(line => sUnit + line));
        };
        commands[this.menuEditOutdent] = () =>
        {
            var sUnit = App.ReadOption("IndentUnit", "    ");
            // The pattern removes one level at the line start: the whole unit if present, else one
            // tab, else 1 up to unit-length spaces. Math.Max keeps the upper count at least 1 when
            // the unit is empty.
            var re = new Regex("^(" + Regex.Escape(sUnit) + @"|\t| {1," + Math.Max(sUnit.Length, 1) + "})");
            ChangeLines(lines => lines.Select(line => re.Replace(line, "")));
        };
        commands[this.menuEditAlign] = () =>
        {
            var box = ActiveBox;
            int start = HardLineStart(box.Text, box.SelectionStart);
            // The first line has no line above to align to.
            if (start == 0) { Say("No line above"); return; }
            // start - 1 is the break that ends the previous line, so HardLineStart of it gives
            // that line's start.
            var sIndent = Indentation(box.Text, HardLineStart(box.Text, start - 1));
            // Each line's leading blanks are replaced by the indentation of the line above.
            int n = ChangeLines(lines => lines.Select(line => sIndent + line.TrimStart(' ', '\t')));
            Say("Align " + n + " lines");
        };
        commands[this.menuEditIndentMode] = () =>
        {
            this.indentMode = !this.indentMode;
            Say("Indent mode " + (this.indentMode ? "on" : "off"));
        };
        commands[this.menuEditJustify] = () =>
        {
            var aNames = new[] { "Left", "Center", "Right" };
            int i = PickItem("Justify", "Alignment:", aNames, false);
            if (i < 0) return;
            // The names match HorizontalAlignment's members, so Enum.Parse maps each one directly.
            ActiveBox.SelectionAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), aNames[i]);
            Say(aNames[i]);
        };
        commands[this.menuEditStyle] = () =>
        {
            var aNames = new[] { "Bold", "Italic", "Underline", "Strikeout", "Regular" };
            int i = PickItem("Style", "Style:", aNames, false);
            if (i < 0) return;
            var font = ActiveBox.SelectionFont ?? ActiveBox.Font;
            // This Font constructor replaces the whole style, so "Regular" clears bold, italic and
            // the rest. SelectionFont is null when the selection mixes fonts, hence the fallback
            // to the box's font.
            ActiveBox.SelectionFont = new Font(font, (FontStyle)Enum.Parse(typeof(FontStyle), aNames[i]));
            Say(aNames[i]);
        };
        commands[this.menuEditBaseline] = () =>
        {
            var aNames = new[] { "Normal", "Superscript", "Subscript" };
            int i = PickItem("Baseline", "Baseline:", aNames, false);
            if (i < 0) return;
            // The offset is a third of the font height. The array order matches aNames: 0 for
            // Normal, positive to raise, negative to lower.
            int iOffset = (ActiveBox.SelectionFont ?? ActiveBox.Font).Height / 3;
            ActiveBox.SelectionCharOffset = new[] { 0, iOffset, -iOffset }[i];
            Say(aNames[i]);
        };
        commands[this.menuEditSetSelectionFont] = () =>
        {
            // Distinct lists each family name only once.
            var aNames = FontFamily.Families.Select(family => family.Name).Distinct().ToArray();
            int i = PickItem("Set Selection Font", "Font:", aNames, true);
            if (i < 0) return;
            var font = ActiveBox.SelectionFont ?? ActiveBox.Font;
            ActiveBox.SelectionFont = new Font(aNames[i], font.Size, font.Style);
            Say("Font " + aNames[i]);
        };
    }

    // An input box; a cancelled or empty answer says so and gives null.
    private string AskText(string sTitle, string sLabel, string sValue)
    {
        var sText = Lbc.DialogInput(sTitle, sLabel, sValue);
        // null (Cancel) and an empty answer are reported differently, but both give null.
        if (string.IsNullOrEmpty(sText)) { Say(sText == null ? "Cancelled" : "Nothing entered"); return null; }
        return sText;
    }

    // A pick list; a cancelled pick says so and gives -1.
    private int PickItem(string sTitle, string sLabel, string[] aItems, bool bSort)
    {
        int i = Lbc.DialogPick(sTitle, sLabel, aItems, bSort);
        if (i < 0) Say("Cancelled");
        return i;
    }

    // The selection, or the current line with its line break when nothing is selected, copied (or cut)
    // to the clipboard, or added to the end of the clipboard text.
    private void CopyOrCut(bool bCut, bool bAppend)
    {
        var box = ActiveBox;
        int pos = box.SelectionStart;
        // With no selection, the whole current line is copied.
        bool bLine = box.SelectionLength == 0;
        if (bLine)
        {
            int start = HardLineStart(box.Text, box.SelectionStart);
            // The current line is selected with its break; Math.Min handles a last line that has
            // none.
            box.Select(start, Math.Min(HardLineEnd(box.Text, start) + 1, box.TextLength) - start);
        }
        var sText = box.SelectedText;
        if (sText.Length == 0) { Say("Nothing to copy"); return; }
        // Append mode joins the new text to the clipboard's existing text.
        Clipboard.SetText(bAppend ? Clipboard.GetText() + sText : sText);
        // Cut deletes a length taken from SelectedText, per the note on completedRanges. A line
        // copy puts the cursor back where it was.
        if (bCut) DeleteRange(box.SelectionStart, box.SelectionStart + sText.Length);
        else if (bLine) box.Select(pos, 0);
        Say((bCut ? "Cut" : "Copy") + (bAppend ? " append" : "") + (bLine ? " line" : ""));
    }

    // Changes the case of the selection, or of the character at the cursor.
    private void ChangeCase(Func<string, string> change, string sName)
    {
        var box = ActiveBox;
        int start = box.SelectionStart, length = box.SelectedText.Length;
        // With no selection, the command works on the character at the cursor; at the end of the
        // text there is none.
        if (length == 0 && start >= box.TextLength) { Say("No character"); return; }
        box.Select(start, Math.Max(length, 1));
        box.SelectedText = change(box.SelectedText);
        // The original selection is restored; with none, the cursor stays before the changed
        // character.
        box.Select(start, length);
        Say(sName);
    }

    // Replaces the current or selected lines by the changed ones and keeps them selected (or, with no
    // selection, the cursor where it was in its line); gives their number.
    private int ChangeLines(Func<string[], IEnumerable<string>> change)
    {
        var box = ActiveBox;
        int pos = box.SelectionStart, length = box.SelectedText.Length;
        // Once SelectCurrentLines returns, the box's selection covers sOld, starting at start. The
        // SelectedText assignment below replaces exactly that text.
        var sOld = SelectCurrentLines();
        var lines = sOld.Split('\n');
        int start = box.SelectionStart;
        var sText = string.Join("\n", change(lines));
        box.SelectedText = sText;
        if (length > 0) box.Select(start, sText.Length);
        else box.Select(Math.Max(pos + sText.Length - sOld.Length, start), 0);
        // This is the line count before the change.
        return lines.Length;
    }

    // A new line, with the current line's indentation when bIndent.
    private void NewLine(bool bIndent)
    {
        var box = ActiveBox;
        // The indentation copied is that of the line holding the cursor.
        ActiveBox.SelectedText = "\n" + (bIndent ? Indentation(box.Text, HardLineStart(box.Text, box.SelectionStart)) : "");
    }

    // A line broken at spaces into lines of at most iWidth characters (a longer word stays whole).
    private static string BreakLine(string sLine, int iWidth)
    {
        // Lines that already fit, and their blanks, are returned unchanged.
        if (sLine.Length <= iWidth) return sLine;
        // Only the first line keeps the original indentation; later lines start at column 0, with
        // words joined by single spaces. At width 10, "aaa bbb ccc" reaches col 7 after "bbb", and
        // 7 + 1 + 3 > 10 breaks before "ccc".
        var sb = new StringBuilder(Indentation(sLine, 0));
        int col = sb.Length;
        bool bFirst = true;
        foreach (var sWord in sLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (!bFirst && col + 1 + sWord.Length > iWidth) { sb.Append('\n'); col = 0; }
            else if (!bFirst) { sb.Append(' '); col++; }
            sb.Append(sWord);
            col += sWord.Length;
            bFirst = false;
        }
        return sb.ToString();
    }

    // Where the hard line holding index i starts, and where it ends (before its line break).
    private static int HardLineStart(string sText, int i)
    {
        // The search starts at i − 1, with i clamped to the length, so a break just before i
        // counts. For "ab\ncd", i = 4 finds the '\n' at 2 and gives 3; with no break, −1 + 1 gives
        // 0.
        return i <= 0 ? 0 : sText.LastIndexOf('\n', Math.Min(i, sText.Length) - 1) + 1;
    }

    private static int HardLineEnd(string sText, int i)
    {
        // For "ab\ncd", i = 1 gives 2. i = 4 finds no break and gives 5, the text length.
        int end = sText.IndexOf('\n', Math.Min(i, sText.Length));
        return end < 0 ? sText.Length : end;
    }

    // The blanks that start the line beginning at index iStart.
    private static string Indentation(string sText, int iStart)
    {
        // \G anchors the match at iStart, so only blanks starting right there count; the result is
        // "" when there are none.
        return new Regex(@"\G[ \t]*").Match(sText, iStart).Value;
    }

    // The chunk (run of non-blank characters) at or just before index i, else the next one.
    private static Match ChunkAt(string sText, int i)
    {
        // The search starts at the hard line's start and skips chunks that end before i. A chunk
        // ending exactly at i, with the cursor just after it, is kept. In "foo bar", i = 3 gives
        // "foo" and i = 4 gives "bar".
        var chunk = new Regex(@"\S+").Match(sText, HardLineStart(sText, i));
        while (chunk.Success && chunk.Index + chunk.Length < i) chunk = chunk.NextMatch();
        return chunk;
    }

    //
    // Undo and Redo: Mono's RichTextBox loses text on Undo and has no Redo, so each box keeps its
    // earlier texts (one step per change, up to 100) from the time the frame first activates it.
    //

    private class History
    {
        /// <summary>
        /// Each entry pairs an earlier text with a cursor position; the last entry of each list is
        /// the next one to apply.
        /// </summary>
        public readonly List<KeyValuePair<string, int>> Undo = new List<KeyValuePair<string, int>>(), Redo = new List<KeyValuePair<string, int>>();
        /// <summary>
        /// Text is the box's text as last recorded, which each change is compared with.
        /// </summary>
        public string Text;
        /// <summary>
        /// Busy is true while UndoRedo writes the box, so the TextChanged that write raises is not
        /// recorded.
        /// </summary>
        public bool Busy;
    }

    /// <summary>
    /// Histories are keyed by box, and the Disposed handler below removes a box's entry.
    /// </summary>
    private readonly Dictionary<RichTextBox, History> histories = new Dictionary<RichTextBox, History>();

    protected override void OnMdiChildActivate(EventArgs e)
    {
        base.OnMdiChildActivate(e);
        var box = ActiveBox;
        // A box gets a history and a handler only once.
        if (box == null || histories.ContainsKey(box)) return;
        var history = histories[box] = new History { Text = box.Text };
        box.TextChanged += (o, a) =>
        {
            // Events where the text equals the recorded text, such as those from formatting alone,
            // add no step.
            if (history.Busy || box.Text == history.Text) return;
            // The previous text is stored with the cursor position as it is after the change.
            history.Undo.Add(new KeyValuePair<string, int>(history.Text, box.SelectionStart));
            // The list is capped at 100 steps by dropping the oldest.
            if (history.Undo.Count > 100) history.Undo.RemoveAt(0);
            // Any new edit ends the redo chain.
            history.Redo.Clear();
            history.Text = box.Text;
        };
        box.Disposed += (o, a) => histories.Remove(box);
    }

    private void UndoRedo(bool bUndo)
    {
        var box = ActiveBox;
        History history;
        // A box with no history was never activated, so there is nothing to do.
        if (!histories.TryGetValue(box, out history)) return;
        var from = bUndo ? history.Undo : history.Redo;
        if (from.Count == 0) { Say(bUndo ? "Nothing to undo" : "Nothing to redo"); return; }
        var step = from[from.Count - 1];
        from.RemoveAt(from.Count - 1);
        (bUndo ? history.Redo : history.Undo).Add(new KeyValuePair<string, int>(history.Text, box.SelectionStart));
        history.Busy = true;
        box.Text = history.Text = step.Key;
        history.Busy = false;
        // The stored position is clamped because it can lie past the end of the restored text.
        box.Select(Math.Min(step.Value, box.TextLength), 0);
        // The restored text counts as a change to the document.
        box.Modified = true;
        Say(bUndo ? "Undo" : "Redo");
    }
}
}
