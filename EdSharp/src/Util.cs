using System;
using System.IO;

namespace EdSharp
{
public static class Util
{
    // Turns \n, \t, \r and \\ written in a setting into those characters.
    public static string Literalize(string sText)
    {
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < sText.Length; i++)
        {
            char c = sText[i];
            if (c == '\\' && i + 1 < sText.Length && "ntr\\f".IndexOf(sText[i + 1]) >= 0)
            {
                char next = sText[++i];
                sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next == 'r' ? '\r' : next == 'f' ? '\f' : '\\');
            }
            else sb.Append(c);
        }
        return sb.ToString();
    }

    // Whether two paths name the same file or folder, compared without case.
    public static bool Equiv(string sPath1, string sPath2)
    {
        return string.Equals(Path.GetFullPath(sPath1).TrimEnd('/', '\\'), Path.GetFullPath(sPath2).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
    }

    // Says a window's title.
    public static void ActivateTitle(string sTitle)
    {
        if (App.Frame != null) App.Frame.AddMessage(sTitle);
    }
}
}
