using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brinotia;

namespace EdSharp
{
/// <summary>
/// The editor's start, and its options and state: both live in EdSharp.ini in DataDir, made from
/// the shipped EdSharp.ini (beside the program) on first run; options in section Options, state in
/// section Data.
/// </summary>
public static class App
{
    public static string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EdSharp");
    public static MdiFrame Frame;

    public static string ConfigFile
    {
        get
        {
            var sFile = Path.Combine(DataDir, "EdSharp.ini");
            if (!File.Exists(sFile))
            {
                Directory.CreateDirectory(DataDir);
                File.Copy(ShippedConfigFile, sFile);
            }
            return sFile;
        }
    }

    public static string ShippedConfigFile
    {
        get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EdSharp.ini"); }
    }

    public static string ReadOption(string sName, string sDefault)
    {
        return Ini.ReadValue(ConfigFile, "Options", sName, sDefault);
    }

    public static bool WriteOption(string sName, string sValue)
    {
        return Ini.WriteValue(ConfigFile, "Options", sName, sValue);
    }

    public static string ReadData(string sName, string sDefault)
    {
        return Ini.ReadValue(ConfigFile, "Data", sName, sDefault);
    }

    public static bool WriteData(string sName, string sValue)
    {
        return Ini.WriteValue(ConfigFile, "Data", sName, sValue);
    }

    // A list kept in section Data as sName1, sName2, ... (one key each, since a value holds 260 characters):
    // "Recent" (recent files, newest first) and "Favorite" (favorite files).
    public static string[] ReadList(string sName)
    {
        var list = new List<string>();
        for (var s = ReadData(sName + 1, ""); s.Length > 0; s = ReadData(sName + (list.Count + 1), "")) list.Add(s);
        return list.ToArray();
    }

    public static void WriteList(string sName, IEnumerable<string> items)
    {
        int i = 0;
        foreach (var s in items.ToArray()) WriteData(sName + ++i, s);
        while (ReadData(sName + ++i, "").Length > 0) Ini.DeleteKey(ConfigFile, "Data", sName + i);
    }

    // Puts sPath first in the list (once), keeping at most iMax entries.
    public static void AddToList(string sName, string sPath, int iMax)
    {
        WriteList(sName, new[] { sPath }.Concat(ReadList(sName).Where(s => !Util.Equiv(s, sPath))).Take(iMax));
    }

    [STAThread]
    public static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Frame = new MdiFrame();
        foreach (var sFile in args) Frame.OpenFile(sFile);
        Application.Run(Frame);
    }
}
}
