/*
 * Checks that window commands report "No document" when none is open and otherwise move the active
 * document and return its title.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class EditorWindowTests
{
    [Fact]
    public void WindowCommandsMoveBetweenDocuments()
    {
        using (var ed = new EditorHarness())
        {
            Assert.Equal("No document", ed.Run("Next Window"));
            var first = ed.NewDocument("one");
            var second = ed.NewDocument("two");
            // From the second document, Next Window wraps to the first, and the result is the
            // title of the document it activates.
            Assert.Equal("Untitled", ed.Run("Next Window"));
            Assert.Same(first, ed.Frame.ActiveDoc);
            ed.Run("Prior Window");
            Assert.Same(second, ed.Frame.ActiveDoc);
            Assert.Equal("Cascade", ed.Run("Cascade"));
        }
    }
}
