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
}
