/*
 * Exercises the navigation commands on small texts, with character positions traced in the
 * comments. Answer fills the dialog's focused control and presses Enter or Escape, and Cursor puts
 * a zero-length selection at a position. Each test then checks the status text, usually the line
 * reached, and SelectionStart.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class EditorNavigateTests
{
    // Runs a prompting command, its dialog answered with a text or a list index (null presses Escape).
    static string Answer(EditorHarness ed, string sCaption, object oAnswer)
    {
        // The answer goes to whichever control has focus, so the dialog must focus its list or
        // input box; an int answer with any focused control other than a ListBox fails the cast.
        return DialogDriver.Run(() => ed.Run(sCaption), form =>
        {
            if (oAnswer is int) ((ListBox)form.ActiveControl).SelectedIndex = (int)oAnswer;
            else if (oAnswer != null) form.ActiveControl.Text = (string)oAnswer;
            DialogDriver.Key(form, oAnswer == null ? Keys.Escape : Keys.Enter);
        });
    }

    static void Cursor(EditorHarness ed, int iPos)
    {
        ed.Box.Select(iPos, 0);
    }

    [Fact]
    public void FindCommandsSelectMatchesAndRepeat()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("one cat\ntwo Cat\nthree dog");
            // No search has run yet, so Again has nothing to repeat.
            Assert.Equal("Nothing to repeat", ed.Run("Forward Find Again"));
            // The status shows the line holding the match, and the match starts at 4.
            Assert.Equal("one cat", Answer(ed, "Forward Find", "cat"));
            Assert.Equal(4, ed.Box.SelectionStart);
            // Matching ignores case, so "Cat" on the second line is found; the next Again finds
            // nothing further on and does not wrap to the top.
            Assert.Equal("two Cat", ed.Run("Forward Find Again"));
            Assert.Equal("Not found: cat", ed.Run("Forward Find Again"));
            Assert.Equal("one cat", ed.Run("Reverse Find Again"));
            Cursor(ed, ed.Box.TextLength);
            Assert.Equal("two Cat", Answer(ed, "Reverse Find", "cat"));
            Assert.Equal("Not found: bird", Answer(ed, "Forward Find", "bird"));
            Assert.Equal("Cancelled", Answer(ed, "Forward Find", null));
            // A blank answer is trimmed down to nothing and refused.
            Assert.Equal("Nothing entered", Answer(ed, "Reverse Find", " "));
        }
    }

    [Fact]
    public void RegularExpressionAndCursorFindsRememberTheirMode()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("a1 b22 a1 c333");
            // The whole text is one line, so the status shows all of it; the first run of two or
            // more digits is "22".
            Assert.Equal("a1 b22 a1 c333", Answer(ed, "Forward Find with Regular Expression", @"\d{2,}"));
            Assert.Equal("22", ed.Box.SelectedText);
            // Again keeps the regular expression mode and moves on to "333".
            ed.Run("Forward Find Again");
            Assert.Equal("333", ed.Box.SelectedText);
            Answer(ed, "Reverse Find with Regular Expression", @"b\d+");
            Assert.Equal("b22", ed.Box.SelectedText);
            Cursor(ed, 1);
            // The chunk under the cursor at 1 is "a1"; its next copy starts at 7, and the reverse
            // search goes back to 0.
            ed.Run("Forward Find at Cursor");
            Assert.Equal(7, ed.Box.SelectionStart);
            ed.Run("Reverse Find at Cursor");
            Assert.Equal(0, ed.Box.SelectionStart);
            Cursor(ed, 2);
            // Two spaces go in at 2, so position 3 now lies in a run of spaces with no chunk under
            // it.
            ed.Box.SelectedText = "  ";
            Cursor(ed, 3);
            Assert.Equal("No chunk", ed.Run("Forward Find at Cursor"));
        }
    }

    [Fact]
    public void JumpToLineAndGoToPercentRepeat()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("first\nsecond\nthird\nfourth");
            Assert.Equal("second", Answer(ed, "Jump to Line", "2,3"));
            Assert.Equal(8, ed.Box.SelectionStart);
            Cursor(ed, 0);
            ed.Run("Jump to Line Again");
            Assert.Equal(8, ed.Box.SelectionStart);
            // A line past the end goes to the last line.
            Assert.Equal("fourth", Answer(ed, "Jump to Line", "99"));
            Assert.Equal("Not a line number: x", Answer(ed, "Jump to Line", "x"));
            Assert.Equal("Nothing to repeat", ed.Run("Go to Percent Again"));
            // Half of the 25 characters is 12.5, which lands at 12, the line break that ends
            // "second".
            Assert.Equal("second", Answer(ed, "Go to Percent", "50%"));
            Assert.Equal(12, ed.Box.SelectionStart);
            Cursor(ed, 0);
            ed.Run("Go to Percent Again");
            Assert.Equal(12, ed.Box.SelectionStart);
        }
    }

    [Fact]
    public void PartsArePickedAndStepped()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("x = 1\ndef a():\n  pass\nclass B:\n  pass");
            // The parts here are the def and class lines; index 1 is "class B:", which starts at
            // 22, after lines of 6, 9 and 7 characters.
            Assert.Equal("class B:", Answer(ed, "Go to Part", 1));
            Assert.Equal(22, ed.Box.SelectionStart);
            Assert.Equal("def a():", ed.Run("Prior Part"));
            // The line before "def a():" is not a part, so there is no prior part.
            Assert.Equal("No prior part", ed.Run("Prior Part"));
            Assert.Equal("class B:", ed.Run("Next Part"));
            Assert.Equal("No next part", ed.Run("Next Part"));
            ed.Box.Text = "plain";
            Assert.Equal("No parts", ed.Run("Go to Part"));
        }
    }

    [Fact]
    public void BookmarkIsKeptPerFile()
    {
        using (var ed = new EditorHarness())
        {
            var sFile = Path.Combine(ed.Dir, "a.txt");
            File.WriteAllText(sFile, "alpha\nbeta\ngamma");
            ed.Frame.OpenFile(sFile);
            Assert.Equal("No bookmark", ed.Run("Go to Bookmark"));
            Cursor(ed, 7);
            Assert.Equal("Bookmark at line 2", ed.Run("Set Bookmark"));
            ed.NewDocument("other");
            Assert.Equal("No bookmark", ed.Run("Go to Bookmark"));
            ed.Frame.OpenFile(sFile);
            Cursor(ed, 0);
            // Once the file is active again, the bookmark returns the cursor to 7 exactly, not to
            // the start of the line.
            Assert.Equal("beta", ed.Run("Go to Bookmark"));
            Assert.Equal(7, ed.Box.SelectionStart);
            Assert.Equal("Bookmark cleared", ed.Run("Clear Bookmark"));
            Assert.Equal("No bookmark", ed.Run("Clear Bookmark"));
        }
    }

    [Fact]
    public void HomeAndEndCharacterSayTheCharacter()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("  (abc;  \n\n");
            Cursor(ed, 5);
            // From 5, Home Character reaches the line's first non-blank character, "(" at 2, and
            // End Character reaches its last, ";" at 6, passing over the trailing spaces.
            Assert.Equal("(", ed.Run("Home Character"));
            Assert.Equal(2, ed.Box.SelectionStart);
            Assert.Equal(";", ed.Run("End Character"));
            Assert.Equal(6, ed.Box.SelectionStart);
            Cursor(ed, 10);
            // Position 10 is on the empty second line.
            Assert.Equal("Blank", ed.Run("Home Character"));
        }
    }

    [Fact]
    public void TagsOfTheElementAroundTheCursor()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("<div><p>one<br>two</p><img src=x/></div>");
            // Position 16 is inside "two"; the br tag is passed over, so the enclosing element is
            // p, opening at 5 and closing at 18.
            Cursor(ed, 16);
            Assert.Equal("<p>", ed.Run("Start Tag"));
            Assert.Equal(5, ed.Box.SelectionStart);
            Assert.Equal("</p>", ed.Run("End Tag"));
            Assert.Equal(18, ed.Box.SelectionStart);
            Cursor(ed, 25);
            // Position 25 is inside the self-closing img tag, so the element around it is div.
            Assert.Equal("</div>", ed.Run("End Tag"));
            ed.Box.Text = "no tags";
            Assert.Equal("No element", ed.Run("Start Tag"));
        }
    }

    [Fact]
    public void FormattingChangesAreFound()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("plain bold plain\ncentred\nend");
            // Bold covers "bold" from 6 to 9, the second line from 17 is centred, and "end" at 25
            // gets a 14-point serif font.
            ed.Box.Select(6, 4);
            ed.Box.SelectionFont = new Font(ed.Box.Font, FontStyle.Bold);
            ed.Box.Select(17, 7);
            ed.Box.SelectionAlignment = HorizontalAlignment.Center;
            ed.Box.Select(25, 3);
            ed.Box.SelectionFont = new Font(FontFamily.GenericSerif, 14);
            Cursor(ed, 0);
            Assert.Equal("Bold", ed.Run("Next Style"));
            Assert.Equal(6, ed.Box.SelectionStart);
            // After the bold run the style changes back to regular, and Prior Style returns to the
            // bold run at 6.
            Assert.Equal("Regular", ed.Run("Next Style"));
            Assert.Equal("Bold", ed.Run("Prior Style"));
            Assert.Equal(6, ed.Box.SelectionStart);
            Assert.Equal("Center", ed.Run("Next Alignment"));
            Assert.Equal(17, ed.Box.SelectionStart);
            // The alignment change before the centred line is the first line's left alignment at
            // 0.
            Assert.Equal("Left", ed.Run("Prior Alignment"));
            Assert.Equal(0, ed.Box.SelectionStart);
            Assert.EndsWith(" 14", ed.Run("Next Font"));
            Assert.Equal(25, ed.Box.SelectionStart);
            // Going back from 25 reaches text in the box's own font, whose description lacks the
            // 14-point size.
            Assert.DoesNotContain(" 14", ed.Run("Prior Font"));
            Assert.Equal("No baseline change", ed.Run("Next Baseline"));
            Assert.Equal("No baseline change", ed.Run("Prior Baseline"));
        }
    }

    [Fact]
    public void BracesMatch()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("f(a[1], {b}) x");
            Cursor(ed, 1);
            ed.Run("Right Brace");
            // From "(" at 1, the match is ")" at 11, past the nested [1] and {b}.
            Assert.Equal(11, ed.Box.SelectionStart);
            ed.Run("Left Brace");
            Assert.Equal(1, ed.Box.SelectionStart);
            Cursor(ed, 9);
            // At 9, on "b", Right Brace goes to 10, the closing "}" of the pair around it.
            ed.Run("Right Brace");
            Assert.Equal(10, ed.Box.SelectionStart);
            Cursor(ed, 13);
            // At 13, "x" lies outside every pair.
            Assert.Equal("No matching brace", ed.Run("Left Brace"));
        }
    }

    [Fact]
    public void BlocksAndIndentsByIndentation()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("a\n  b\n    c\n\n  d\ne");
            // The lines start as follows: "a" at 0, "  b" at 2, "    c" at 6, a blank line at 12,
            // "  d" at 13 and "e" at 17.
            Cursor(ed, 2);
            Assert.Equal("  d", ed.Run("Next Block"));
            Assert.Equal("e", ed.Run("Next Block"));
            Assert.Equal("No next block", ed.Run("Next Block"));
            // Here each step back lands on an earlier line with a different indent: "  d", then "
            // c".
            Assert.Equal("  d", ed.Run("Prior Indent"));
            Assert.Equal("    c", ed.Run("Prior Indent"));
            Assert.Equal("  b", ed.Run("Prior Block"));
            // The cursor lands on the first non-blank character, and "  b" starts at 2, so it
            // lands at 4.
            Assert.Equal(4, ed.Box.SelectionStart);
            Assert.Equal("    c", ed.Run("Next Indent"));
        }
    }

    [Fact]
    public void ChunksSentencesAndParagraphs()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("One two. Three\n\nNext para here.\nStill it.");
            Cursor(ed, 1);
            // From 1, inside "One", chunks are split at spaces and keep their punctuation, so the
            // next chunk is "two.".
            Assert.Equal("two.", ed.Run("Next Chunk"));
            Assert.Equal("One", ed.Run("Prior Chunk"));
            Assert.Equal("Three", ed.Run("Next Sentence"));
            Assert.Equal("One two.", ed.Run("Prior Sentence"));
            // Paragraphs are split at blank lines, so the second one spans two lines and starts at
            // 16, after the 14 characters of the first line and two line breaks.
            Assert.Equal("Next para here.\nStill it.", ed.Run("Next Paragraph"));
            Assert.Equal(16, ed.Box.SelectionStart);
            Assert.Equal("No next paragraph", ed.Run("Next Paragraph"));
            Assert.Equal("One two. Three", ed.Run("Prior Paragraph"));
        }
    }

    [Fact]
    public void SectionsContentsAndTopics()
    {
        using (var ed = new EditorHarness())
        {
            ed.NewDocument("Contents\nIntro\nUsage\n\fIntro\ntext\n\fUsage\nmore");
            // The lines start as follows: "Contents" at 0, "Intro" at 9, "Usage" at 15, then a
            // form feed at 21 ahead of the Intro section at 22.
            Cursor(ed, 9);
            Assert.Equal("Intro", ed.Run("Go to Section"));
            Assert.Equal(22, ed.Box.SelectionStart);
            Assert.Equal("Usage", ed.Run("Next Section"));
            Assert.Equal("Intro", ed.Run("Prior Section"));
            Cursor(ed, 30);
            // Position 30 is in the body of the Intro section, so Go to Contents returns to its
            // contents line at 9.
            Assert.Equal("Intro", ed.Run("Go to Contents"));
            Assert.Equal(9, ed.Box.SelectionStart);
            Cursor(ed, 0);
            // The Contents line at 0 is not among the listed headings, so neither command has a
            // target.
            Assert.Equal("No section: Contents", ed.Run("Go to Section"));
            Assert.Equal("Not in contents: Contents", ed.Run("Go to Contents"));
            // Topics match part of a heading: "sag" finds "Usage", and no later heading holds it.
            Assert.Equal("Usage", Answer(ed, "Search for Topic", "sag"));
            Assert.Equal("No topic: sag", ed.Run("Search for Topic Again"));
        }
    }

    [Fact]
    public void StartOfSelectionAndNoDocument()
    {
        using (var ed = new EditorHarness())
        {
            Assert.Equal("No document", ed.Run("Forward Find"));
            ed.NewDocument("abc\ndef");
            Assert.Equal("No selection", ed.Run("Go to Start of Selection"));
            ed.Box.Select(5, 2);
            // The selection from 5 is collapsed onto its start, and the status shows that line.
            Assert.Equal("def", ed.Run("Go to Start of Selection"));
            Assert.Equal(5, ed.Box.SelectionStart);
            Assert.Equal(0, ed.Box.SelectionLength);
        }
    }
}
