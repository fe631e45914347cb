using Xunit;

public class EditorDeleteTests
{
    [Fact]
    public void DeleteRightLeftDownUp()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("one\ntwo three\nfour");
            ed.Box.Select(7, 0);
            ed.Run("Delete Right");
            Assert.Equal("one\ntwo\nfour", ed.Box.Text);
            Assert.Equal("Nothing to delete", ed.Run("Delete Right"));
            ed.Box.Select(6, 0);
            ed.Run("Delete Left");
            Assert.Equal("one\no\nfour", ed.Box.Text);
            ed.Box.Select(5, 0);
            Assert.Equal("Delete down", ed.Run("Delete Down"));
            Assert.Equal("one\no", ed.Box.Text);
            ed.Box.Select(4, 0);
            ed.Run("Delete Up");
            Assert.Equal("o", ed.Box.Text);
        }
    }

    [Fact]
    public void DeleteHardLineParagraphAndShownLine()
    {
        using (var ed = new EditorHarness())
        {
            var sLong = string.Join(" ", new string[60]).Replace(" ", "word ");
            ed.NewDocument("a\nb\n\n\nc\n" + sLong + "\nd");
            ed.Box.Select(2, 0);
            ed.Run("Delete Paragraph");
            Assert.Equal("c\n" + sLong + "\nd", ed.Box.Text);
            ed.Run("Delete Hard Line");
            Assert.Equal(sLong + "\nd", ed.Box.Text);
            ed.Box.Select(0, 0);
            ed.Run("Delete Line");
            Assert.True(ed.Box.Text.Length > 2 && ed.Box.Text.Length < sLong.Length && ed.Box.Text.EndsWith("word \nd"));
            ed.Box.Select(ed.Box.TextLength, 0);
            ed.Run("Delete Line");
            Assert.False(ed.Box.Text.EndsWith("d"));
        }
    }

    [Fact]
    public void TrimBlanksTrimsLineEndsAndBlankRuns()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("a  \n\n \n\nb\t\nc ");
            ed.Box.Select(0, 10);
            Assert.Equal("Trim blanks, 5 lines", ed.Run("Trim Blanks"));
            Assert.Equal("a\n\nb\nc ", ed.Box.Text);
        }
    }
}
