/*
 * Reads and writes INI files through the Windows kernel32 profile functions, and lists sections
 * and keys by parsing the file text with regular expressions. Each write or delete calls the
 * native write, then FlushFile so the change reaches disk. Deletes and flushes use the int
 * overloads, which pass 0 where the API takes a string, so the key, value or every argument is
 * null.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System;

namespace Brinotia
{
    public class Ini
    {
        [DllImport("kernel32.dll")]
        public static extern int GetPrivateProfileString(string sSection, string sKey, string sDefault, StringBuilder sReturnString, int iLength, string sFile);

        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string sSection, string sKey, string sValue, string sFile);

        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string sSection, string sKey, int iValue, string sFile);

        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string sSection, int iKey, int iValue, string sFile);

        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(int iSection, int iKey, int iValue, string sFile);

        public static string ReadValue(string sFile, string sSection, string sKey, string sDefault)
        {
            // Values longer than the 260-character buffer come back truncated.
            var sb = new StringBuilder(260);
            // The API returns the number of characters copied, so an existing but empty value, as
            // in "k=", returns 0 and the caller gets sDefault rather than an empty string.
            if (GetPrivateProfileString(sSection, sKey, sDefault, sb, sb.Capacity, sFile) > 0)
                return sb.ToString();
            return sDefault;
        }

        public static bool WriteQuote(string sFile, string sSection, string sKey, string sValue)
        {
            const bool quote = true;
            return WriteValue(sFile, sSection, sKey, sValue, quote);
        }

        public static bool WriteValue(string sFile, string sSection, string sKey, string sValue)
        {
            const bool quote = false;
            return WriteValue(sFile, sSection, sKey, sValue, quote);
        }

        public static bool WriteValue(string sFile, string sSection, string sKey, string sValue, bool bQuote)
        {
            // The profile API strips one pair of surrounding quotes on read, so quoting keeps
            // leading and trailing spaces in the stored value.
            if (bQuote) sValue = "\"" + sValue + "\"";
            var b = WritePrivateProfileString(sSection, sKey, sValue, sFile);
            FlushFile(sFile);
            return b;
        }

        public static bool DeleteKey(string sFile, string sSection, string sKey)
        {
            const int iValue = 0;
            // A null value removes the key from the section.
            var b = WritePrivateProfileString(sSection, sKey, iValue, sFile);
            FlushFile(sFile);
            return b;
        }

        public static bool DeleteSection(string sFile, string sSection)
        {
            const int iKey = 0;
            const int iValue = 0;
            // A null key removes the whole section with all its keys.
            var b = WritePrivateProfileString(sSection, iKey, iValue, sFile);
            FlushFile(sFile);
            return b;
        }

        public static bool FlushFile(string sFile)
        {
            const int iSection = 0;
            const int iKey = 0, iValue = 0;
            // With every argument null the API only flushes its cached copy of the file.
            return WritePrivateProfileString(iSection, iKey, iValue, sFile);
        }

        public static string[] ReadKeys(string sFile, string sSection)
        {
            const bool comments = false;
            return ReadKeys(sFile, sSection, comments);
        }

        public static string[] ReadKeys(string sFile, string sSection, bool bIncludeComments)
        {
            var a = new string[] { };
            if (!File.Exists(sFile)) return a;
            var sText = File.ReadAllText(sFile);
            // Matches a line that starts with the escaped header and lazily takes text up to the
            // next line starting with "[" or the end of the text. The match is case-sensitive.
            var pattern = @"^\[" + Regex.Escape(sSection ?? "") + @"\](.|\n)*?((\n\[)|\Z)";
            object[] found = RegExpContainsCase(sText, pattern);
            // RegExpContains returns -1 as the index when nothing matched.
            var iStart = (int)found[0];
            if (iStart == -1) return a;
            var sData = (string)found[1];
            var sLines = sData.Split('\n');
            var sb = new StringBuilder();
            foreach (var sLine in sLines)
            {
                var s = sLine.TrimStart();
                if (s.Length == 0) continue;
                // Skips comment lines unless asked for them, lines with an empty key and lines
                // with no "=". The '\r' left by splitting on '\n' does no harm, because only the
                // text before "=" is kept.
                if ((!bIncludeComments && s.StartsWith(";")) || s.StartsWith("=") ||
                    !s.Contains("=")) continue;
                var i = s.IndexOf("=");
                // For example, "  name = x" yields "name".
                var left = s.Substring(0, i).TrimEnd();
                sb.Append(left + "\n");
            }
            var sResult = sb.ToString().Trim();
            if (sResult.Length == 0) return a;
            return sResult.Split('\n');
        }

        public static string[] ReadSections(string sFile)
        {
            var a = new string[] { };
            if (!File.Exists(sFile)) return a;
            var sText = File.ReadAllText(sFile);
            // Only headers followed by CRLF match, so a header on the last line without a line
            // break, or with a bare LF ending, is not listed.
            const string sPattern = "^\\[.+?\\]\r\n";
            string[] a2 = RegExpExtractCase(sText, sPattern);
            var sResult = string.Join("", a2).Trim();
            if (sResult.Length == 0) return a;
            // For example "[a]\r\n[b]\r\n" joins, trims and strips to "a\nb", giving {"a", "b"}.
            // Brackets inside a name are removed as well.
            sResult = sResult.Replace("[", "").Replace("]", "").Replace("\r", "");
            a2 = sResult.Split('\n');
            return a2;
        }
        public static string[] RegExpExtractCase(string sText, string sMatch)
        {
            const bool caseSensitive = true;
            return RegExpExtract(sText, sMatch, caseSensitive);
        }

        public static string[] RegExpExtract(string sText, string sMatch, bool bCaseSensitive)
        {
            // Multiline makes ^ match at each line start, which both section patterns rely on.
            var ro = RegexOptions.Multiline;
            if (!bCaseSensitive) ro |= RegexOptions.IgnoreCase;
            var rx = new Regex(sMatch, ro);
            var mc = rx.Matches(sText);
            var sFound = new string[mc.Count];
            for (var i = 0; i < sFound.Length; i++)
            {
                sFound[i] = mc[i].Value;
            }
            return sFound;
        }

        public static object[] RegExpContainsCase(string sText, string sMatch)
        {
            const bool caseSensitive = true;
            const bool last = false;
            const int start = 0;
            return RegExpContains(sText, sMatch, caseSensitive, last, start);
        }

        public static object[] RegExpContains(string sText, string sMatch, bool bCaseSensitive, bool bLast, int iStart)
        {
            var ro = RegexOptions.Multiline; // include Multiline so ^ works for begin-of-line instead of just at the beginning
            if (!bCaseSensitive) ro |= RegexOptions.IgnoreCase;
            if (bLast) ro |= RegexOptions.RightToLeft;
            var rx = new Regex(sMatch, ro);
            var m = rx.Match(sText, iStart);
            // The result is always two elements: the match index and text, or -1 and null.
            object[] o = {-1, null};
            if (m.Success)
            {
                o = new object[] { m.Index, m.Value };
            }
            return o;
        }
    }
}
