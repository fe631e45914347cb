/*
 * Exercises the editor's miscellaneous commands end to end. Each test opens a fresh EditorHarness,
 * puts documents or files in its data folder, runs commands by caption, and checks the status
 * text, the active box, files written, or requests recorded by DesktopShell, TranslationService,
 * CommandPrompt and DiscBurner. The static Run here answers each dialog a command opens, in answer
 * order, and the Help tests call it too. Tests that change the current folder put it back in a
 * finally block, because that folder is shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EdSharp.Shell;
using Xunit;

public class EditorMiscTests
{
    // Runs a command whose dialogs get these answers in turn: a pick list its item (text, or index as
    // shown), an input box its text, a confirm or message box its button ("Y", "N", "OK"); null
    // presses Escape.
    public static string Run(EditorHarness ed, string sCaption, params object[] answers)
    {
        // Each answer becomes one handler, and the handlers reach DialogDriver.Run as an array in
        // answer order; they only fill the dialog and press a button, while the command's result
        // still comes from ed.Run.
        return DialogDriver.Run(() => ed.Run(sCaption), answers.Select(answer => (Action<Form>)(form =>
        {
            if (answer == null)
            {
                DialogDriver.Key(form, Keys.Escape);
                return;
            }
            // All walks nested containers too, so the list, box and buttons are found wherever the
            // dialog puts them; only the first ListBox and the first editable TextBox are used.
            var controls = All(form).ToList();
            var list = controls.OfType<ListBox>().FirstOrDefault();
            var box = controls.OfType<TextBox>().FirstOrDefault(t => !t.ReadOnly);
            // An int is taken as the index directly. A string picks the item whose whole text
            // equals it; FindStringExact returns -1 when none does, which leaves the list with no
            // selection.
            if (list != null) list.SelectedIndex = answer is int ? (int)answer : list.FindStringExact((string)answer);
            else if (box != null) box.Text = (string)answer;
            // A dialog with a list or an input box is confirmed with OK. Otherwise the answer
            // names the button, with "Y" and "N" mapped to the Yes and No captions, and an int
            // answer there fails the string cast.
            var button = list != null || box != null ? "OK" : (string)answer == "Y" ? "Yes" : (string)answer == "N" ? "No" : (string)answer;
            // Ampersands are dropped so captions with mnemonics still match; First throws when no
            // button has that text, which fails the test.
            controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
        })).ToArray());
    }

    static System.Collections.Generic.IEnumerable<Control> All(Control control)
    {
        // Yields every descendant, each control ahead of its own children, but not the control it
        // starts from.
        return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    [Fact]
    public void ItemCommandsKeepNumberOrderReverseAndCompare()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("pear\napple\npear\nfig\n");
            // Only the first of the two "pear" lines stays, and the remaining lines keep their
            // order.
            Assert.Equal("3 items", ed.Run("Keep Unique Items"));
            Assert.Equal("pear\napple\nfig\n", ed.Box.Text);
            ed.Run("Order Items");
            Assert.Equal("apple\nfig\npear\n", ed.Box.Text);
            ed.Run("Reverse Items");
            Assert.Equal("pear\nfig\napple\n", ed.Box.Text);
            // The first 8 characters span "pear\nfig", so only those two lines are numbered,
            // starting at 7; "apple" gets no number.
            ed.Box.Select(0, 8);
            Run(ed, "Number Items", "7");
            Assert.Equal("7. pear\n8. fig\napple\n", ed.Box.Text);
            Assert.Equal("Not a number", Run(ed, "Number Items", "x"));
            Assert.Equal("No other window", ed.Run("List Different Items"));
            var other = ed.NewDocument("apple\nkiwi");
            // Index 0 picks the other window; "apple" is the one line both share, and it becomes
            // the active box's text.
            Assert.Equal("1 items", Run(ed, "Query Common Items", 0));
            Assert.Equal("apple", ed.Box.Text);
            other.Activate();
            // From the second window, the lines found in only one of the two are listed: "kiwi"
            // from this window, then the two numbered lines from the other.
            Assert.Equal("3 items", Run(ed, "List Different Items", 0));
            Assert.Equal("kiwi\n7. pear\n8. fig", ed.Box.Text);
        }
    }

    [Fact]
    public void PyBraceAndPyDentTurnBlocksAround()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("if x:\n    y()\n    while z:\n        w()\n\nprint(x)\n");
            // Each line ending in a colon becomes a brace opener, and its closing brace goes on
            // its own line at the opener's indent; PyDent below gives back the starting text
            // exactly.
            ed.Run("PyBrace");
            Assert.Equal("if x {\n    y()\n    while z {\n        w()\n    }\n}\n\nprint(x)\n", ed.Box.Text);
            ed.Run("PyDent");
            Assert.Equal("if x:\n    y()\n    while z:\n        w()\n\nprint(x)\n", ed.Box.Text);
            Assert.Equal("4 spaces", ed.Run("Infer Indent"));
        }
    }

    [Fact]
    public void SaveInvokeAndViewSnippet()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("for (;;) {}");
            Assert.Equal("No snippets", ed.Run("Invoke Snippet"));
            // The snippet is stored as a text file named after the answer, in the Snippets folder
            // under the data folder.
            Assert.Equal("Saved snippet loop", Run(ed, "Save Snippet", "loop"));
            Assert.True(File.Exists(Path.Combine(ed.Dir, "Snippets", "loop.txt")));
            ed.Box.Select(0, 0);
            // With the cursor at 0, the snippet text goes in ahead of the existing text, which
            // doubles it.
            Run(ed, "Invoke Snippet", "loop");
            Assert.Equal("for (;;) {}for (;;) {}", ed.Box.Text);
            Assert.Equal("loop.txt", Run(ed, "View Snippet", 0));
            Assert.Equal("loop.txt", ed.Frame.ActiveDoc.Text);
        }
    }

    [Fact]
    public void LineCommandsInsertAtTheCursor()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("one\ntwo");
            ed.Box.Select(1, 0);
            // The line holding the cursor is copied below it, and the form feed from Section Break
            // then lands at 4, the start of the copy.
            Assert.Equal("one", ed.Run("Repeat Line"));
            Assert.Equal("one\none\ntwo", ed.Box.Text);
            ed.Run("Section Break");
            Assert.Equal("one\n\fone\ntwo", ed.Box.Text);
            // A "U+" prefix is read as hex digits and a plain number as decimal, so "65" adds "A"
            // right after the first character; "zz" is refused.
            Assert.Equal("\u263A", Run(ed, "Special Character", "U+263A"));
            Run(ed, "Special Character", "65");
            Assert.Equal("Not a Unicode number", Run(ed, "Special Character", "zz"));
            // The answer is a number of days from today; the long date is both reported and
            // inserted.
            Assert.Equal(DateTime.Today.AddDays(1).ToLongDateString(), Run(ed, "Calculate Date", "1"));
            Assert.Contains(DateTime.Today.AddDays(1).ToLongDateString(), ed.Box.Text);
            Assert.Equal(DateTime.Now.ToString().Substring(0, 8), ed.Run("Insert Time").Substring(0, 8));
            // The two special characters sit right after the form feed, in the order they were
            // inserted.
            Assert.StartsWith("one\n\f\u263AA", ed.Box.Text);
        }
    }

    [Fact]
    public void WrapAndGuardSetTheWindow()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("text");
            Assert.Equal("Unwrap", ed.Run("Unwrap"));
            Assert.False(ed.Box.WordWrap);
            ed.Run("Word Wrap");
            Assert.True(ed.Box.WordWrap);
            Assert.Equal("Guard document", ed.Run("Guard Document"));
            Assert.True(ed.Box.ReadOnly);
            ed.Run("No Guard");
            Assert.False(ed.Box.ReadOnly);
        }
    }

    [Fact]
    public void ConfigurationOptionsEditOpenAndReset()
    {
        using (var ed = new EditorHarness())
        {
            // The list picks the option name, the input box takes its new value, and the status
            // shows name=value.
            Assert.Equal("QuotePrefix=| ", Run(ed, "Configuration Options", "QuotePrefix", "| "));
            Assert.Equal("| ", EdSharp.App.ReadOption("QuotePrefix", ""));
            Assert.Equal("Cancelled", Run(ed, "Reset Configuration", "N"));
            Assert.Equal("Configuration reset", Run(ed, "Reset Configuration", "Y"));
            // Reset returns the options to their defaults, where the quote prefix is "> ".
            Assert.Equal("> ", EdSharp.App.ReadOption("QuotePrefix", ""));
            ed.Run("Manual Options");
            Assert.Equal("EdSharp.ini", ed.Frame.ActiveDoc.Text);
        }
    }

    [Fact]
    public void GoToFolderAndSpecialFolderChangeTheCurrentFolder()
    {
        // The current folder belongs to the whole process, so it is saved here and restored in
        // finally for the tests that follow.
        var before = Directory.GetCurrentDirectory();
        using (var ed = new EditorHarness())
        {
            try
            {
                Assert.Equal("No folders", ed.Run("Go to Folder"));
                var folder = Directory.CreateDirectory(Path.Combine(ed.Dir, "docs")).FullName;
                // Folders are offered from the recent files, so a recent file inside docs makes
                // docs the entry at index 0.
                EdSharp.App.WriteData("Recent1", Path.Combine(folder, "a.txt"));
                Assert.Equal("Folder " + folder, Run(ed, "Go to Folder", 0));
                Assert.Equal(folder, Directory.GetCurrentDirectory());
                Run(ed, "Go to Special Folder", "UserProfile");
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), Directory.GetCurrentDirectory());
            }
            finally
            {
                Directory.SetCurrentDirectory(before);
            }
        }
    }

    [Fact]
    public void ExtraSpeechToggleAndLog()
    {
        using (var ed = new EditorHarness())
        {
            // Extra speech starts on, so the first toggle turns it off; the second toggle writes
            // "Y" to the ExtraSpeech option.
            Assert.Equal("Extra speech off", ed.Run("Extra Speech Toggle"));
            Assert.Equal("No document", ed.Run("Word Wrap"));
            Assert.Equal("Extra speech on", ed.Run("Extra Speech Toggle"));
            Assert.Equal("Y", EdSharp.App.ReadOption("ExtraSpeech", ""));
            ed.Run("Word Wrap");
            Assert.Equal("2 messages", ed.Run("Extra Speech Log"));
            Assert.Equal("EdSharp\nNo document", ed.Box.Text);
        }
    }

    [Fact]
    public void EnvironmentVariablesEditsAValue()
    {
        using (var ed = new EditorHarness())
        {
            Environment.SetEnvironmentVariable("EDSHARP_TEST", "old");
            // The list answer names the variable and the input answer is its new value, which is
            // set for this process.
            Assert.Equal("EDSHARP_TEST=new", Run(ed, "Environment Variables", "EDSHARP_TEST", "new"));
            Assert.Equal("new", Environment.GetEnvironmentVariable("EDSHARP_TEST"));
            Assert.Equal("Cancelled", Run(ed, "Environment Variables", (object)null));
        }
    }

    [Fact]
    public void SpellCheckThesaurusAndFormatCodeUseTheServedPackages()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("a happy wrld");
            // The one unknown word is replaced by the picked suggestion, and a second run over the
            // corrected text finds none.
            Assert.Equal("1 misspelled words", Run(ed, "Spell Check", "world"));
            Assert.Equal("a happy world", ed.Box.Text);
            Assert.Equal("No misspelled words", ed.Run("Spell Check"));
            // Position 4 lies inside "happy", which the picked synonym replaces as a whole word.
            ed.Box.Select(4, 0);
            Assert.Equal("glad", Run(ed, "Thesaurus", "glad"));
            Assert.Equal("a glad world", ed.Box.Text);
            ed.Box.Select(ed.Box.TextLength, 0);
            ed.Box.SelectedText = " qzx";
            // With the cursor at the very end, the word just before it, "qzx", is the one looked
            // up.
            Assert.Equal("No synonyms for qzx", ed.Run("Thesaurus"));
            ed.Box.Text = "int f(){if(x){y();}}";
            // Braces move onto lines of their own and each level is indented by 4 spaces; trailing
            // whitespace is trimmed before the compare.
            Assert.Equal("Formatted", ed.Run("Format Code"));
            Assert.Equal("int f()\n{\n    if(x)\n    {\n        y();\n    }\n}", ed.Box.Text.TrimEnd());
        }
    }

    [Fact]
    public void StandInsRecordLookupRunTranslateFoldersAndBurn()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("mail bob@example.org or see www.example.org/x.");
            ed.Box.Select(8, 0);
            // Position 8 is inside the mail address, which is run with a mailto: prefix.
            Assert.Equal("Run mailto:bob@example.org", ed.Run("Run at Cursor"));
            ed.Box.Select(30, 0);
            ed.Run("Run at Cursor");
            Assert.Equal("shell open http://www.example.org/x", DesktopShell.Requests.Last());
            ed.Box.Select(0, 0);
            ed.Run("Lookup Term");
            Assert.Equal("shell open https://en.wiktionary.org/wiki/mail", DesktopShell.Requests.Last());
            ed.Box.Select(2, 0);
            // Position 2 is inside the plain word "mail", where there is no address to run.
            Assert.Equal("No address at cursor", ed.Run("Run at Cursor"));
            Assert.Equal("Translated to French", Run(ed, "Translate Language", "French"));
            // The box text stays the same; only the request recorded by TranslationService carries
            // the language.
            Assert.Equal("mail bob@example.org or see www.example.org/x.", ed.Box.Text);
            Assert.StartsWith("translate French", TranslationService.Requests.Last());
            // Picking index 1 of the folder list gives the data folder in this run.
            Assert.Equal("Explorer " + ed.Dir, Run(ed, "Explorer Folder", 1));
            Run(ed, "Command Prompt", 2);
            Assert.Equal("cmd open " + Directory.GetCurrentDirectory(), CommandPrompt.Requests.Last());
            File.WriteAllText(Path.Combine(ed.Dir, "a.txt"), "a");
            ed.Box.Text = Path.Combine(ed.Dir, "a.txt") + "\n";
            // Each line of the box names a file; here one exists, so one burn request is recorded
            // and also logged to StandIns.log in the data folder.
            Assert.Equal("Burned 1 files", ed.Run("Burn to CD"));
            Assert.Equal("burn " + Path.Combine(ed.Dir, "a.txt"), DiscBurner.Requests.Last());
            Assert.Contains("burn ", File.ReadAllText(Path.Combine(ed.Dir, "StandIns.log")));
            ed.Box.Text = "nothing.txt";
            Assert.Equal("No file nothing.txt", ed.Run("Burn to CD"));
        }
    }

    [Fact]
    public void HtmlFormatAndTextContentsUseSections()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("Intro\nfirst & line\n\nsecond\n\fUsage\nrun it");
            Assert.Equal("2 headings", ed.Run("Text Contents"));
            Assert.StartsWith("Contents\nIntro\nUsage\n\fIntro\n", ed.Box.Text);
            // The contents block "Contents\nIntro\nUsage\n\f" is 22 characters long, so this cuts
            // the text back to the sections alone.
            ed.Box.Text = ed.Box.Text.Substring(22);
            ed.Run("HTML Format");
            // Each section's first line becomes an h2 heading, runs separated by blank lines
            // become paragraphs, and & is escaped as &amp;.
            Assert.Contains("<body>\n<h2>Intro</h2>\n<p>first &amp; line</p>\n<p>second</p>\n<h2>Usage</h2>\n<p>run it</p>\n</body>", ed.Box.Text);
        }
    }

    [Fact]
    public void TextConvertAndCombineReadRichTextAndHtml()
    {
        using (var ed = new EditorHarness())
        {
            var rtf = Path.Combine(ed.Dir, "a.rtf");
            var htm = Path.Combine(ed.Dir, "b.htm");
            File.WriteAllText(rtf, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Rich\par text}");
            File.WriteAllText(htm, "<html><head><style>p{}</style></head><body><h1>Head</h1><p>A &lt;b&gt; para</p></body></html>");
            ed.NewDocument(rtf + "\n" + htm + "\n");
            // The box lists one file per line, and each is converted to a .txt file beside it;
            // from the HTML, style content is dropped and entities are decoded.
            Assert.Equal("Converted 2 files", ed.Run("Text Convert"));
            Assert.Equal("Head\nA <b> para", File.ReadAllText(Path.Combine(ed.Dir, "b.txt")));
            Assert.Equal("Combined 2 files", ed.Run("Text Combine"));
            // The texts of the listed files follow one another in the box, and the RTF paragraph
            // mark becomes a line break.
            Assert.Equal("Rich\ntext\nHead\nA <b> para", ed.Box.Text);
        }
    }

    [Fact]
    public void YieldAndExtractWithRegularExpression()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("a1 b22 c333");
            // Yield only reports the count: 1, 22 and 333 match, and the text stays as it was for
            // the Extract steps below.
            Assert.Equal("3 matches", Run(ed, "Yield with Regular Expression", @"\d+"));
            Assert.Equal("No match", Run(ed, "Yield with Regular Expression", "x"));
            Assert.Equal("Cancelled", Run(ed, "Extract with Regular Expression", ""));
            Run(ed, "Extract with Regular Expression", @"\d{2,}");
            // Only runs of two or more digits match, and those matches replace the text, one per
            // line.
            Assert.Equal("22\n333", ed.Box.Text);
        }
    }

    [Fact]
    public void TransformFilesAppliesFindReplaceLines()
    {
        using (var ed = new EditorHarness())
        {
            var file = Path.Combine(ed.Dir, "t.txt");
            File.WriteAllText(file, "red fox");
            // Each rule line is find=replace; the file holds a backslash and n after "cat", and
            // that pair becomes a real line break in the output.
            File.WriteAllText(Path.Combine(ed.Dir, "rules.txt"), "red=blue\nfox=cat\\n\n");
            ed.NewDocument(file);
            Assert.Equal("Transformed 1 files", Run(ed, "Transform Files", Path.Combine(ed.Dir, "rules.txt")));
            Assert.Equal("blue cat\n", File.ReadAllText(file));
        }
    }

    [Fact]
    public void CompilerCommandsRunMcsAndPromptCommands()
    {
        using (var ed = new EditorHarness())
        {
            var file = Path.Combine(ed.Dir, "Hello.cs");
            File.WriteAllText(file, "class Hello\n{\n    static void Main() { }\n    int x = ;\n}\n");
            ed.Frame.OpenFile(file);
            // A newly opened file uses the Default compiler, which has no compile command until
            // another compiler is picked.
            Assert.Equal("No compile command for Default", ed.Run("Compile"));
            Assert.Equal("Compiler CSharp", Run(ed, "Pick Compiler", "CSharp"));
            Assert.Contains("error CS1525", ed.Run("Compile"));
            // After the failed compile, the cursor goes to the start of line index 3, the fourth
            // line, which the error's "(4,12)" names.
            Assert.Equal(ed.Box.GetFirstCharIndexFromLine(3), ed.Box.SelectionStart);
            ed.Run("Review Output");
            Assert.Contains("Hello.cs(4,12): error", ed.Box.Text);
            ed.Frame.OpenFile(file);
            ed.Box.Text = ed.Box.Text.Replace("int x = ;", "");
            ed.Run("Compile");
            Assert.True(File.Exists(Path.Combine(ed.Dir, "Hello.exe")));
            Assert.Equal("Environment csharp", ed.Run("Go to Environment"));
            Assert.Equal("shell open csharp", DesktopShell.Requests.Last());
            // The command runs through a shell, and both its standard output and its error text
            // are collected, one line each.
            Assert.Equal("one\ntwo", Run(ed, "Prompt Command", "echo one; echo two >&2"));
            Assert.Equal("No output", Run(ed, "Prompt Command", "true"));
        }
    }

    [Fact]
    public void WebDownloadAndWebClientUtilitiesUseHttp()
    {
        var before = Directory.GetCurrentDirectory();
        using (var ed = new EditorHarness())
        using (var server = new UpdateServer(Directory.CreateDirectory(Path.Combine(ed.Dir, "site")).FullName, 8761))
        {
            try
            {
                // The relative and the root-relative links name files on the server; the mailto
                // link is not fetched, so 2 files arrive.
                File.WriteAllText(Path.Combine(ed.Dir, "site", "index.html"), "<a href=\"a.txt\">A</a> <a href='/b.txt'>B</a> <a href=\"mailto:x@y.z\">m</a>");
                File.WriteAllText(Path.Combine(ed.Dir, "site", "a.txt"), "aaa");
                File.WriteAllText(Path.Combine(ed.Dir, "site", "b.txt"), "bbb");
                // Downloads land in the current folder, so it is pointed at an empty "down" folder
                // first.
                Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(ed.Dir, "down")).FullName);
                Assert.Equal("Downloaded 2 files", Run(ed, "Web Download", server.Url, "All links"));
                Assert.Equal("bbb", File.ReadAllText(Path.Combine(ed.Dir, "down", "b.txt")));
                Assert.Equal("No links", Run(ed, "Web Download", server.Url + "a.txt"));
                // Web Client Utilities lists the entries of the WebClientUtilities section of the
                // config file; picking "Get A" runs its command line, and the status shows what it
                // printed.
                Brinotia.Ini.WriteValue(EdSharp.App.ConfigFile, "WebClientUtilities", "Get A", "curl -s " + server.Url + "a.txt");
                Assert.Equal("aaa", Run(ed, "Web Client Utilities", "Get A"));
            }
            finally
            {
                Directory.SetCurrentDirectory(before);
            }
        }
    }

    [Fact]
    public void PathToClipboardAndPathList()
    {
        using (var ed = new EditorHarness())
        {
            var file = Path.Combine(ed.Dir, "p.txt");
            File.WriteAllText(file, "p");
            ed.NewDocument("new");
            // A new document has no file on disk, so there is no path to copy.
            Assert.Equal("No file", ed.Run("Path to Clipboard"));
            ed.Frame.OpenFile(file);
            Assert.Equal(file, ed.Run("Path to Clipboard"));
            Assert.Equal(file, Clipboard.GetText());
            // The matches for the pattern go into the box one per line; only p.txt matches here.
            Assert.Equal("1 paths", Run(ed, "Path List", Path.Combine(ed.Dir, "*.txt")));
            Assert.Equal(file, ed.Box.Text);
            Assert.Equal("No match", Run(ed, "Path List", Path.Combine(ed.Dir, "*.none")));
        }
    }

    [Fact]
    public void SetDefaultFontAndColorAppliesToAllWindows()
    {
        using (var ed = new EditorHarness())
        {
            var first = ed.NewDocument("one");
            ed.NewDocument("two");
            // The first installed family is used, so the answer is one the font list holds.
            var family = System.Drawing.FontFamily.Families[0].Name;
            Assert.Equal(family + " 14 Navy", Run(ed, "Set Default Font and Color", family, "14", "Navy"));
            Assert.Equal(14, first.Box.Font.Size);
            Assert.Equal("Navy", first.Box.ForeColor.Name);
            // The font is stored as family and size joined by a comma, and the window made below
            // also takes the color.
            Assert.Equal(family + ",14", EdSharp.App.ReadOption("DefaultFont", ""));
            Assert.Equal("Navy", ed.NewDocument("three").Box.ForeColor.Name);
        }
    }

    [Fact]
    public void EvaluateExpressionAndReplaceTokensRunJScript()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("var a = [1, 2]; a.length * 1.5\nlast");
            ed.Box.Select(3, 0);
            // With no selection, the cursor's whole line is evaluated: a.length is 2, and 2 times
            // 1.5 gives 3, which is inserted on a new line below.
            Assert.Equal("3", ed.Run("Evaluate Expression"));
            Assert.Equal("var a = [1, 2]; a.length * 1.5\n3\nlast", ed.Box.Text);
            // Characters 27 to 31 are "1.5\n3"; the value of the last statement, 3, goes on a new
            // line after the selection's last line.
            ed.Box.Select(27, 5);
            Assert.Equal("3", ed.Run("Evaluate Expression"));
            Assert.Equal("var a = [1, 2]; a.length * 1.5\n3\n3\nlast", ed.Box.Text);
            ed.Box.Select(ed.Box.TextLength - 4, 4);
            Assert.Equal("last is not defined", ed.Run("Evaluate Expression"));
            Assert.Equal("No tokens", ed.Run("Replace Tokens"));
            ed.Box.Text = "(c) %YEAR%, %YEAR%";
            // Each %YEAR% token is replaced by the current year.
            Assert.Equal("2 tokens replaced", ed.Run("Replace Tokens"));
            Assert.Equal("(c) " + DateTime.Today.Year + ", " + DateTime.Today.Year, ed.Box.Text);
        }
    }
}
