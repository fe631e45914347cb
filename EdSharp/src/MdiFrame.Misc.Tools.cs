/*
 * Holds the Misc menu commands that run external programs, the shell, the JScript engine and the
 * web, together with their helpers. RegisterMiscToolCommands adds each command to the shared
 * commands table, and RegisterMiscCommands calls it at the end. Text goes out through
 * SelectionOrDocument and comes back through ReplaceSelectionOrDocument, Insert or NewDocument.
 * RunProgram pipes text through a console program. CompilerValue reads the current compiler's .ini
 * file, which Pick Compiler selects and which Compile, Go To Environment and the snippet commands
 * read. The lastOutput field carries the output of Compile, Prompt Command and the web utilities
 * over to Review Output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brinotia;
using EdSharp.Shell;

namespace EdSharp
{
// The Misc menu's commands that reach outside programs: spelling, thesaurus, code formatting,
// JScript, the compiler, snippets, the shell, the disc burner, translation and the web.
public partial class MdiFrame : Form
{
    // The last command's output (Review Output).
    private string lastOutput;

    /// <summary>
    /// Called from the end of RegisterMiscCommands, so these entries are added after the text
    /// commands.
    /// </summary>
    private void RegisterMiscToolCommands()
    {
        commands[this.menuMiscSpellCheck] = () =>
        {
            var box = ActiveBox;
            // at is the offset of the checked text within the box: the selection start when text
            // is selected, otherwise 0 for the whole document. Word indexes are relative to that
            // text.
            int at = box.SelectionLength > 0 ? box.SelectionStart : 0, count = 0;
            var words = Regex.Matches(SelectionOrDocument(), @"\p{L}+('\p{L}+)*").Cast<Match>().ToList();
            var distinct = words.Select(m => m.Value).Distinct().ToList();
            // Each distinct word is sent once, on its own line with a leading ^, so that
            // hunspell's pipe mode checks the line as text and does not read it as a command.
            var output = RunProgram("hunspell", "-a -d " + App.ReadOption("SpellDictionary", "en_US"), string.Concat(distinct.Select(s => "^" + s + "\n")));
            // After the banner line, one block per word: "*" (right), "& word n offset: suggestions" or "# word offset".
            var blocks = output.Substring(output.IndexOf('\n') + 1).Split(new[] { "\n\n" }, StringSplitOptions.None);
            foreach (var word in words)
            {
                // Blocks come back in the same order as the words were sent, so a word's position
                // in distinct is also the index of its block.
                var result = blocks[distinct.IndexOf(word.Value)];
                if (!result.StartsWith("&") && !result.StartsWith("#")) continue;
                count++;
                // The match index plus at gives the word's current position in the box.
                box.Select(at + word.Index, word.Length);
                // The first choice, "(skip)", is index 0, and the suggestions that follow the ": "
                // come after it.
                var choices = new[] { "(skip)" }.Concat(result.Contains(": ") ? result.Substring(result.IndexOf(": ") + 2).Split(new[] { ", " }, StringSplitOptions.None) : new string[0]).ToList();
                int i = Pick("Misspelled: " + word.Value, choices, false, "");
                if (i == 0) continue;
                box.SelectedText = choices[i];
                // A replacement of a different length shifts every later word. For example,
                // replacing "acomodate" (9 characters) with "accommodate" (11) adds 2 to at.
                at += choices[i].Length - word.Length;
            }
            Say(count == 0 ? "No misspelled words" : count + " misspelled words");
        };
        commands[this.menuMiscThesaurus] = () =>
        {
            int start;
            // WordAtCursor ends the command when there is no word at the cursor, and start
            // receives the trimmed word's position.
            var word = WordAtCursor(out start);
            var synonyms = Synonyms(word);
            var synonym = synonyms[Pick("Synonym for " + word, synonyms, false, "No synonyms for " + word)];
            ActiveBox.Select(start, word.Length);
            Insert(synonym);
        };
        commands[this.menuMiscLookupTerm] = () =>
        {
            int start;
            if (ActiveBox == null) throw Stop("No document");
            // A selection is used as the term after trimming; otherwise the word at the cursor is
            // used.
            var term = ActiveBox.SelectionLength > 0 ? ActiveBox.SelectedText.Trim() : WordAtCursor(out start);
            DesktopShell.Open(App.ReadOption("LookupUrl", "https://en.wiktionary.org/wiki/") + Uri.EscapeDataString(term));
            Say("Lookup " + term);
        };
        commands[this.menuMiscTranslateLanguage] = () =>
        {
            if (ActiveBox == null) throw Stop("No document");
            // The neutral cultures, without the invariant culture whose name is empty, provide
            // English language names such as "French". Distinct drops repeated names.
            var languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.Name.Length > 0).Select(c => c.EnglishName).Distinct().ToList();
            var language = languages[Pick("Language", languages, true, "No languages")];
            NewDocument(TranslationService.Translate(SelectionOrDocument(), language), "");
            Say("Translated to " + language);
        };
        commands[this.menuMiscFormatCode] = () =>
        {
            // Carriage returns are removed before the text reaches astyle, and again from its
            // output, so the box only receives \n line breaks.
            var code = RunProgram("astyle", "--lineend=linux " + App.ReadOption("FormatCodeOptions", "--style=allman"), SelectionOrDocument().Replace("\r", ""));
            if (code.Length == 0) throw Stop("Not formatted");
            ReplaceSelectionOrDocument(code.Replace("\r", ""));
            Say("Formatted");
        };
        commands[this.menuMiscEvaluateExpression] = () =>
        {
            var box = ActiveBox;
            // SelectedText's length: Mono's SelectionLength counts a line break as two characters.
            int start, end = box.SelectionStart + box.SelectedText.Length;
            // With no selection, the whole hard line at the cursor is evaluated.
            if (box.SelectionLength == 0) LineBounds(box.SelectionStart, out start, out end);
            else start = box.SelectionStart;
            var result = Evaluate(box.Text.Substring(start, end - start));
            box.Select(end, 0);
            // The result goes on a new line after the evaluated text, and the evaluated text is
            // left unchanged.
            box.SelectedText = "\n" + result;
            Say(result);
        };
        commands[this.menuMiscReplaceTokens] = () =>
        {
            var s = SelectionOrDocument();
            int count = 0;
            // Only the keys of the Tokens section that occur in the text are handled, in the order
            // the section lists them.
            foreach (var token in Ini.ReadKeys(App.ConfigFile, "Tokens").Where(s.Contains))
            {
                // Occurrences are counted before the replacement, and each token's value is run as
                // JScript to get its replacement text.
                count += Regex.Matches(s, Regex.Escape(token)).Count;
                s = s.Replace(token, Evaluate(Ini.ReadValue(App.ConfigFile, "Tokens", token, "")));
            }
            if (count == 0) throw Stop("No tokens");
            ReplaceSelectionOrDocument(s);
            Say(count + " tokens replaced");
        };
        commands[this.menuMiscTransformFiles] = () =>
        {
            var files = ListedFiles();
            // Only lines with an = after their first character count as rules. The split is at the
            // first =, so "a=b=c" replaces "a" with "b=c", and Util.Literalize is applied to both
            // sides.
            var rules = File.ReadAllLines(Ask("File of find=replace lines", "")).Where(s => s.IndexOf('=') > 0)
                .Select(s => s.Split(new[] { '=' }, 2).Select(Util.Literalize).ToArray()).ToList();
            if (rules.Count == 0) throw Stop("No find=replace lines");
            // The rules run in file order, so each rule sees the text the earlier rules produced.
            foreach (var file in files) File.WriteAllText(file, rules.Aggregate(File.ReadAllText(file), (s, rule) => s.Replace(rule[0], rule[1])));
            Say("Transformed " + files.Count + " files");
        };
        commands[this.menuMiscGoToEnvironment] = () =>
        {
            var environment = CompilerValue("Environment");
            if (environment.Length == 0) throw Stop("No environment for " + CompilerName);
            DesktopShell.Open(environment);
            Say("Environment " + environment);
        };
        commands[this.menuMiscCompile] = () =>
        {
            var doc = ActiveDoc;
            var command = CompilerValue("Compile");
            if (doc.FilePath.Length == 0) throw Stop("No file");
            if (command.Length == 0) throw Stop("No compile command for " + CompilerName);
            // The file is saved first so that the compiler reads what is in the window; %1 in the
            // command becomes the file path.
            doc.Save(doc.FilePath);
            lastOutput = CommandPrompt.Run(command.Replace("%1", doc.FilePath), Path.GetDirectoryName(doc.FilePath)).Trim();
            var pattern = CompilerValue("ErrorPattern");
            // Group 1 of ErrorPattern must capture a line number, and only the first match moves
            // the cursor.
            var error = Regex.Match(lastOutput, pattern.Length == 0 ? "$^" : pattern);
            if (error.Success) GoToLine(int.Parse(error.Groups[1].Value));
            Say(lastOutput.Length == 0 ? "Compiled" : lastOutput);
        };
        commands[this.menuMiscPickCompiler] = () =>
        {
            // Compiler names are the .ini files beside the program and in DataDir. EdSharp.ini is
            // left out, and a name present in both places is listed once.
            var names = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.ini").Concat(Directory.GetFiles(App.DataDir, "*.ini"))
                .Select(Path.GetFileNameWithoutExtension).Where(s => s != "EdSharp").Distinct().ToList();
            var name = names[Pick("Compiler", names, true, "No compilers")];
            App.WriteData("Compiler", name);
            Say("Compiler " + name);
        };
        commands[this.menuMiscPromptCommand] = () =>
        {
            lastOutput = CommandPrompt.Run(Ask("Command", ""), Directory.GetCurrentDirectory()).Trim();
            Say(lastOutput.Length == 0 ? "No output" : lastOutput);
        };
        commands[this.menuMiscReviewOutput] = () =>
        {
            if (lastOutput == null) throw Stop("No output");
            NewDocument(lastOutput, "");
            Say("Output");
        };
        commands[this.menuMiscSaveSnippet] = () =>
        {
            var name = Ask("Snippet name", "");
            var extension = CompilerValue("Extension");
            // An Extension value should include its dot, and ".txt" is used when there is none.
            File.WriteAllText(Path.Combine(SnippetFolder, name + (extension.Length == 0 ? ".txt" : extension)), SelectionOrDocument());
            Say("Saved snippet " + name);
        };
        commands[this.menuMiscInvokeSnippet] = () => Insert(File.ReadAllText(PickSnippet()));
        commands[this.menuMiscViewSnippet] = () =>
        {
            var file = PickSnippet();
            OpenFile(file);
            Say(Path.GetFileName(file));
        };
        commands[this.menuMiscExplorerFolder] = () =>
        {
            var folder = PickFolder();
            DesktopShell.Open(folder, "explore");
            Say("Explorer " + folder);
        };
        commands[this.menuMiscCommandPrompt] = () =>
        {
            var folder = PickFolder();
            CommandPrompt.Open(folder);
            Say("Command prompt " + folder);
        };
        commands[this.menuMiscBurnToCD] = () =>
        {
            var files = ListedFiles();
            DiscBurner.Burn(files.Select(Path.GetFullPath));
            Say("Burned " + files.Count + " files");
        };
        commands[this.menuMiscWebDownload] = () =>
        {
            var address = new Uri(Ask("Page address", "http://"));
            using (var client = new WebClient())
            {
                // The href values stop at a quote or #, are HTML-decoded and are resolved against
                // the page address, which turns relative links into absolute ones. Only http and
                // https schemes are kept.
                var links = Regex.Matches(client.DownloadString(address), @"href\s*=\s*[""']([^""'#]+)", RegexOptions.IgnoreCase).Cast<Match>()
                    .Select(m => new Uri(address, WebUtility.HtmlDecode(m.Groups[1].Value))).Where(u => u.Scheme.StartsWith("http")).Distinct().ToList();
                if (links.Count == 0) throw Stop("No links");
                int i = Pick("Link to download", new[] { "All links" }.Concat(links.Select(u => u.AbsoluteUri)).ToList(), false, "");
                // Index 0 is "All links", so a pick of i > 0 downloads only links[i - 1].
                foreach (var link in i == 0 ? links : links.GetRange(i - 1, 1))
                {
                    var name = Path.GetFileName(link.LocalPath);
                    // A link whose path ends in "/" has no file name and is saved as index.html.
                    // Files go into the current folder and replace any file with the same name.
                    client.DownloadFile(link, Path.Combine(Directory.GetCurrentDirectory(), name.Length == 0 ? "index.html" : name));
                }
                Say("Downloaded " + (i == 0 ? links.Count : 1) + " files");
            }
        };
        commands[this.menuMiscWebClientUtilities] = () =>
        {
            var names = Ini.ReadKeys(App.ConfigFile, "WebClientUtilities");
            var name = names[Pick("Web utility", names, true, "No web utilities")];
            // The utility's value in WebClientUtilities is a command line that runs in the current
            // folder.
            lastOutput = CommandPrompt.Run(Ini.ReadValue(App.ConfigFile, "WebClientUtilities", name, ""), Directory.GetCurrentDirectory()).Trim();
            Say(lastOutput.Length == 0 ? name : lastOutput);
        };
    }

    // Runs a program with text on its input and gives back its output.
    private static string RunProgram(string sProgram, string sArguments, string sInput)
    {
        // Redirection requires UseShellExecute to be false, and the output is decoded as UTF-8.
        var info = new ProcessStartInfo(sProgram, sArguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
        using (var process = Process.Start(info))
        {
            // Writing the input on another task while this thread reads the output keeps the two
            // pipes from filling up and blocking each other.
            var writing = Task.Run(() =>
            {
                // The writer uses UTF-8 without a byte order mark, and disposing it closes
                // standard input so the program sees the end of its input.
                using (var writer = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false))) writer.Write(sInput);
            });
            var sOutput = process.StandardOutput.ReadToEnd();
            writing.Wait();
            process.WaitForExit();
            return sOutput;
        }
    }

    // The word at the cursor (letters, digits, inner apostrophes and hyphens); its start in iStart.
    private string WordAtCursor(out int iStart)
    {
        var s = ActiveBox.Text;
        // i moves left and j moves right over letters, digits, apostrophes and hyphens. For "say
        // don't go" with the cursor inside "don't", they stop at the spaces around it.
        int i = ActiveBox.SelectionStart, j = i;
        while (i > 0 && (char.IsLetterOrDigit(s[i - 1]) || "'-".IndexOf(s[i - 1]) >= 0)) i--;
        while (j < s.Length && (char.IsLetterOrDigit(s[j]) || "'-".IndexOf(s[j]) >= 0)) j++;
        iStart = i;
        // Leading and trailing quotes and hyphens are trimmed, so "'hello-" gives "hello".
        var word = s.Substring(i, j - i).Trim('\'', '-');
        if (word.Length == 0) throw Stop("No word at cursor");
        // Trimming may move the start: for "'tis" found at i, the word "tis" starts at i + 1.
        iStart = s.IndexOf(word, i);
        return word;
    }

    // The synonyms of a word in the thesaurus (option Thesaurus names its .idx and .dat files).
    private static List<string> Synonyms(string sWord)
    {
        var sBase = App.ReadOption("Thesaurus", "/usr/share/mythes/th_en_US_v2");
        var sKey = sWord.ToLower() + "|";
        // Each index line is "word|offset", with the word in lower case, so the key includes the
        // bar to stop "cat" from matching "cats|...".
        var entry = File.ReadLines(sBase + ".idx").FirstOrDefault(s => s.StartsWith(sKey));
        var list = new List<string>();
        if (entry == null) return list;
        using (var file = File.OpenRead(sBase + ".dat"))
        {
            // The offset is a byte position in the .dat file.
            file.Seek(long.Parse(entry.Substring(sKey.Length)), SeekOrigin.Begin);
            var reader = new StreamReader(file, Encoding.UTF8);
            // "word|n", then n lines of "(part of speech)|synonym|synonym (similar term)|...".
            int count = int.Parse(reader.ReadLine().Split('|')[1]);
            // The first field of each meaning is its part of speech and is skipped. A trailing
            // parenthesized note is removed, so "big (similar term)" becomes "big".
            for (int i = 0; i < count; i++) list.AddRange(reader.ReadLine().Split('|').Skip(1).Select(s => Regex.Replace(s, @"\s*\([^)]*\)$", "")));
        }
        // The looked-up word is removed whatever its case, and duplicates from several meanings
        // are removed.
        return list.Where(s => !s.Equals(sWord, StringComparison.OrdinalIgnoreCase)).Distinct().ToList();
    }

    // Evaluates JScript code with the project's JScript runtime and gives the result as text.
    private static string Evaluate(string sCode)
    {
        // A new engine is created for each call, so no variables carry over from one evaluation to
        // the next.
        return Microsoft.JScript.Convert.ToString(Microsoft.JScript.Eval.JScriptEvaluate(sCode, Microsoft.JScript.Vsa.VsaEngine.CreateEngine()));
    }

    private void GoToLine(int iLine)
    {
        var s = ActiveBox.Text;
        int at = 0;
        for (int i = 1; i < iLine && at >= 0; i++) at = s.IndexOf('\n', at) + 1;
        ActiveBox.Select(Math.Max(at, 0), 0);
    }

    private static string CompilerName
    {
        // Stored in the data file by Pick Compiler, with "Default" as the default.
        get { return App.ReadData("Compiler", "Default"); }
    }

    // A value in section Data of the current compiler's configuration, DataDir/<Compiler>.ini, which
    // is copied there from the one shipped beside the program on first use.
    private static string CompilerValue(string sKey)
    {
        var sFile = Path.Combine(App.DataDir, CompilerName + ".ini");
        var sShipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CompilerName + ".ini");
        // The shipped file is copied only when DataDir has none, so edits to the copy in DataDir
        // are kept.
        if (!File.Exists(sFile) && File.Exists(sShipped)) File.Copy(sShipped, sFile);
        return Ini.ReadValue(sFile, "Data", sKey, "");
    }

    // The current compiler's snippet folder (its Snippets value, relative to DataDir).
    private static string SnippetFolder
    {
        get
        {
            // A relative Snippets value is resolved under DataDir, and CreateDirectory makes the
            // folder if needed so the listing and saving code can rely on it.
            var sFolder = Path.Combine(App.DataDir, CompilerValue("Snippets").Length == 0 ? "Snippets" : CompilerValue("Snippets"));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }
    }

    private string PickSnippet()
    {
        var files = Directory.GetFiles(SnippetFolder).OrderBy(s => s).ToList();
        // Names are shown without their extensions, and the index is taken back into the sorted
        // full paths.
        return files[Pick("Snippet", files.Select(Path.GetFileNameWithoutExtension).ToList(), false, "No snippets")];
    }

    private string PickFolder()
    {
        var folders = new[] { AppDomain.CurrentDomain.BaseDirectory, App.DataDir, Directory.GetCurrentDirectory() };
        // The labels are in the same order as folders, so the picked index selects the matching
        // path.
        return folders[Pick("Folder", new[] { "Program folder", "Data folder", "Current folder" }, false, "")];
    }
}
}
