/*
 * Runs editor query commands by name through EditorHarness and checks the text each returns for a
 * chosen document, caret and selection. Each test builds documents with NewDocument, places the
 * caret or selection with Box.Select, then compares ed.Run output with exact strings, so the text
 * and offsets together fix every expected value.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class EditorQueryTests
{
    [Fact]
    public void AddressBracesIndentationAndBlock()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("f {\n  if {\n    x\n\n    y\n  }\n}");
            // Offset 8 is inside "  if {", which starts at offset 4, so the column is 8 - 4 + 1 =
            // 5; the text has 29 characters and 8 / 29 is about 27.6, which shows as 27%; only the
            // brace at offset 2 lies before the caret, giving depth 1.
            ed.Box.Select(8, 0);
            Assert.Equal("Line 2, column 5, 27%", ed.Run("Address"));
            Assert.Equal("Brace depth 1", ed.Run("Braces"));
            Assert.Equal("2 spaces", ed.Run("Indentation"));
            // On the "if {" line, Block returns the deeper-indented lines below it, keeping the
            // blank line between them and stopping before the "  }" line.
            Assert.Equal("    x\n\n    y", ed.Run("Block"));
            // Offset 15 is the x in "    x", after both opening braces; the next non-blank line
            // has the same indentation, so there is no deeper block.
            ed.Box.Select(15, 0);
            Assert.Equal("Brace depth 2", ed.Run("Braces"));
            Assert.Equal("No block", ed.Run("Block"));
            ed.Box.Select(0, 0);
            Assert.Equal("No indentation", ed.Run("Indentation"));
        }
    }

    [Fact]
    public void TopicYieldSelectedChunkReadAll()
    {
        using (var ed = new EditorHarness())
        {
            // Offsets: "  Intro  " is 1-9, "text" is 11-14, a form feed is at 15, "Second part" is
            // 17-27 and "more words here" is 29-43, so the text is 45 characters long.
            ed.NewDocument("\n  Intro  \ntext\f\nSecond part\nmore words here\n");
            // Offset 36 falls inside "words" (34-38), after the form feed, so Topic gives that
            // section's first line and Chunk gives the word under the caret.
            ed.Box.Select(36, 0);
            Assert.Equal("Second part", ed.Run("Topic"));
            Assert.Equal("words", ed.Run("Chunk"));
            ed.Box.Select(2, 0);
            // Topic trims the spaces around "Intro" and skips the empty first line.
            Assert.Equal("Intro", ed.Run("Topic"));
            Assert.Equal("No selection", ed.Run("Selected"));
            // With no selection, Yield counts the whole text: 45 characters and 7 words (Intro,
            // text, Second, part, more, words, here).
            Assert.Equal("45 characters, 7 words, 5 lines", ed.Run("Yield"));
            ed.Box.Select(11, 4);
            Assert.Equal("text", ed.Run("Selected"));
            // With a selection, Yield counts only the selected text.
            Assert.Equal("4 characters, 1 words, 1 lines", ed.Run("Yield"));
            Assert.Equal(ed.Box.Text, ed.Run("Read All"));
        }
    }

    [Fact]
    public void PathStatusCompilerWindowsOpen()
    {
        using (var ed = new EditorHarness())
        {
            // Compiler needs no open document.
            Assert.Equal("Compiler Default, folder " + Directory.GetCurrentDirectory(), ed.Run("Compiler"));
            var doc = ed.NewDocument("x");
            Assert.Equal("No file", ed.Run("Path"));
            Assert.Equal("Not modified, UTF-8", ed.Run("Status"));
            ed.Run("Upper Case");
            Assert.Equal("Modified, UTF-8", ed.Run("Status"));
            var sFile = Path.Combine(ed.Dir, "a.txt");
            doc.Save(sFile);
            Assert.Equal(sFile, ed.Run("Path"));
            ed.NewDocument("y");
            // The saved document is listed by its file name and the new one as Untitled, in the
            // order they were opened.
            Assert.Equal("2 windows: a.txt, Untitled", ed.Run("Windows Open"));
            // A file keeps the encoding it was read in (byte-order mark), and Save writes it back so.
            var sWide = Path.Combine(ed.Dir, "u16.txt");
            // Encoding.Unicode is little-endian UTF-16, and File.WriteAllText writes its
            // byte-order mark first; the byte comparison after Save also needs the CRLF to come
            // back unchanged.
            File.WriteAllText(sWide, "caf\u00e9\r\n", System.Text.Encoding.Unicode);
            ed.Frame.OpenFile(sWide);
            Assert.Equal("Not modified, UTF-16", ed.Run("Status"));
            var bytes = File.ReadAllBytes(sWide);
            ed.Run("Save");
            Assert.Equal(bytes, File.ReadAllBytes(sWide));
        }
    }

    [Fact]
    public void ClipboardTimeStylesFont()
    {
        using (var ed = new EditorHarness())
        {
            Clipboard.SetText("clip");
            Assert.Equal("clip", ed.Run("Clipboard"));
            // The "f" pattern is the long date with short time, so both sides agree only within
            // the same minute.
            Assert.Equal(DateTime.Now.ToString("f"), ed.Run("Time"));
            ed.NewDocument("ab");
            ed.Box.Select(0, 1);
            // Only the first character becomes bold and italic; Styles reports the alignment
            // followed by the selection's styles.
            ed.Box.SelectionFont = new System.Drawing.Font(ed.Box.Font, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            Assert.Equal("Left, Bold, Italic", ed.Run("Styles"));
            // Font reports the box's own font and its colour name, not the selection's font.
            Assert.Equal(ed.Box.Font.Name + " " + ed.Box.Font.SizeInPoints + " points, WindowText", ed.Run("Font"));
            Clipboard.Clear();
            Assert.Equal("Clipboard empty", ed.Run("Clipboard"));
        }
    }
}
