/*
 * Starts the interactive JScript console as a separate bash process, pipes lines of input to it
 * and checks the printed text. Each test passes all its input at once through Run, which closes
 * standard input and waits for the process to exit, so every input ends with quit or exit, or
 * names a code file. Temporary files share one unique name prefix per test instance, and Dispose
 * removes them all.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Interactive JScript run as a user starts it (bash run.sh jscript [codefile]), lines piped in.
public class HostTests : IDisposable
{
    /// <summary>
    /// Three folders above the test binaries' folder; run.sh is started from here.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own prefix; ".js" and
    /// ".ini" files made from it are also matched by the wildcard in Dispose.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));

    public void Dispose() { foreach (string f in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(file) + "*")) File.Delete(f); }

    static string Run(string sInput, string sArgs = "")
    {
        var p = Process.Start(new ProcessStartInfo("bash", "run.sh jscript " + sArgs) {
            WorkingDirectory = Root, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
        // All input is written and then standard input is closed, so the console sees the end of
        // the input.
        p.StandardInput.Write(sInput);
        p.StandardInput.Close();
        // Standard output is read to the end before WaitForExit, so a full output pipe cannot
        // leave both processes waiting; "\r" is removed so expectations can use "\n" alone.
        string s = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return s.Replace("\r", "");
    }

    [Fact]
    public void StatementsPrintTheirValueOrTheirError()
    {
        // Input is not echoed, so each result follows the ">" prompt directly; a var statement
        // prints only an empty line, and "n" printing 1 shows that ++n ran once.
        string s = Run("1+2\nvar s = \"ab\"; s.toUpperCase()\nnosuch\nvar y = 1\noutput(wrap(syntax(\"Int32 Length\")))\nvar n = 0\nvar m = ++n\nn\nquit\n");
        Assert.StartsWith("Interactive JScript\n\nEnter help for options\n", s);
        Assert.Contains(">3\n", s);
        Assert.Contains(">AB\n", s);
        Assert.Contains(">nosuch is not defined\n", s);
        Assert.Contains(">\n\n>Int32 = Length\n", s);
        Assert.Contains(">\n\n>1\n", s);
    }

    [Fact]
    public void LineEndingInSpaceUnderscoreContinuesUnderTheUnderscorePrompt()
    {
        // The continuation prompt "_" replaces ">" until the joined statement "1 + 2" completes
        // and prints 3.
        Assert.Contains(">_3\n", Run("1 + _\n2\nquit\n"));
    }

    [Fact]
    public void HelpClsClearAndPause()
    {
        // new Array(31).join("x\n") gives 30 lines of x, which is enough to bring the pause prompt
        // while pause is on.
        string s = Run("help\ncls\nclear\nnew Array(31).join(\"x\\n\")\npause off\nnew Array(31).join(\"y\\n\")\npause on\nquit\n");
        Assert.Contains("quit = end this program\n", s);
        // Splitting on the prompt text gives one more piece than there are prompts, so this
        // requires exactly two.
        Assert.Equal(2, s.Split(new[] { "Press any key to continue ..." }, StringSplitOptions.None).Length - 1);
        Assert.Contains("x\n\nPress any key to continue ...x\n", s);
        Assert.DoesNotContain("Press any key to continue ...y", s);
    }

    [Fact]
    public void LogCommands()
    {
        // "log on" before any file is named only prints the message; after "log FileName", a later
        // "log on" resumes the same file.
        string s = Run("log on\nlog " + file + "\n5*5\nlog off\n6*6\nlog show\nlog on\n7*7\nlog clipboard\nquit\n");
        Assert.Contains(">No log file!  Enter the command\n\nlog FileName\n", s);
        Assert.Contains(">log off " + file + "\n>5*5\n25\n>log off\n\n>", s);
        Assert.Contains("Done!", s);
        // Read straight from disk, not through Run, so the CRLF endings remain; "6*6" and "log
        // show", entered while logging was off, are absent.
        Assert.Equal(">5*5\r\n25\r\n>log off\r\n>7*7\r\n49\r\n>log clipboard\r\nDone!\r\n>quit\r\n", File.ReadAllText(file));
    }

    [Fact]
    public void HistoryCommands()
    {
        // History starts with the banner lines and includes commands such as "pause off"; GetText
        // returns the history that "history clipboard" stored, and JScript prints the .NET Boolean
        // as True.
        string s = Run("pause off\n2*3\nhistory show\nhistory clipboard\nClipboard.GetText().length > 0\nhistory clear\nhistory show\nquit\n");
        Assert.Contains(">Interactive JScript\nEnter help for options\n>pause off\n>2*3\n6\n>history show\n", s);
        Assert.Contains(">True\n", s);
        // After "history clear", "history show" lists only itself.
        Assert.EndsWith(">>>history show\n\n\n>", s);
    }

    [Fact]
    public void EvalAndClipboardCommands()
    {
        File.WriteAllText(file + ".js", "var a = 6\na * 7");
        // The evaluated file leaves a = 6 defined, so "a + 1" from the clipboard gives 7 for both
        // "eval clipboard" and the bare "clipboard" command, each echoing the code first.
        string s = Run("eval " + file + ".js\neval " + file + ".none\nClipboard.SetText(\"a + 1\")\neval clipboard\nclipboard\nquit\n");
        Assert.Contains(">var a = 6\na * 7\n\n42\n", s);
        Assert.Contains(">File not found!\n", s);
        Assert.Contains(">a + 1\n\n7\n\n>a + 1\n\n7\n", s);
    }

    [Fact]
    public void QuitAndExitEndTheConsole()
    {
        // Lines after quit or exit are never evaluated, so 3 never appears.
        Assert.DoesNotContain("3", Run("quit\n1+2\n"));
        Assert.DoesNotContain("3", Run("exit\n1+2\n"));
    }

    [Fact]
    public void CodeFileRunsInsteadOfTheConsole()
    {
        File.WriteAllText(file + ".js", "Ini.WriteValue('" + file + ".ini', 'A', 'k', 'v')\nprint(Ini.ReadValue('" + file + ".ini', 'A', 'k', ''))\noutput(1+1)");
        // With a code file argument, the piped "1+2" is never evaluated; the value written with
        // WriteValue comes back from ReadValue as "v".
        Assert.Equal("v\n2\n\n", Run("1+2\n", file + ".js"));
    }

    [Fact]
    public void NetAndDirListEveryKindUnderItsHeading()
    {
        // "dir" of an undefined name gives the script error; "net" of the static File class prints
        // empty constructors, events and fields headings, and "dir" of a string lists String
        // members.
        string s = Run("dir nosuch\npause off\nnet System.IO.File\ndir \"abc\"\nquit\n");
        Assert.Contains("Enter help for options\n\n>nosuch is not defined\n", s);
        Assert.Contains(">constructors\n\n\n\n\n\nevents\n\n\n\n\n\nfields\n\n\n\n\n\nmethods\n\nIO.StreamReader = OpenText(String)\n", s);
        Assert.Contains("String = ReadAllText(String)\n", s);
        Assert.Contains(">constructors\n\nString(Char[])\n", s);
        Assert.Contains("fields\n\nString Empty\n", s);
        Assert.Contains("properties\n\nInt32 = Length\nChar = Chars [Int32]\n", s);
    }

    [Fact]
    public void EachListingListsOneKind()
    {
        // Each command prints members of one kind only, with methods and properties shown as "Type
        // = Name(...)".
        string s = Run("pause off\nconstructors System.Windows.Forms.Form\nevents System.Windows.Forms.Form\nfields Int32\nmethods System.Math\nproperties System.Drawing.Point\nquit\n");
        Assert.Contains(">Form()\n", s);
        Assert.Contains(">EventHandler Activated\n", s);
        Assert.Contains("Windows.Forms.FormClosingEventHandler FormClosing\n", s);
        Assert.Contains(">Int32 MaxValue\nInt32 MinValue\n", s);
        Assert.Contains("Double = Sqrt(Double)\n", s);
        Assert.Contains(">Boolean = IsEmpty\nInt32 = X\nInt32 = Y\n", s);
    }

    [Fact]
    public void DocPrintsTheMembersXmlDocumentation()
    {
        // Each overload's signature is followed by its XML summary; the Ini method has no
        // documentation text, so only empty lines follow it.
        string s = Run("pause off\ndoc System.String Trim\ndoc System.Windows.Forms.Form\ndoc Brinotia.Ini ReadValue\nquit\n");
        Assert.Contains(">String = Trim() \nRemoves all leading and trailing white-space characters from\nthe current String object.\nReturns The string", s);
        Assert.Contains("String = Trim(Char[]) \nRemoves all leading and trailing occurrences", s);
        Assert.Contains(">Form() \nInitializes a new instance of the Windows class.\n", s);
        Assert.Contains(">String = ReadValue(String, String, String, String) \n\n\n\n>", s);
    }

    [Fact]
    public void ComObjectsAndLibListTheTypeLibrary()
    {
        // "com" and "lib" print type-library signatures, so parameters appear as Variant or ByRef.
        string s = Run("pause off\nvar f = new Form()\ncom f Text\ncom f PreProcessControlMessage\nobjects f zzz\nlib f FormBorderStyle\nquit\n");
        Assert.Contains(">Form\nString = Text\n", s);
        Assert.Contains("Void = TextChanged(Variant sender, EventArgs e)\n", s);
        Assert.Contains("= PreProcessControlMessage(ByRef Message msg)\n", s);
        Assert.Contains("\nButton\n", s);
        Assert.Contains("\nForm\nFormBorderStyle = FormBorderStyle\n", s);
        Assert.Contains("\n\nFormBorderStyle\n\n", s);
    }

    [Fact]
    public void DosWaitsAndPrintsErrorsFirstCmdStartsWithoutWaiting()
    {
        // dos waits and prints standard error before standard output; cmd returns at once, so the
        // test polls up to 50 × 100 ms = 5 s for the file.
        string s = Run("dos echo out; echo err 1>&2\ncmd echo started > " + file + "\nquit\n");
        Assert.Contains(">err\n\n\nout\n", s);
        for (int i = 0; i < 50 && !File.Exists(file); i++) Thread.Sleep(100);
        Assert.Equal("started", File.ReadAllText(file).Trim());
    }

    [Fact]
    public void ComCreateComGetAndWeInit()
    {
        // Only comCreate succeeds here; comGet prints the ActiveX message and weInit prints
        // "Error!".
        string s = Run("comCreate(\"TLI.TLIApplication\").ClassInfoFromObject(new Form()).Name\ncomGet(\"TLI.TLIApplication\")\nweInit\nquit\n");
        Assert.Contains(">Form\n", s);
        Assert.Contains(">Cannot create ActiveX component.\n", s);
        Assert.Contains(">Error!\n", s);
    }
}
