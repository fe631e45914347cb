/*
 * Registers the Misc menu's text, list, configuration and folder commands, along with the
 * prompting and text helpers that all Misc and Help commands share. Each command is a lambda in
 * the commands table. The commands get input through Ask, Pick and Confirm, which end a command by
 * throwing the exception that Stop builds when the user cancels or the input is empty. Text comes
 * from SelectionOrDocument and goes back through Transform, EditItems, Insert or NewDocument.
 * Title comes from currentItem, which DescribeCommand sets on each click, so every dialog is
 * titled with the running command's caption.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brinotia;
using EdSharp.Shell;

namespace EdSharp
{
// The Misc menu's text and document commands (its commands that reach outside programs are in
// MdiFrame.Misc.Tools.cs).
public partial class MdiFrame : Form
{
    /// <summary>
    /// Ends by calling RegisterMiscToolCommands so that the Misc commands that run outside programs
    /// are added to the same table.
    /// </summary>
    partial void RegisterMiscCommands()
    {
        commands[this.menuMiscSetDefaultFont] = () =>
        {
            var families = FontFamily.Families.Select(f => f.Name).ToList();
            var family = families[Pick("Font", families, true, "No fonts")];
            float size;
            if (!float.TryParse(Ask("Size", ActiveBox.Font.Size.ToString()), out size) || size <= 0) throw Stop("Not a size");
            // The color names are the public static properties of Color, which are its named
            // colors such as "Red", so Color.FromName can turn the picked name back into a color.
            var colors = typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => p.Name).ToList();
            var color = colors[Pick("Color", colors, true, "No colors")];
            // Stored as "family,size", for example "Consolas,12". The font and color are then
            // applied to every open document window.
            App.WriteOption("DefaultFont", family + "," + size);
            App.WriteOption("DefaultColor", color);
            foreach (var doc in this.MdiChildren.OfType<DocumentWindow>())
            {
                doc.Box.Font = new Font(family, size);
                doc.Box.ForeColor = Color.FromName(color);
            }
            Say(family + " " + size + " " + color);
        };
        commands[this.menuMiscConfigurationOptions] = () =>
        {
            var keys = Ini.ReadKeys(App.ConfigFile, "Options");
            var key = keys[Pick("Option", keys, true, "No options")];
            // A null answer means cancelled. Unlike Ask, this accepts an empty value.
            var value = Lbc.DialogInput(Title, key, App.ReadOption(key, ""));
            if (value == null) throw Stop("Cancelled");
            Ini.WriteQuote(App.ConfigFile, "Options", key, value);
            Say(key + "=" + value);
        };
        commands[this.menuMiscManualOptions] = () => { OpenFile(App.ConfigFile); Say("EdSharp.ini"); };
        commands[this.menuMiscResetConfiguration] = () =>
        {
            if (!Confirm("Restore the shipped configuration?")) throw Stop("Cancelled");
            // Overwrites the configuration file with the shipped one.
            File.Copy(App.ShippedConfigFile, App.ConfigFile, true);
            Say("Configuration reset");
        };
        commands[this.menuMiscGoToFolder] = () =>
        {
            // Offers the folders of recent and favorite files that still exist, each folder listed
            // once.
            var folders = App.ReadList("Recent").Concat(App.ReadList("Favorite")).Select(Path.GetDirectoryName).Where(Directory.Exists).Distinct().ToList();
            GoToFolder(folders[Pick("Folder", folders, true, "No folders")]);
        };
        commands[this.menuMiscGoToSpecialFolder] = () =>
        {
            // Only special folders that exist on this machine are offered.
            var names = Enum.GetNames(typeof(Environment.SpecialFolder)).Where(s => Directory.Exists(SpecialFolder(s))).ToList();
            GoToFolder(SpecialFolder(names[Pick("Special folder", names, true, "No special folders")]));
        };
        commands[this.menuMiscWordWrap] = () => { ActiveBox.WordWrap = true; Say("Word wrap"); };
        commands[this.menuMiscUnwrap] = () => { ActiveBox.WordWrap = false; Say("Unwrap"); };
        commands[this.menuMiscExtraSpeechToggle] = () =>
        {
            // The option counts as on when it is "Y" or missing, and the command stores the
            // opposite value.
            var bOn = App.ReadOption("ExtraSpeech", "Y") != "Y";
            App.WriteOption("ExtraSpeech", bOn ? "Y" : "N");
            Say("Extra speech " + (bOn ? "on" : "off"));
        };
        commands[this.menuMiscExtraSpeechLog] = () => { NewDocument(string.Join("\n", SpokenMessages), ""); Say(SpokenMessages.Count + " messages"); };
        commands[this.menuMiscEnvironmentVariables] = () =>
        {
            var names = Environment.GetEnvironmentVariables().Keys.Cast<string>().OrderBy(s => s).ToList();
            var name = names[Pick("Variable", names, false, "No variables")];
            var value = Lbc.DialogInput(Title, name, Environment.GetEnvironmentVariable(name));
            if (value == null) throw Stop("Cancelled");
            // The new value applies to this process and to programs it starts afterwards.
            Environment.SetEnvironmentVariable(name, value);
            Say(name + "=" + value);
        };
        commands[this.menuMiscGuardDocument] = () => { ActiveBox.ReadOnly = true; Say("Guard document"); };
        commands[this.menuMiscNoGuard] = () => { ActiveBox.ReadOnly = false; Say("No guard"); };
        commands[this.menuMiscPyBrace] = () => { Transform(PyBrace); Say("PyBrace"); };
        commands[this.menuMiscPyDent] = () => { Transform(PyDent); Say("PyDent"); };
        commands[this.menuMiscInferIndent] = () =>
        {
            // step is the smallest increase in indent from one nonblank line to the next. Indents
            // of 0, 4, 8 and 4 give increases of 4 and 4, which is reported as "4 spaces".
            int prev = 0, step = int.MaxValue;
            bool bTabs = false;
            foreach (var line in ActiveBox.Text.Split('\n').Where(s => s.Trim().Length > 0))
            {
                int indent = line.Length - line.TrimStart().Length;
                if (indent > prev) step = Math.Min(step, indent - prev);
                // One line that starts with a tab is enough to report the unit as tabs.
                bTabs |= line.StartsWith("\t");
                prev = indent;
            }
            Say(step == int.MaxValue ? "No indentation" : step + (bTabs ? " tab" : " space") + (step > 1 ? "s" : ""));
        };
        commands[this.menuMiscRepeatLine] = () =>
        {
            var box = ActiveBox;
            int start, end;
            LineBounds(box.SelectionStart, out start, out end);
            var line = box.Text.Substring(start, end - start);
            box.Select(end, 0);
            // The copy goes on a new line below, and the cursor moves to its start, just past the
            // inserted \n.
            box.SelectedText = "\n" + line;
            box.Select(end + 1, 0);
            Say(line.Trim().Length == 0 ? "Blank" : line);
        };
        commands[this.menuMiscSectionBreak] = () => { ActiveBox.SelectedText = this.SectionBreak; Say("Section break"); };
        commands[this.menuMiscPathToClipboard] = () =>
        {
            if (ActiveDoc.FilePath.Length == 0) throw Stop("No file");
            Clipboard.SetText(ActiveDoc.FilePath);
            Say(ActiveDoc.FilePath);
        };
        commands[this.menuMiscPathList] = () =>
        {
            var pattern = Ask("Folder and file pattern", "*");
            var folder = Path.GetDirectoryName(pattern);
            // An empty folder part, as in "*.txt", means the current folder. The listing holds
            // sorted full paths.
            var paths = Directory.GetFileSystemEntries(folder.Length == 0 ? "." : folder, Path.GetFileName(pattern)).Select(Path.GetFullPath).OrderBy(s => s).ToList();
            if (paths.Count == 0) throw Stop("No match");
            NewDocument(string.Join("\n", paths), "");
            Say(paths.Count + " paths");
        };
        commands[this.menuMiscInsertTime] = () => Insert(DateTime.Now.ToString());
        commands[this.menuMiscCalculateDate] = () =>
        {
            var s = Ask("Date, or number of days from today", DateTime.Today.ToShortDateString());
            int days;
            DateTime date;
            // An integer is taken as a number of days from today, so "7" means a week ahead and
            // "-1" means yesterday; any other answer is parsed as a date.
            if (int.TryParse(s, out days)) date = DateTime.Today.AddDays(days);
            else if (!DateTime.TryParse(s, out date)) throw Stop("Not a date");
            Insert(date.ToLongDateString());
        };
        commands[this.menuMiscHTMLFormat] = () =>
        {
            // The page title is the document window's caption.
            var sb = new StringBuilder("<html>\n<head><title>" + WebUtility.HtmlEncode(ActiveDoc.Text) + "</title></head>\n<body>\n");
            foreach (var section in ActiveBox.Text.Split(new[] { this.SectionBreak }, StringSplitOptions.None))
            {
                var tag = "h2";
                foreach (var paragraph in Regex.Split(section.Trim(), @"\n\s*\n").Where(s => s.Trim().Length > 0))
                {
                    var lines = paragraph.Trim().Split('\n').ToList();
                    // In each section, the first line of the first paragraph becomes an h2
                    // heading, and the rest of that paragraph becomes a p. Each later paragraph
                    // becomes a p.
                    if (tag == "h2") sb.Append("<h2>" + WebUtility.HtmlEncode(lines[0].Trim()) + "</h2>\n");
                    if (tag == "h2") lines.RemoveAt(0);
                    if (lines.Count > 0) sb.Append("<p>" + WebUtility.HtmlEncode(string.Join("\n", lines)) + "</p>\n");
                    tag = "p";
                }
            }
            NewDocument(sb + "</body>\n</html>\n", "");
            Say("HTML format");
        };
        commands[this.menuMiscTextConvert] = () =>
        {
            var files = ListedFiles();
            foreach (var file in files) File.WriteAllText(Path.ChangeExtension(file, ".txt"), PlainText(file));
            Say("Converted " + files.Count + " files");
        };
        commands[this.menuMiscTextCombine] = () =>
        {
            var files = ListedFiles();
            NewDocument(string.Join("\n", files.Select(PlainText)), "");
            Say("Combined " + files.Count + " files");
        };
        commands[this.menuMiscTextContents] = () =>
        {
            var headings = ActiveBox.Text.Split(new[] { this.SectionBreak }, StringSplitOptions.None)
                .Select(s => s.Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.Length > 0)).Where(s => s != null).ToList();
            if (headings.Count == 0) throw Stop("No headings");
            ActiveBox.Select(0, 0);
            // The contents is followed by a section break, so it becomes a section of its own at
            // the top.
            ActiveBox.SelectedText = "Contents\n" + string.Join("\n", headings) + "\n" + this.SectionBreak;
            ActiveBox.Select(0, 0);
            Say(headings.Count + " headings");
        };
        commands[this.menuMiscYieldWithRegExp] = () => Say(Matches().Count + " matches");
        commands[this.menuMiscExtractWithRegExp] = () =>
        {
            var matches = Matches();
            NewDocument(string.Join("\n", matches.Cast<Match>().Select(m => m.Value)), "");
            Say(matches.Count + " matches");
        };
        commands[this.menuMiscRunAtCursor] = () =>
        {
            int start, end, at = ActiveBox.SelectionStart;
            LineBounds(at, out start, out end);
            var match = Regex.Matches(ActiveBox.Text.Substring(start, end - start), @"\b(https?|ftp)://[^\s<>""]+|\bwww\.[^\s<>""]+|[\w.+-]+@[\w-]+(\.[\w-]+)+")
                .Cast<Match>().FirstOrDefault(m => start + m.Index <= at && at <= start + m.Index + m.Length);
            if (match == null) throw Stop("No address at cursor");
            var address = match.Value.TrimEnd('.', ',', ';', ')');
            if (address.StartsWith("www.")) address = "http://" + address;
            else if (!address.Contains("://")) address = "mailto:" + address;
            DesktopShell.Open(address);
            Say("Run " + address);
        };
        commands[this.menuMiscSpecialCharacter] = () =>
        {
            var s = Ask("Unicode number (decimal, or hexadecimal as U+263A)", "").Trim();
            var hex = Regex.Match(s, "^(U\\+|0x)([0-9a-f]+)$", RegexOptions.IgnoreCase);
            int code;
            // "U+263A" and "0x263A" are read as hexadecimal (9786), and other input is read as
            // decimal. Values above 0x10FFFF and surrogate values from 0xD800 to 0xDFFF are
            // rejected because ConvertFromUtf32 cannot convert them.
            if (!(hex.Success ? int.TryParse(hex.Groups[2].Value, NumberStyles.HexNumber, null, out code) : int.TryParse(s, out code))
                || code < 0 || code > 0x10FFFF || (code >= 0xD800 && code <= 0xDFFF)) throw Stop("Not a Unicode number");
            Insert(char.ConvertFromUtf32(code));
        };
        commands[this.menuMiscKeepUniqueItems] = () => EditItems(items => items.Distinct());
        commands[this.menuMiscNumberItems] = () =>
        {
            int first;
            if (!int.TryParse(Ask("First number", "1"), out first)) throw Stop("Not a number");
            // With a first number of 1, the items "a" and "b" become "1. a" and "2. b".
            EditItems(items => items.Select((s, i) => (first + i) + ". " + s));
        };
        commands[this.menuMiscOrderItems] = () => EditItems(items => items.OrderBy(s => s));
        commands[this.menuMiscReverseItems] = () => EditItems(items => items.AsEnumerable().Reverse());
        commands[this.menuMiscListDifferentItems] = () => CompareItems(false);
        commands[this.menuMiscQueryCommonItems] = () => CompareItems(true);
        RegisterMiscToolCommands();
    }

    // The running command's item (set for every click by DescribeCommand); its caption titles dialogs.
    private ToolStripMenuItem currentItem;

    private string Title
    {
        // Dialogs get the running command's caption, or "EdSharp" before any command has run.
        get { return currentItem == null ? "EdSharp" : Caption(currentItem); }
    }

    private static string Caption(ToolStripMenuItem item)
    {
        // "&Save As..." gives "Save As".
        return item.Text.Replace("&", "").TrimEnd(' ', '.');
    }

    // Ends a command with a message (menuItem_Click says it): a harmless mistake, a cancelled prompt.
    private static Exception Stop(string sMessage)
    {
        return new ApplicationException(sMessage);
    }

    // Prompts for a value; an empty or cancelled answer ends the command.
    private string Ask(string sLabel, string sValue)
    {
        // An empty answer is treated like a cancel.
        var s = Lbc.DialogInput(Title, sLabel, sValue);
        if (string.IsNullOrEmpty(s)) throw Stop("Cancelled");
        return s;
    }

    // Picks from a list and gives the index in it; ends the command with sNone for an empty list.
    private int Pick(string sLabel, IList<string> items, bool bSort, string sNone)
    {
        if (items.Count == 0) throw Stop(sNone);
        // A negative index from the dialog means cancelled; otherwise the index refers to items in
        // their given order.
        int i = Lbc.DialogPick(Title, sLabel, items.ToArray(), bSort);
        if (i < 0) throw Stop("Cancelled");
        return i;
    }

    private bool Confirm(string sMessage)
    {
        // "Y" is passed as the default answer, and only a "Y" answer counts as confirmed.
        return Lbc.DialogConfirm(Title, sMessage, "Y") == "Y";
    }

    private void GoToFolder(string sFolder)
    {
        Directory.SetCurrentDirectory(sFolder);
        Say("Folder " + sFolder);
    }

    private static string SpecialFolder(string sName)
    {
        return Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), sName));
    }

    // Inserts text at the cursor (over the selection) and says it.
    private void Insert(string sText)
    {
        ActiveBox.SelectedText = sText;
        Say(sText);
    }

    // The start and end of the hard line at iPos.
    private void LineBounds(int iPos, out int iStart, out int iEnd)
    {
        iStart = HardLineStart(ActiveBox.Text, iPos);
        iEnd = HardLineEnd(ActiveBox.Text, iPos);
    }

    // Replaces the selection or document by its text changed by f; a final line break stays out of f's way.
    private void Transform(Func<string, string> f)
    {
        var s = SelectionOrDocument();
        // A final \n is held back, so "a\nb\n" is passed to f as "a\nb" and the \n is added again
        // afterwards. This keeps EditItems from seeing an empty last item.
        var sEnd = s.EndsWith("\n") ? "\n" : "";
        ReplaceSelectionOrDocument(f(s.Substring(0, s.Length - sEnd.Length)) + sEnd);
    }

    // Changes the items (lines) of the selection or document and says how many there are.
    private void EditItems(Func<List<string>, IEnumerable<string>> edit)
    {
        int count = 0;
        Transform(s =>
        {
            var items = edit(s.Split('\n').ToList()).ToList();
            // count is set inside the lambda, which is safe to read afterwards because Transform
            // calls f before it returns.
            count = items.Count;
            return string.Join("\n", items);
        });
        Say(count + " items");
    }

    // Items of this window and a picked other one: those in both, or those in only one, in a new window.
    private void CompareItems(bool bCommon)
    {
        var others = this.MdiChildren.OfType<DocumentWindow>().Where(doc => doc != ActiveDoc).ToList();
        var other = others[Pick("Other window", others.Select(doc => doc.Text).ToList(), false, "No other window")];
        var mine = ActiveBox.Text.Split('\n').Where(s => s.Length > 0);
        var theirs = other.Box.Text.Split('\n').Where(s => s.Length > 0);
        // Empty lines are ignored, and Intersect and Except also remove duplicates. Different
        // items lists the lines found only here, followed by the lines found only in the other
        // window.
        var items = (bCommon ? mine.Intersect(theirs) : mine.Except(theirs).Concat(theirs.Except(mine))).ToList();
        if (items.Count == 0) throw Stop(bCommon ? "No common items" : "No different items");
        NewDocument(string.Join("\n", items), "");
        Say(items.Count + " items");
    }

    // The matches of a prompted pattern in the selection or document; none ends the command.
    private MatchCollection Matches()
    {
        var matches = Regex.Matches(SelectionOrDocument(), Ask("Regular expression", ""));
        if (matches.Count == 0) throw Stop("No match");
        return matches;
    }

    // The files listed one a line in the selection or document (relative to the current folder).
    private List<string> ListedFiles()
    {
        var files = SelectionOrDocument().Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        if (files.Count == 0) throw Stop("No files listed");
        // Every listed file is checked before the command continues, and the first missing one
        // ends it.
        var missing = files.FirstOrDefault(s => !File.Exists(s));
        if (missing != null) throw Stop("No file " + missing);
        return files;
    }

    // The plain text of a rich text, HTML or text file.
    private static string PlainText(string sFile)
    {
        var s = File.ReadAllText(sFile);
        var sExtension = Path.GetExtension(sFile).ToLower();
        if (sExtension == ".rtf")
        {
            using (var box = new RichTextBox())
            {
                // A hidden RichTextBox turns the RTF into plain text.
                box.Rtf = s;
                return box.Text;
            }
        }
        // Only .htm and .html files are converted further; any other file is returned as it was
        // read.
        if (!sExtension.StartsWith(".htm")) return s;
        // Script and style blocks are removed along with carriage returns, block tags become line
        // breaks, the remaining tags are removed and entities are decoded.
        s = Regex.Replace(s, @"<(script|style)\b.*?</\1\s*>|\r", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"\s*<(br|p|div|h\d|li|tr)\b[^>]*>\s*", "\n", RegexOptions.IgnoreCase);
        return WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", "")).Trim();
    }

    // Python blocks (a line ending in ":" and the lines indented under it) become braced blocks.
    private static string PyBrace(string sText)
    {
        var result = new List<string>();
        var blanks = new List<string>();
        // opens holds the indent of each open block, so a line closes every block whose opener was
        // indented as much as it or more.
        var opens = new Stack<string>();
        foreach (var line in sText.Split('\n'))
        {
            if (line.Trim().Length == 0)
            {
                blanks.Add(line);
                continue;
            }
            var indent = line.Substring(0, line.Length - line.TrimStart().Length);
            while (opens.Count > 0 && indent.Length <= opens.Peek().Length) result.Add(opens.Pop() + "}");
            // Blank lines are held back until the next nonblank line, so closing braces go
            // directly after the block's last line and the blank lines follow them.
            result.AddRange(blanks);
            blanks.Clear();
            var s = line.TrimEnd();
            if (!s.EndsWith(":")) result.Add(line);
            else
            {
                // For "if x:\n    y\nz", this gives "if x {", "    y", "}", "z"; each closing
                // brace takes its opener's indent.
                result.Add(s.Substring(0, s.Length - 1).TrimEnd() + " {");
                opens.Push(indent);
            }
        }
        while (opens.Count > 0) result.Add(opens.Pop() + "}");
        result.AddRange(blanks);
        return string.Join("\n", result);
    }

    // Braced blocks become Python blocks, indented by the indent unit.
    private static string PyDent(string sText)
    {
        var unit = Util.Literalize(App.ReadOption("IndentUnit", "    "));
        var result = new List<string>();
        int depth = 0;
        foreach (var line in sText.Split('\n'))
        {
            var s = line.Trim();
            if (s.StartsWith("}"))
            {
                // Depth never goes below 0. A line that is only "}" is dropped, and in "} else {"
                // the brace lowers the depth before "else:" is written.
                depth = Math.Max(depth - 1, 0);
                s = s.Substring(1).Trim();
                if (s.Length == 0) continue;
            }
            bool bOpen = s.EndsWith("{");
            if (bOpen) s = s.Substring(0, s.Length - 1).TrimEnd() + ":";
            // Lines are rebuilt from their trimmed text, so "if x {\n  y\n}" with a four-space
            // unit gives "if x:" and "    y". Blank lines stay empty.
            result.Add(s.Length == 0 ? "" : string.Concat(Enumerable.Repeat(unit, depth)) + s);
            if (bOpen) depth++;
        }
        return string.Join("\n", result);
    }
}
}
