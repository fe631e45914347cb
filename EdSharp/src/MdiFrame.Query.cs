/*
 * Fills the shared commands table with the Query menu's actions, keyed by menu item. Each lambda
 * reads the active box, the active document, the frame, the clipboard or the clock, and reports
 * one short answer through Say without changing anything; position queries go by the caret at
 * SelectionStart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    partial void RegisterQueryCommands()
    {
        commands[this.menuQueryAddress] = () =>
        {
            var box = ActiveBox;
            int pos = box.SelectionStart;
            int line = box.Text.Substring(0, pos).Count(c => c == '\n') + 1;
            // Line is the count of '\n' before the caret plus one. The percent uses integer
            // division, and Math.Max keeps an empty box from dividing by zero: caret 4 in 5
            // characters gives 80%.
            Say("Line " + line + ", column " + (pos - HardLineStart(box.Text, pos) + 1) + ", " + pos * 100 / Math.Max(box.TextLength, 1) + "%");
        };
        commands[this.menuQueryBraces] = () =>
        {
            var sBefore = ActiveBox.Text.Substring(0, ActiveBox.SelectionStart);
            // Every brace before the caret counts, even one inside a string or comment, so the
            // depth goes negative when closers outnumber openers.
            Say("Brace depth " + (sBefore.Count(c => c == '{') - sBefore.Count(c => c == '}')));
        };
        commands[this.menuQueryBlock] = () =>
        {
            var box = ActiveBox;
            var lines = box.Text.Split('\n');
            int i = box.Text.Substring(0, box.SelectionStart).Count(c => c == '\n');
            int iIndent = Indentation(lines[i], 0).Length;
            // The block is the run of lines after the caret's line that are blank or indented
            // deeper than it, and it stops at the first line indented no deeper. For example, an
            // unindented caret line followed by "  a", "" and "b" gives "  a", with the trailing
            // blank trimmed.
            var block = lines.Skip(i + 1).TakeWhile(line => line.Trim().Length == 0 || Indentation(line, 0).Length > iIndent).ToArray();
            var sBlock = string.Join("\n", block).TrimEnd();
            Say(sBlock.Length == 0 ? "No block" : sBlock);
        };
        commands[this.menuQueryIndent] = () =>
        {
            var sIndent = Indentation(ActiveBox.Text, HardLineStart(ActiveBox.Text, ActiveBox.SelectionStart));
            // Any indentation character that is not a tab is counted as a space.
            int iTabs = sIndent.Count(c => c == '\t'), iSpaces = sIndent.Length - iTabs;
            Say(sIndent.Length == 0 ? "No indentation" : ((iTabs > 0 ? iTabs + " tabs " : "") + (iSpaces > 0 ? iSpaces + " spaces" : "")).Trim());
        };
        commands[this.menuQueryPath] = () => Say(ActiveDoc.FilePath.Length == 0 ? "No file" : ActiveDoc.FilePath);
        commands[this.menuQueryTopic] = () =>
        {
            var sText = ActiveBox.Text;
            int start = sText.Substring(0, ActiveBox.SelectionStart).LastIndexOf(this.SectionBreak, StringComparison.Ordinal);
            start = start < 0 ? 0 : start + this.SectionBreak.Length;
            int end = sText.IndexOf(this.SectionBreak, start, StringComparison.Ordinal);
            // The section runs from just after the last SectionBreak before the caret, or the
            // start of the text, to the next break, or the end of the text. Multiline lets ^ and $
            // match at each line, and the lazy group followed by \s*$ drops trailing whitespace,
            // so the topic is the section's first non-blank line, trimmed.
            var heading = Regex.Match(sText.Substring(start, (end < 0 ? sText.Length : end) - start), @"^[ \t]*(\S.*?)\s*$", RegexOptions.Multiline);
            Say(heading.Success ? heading.Groups[1].Value : "No topic");
        };
        commands[this.menuQueryYield] = () =>
        {
            var sText = SelectionOrDocument();
            // Trailing newlines are trimmed before splitting, so "a\nb\n" counts 2 lines. Empty
            // text is given 0 lines instead of the 1 that Split would return.
            Say(sText.Length + " characters, " + Regex.Matches(sText, @"\S+").Count + " words, " + (sText.Length == 0 ? 0 : sText.TrimEnd('\n').Split('\n').Length) + " lines");
        };
        commands[this.menuQueryStatus] = () => Say((ActiveDoc.Modified ? "Modified" : "Not modified") + ", " + ActiveDoc.FileEncoding.WebName.ToUpper());
        commands[this.menuQueryCompiler] = () => Say("Compiler " + App.ReadData("Compiler", "Default") + ", folder " + Directory.GetCurrentDirectory());
        commands[this.menuQuerySelected] = () => Say(ActiveBox.SelectionLength == 0 ? "No selection" : ActiveBox.SelectedText);
        commands[this.menuQueryChunk] = () =>
        {
            var chunk = ChunkAt(ActiveBox.Text, ActiveBox.SelectionStart);
            Say(chunk.Success ? chunk.Value : "No chunk");
        };
        commands[this.menuQueryReadAll] = () => Say(ActiveBox.TextLength == 0 ? "No text" : ActiveBox.Text);
        commands[this.menuQueryWindowsOpen] = () => Say(this.MdiChildren.Length + " windows: " + string.Join(", ", this.MdiChildren.Select(child => child.Text)));
        commands[this.menuQueryClipboard] = () =>
        {
            var sText = Clipboard.GetText();
            Say(sText.Length == 0 ? "Clipboard empty" : sText);
        };
        commands[this.menuQueryTime] = () => Say(DateTime.Now.ToString("f"));
        commands[this.menuQueryStyles] = () =>
        {
            // SelectionFont is null when the selection spans more than one font, so the box's own
            // font stands in.
            var font = ActiveBox.SelectionFont ?? ActiveBox.Font;
            Say(ActiveBox.SelectionAlignment + ", " + font.Style);
        };
        commands[this.menuQueryFont] = () =>
        {
            var font = ActiveBox.SelectionFont ?? ActiveBox.Font;
            Say(font.Name + " " + font.SizeInPoints + " points, " + ActiveBox.SelectionColor.Name);
        };
    }
}
}
