using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EdSharp.Shell;
using Xunit;

public class EditorMiscTests
{
    // Answers the command's dialogs in order: text for an input box, an item (or index) for a pick,
    // "Y"/"N" for a confirm; null cancels.
    public static void Answer(params object[] answers)
    {
        foreach (var answer in answers) Brinotia.Lbc.Answers.Enqueue(answer);
    }

    [Fact]
    public void ItemCommandsKeepNumberOrderReverseAndCompare()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("pear\napple\npear\nfig\n");
            Assert.Equal("3 items", ed.Run("Keep Unique Items"));
            Assert.Equal("pear\napple\nfig\n", ed.Box.Text);
            ed.Run("Order Items");
            Assert.Equal("apple\nfig\npear\n", ed.Box.Text);
            ed.Run("Reverse Items");
            Assert.Equal("pear\nfig\napple\n", ed.Box.Text);
            Answer("7");
            ed.Box.Select(0, 8);
            ed.Run("Number Items");
            Assert.Equal("7. pear\n8. fig\napple\n", ed.Box.Text);
            Answer("x");
            Assert.Equal("Not a number", ed.Run("Number Items"));
            Assert.Equal("No other window", ed.Run("List Different Items"));
            var other = ed.NewDocument("apple\nkiwi");
            Answer(0);
            Assert.Equal("1 items", ed.Run("Query Common Items"));
            Assert.Equal("apple", ed.Box.Text);
            other.Activate();
            Answer(0);
            Assert.Equal("3 items", ed.Run("List Different Items"));
            Assert.Equal("kiwi\n7. pear\n8. fig", ed.Box.Text);
        }
    }

    [Fact]
    public void PyBraceAndPyDentTurnBlocksAround()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("if x:\n    y()\n    while z:\n        w()\n\nprint(x)\n");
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
            Answer("loop");
            Assert.Equal("Saved snippet loop", ed.Run("Save Snippet"));
            Assert.True(File.Exists(Path.Combine(ed.Dir, "Snippets", "loop.txt")));
            ed.Box.Select(0, 0);
            Answer("loop");
            ed.Run("Invoke Snippet");
            Assert.Equal("for (;;) {}for (;;) {}", ed.Box.Text);
            Answer(0);
            Assert.Equal("loop.txt", ed.Run("View Snippet"));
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
            Assert.Equal("one", ed.Run("Repeat Line"));
            Assert.Equal("one\none\ntwo", ed.Box.Text);
            ed.Run("Section Break");
            Assert.Equal("one\n\fone\ntwo", ed.Box.Text);
            Answer("U+263A");
            Assert.Equal("\u263A", ed.Run("Special Character"));
            Answer("65");
            ed.Run("Special Character");
            Answer("zz");
            Assert.Equal("Not a Unicode number", ed.Run("Special Character"));
            Answer("1");
            Assert.Equal(DateTime.Today.AddDays(1).ToLongDateString(), ed.Run("Calculate Date"));
            Assert.Contains(DateTime.Today.AddDays(1).ToLongDateString(), ed.Box.Text);
            Assert.Equal(DateTime.Now.ToString().Substring(0, 8), ed.Run("Insert Time").Substring(0, 8));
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
            Answer("QuotePrefix", "| ");
            Assert.Equal("QuotePrefix=| ", ed.Run("Configuration Options"));
            Assert.Equal("| ", EdSharp.App.ReadOption("QuotePrefix", ""));
            Answer("N");
            Assert.Equal("Cancelled", ed.Run("Reset Configuration"));
            Answer("Y");
            Assert.Equal("Configuration reset", ed.Run("Reset Configuration"));
            Assert.Equal("> ", EdSharp.App.ReadOption("QuotePrefix", ""));
            ed.Run("Manual Options");
            Assert.Equal("EdSharp.ini", ed.Frame.ActiveDoc.Text);
        }
    }

    [Fact]
    public void GoToFolderAndSpecialFolderChangeTheCurrentFolder()
    {
        var before = Directory.GetCurrentDirectory();
        using (var ed = new EditorHarness())
        {
            try
            {
                Assert.Equal("No folders", ed.Run("Go to Folder"));
                var folder = Directory.CreateDirectory(Path.Combine(ed.Dir, "docs")).FullName;
                EdSharp.App.WriteData("Recent1", Path.Combine(folder, "a.txt"));
                Answer(0);
                Assert.Equal("Folder " + folder, ed.Run("Go to Folder"));
                Assert.Equal(folder, Directory.GetCurrentDirectory());
                Answer("UserProfile");
                ed.Run("Go to Special Folder");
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
            Assert.Equal("Extra speech off", ed.Run("Extra Speech Toggle"));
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
            Answer("EDSHARP_TEST", "new");
            Assert.Equal("EDSHARP_TEST=new", ed.Run("Environment Variables"));
            Assert.Equal("new", Environment.GetEnvironmentVariable("EDSHARP_TEST"));
            Answer((object)null);
            Assert.Equal("Cancelled", ed.Run("Environment Variables"));
        }
    }

    [Fact]
    public void SpellCheckThesaurusAndFormatCodeUseTheServedPackages()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("a happy wrld");
            Answer("world");
            Assert.Equal("1 misspelled words", ed.Run("Spell Check"));
            Assert.Equal("a happy world", ed.Box.Text);
            Assert.Equal("No misspelled words", ed.Run("Spell Check"));
            ed.Box.Select(4, 0);
            Answer("glad");
            Assert.Equal("glad", ed.Run("Thesaurus"));
            Assert.Equal("a glad world", ed.Box.Text);
            ed.Box.Select(ed.Box.TextLength, 0);
            ed.Box.SelectedText = " qzx";
            Assert.Equal("No synonyms for qzx", ed.Run("Thesaurus"));
            ed.Box.Text = "int f(){if(x){y();}}";
            Assert.Equal("Formatted", ed.Run("Format Code"));
            Assert.Equal("int f()\n{\n    if(x)\n    {\n        y();\n    }\n}", ed.Box.Text.TrimEnd());
        }
    }
}
