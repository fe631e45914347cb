/*
 * Implements the frame's navigation commands: RegisterNavigateCommands maps each Navigate menu
 * item to an action in commands, and every action works on ActiveBox's text to pick a target
 * offset. Each action ends in GoTo, which selects and scrolls to the target and announces it with
 * Say, or calls Say to explain why nothing moved. Prompt and Again share values remembered through
 * App.WriteData and App.ReadData under keys such as "FindText", "JumpLine", "Percent" and "Topic",
 * so an "Again" command reruns the last value that was prompted for. Chunks, sentences,
 * paragraphs, parts and sections are first built as ordered lists of Unit, and GoToUnit then picks
 * the next or the prior one relative to the cursor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brinotia;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    // The default of option NavigatePart (as shipped in EdSharp.ini).
    private const string DefaultNavigatePart = @"^\s*(function|class|def|sub|public|private|static)\b";

    /// <summary>
    /// Fills commands with one handler per Navigate menu item; a menu item does nothing here until
    /// its entry is added.
    /// </summary>
    partial void RegisterNavigateCommands()
    {
        commands[this.menuNavigateForwardFind] = () => PromptFind(true, false);
        commands[this.menuNavigateReverseFind] = () => PromptFind(false, false);
        commands[this.menuNavigateForwardFindWithRegExp] = () => PromptFind(true, true);
        commands[this.menuNavigateReverseFindWithRegExp] = () => PromptFind(false, true);
        commands[this.menuNavigateForwardFindAtCursor] = () => FindAtCursor(true);
        commands[this.menuNavigateReverseFindAtCursor] = () => FindAtCursor(false);
        // Find Again keeps whatever FindWithRegExp was last set by PromptFind or FindAtCursor, so
        // a pattern search repeats as a pattern search.
        commands[this.menuNavigateForwardFindAgain] = () => Again("FindText", sText => Find(sText, true));
        commands[this.menuNavigateReverseFindAgain] = () => Again("FindText", sText => Find(sText, false));
        commands[this.menuNavigateJumpToLine] = () => Prompt("Jump to Line", "Line (or line,column):", "JumpLine", JumpToLine);
        commands[this.menuNavigateJumpToLineAgain] = () => Again("JumpLine", JumpToLine);
        commands[this.menuNavigateGoToPercent] = () => Prompt("Go to Percent", "Percent:", "Percent", GoToPercent);
        commands[this.menuNavigateGoToPercentAgain] = () => Again("Percent", GoToPercent);
        commands[this.menuNavigateGoToPart] = GoToPart;
        commands[this.menuNavigateSetBookmark] = () =>
        {
            // The bookmark is a character offset, not a line, so edits above it shift where it
            // lands.
            App.WriteData(BookmarkKey, ActiveBox.SelectionStart.ToString());
            Say("Bookmark at line " + LineNumber(ActiveBox.Text, ActiveBox.SelectionStart));
        };
        commands[this.menuNavigateClearBookmark] = () =>
        {
            if (App.ReadData(BookmarkKey, "").Length == 0) { Say("No bookmark"); return; }
            App.WriteData(BookmarkKey, null);
            Say("Bookmark cleared");
        };
        commands[this.menuNavigateGoToBookmark] = () =>
        {
            int iPos;
            // The stored offset is clamped to the current text length, because the file may have
            // shrunk since the bookmark was set.
            if (int.TryParse(App.ReadData(BookmarkKey, ""), out iPos)) GoTo(Math.Min(iPos, ActiveBox.TextLength), 0, null);
            else Say("No bookmark");
        };
        commands[this.menuNavigateHomeCharacter] = () => GoToLineCharacter(true);
        commands[this.menuNavigateEndCharacter] = () => GoToLineCharacter(false);
        commands[this.menuNavigateStartTag] = () => GoToTag(true);
        commands[this.menuNavigateEndTag] = () => GoToTag(false);
        // Each reader returns the format of the current selection; GoToFormat selects one
        // character at a time, so they read a single character's format.
        Func<RichTextBox, string> alignment = box => box.SelectionAlignment.ToString();
        Func<RichTextBox, string> style = box => box.SelectionFont.Style.ToString();
        // A positive character offset reads as raised text, a negative one as lowered text.
        Func<RichTextBox, string> baseline = box => box.SelectionCharOffset > 0 ? "Superscript" : box.SelectionCharOffset < 0 ? "Subscript" : "Normal";
        Func<RichTextBox, string> font = box => box.SelectionFont.Name + " " + box.SelectionFont.SizeInPoints;
        commands[this.menuNavigateNextJustify] = () => GoToFormat(true, alignment, "alignment");
        commands[this.menuNavigatePriorJustify] = () => GoToFormat(false, alignment, "alignment");
        commands[this.menuNavigateNextStyle] = () => GoToFormat(true, style, "style");
        commands[this.menuNavigatePriorStyle] = () => GoToFormat(false, style, "style");
        commands[this.menuNavigateNextBaseline] = () => GoToFormat(true, baseline, "baseline");
        commands[this.menuNavigatePriorBaseline] = () => GoToFormat(false, baseline, "baseline");
        commands[this.menuNavigateNextFont] = () => GoToFormat(true, font, "font");
        commands[this.menuNavigatePriorFont] = () => GoToFormat(false, font, "font");
        commands[this.menuNavigateRightBrace] = () => GoToBrace(true);
        commands[this.menuNavigateLeftBrace] = () => GoToBrace(false);
        // Block accepts a line indented no deeper than the current one, which leaves the current
        // block; indent accepts any other depth. With the current line at depth 4, a line at depth
        // 8 is skipped by block but taken by indent.
        commands[this.menuNavigateNextBlock] = () => GoToIndentedLine(true, (i, iCurrent) => i <= iCurrent, "block");
        commands[this.menuNavigatePriorBlock] = () => GoToIndentedLine(false, (i, iCurrent) => i <= iCurrent, "block");
        commands[this.menuNavigateNextIndent] = () => GoToIndentedLine(true, (i, iCurrent) => i != iCurrent, "indent");
        commands[this.menuNavigatePriorIndent] = () => GoToIndentedLine(false, (i, iCurrent) => i != iCurrent, "indent");
        commands[this.menuNavigateNextChunk] = () => GoToUnit(true, Matches(@"\S+", RegexOptions.None), "chunk");
        commands[this.menuNavigatePriorChunk] = () => GoToUnit(false, Matches(@"\S+", RegexOptions.None), "chunk");
        // A sentence ends at its punctuation, or where its paragraph ends.
        const string sSentence = @"[^\s.!?]([^.!?\n]|\n(?=[^\S\n]*\S))*[.!?]*";
        commands[this.menuNavigateNextSentence] = () => GoToUnit(true, Matches(sSentence, RegexOptions.None), "sentence");
        commands[this.menuNavigatePriorSentence] = () => GoToUnit(false, Matches(sSentence, RegexOptions.None), "sentence");
        // With Multiline, a paragraph is a run of consecutive lines that each hold a non-blank
        // character; a line of only spaces or tabs ends it.
        const string sParagraph = @"^[^\S\n]*\S.*(\n[^\S\n]*\S.*)*";
        commands[this.menuNavigateNextParagraph] = () => GoToUnit(true, Matches(sParagraph, RegexOptions.Multiline), "paragraph");
        commands[this.menuNavigatePriorParagraph] = () => GoToUnit(false, Matches(sParagraph, RegexOptions.Multiline), "paragraph");
        commands[this.menuNavigateNextPart] = () => GoToUnit(true, Parts(ActiveBox.Text), "part");
        commands[this.menuNavigatePriorPart] = () => GoToUnit(false, Parts(ActiveBox.Text), "part");
        commands[this.menuNavigateNextSection] = () => GoToUnit(true, Sections(ActiveBox.Text), "section");
        commands[this.menuNavigatePriorSection] = () => GoToUnit(false, Sections(ActiveBox.Text), "section");
        commands[this.menuNavigateGoToSection] = GoToSection;
        commands[this.menuNavigateGoToContents] = GoToContents;
        commands[this.menuNavigateSearchForTopic] = () => Prompt("Search for Topic", "Text:", "Topic", SearchForTopic);
        commands[this.menuNavigateSearchForTopicAgain] = () => Again("Topic", SearchForTopic);
        commands[this.menuNavigateGoToStartOfSelection] = () =>
        {
            if (ActiveBox.SelectionLength == 0) Say("No selection");
            else GoTo(ActiveBox.SelectionStart, 0, null);
        };
    }

    //
    // Prompts and repeats
    //

    // Prompts for a value (the last one, kept in Data under sKey, offered again) and runs action on it.
    private void Prompt(string sTitle, string sLabel, string sKey, Action<string> action)
    {
        // A null result is treated as a cancelled dialog.
        var sValue = Lbc.DialogInput(sTitle, sLabel, App.ReadData(sKey, ""));
        // Empty or whitespace-only input is neither stored nor run, so the previously remembered
        // value survives.
        if (sValue == null) Say("Cancelled");
        else if (sValue.Trim().Length == 0) Say("Nothing entered");
        else
        {
            // Quoted, so that leading and trailing spaces are read back.
            App.WriteData(sKey, "\"" + sValue + "\"");
            // The value is stored before action runs, so Again can repeat it even if the action
            // finds nothing.
            action(sValue);
        }
    }

    // Runs action again on the value last entered under sKey.
    private void Again(string sKey, Action<string> action)
    {
        // An empty string here means nothing has been stored under sKey yet.
        var sValue = App.ReadData(sKey, "");
        if (sValue.Length == 0) Say("Nothing to repeat");
        else action(sValue);
    }

    //
    // Find
    //

    private void PromptFind(bool bForward, bool bRegExp)
    {
        Prompt((bForward ? "Forward" : "Reverse") + " Find", bRegExp ? "Pattern:" : "Text:", "FindText", sText =>
        {
            // Find reads FindWithRegExp, so it must be set before the call; it also stays set for
            // later Find Again commands.
            this.FindWithRegExp = bRegExp;
            Find(sText, bForward);
        });
    }

    // Finds the selection, or the chunk at the cursor.
    private void FindAtCursor(bool bForward)
    {
        var box = ActiveBox;
        // With no selection, the chunk around the cursor becomes the selection and is the text
        // searched for.
        if (box.SelectionLength == 0)
        {
            int iStart, iEnd;
            ChunkAt(box.Text, box.SelectionStart, out iStart, out iEnd);
            box.Select(iStart, iEnd - iStart);
        }
        // The chunk is empty when the cursor sits between whitespace characters.
        if (box.SelectionLength == 0) { Say("No chunk"); return; }
        // Stored quoted under "FindText", the same way Prompt stores values, so Find Again repeats
        // this chunk.
        App.WriteData("FindText", "\"" + box.SelectedText + "\"");
        // A chunk is always searched literally, so characters such as '.' or '(' in it are
        // escaped.
        this.FindWithRegExp = false;
        Find(box.SelectedText, bForward);
    }

    // Selects the next match after the selection (or from the cursor), or the last match before it.
    private void Find(string sText, bool bForward)
    {
        var box = ActiveBox;
        // Searches ignore case, and with Multiline a pattern's ^ and $ match at every line.
        var rx = new Regex(this.FindWithRegExp ? sText : Regex.Escape(sText), RegexOptions.IgnoreCase | RegexOptions.Multiline);
        Match found = null;
        // Searching from the end of the selection steps past the current match; with 10..13
        // selected, the search begins at offset 13.
        if (bForward) found = rx.Match(box.Text, box.SelectionStart + box.SelectionLength);
        else foreach (Match m in rx.Matches(box.Text)) if (m.Index < box.SelectionStart) found = m;
        // A failed forward Match is not null but has Success false, so both cases are checked.
        if (found == null || !found.Success) Say("Not found: " + sText);
        else GoTo(found.Index, found.Length, null);
    }

    //
    // Lines, percent, parts, bookmarks
    //

    private void JumpToLine(string sValue)
    {
        var parts = sValue.Split(',');
        int iLine, iColumn = 1;
        // A second part that is not an integer rejects the whole input, even when the line number
        // is valid.
        if (!int.TryParse(parts[0].Trim(), out iLine) || parts.Length > 1 && !int.TryParse(parts[1].Trim(), out iColumn))
        {
            Say("Not a line number: " + sValue);
            return;
        }
        var s = ActiveBox.Text;
        int iStart = 0;
        for (int i = 1; i < iLine && s.IndexOf('\n', iStart) >= 0; i++) iStart = s.IndexOf('\n', iStart) + 1;
        // The column is clamped into the line: on a line "abc", column 10 gives min(9, 3) = 3,
        // which is the end of the line.
        GoTo(iStart + Math.Max(0, Math.Min(iColumn - 1, HardLineEnd(s, iStart) - iStart)), 0, null);
    }

    private void GoToPercent(string sValue)
    {
        double percent;
        // A trailing '%' is allowed, and the invariant culture means a decimal point, not a comma,
        // as in "50.5".
        if (!double.TryParse(sValue.Trim().TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out percent))
        {
            Say("Not a percent: " + sValue);
            return;
        }
        // The percent is clamped to 0..100; 25 of a 2000-character text lands at offset 500.
        GoTo((int)(ActiveBox.TextLength * Math.Max(0, Math.Min(100, percent)) / 100), 0, null);
    }

    private void GoToPart()
    {
        var parts = Parts(ActiveBox.Text);
        if (parts.Count == 0) { Say("No parts"); return; }
        // A negative index from the pick dialog is taken as a cancel.
        int i = Lbc.DialogPick("Go to Part", "Part:", parts.ConvertAll(part => part.Text).ToArray(), false);
        if (i < 0) Say("Cancelled");
        else GoTo(parts[i].Start, 0, null);
    }

    // One bookmark per file (an untitled window is kept under its title).
    private string BookmarkKey
    {
        // An untitled window has no file path, so its window text is used in the key instead.
        get { return "Bookmark " + (ActiveDoc.FilePath.Length > 0 ? ActiveDoc.FilePath : ActiveDoc.Text); }
    }

    // Goes to the first (or last) non-blank character of the line and says it.
    private void GoToLineCharacter(bool bHome)
    {
        var s = ActiveBox.Text;
        int iStart = HardLineStart(s, ActiveBox.SelectionStart);
        var sLine = s.Substring(iStart, HardLineEnd(s, iStart) - iStart);
        if (sLine.Trim().Length == 0) { Say("Blank"); return; }
        // For "  ab  ", Home lands at offset 2 (the 'a') and End at offset 3 (the 'b').
        int i = iStart + (bHome ? sLine.Length - sLine.TrimStart().Length : sLine.TrimEnd().Length - 1);
        GoTo(i, 0, s[i].ToString());
    }

    //
    // Tags, formatting, braces, indentation
    //

    // Goes to the opening (or closing) tag of the innermost HTML element around the cursor.
    private void GoToTag(bool bStart)
    {
        var s = ActiveBox.Text;
        int iPos = ActiveBox.SelectionStart;
        var open = new List<Match>();
        Match openTag = null, closeTag = null;
        // Group 1 is "/" for a closing tag and empty for an opening one; group 2 is the tag name.
        foreach (Match m in Regex.Matches(s, @"<(/?)([A-Za-z][\w:.-]*)[^>]*>"))
        {
            // Self-closing tags never enclose anything, so they are not stacked.
            if (m.Value.EndsWith("/>")) continue;
            if (m.Groups[1].Value.Length == 0) { open.Add(m); continue; }
            // A closing tag pairs with the latest unclosed opening tag of the same name, ignoring
            // case.
            int i = open.FindLastIndex(o => string.Equals(o.Groups[2].Value, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            // A closing tag with no opener is ignored.
            if (i < 0) continue;
            var tag = open[i];
            // Openers after the matched one, such as an unclosed <br> or <p>, are dropped as
            // closed along with it.
            open.RemoveRange(i, open.Count - i);
            // The element encloses the cursor from the start of its opening tag to the end of its
            // closing tag; among enclosing elements, the latest opener is the innermost. For
            // <div><b>x</b></div> with the cursor on x, <b> wins.
            if (tag.Index <= iPos && iPos < m.Index + m.Length && (openTag == null || tag.Index > openTag.Index))
            {
                openTag = tag;
                closeTag = m;
            }
        }
        if (openTag == null) Say("No element");
        else GoTo((bStart ? openTag : closeTag).Index, 0, (bStart ? openTag : closeTag).Value);
    }

    // Goes to the next (or prior) place where a formatting value, read one character at a time,
    // changes, and says the new value.
    private void GoToFormat(bool bForward, Func<RichTextBox, string> value, string sName)
    {
        var box = ActiveBox;
        var s = box.Text;
        int iPos = box.SelectionStart, iLength = box.SelectionLength, iFound = -1;
        // Reading a format moves the selection, so the original selection must be restored on
        // failure.
        Func<int, string> at = i => { box.Select(i, 1); return value(box); };
        // Clamping lets a cursor at the end of the text read the last character's format.
        var sValue = at(Math.Max(0, Math.Min(iPos, s.Length - 1)));
        if (bForward)
        {
            // Newlines are skipped, so their format never counts as a change.
            for (int i = iPos + 1; i < s.Length && iFound < 0; i++) if (s[i] != '\n' && at(i) != sValue) iFound = i;
        }
        else
        {
            // Backward search first skips the run that has the current value, then walks back to
            // the start of the preceding run. With formats aabbcc and the cursor on the first c
            // (offset 4), it lands on offset 2, the first b.
            int i = iPos - 1;
            while (i >= 0 && (s[i] == '\n' || at(i) == sValue)) i--;
            if (i >= 0)
            {
                var sOther = at(i);
                while (i > 0 && at(i - 1) == sOther) i--;
                iFound = i;
            }
        }
        if (iFound < 0)
        {
            // Restores the selection that the format reads moved away from.
            box.Select(iPos, iLength);
            Say("No " + sName + " change");
            return;
        }
        GoTo(iFound, 0, at(iFound));
    }

    // Goes to the brace that closes (or opens) the one at the cursor, or the block around it.
    private void GoToBrace(bool bRight)
    {
        var s = ActiveBox.Text;
        int iPos = ActiveBox.SelectionStart, iDepth = 0;
        // For a backward search, the roles swap: closing brackets raise the depth and opening ones
        // end it.
        string sOpen = bRight ? "([{" : ")]}", sClose = bRight ? ")]}" : "([{";
        // Starting on an opening bracket steps past it, so its own partner is found; otherwise the
        // search finds the bracket that closes the block around the cursor.
        int i = bRight ? (iPos < s.Length && sOpen.IndexOf(s[iPos]) >= 0 ? iPos + 1 : iPos) : iPos - 1;
        for (; i >= 0 && i < s.Length; i += bRight ? 1 : -1)
        {
            if (sOpen.IndexOf(s[i]) >= 0) iDepth++;
            else if (sClose.IndexOf(s[i]) >= 0 && iDepth-- == 0)
            {
                GoTo(i, 0, null);
                return;
            }
        }
        Say("No matching brace");
    }

    // Goes to the first non-blank character of the next (or prior) non-blank line whose indentation
    // passes test against the current line's.
    private void GoToIndentedLine(bool bForward, Func<int, int, bool> test, string sName)
    {
        var s = ActiveBox.Text;
        int i = HardLineStart(s, ActiveBox.SelectionStart), iIndent = Indentation(s, i).Length;
        // Going forward moves to the next line's start, and "<= s.Length" admits a final empty
        // line; going backward steps to the start of the line before i until the first line is
        // passed.
        while (bForward ? (i = HardLineEnd(s, i) + 1) <= s.Length : i > 0 && (i = HardLineStart(s, i - 1)) >= 0)
        {
            // A line counts only if its indentation stops before its end, so blank lines are
            // skipped; depths are compared by the length of Indentation's result.
            if (i + Indentation(s, i).Length < HardLineEnd(s, i) && test(Indentation(s, i).Length, iIndent))
            {
                GoTo(i + Indentation(s, i).Length, 0, null);
                return;
            }
        }
        Say("No " + (bForward ? "next " : "prior ") + sName);
    }

    //
    // Chunks, sentences, paragraphs, parts, sections
    //

    // Goes to the first unit starting after the cursor (or the last one ending before it) and says it.
    private void GoToUnit(bool bForward, List<Unit> units, string sName)
    {
        int iPos = ActiveBox.SelectionStart;
        // Units are in text order. Backward needs a unit that ends at or before the cursor, so
        // from inside a unit it goes to the one before, not to the current unit's start. With
        // units 0..5 and 6..11 and the cursor at 8, Prior goes to 0.
        int i = bForward ? units.FindIndex(u => u.Start > iPos) : units.FindLastIndex(u => u.End <= iPos && u.Start < iPos);
        if (i < 0) Say("No " + (bForward ? "next " : "prior ") + sName);
        else GoTo(units[i].Start, 0, units[i].Text);
    }

    /// <summary>
    /// Start and End are text offsets with End exclusive; Text is what is announced.
    /// </summary>
    private struct Unit
    {
        public int Start, End;
        public string Text;

        public Unit(int iStart, int iEnd, string sText)
        {
            Start = iStart;
            End = iEnd;
            Text = sText;
        }
    }

    private List<Unit> Matches(string sPattern, RegexOptions options)
    {
        var units = new List<Unit>();
        // Only the announced text is trimmed; Start and End keep the raw match bounds.
        foreach (Match m in Regex.Matches(ActiveBox.Text, sPattern, options)) units.Add(new Unit(m.Index, m.Index + m.Length, m.Value.Trim()));
        return units;
    }

    // The lines that match option NavigatePart.
    private List<Unit> Parts(string s)
    {
        // The pattern option is read on every call, so a changed option takes effect at once; the
        // default catches lines such as "  def foo():".
        var rx = new Regex(App.ReadOption("NavigatePart", DefaultNavigatePart));
        var parts = new List<Unit>();
        // "<=" includes a final empty line, and each step jumps just past the current line's end.
        for (int i = 0; i <= s.Length; i = HardLineEnd(s, i) + 1)
        {
            var sLine = s.Substring(i, HardLineEnd(s, i) - i);
            if (rx.IsMatch(sLine)) parts.Add(new Unit(i, i + sLine.Length, sLine.Trim()));
        }
        return parts;
    }

    // Each section (the text before the first SectionBreak, and after each one) from its heading (its
    // first non-blank line) to its end; Text is the heading.
    private List<Unit> Sections(string s)
    {
        var sections = new List<Unit>();
        for (int iStart = 0; iStart >= 0; )
        {
            // An empty SectionBreak makes the whole text a single section.
            int iNext = this.SectionBreak.Length == 0 ? -1 : s.IndexOf(this.SectionBreak, iStart, StringComparison.Ordinal);
            int iEnd = iNext < 0 ? s.Length : iNext;
            // The heading runs from the first non-blank character to the end of that line, and the
            // match is bounded to this section.
            var m = new Regex(@"\S.*").Match(s, iStart, iEnd - iStart);
            // A section with no non-blank text starts at iStart and gets an empty heading, because
            // a failed match's Value is empty.
            sections.Add(new Unit(m.Success ? m.Index : iStart, iEnd, m.Value.Trim()));
            // The next section starts just after the break; at least one section is always
            // produced.
            iStart = iNext < 0 ? -1 : iNext + this.SectionBreak.Length;
        }
        return sections;
    }

    // From a line of a table of contents, goes to the section with that heading.
    private void GoToSection()
    {
        var s = ActiveBox.Text;
        int iStart = HardLineStart(s, ActiveBox.SelectionStart), iEnd = HardLineEnd(s, iStart);
        var sLine = s.Substring(iStart, iEnd - iStart).Trim();
        // A section whose heading is this very line is excluded, so a contents line never matches
        // itself.
        var section = Sections(s).FindIndex(u => u.Text.Length > 0 && string.Equals(u.Text, sLine, StringComparison.OrdinalIgnoreCase) && (u.Start < iStart || u.Start > iEnd));
        if (sLine.Length == 0 || section < 0) Say("No section: " + sLine);
        else GoTo(Sections(s)[section].Start, 0, sLine);
    }

    // From a section, goes to the line of the table of contents that holds its heading.
    private void GoToContents()
    {
        var s = ActiveBox.Text;
        int iPos = ActiveBox.SelectionStart;
        // The last section ends at the text length, so one is always found; a cursor exactly at a
        // break belongs to the earlier section.
        var section = Sections(s).Find(u => iPos <= u.End);
        if (section.Text.Length == 0) { Say("No heading"); return; }
        for (int i = 0; i <= s.Length; i = HardLineEnd(s, i) + 1)
        {
            // The heading's own line is skipped; the first other line equal to the heading,
            // ignoring case and surrounding whitespace, is taken as its contents entry.
            if (HardLineStart(s, section.Start) != i && string.Equals(s.Substring(i, HardLineEnd(s, i) - i).Trim(), section.Text, StringComparison.OrdinalIgnoreCase))
            {
                GoTo(i, 0, section.Text);
                return;
            }
        }
        Say("Not in contents: " + section.Text);
    }

    // Goes to the next section whose heading holds sText.
    private void SearchForTopic(string sText)
    {
        int iPos = ActiveBox.SelectionStart;
        var sections = Sections(ActiveBox.Text);
        // Only sections starting after the cursor are searched, matching any heading that contains
        // the trimmed text, ignoring case.
        int i = sections.FindIndex(u => u.Start > iPos && u.Text.IndexOf(sText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        if (i < 0) Say("No topic: " + sText);
        else GoTo(sections[i].Start, 0, sections[i].Text);
    }

    //
    // Helpers
    //

    // Puts the cursor at iPos (selecting iLength characters), shows it, and says sSay (the line there when null;
    // a section break is not said).
    private void GoTo(int iPos, int iLength, string sSay)
    {
        var box = ActiveBox;
        box.Select(iPos, iLength);
        box.ScrollToCaret();
        // With no text given, the whole line at iPos is announced.
        if (sSay == null) sSay = box.Text.Substring(HardLineStart(box.Text, iPos), HardLineEnd(box.Text, iPos) - HardLineStart(box.Text, iPos));
        // A whitespace-only announcement is spoken as "Blank".
        Say(sSay.Trim().Length == 0 ? "Blank" : sSay.Trim('\f'));
    }

    private static int LineNumber(string s, int iPos)
    {
        return s.Substring(0, iPos).Split('\n').Length;
    }

    // The number of spaces and tabs that start the line at iStart.
    // The chunk (run of non-blank characters) at or just before iPos; iStart == iEnd when none.
    private static void ChunkAt(string s, int iPos, out int iStart, out int iEnd)
    {
        // Extends left over non-blank characters before iPos and right over those at and after it.
        // In "ab cd", offset 2 gives 0..2 ("ab"), and offset 3 gives 3..5 ("cd").
        iStart = iEnd = iPos;
        while (iStart > 0 && !char.IsWhiteSpace(s[iStart - 1])) iStart--;
        while (iEnd < s.Length && !char.IsWhiteSpace(s[iEnd])) iEnd++;
    }
}
}
