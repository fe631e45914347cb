/*
 * Tests the static Ini helpers against a temporary file: reading, writing, quoting and deleting
 * values, listing keys and sections, and the regular-expression helpers. Expectations compare
 * exact file text, so the CRLF endings, "key=value" spacing and the order of sections are part of
 * what is checked.
 */
using System;
using System.IO;
using Brinotia;
using Xunit;

public class IniTests : IDisposable
{
    /// <summary>
    /// A new name for each test instance; Dispose deletes the file only if a test created it.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N") + ".ini");

    public void Dispose() { if (File.Exists(file)) File.Delete(file); }

    [Fact]
    public void ReadValueGivesTheValueOrTheDefault()
    {
        File.WriteAllText(file, "[Main]\r\nName = Jan \r\nEmpty=\r\n");
        // Section and key names match regardless of case, and the value "Jan " is returned
        // trimmed.
        Assert.Equal("Jan", Ini.ReadValue(file, "main", "NAME", "x"));
        Assert.Equal("x", Ini.ReadValue(file, "Main", "Missing", "x"));
        // An empty value and a missing file both give the default.
        Assert.Equal("x", Ini.ReadValue(file, "Main", "Empty", "x"));
        Assert.Equal("x", Ini.ReadValue(file + ".none", "Main", "Name", "x"));
    }

    [Fact]
    public void WriteValueCreatesFileAndSectionWithCrlf()
    {
        Assert.True(Ini.WriteValue(file, "A", "x", "1"));
        Assert.True(Ini.WriteValue(file, "B", "y", "2"));
        Assert.True(Ini.WriteValue(file, "a", "X", "3"));
        // Writing "a"/"X" replaces the value in the existing [A] x line and keeps the stored case;
        // lines are written with no spaces around "=" and end in CRLF.
        Assert.Equal("[A]\r\nx=3\r\n[B]\r\ny=2\r\n", File.ReadAllText(file));
    }

    [Fact]
    public void WriteQuoteKeepsSpacesWhenReadBack()
    {
        Ini.WriteQuote(file, "S", "k", "  padded  ");
        Ini.WriteValue(file, "S", "p", "  plain  ");
        Assert.Equal("  padded  ", Ini.ReadValue(file, "S", "k", ""));
        // WriteQuote keeps the surrounding spaces when read back, while the WriteValue spaces are
        // trimmed away.
        Assert.Equal("plain", Ini.ReadValue(file, "S", "p", ""));
    }

    [Fact]
    public void DeleteKeyAndDeleteSectionChangeTheFile()
    {
        File.WriteAllText(file, "[A]\r\nx=1\r\ny=2\r\n[B]\r\nz=3\r\n");
        Assert.True(Ini.DeleteKey(file, "a", "X"));
        Assert.Equal("[A]\r\ny=2\r\n[B]\r\nz=3\r\n", File.ReadAllText(file));
        Assert.True(Ini.DeleteSection(file, "A"));
        Assert.Equal("[B]\r\nz=3\r\n", File.ReadAllText(file));
    }

    [Fact]
    public void ReadKeysLeavesOutOrKeepsComments()
    {
        File.WriteAllText(file, "[A]\r\n  one = 1\r\n;note=c\r\nnoequals\r\n=empty\r\ntwo=2\r\n[B]\r\nthree=3\r\n");
        // Key names are trimmed, lines without "=" or with an empty key are skipped, and ";"
        // comment keys appear only when the third argument is true.
        Assert.Equal(new[] { "one", "two" }, Ini.ReadKeys(file, "A"));
        Assert.Equal(new[] { "one", ";note", "two" }, Ini.ReadKeys(file, "A", true));
        Assert.Empty(Ini.ReadKeys(file, "C"));
        Assert.Empty(Ini.ReadKeys(file + ".none", "A"));
    }

    [Fact]
    public void ReadSectionsListsCrlfHeaders()
    {
        File.WriteAllText(file, "[A]\r\nx=1\r\n[B]\r\n[C]\n");
        // "[C]" ends in a bare LF, so it is not listed.
        Assert.Equal(new[] { "A", "B" }, Ini.ReadSections(file));
        Assert.Empty(Ini.ReadSections(file + ".none"));
    }

    [Fact]
    public void RegExpHelpersFindFirstLastAndAll()
    {
        Assert.Equal(new[] { "ab", "aB" }, Ini.RegExpExtract("ab aB", "a.", true));
        Assert.Equal(new[] { "ab" }, Ini.RegExpExtractCase("ab AB", "ab"));
        // With these arguments the last match is returned: "x2" starts at zero-based position 3.
        object[] last = Ini.RegExpContains("x1 x2", "x.", false, true, 5);
        Assert.Equal(3, last[0]);
        Assert.Equal("x2", last[1]);
        // "^b" cannot match "abc", so the position is -1.
        Assert.Equal(-1, Ini.RegExpContainsCase("abc", "^b")[0]);
    }
}
