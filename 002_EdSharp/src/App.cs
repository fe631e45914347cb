using System;
using System.IO;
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
