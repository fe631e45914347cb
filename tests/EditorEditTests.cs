using System.Windows.Forms;
using Xunit;

public class EditorEditTests
{
    [Fact]
    public void SelectAndUnselectAll()
    {
        using (var ed = new EditorHarness())
        {
            Assert.Equal("No document", ed.Run("Select All"));
            ed.NewDocument("one two");
            ed.Box.Select(3, 0);
            ed.Run("Select All");
            Assert.Equal("one two", ed.Box.SelectedText);
            ed.Run("Unselect All");
            Assert.Equal(0, ed.Box.SelectionLength);
        }
    }

    [Fact]
    public void CopyCutAppendPasteUseTheClipboard()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("one\ntwo\nthree");
            ed.Box.Select(5, 0);
            Assert.Equal("Copy line", ed.Run("Copy"));
            Assert.Equal("two\n", Clipboard.GetText());
            ed.Box.Select(0, 3);
            ed.Run("Copy Append");
            Assert.Equal("two\none", Clipboard.GetText());
            ed.Run("Cut");
            Assert.Equal("\ntwo\nthree", ed.Box.Text);
            ed.Box.Select(1, 0);
            ed.Run("Cut Append");
            Assert.Equal("\nthree", ed.Box.Text);
            Assert.Equal("onetwo\n", Clipboard.GetText());
            ed.Run("Paste");
            Assert.Equal("\nonetwo\nthree", ed.Box.Text);
            ed.Run("Copy All");
            Assert.Equal("\nonetwo\nthree", Clipboard.GetText());
            ed.Run("Append from Clipboard");
            Assert.Equal("\nonetwo\nthree\nonetwo\nthree", ed.Box.Text);
            ed.Box.Select(1, 3);
            ed.Run("Copy Rich Text");
            Assert.Contains("one", (string)Clipboard.GetData(DataFormats.Rtf));
            ed.Box.Select(1, 0);
            Assert.Equal("No selection", ed.Run("Copy Rich Text"));
        }
    }

    [Fact]
    public void UndoAndRedoStepThroughChanges()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("ab cd\nef");
            Assert.Equal("Nothing to undo", ed.Run("Undo"));
            ed.Box.Select(0, 5);
            ed.Run("Upper Case");
            ed.Run("Delete Down");
            Assert.Equal("", ed.Box.Text);
            ed.Run("Undo");
            Assert.Equal("AB CD\nef", ed.Box.Text);
            ed.Run("Undo");
            Assert.Equal("ab cd\nef", ed.Box.Text);
            ed.Run("Redo");
            Assert.Equal("AB CD\nef", ed.Box.Text);
        }
    }

    [Fact]
    public void StartCompleteAndReselect()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("alpha beta gamma");
            Assert.Equal("No start of selection", ed.Run("Complete Selection"));
            ed.Box.Select(11, 0);
            ed.Run("Start Selection");
            ed.Box.Select(6, 0);
            ed.Run("Complete Selection");
            Assert.Equal("beta ", ed.Box.SelectedText);
            ed.Box.Select(0, 0);
            ed.Run("Reselect");
            Assert.Equal("beta ", ed.Box.SelectedText);
        }
    }

    [Fact]
    public void SelectChunkTakesTheChunkThenTheNext()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("say x.y  z\n");
            ed.Box.Select(6, 0);
            Assert.Equal("x.y", ed.Run("Select Chunk"));
            Assert.Equal("z", ed.Run("Select Chunk"));
            Assert.Equal("No chunk", ed.Run("Select Chunk"));
        }
    }

    [Fact]
    public void QuoteAndUnquoteWholeLinesEvenWhenWrapped()
    {
        using (var ed = new EditorHarness())
        {
            var sLong = string.Join(" ", new string[60]).Replace(" ", "word ");
            ed.NewDocument("a\n" + sLong + "\nb");
            ed.Box.Select(3, 0);
            Assert.Equal("Quote 1 lines", ed.Run("Quote"));
            Assert.Equal("a\n> " + sLong + "\nb", ed.Box.Text);
            ed.Box.Select(0, ed.Box.TextLength);
            ed.Run("Quote");
            ed.Run("Unquote");
            ed.Run("Unquote");
            Assert.Equal("a\n" + sLong + "\nb", ed.Box.Text);
        }
    }

    [Fact]
    public void CaseCommandsChangeSelectionOrCharacter()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("hello WORLD again");
            ed.Box.Select(0, 11);
            ed.Run("Upper Case");
            Assert.Equal("HELLO WORLD again", ed.Box.Text);
            ed.Run("Lower Case");
            Assert.Equal("hello world again", ed.Box.Text);
            ed.Box.Select(0, 17);
            ed.Run("Proper Case");
            Assert.Equal("Hello World Again", ed.Box.Text);
            ed.Box.Select(0, 5);
            ed.Run("Swap Case");
            Assert.Equal("hELLO World Again", ed.Box.Text);
            ed.Box.Select(12, 0);
            ed.Run("Lower Case");
            Assert.Equal("hELLO World again", ed.Box.Text);
            Assert.Equal(12, ed.Box.SelectionStart);
            ed.Box.Select(17, 0);
            Assert.Equal("No character", ed.Run("Upper Case"));
        }
    }

    [Fact]
    public void JoinLinesMakesEachParagraphOneLine()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("one\n  two \nthree\n\nfour\nfive");
            Assert.Equal("Join 3 lines", ed.Run("Join Lines"));
            Assert.Equal("one two three\n\nfour five", ed.Box.Text);
        }
    }

    [Fact]
    public void NewLinesFollowIndentMode()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("    abc");
            ed.Box.Select(7, 0);
            ed.Run("Enter New Line");
            ed.Run("Indent New Line");
            Assert.Equal("    abc\n\n", ed.Box.Text);
            ed.Box.Select(5, 0);
            ed.Run("Indent New Line");
            Assert.Equal("    a\n    bc\n\n", ed.Box.Text);
            Assert.Equal("Indent mode on", ed.Run("Indent Mode"));
            ed.Box.Select(12, 0);
            ed.Run("Enter New Line");
            Assert.Equal("    a\n    bc\n    \n\n", ed.Box.Text);
            ed.Box.Select(7, 0);
            ed.Run("Indent New Line Prior");
            Assert.Equal("    a\n    \n    bc\n    \n\n", ed.Box.Text);
            Assert.Equal(10, ed.Box.SelectionStart);
        }
    }

    [Fact]
    public void IndentOutdentAndAlign()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("  if\nx\n\ty");
            ed.Box.Select(5, 3);
            ed.Run("Indent");
            Assert.Equal("  if\n    x\n    \ty", ed.Box.Text);
            ed.Run("Outdent");
            ed.Run("Outdent");
            Assert.Equal("  if\nx\ny", ed.Box.Text);
            ed.Run("Align");
            Assert.Equal("  if\n  x\n  y", ed.Box.Text);
            ed.Box.Select(0, 0);
            Assert.Equal("No line above", ed.Run("Align"));
        }
    }
}
