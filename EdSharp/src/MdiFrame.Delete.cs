/*
 * Builds the Delete menu's commands, each a lambda in the shared commands table that works on the
 * active text box. Most commands work out a character range from the text and cursor and pass it
 * to DeleteRange, which removes it and leaves the cursor at the range's start. The two replace
 * commands go through ReplaceAll, which prompts, counts matches and writes back through
 * SelectionOrDocument and ReplaceSelectionOrDocument. Trim Blanks hands a line transform to
 * ChangeLines from the Edit part. Say reports the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brinotia;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    partial void RegisterDeleteCommands()
    {
        commands[this.menuDeleteReplaceRegular] = () => ReplaceAll(false);
        commands[this.menuDeleteReplaceWithRegExp] = () => ReplaceAll(true);
        commands[this.menuDeleteHardLine] = () =>
        {
            var sText = ActiveBox.Text;
            int pos = ActiveBox.SelectionStart;
            // The range includes the line's trailing break, and Math.Min keeps it inside the text
            // when the last line has no break. For "ab\ncd" with the cursor at 4, the start is 3
            // and the end is min(6, 5) = 5, so "cd" is deleted.
            DeleteRange(HardLineStart(sText, pos), Math.Min(HardLineEnd(sText, pos) + 1, sText.Length));
        };
        commands[this.menuDeleteParagraph] = () =>
        {
            var box = ActiveBox;
            var lines = box.Text.Split('\n');
            // i is the cursor's line index, found by counting the '\n' characters before
            // SelectionStart; j starts on the same line.
            int i = box.Text.Substring(0, box.SelectionStart).Count(c => c == '\n'), j = i;
            // On a non-blank line, i widens back to the paragraph's first line and j moves past
            // its last line. The next loop then moves j over the blank lines that follow, so those
            // blank lines go too. On a blank line, only the blank run from the cursor down is
            // deleted.
            if (lines[i].Trim().Length > 0)
            {
                while (i > 0 && lines[i - 1].Trim().Length > 0) i--;
                while (j < lines.Length && lines[j].Trim().Length > 0) j++;
            }
            while (j < lines.Length && lines[j].Trim().Length == 0) j++;
            // offset(k) is where line k starts: the lengths of the earlier lines plus one break
            // each. When k equals lines.Length, that sum counts a break after the last line, so it
            // is clamped to TextLength. For lines "ab", "", "cd", offset(2) = 3 + 1 = 4.
            Func<int, int> offset = k => Math.Min(lines.Take(k).Sum(line => line.Length + 1), box.TextLength);
            DeleteRange(offset(i), offset(j));
        };
        commands[this.menuDeleteLine] = () =>
        {
            var box = ActiveBox;
            // This counts the box's own lines, not split text, so it goes by the box's line
            // numbering. GetFirstCharIndexFromLine gives -1 past the last line, so the end falls
            // back to TextLength.
            int line = box.GetLineFromCharIndex(box.SelectionStart);
            int end = box.GetFirstCharIndexFromLine(line + 1);
            DeleteRange(box.GetFirstCharIndexFromLine(line), end < 0 ? box.TextLength : end);
        };
        // This stops before the line break, so the break survives. Delete Left likewise stops at
        // the line start.
        commands[this.menuDeleteRight] = () => DeleteRange(ActiveBox.SelectionStart, HardLineEnd(ActiveBox.Text, ActiveBox.SelectionStart));
        commands[this.menuDeleteLeft] = () => DeleteRange(HardLineStart(ActiveBox.Text, ActiveBox.SelectionStart), ActiveBox.SelectionStart);
        // Say runs only on success; an empty range has already said "Nothing to delete".
        commands[this.menuDeleteDown] = () => { if (DeleteRange(ActiveBox.SelectionStart, ActiveBox.TextLength)) Say("Delete down"); };
        commands[this.menuDeleteUp] = () => { if (DeleteRange(0, ActiveBox.SelectionStart)) Say("Delete up"); };
        commands[this.menuDeleteFile] = () =>
        {
            var sFile = ActiveDoc.FilePath;
            // An empty FilePath marks a document never saved to a file.
            if (!File.Exists(sFile)) { Say(sFile.Length == 0 ? "No file" : "File not found: " + sFile); return; }
            // The default answer is "N"; anything but "Y" cancels.
            if (Lbc.DialogConfirm("Delete File", "Delete " + sFile + "?", "N") != "Y") { Say("Cancelled"); return; }
            File.Delete(sFile);
            Say("Deleted " + Path.GetFileName(sFile));
        };
        commands[this.menuDeleteTrimBlanks] = () =>
        {
            // Each line loses trailing spaces and tabs. A blank line is kept only when it is first
            // or follows a non-blank line, so a run of blank lines shrinks to one. For example, "a
            // ", "", "", "b" becomes "a", "", "b". n is the line count before the change.
            int n = ChangeLines(lines =>
            {
                var kept = new List<string>();
                foreach (var line in lines.Select(line => line.TrimEnd(' ', '\t')))
                    if (line.Length > 0 || kept.Count == 0 || kept[kept.Count - 1].Length > 0) kept.Add(line);
                return kept;
            });
            Say("Trim blanks, " + n + " lines");
        };
    }

    // Deletes the text from start to end; says so when there is none.
    private bool DeleteRange(int start, int end)
    {
        // end <= start covers an empty range, such as Delete Left with the cursor already at a
        // line start.
        if (end <= start) { Say("Nothing to delete"); return false; }
        ActiveBox.Select(start, end - start);
        ActiveBox.SelectedText = "";
        // Mono keeps a stale selection after deleting whole lines until the cursor is set again.
        ActiveBox.Select(start, 0);
        return true;
    }

    // Prompts for a text (or pattern) and its replacement; replaces all in the selection or document.
    private void ReplaceAll(bool bRegExp)
    {
        var sTitle = bRegExp ? "Replace with Regular Expression" : "Replace";
        var sFind = AskText(sTitle, bRegExp ? "Pattern:" : "Find:", "");
        if (sFind == null) return;
        var sWith = Lbc.DialogInput(sTitle, "Replace with:", "");
        if (sWith == null) { Say("Cancelled"); return; }
        // Plain find text is escaped so it matches literally. Multiline makes ^ and $ match at
        // every line.
        var re = new Regex(bRegExp ? sFind : Regex.Escape(sFind), RegexOptions.Multiline);
        var sText = SelectionOrDocument();
        // Matches are counted before replacing, so "No match" leaves the text and the selection
        // untouched.
        int n = re.Matches(sText).Count;
        if (n == 0) { Say("No match"); return; }
        // In plain mode, each "$" in the replacement is doubled so the text goes in literally
        // rather than as a substitution such as $1.
        ReplaceSelectionOrDocument(re.Replace(sText, bRegExp ? sWith : sWith.Replace("$", "$$")));
        Say(n + " replaced");
    }
}
}
