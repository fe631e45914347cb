/*
 * Prints reflection listings of a .NET type's public constructors, events, fields, methods and
 * properties through output, and supplies JScript source text for script-side net and constructors
 * functions. Each listing method accepts either an instance or a Type. When the argument's runtime
 * type prints as "System.RuntimeType", it is treated as the type itself; otherwise its GetType()
 * is listed. Every listing removes "System." from the text before output.
 */
using System;

public partial class Program : Microsoft.JScript.INeedEngine {
    public static void constructors(object o) {
        // The string test makes typeof(String) list String's members instead of the members of
        // RuntimeType.
        var t = (o.GetType().ToString() == "System.RuntimeType") ? (Type)o : o.GetType();
        var a = t.GetConstructors();
        var s = "";
        for (var i = 0; i < a.Length; i++) s += a[i].ToString() +  "\n";
        s = s.Replace("System.", "");
        // Renames constructor entries with the type's short name: "Void .ctor(Int32)" on List`1
        // becomes "List`1(Int32)".
        s = s.Replace("Void .ctor", t.Name);
        output(s);
    }
    public static void events(object o) {
        var t = (o.GetType().ToString() == "System.RuntimeType") ? (Type)o : o.GetType();
        var a = t.GetEvents();
        var s = "";
        for (var i = 0; i < a.Length; i++) s += a[i].ToString() +  "\n";
        s = s.Replace("System.", "");
        s = s.Replace("Void .ctor", t.Name);
        output(s);
    }
    public static void fields(object o) {
        var t = (o.GetType().ToString() == "System.RuntimeType") ? (Type)o : o.GetType();
        var a = t.GetFields();
        var s = "";
        for (var i = 0; i < a.Length; i++) s += a[i].ToString() +  "\n";
        s = s.Replace("System.", "");
        output(s);
    }
    public static void methods(object o) {
        var t = (o.GetType().ToString() == "System.RuntimeType") ? (Type)o : o.GetType();
        var a = t.GetMethods();
        var s = "";
        for (var i = 0; i < a.Length; i++) {
            var k = a[i].ToString().Trim();
            if (k.Length == 0) continue;
            // Splits at every space and puts the first token before " = ", so "Boolean
            // Equals(System.Object)" becomes "Boolean = Equals(Object)" once "System." is removed.
            var b = k.Split(' ');
            var l = "";
            for (var j = 1; j < b.Length; j++ ) l += b[j] + " ";
            s += b[0].Trim() + " = " + l.Trim() + "\r\n";
        }
        s = s.Replace("System.", "");
        output(s);
    }
    public static void properties(object o) {
        var t = (o.GetType().ToString() == "System.RuntimeType") ? (Type)o : o.GetType();
        var a = t.GetProperties();
        var s = "";
        for (var i = 0; i < a.Length; i++) {
            var p = a[i].ToString().Trim();
            if (p == null || p.Length == 0) continue;
            // The first token is the property type, so "Int32 Length" becomes "Int32 = Length".
            var b = p.Split(' ');
            var l = "";
            for (var j = 1; j < b.Length; j++ ) l += b[j] + " ";
            s += b[0].Trim() + " = " + l.Trim() + "\r\n";
        }
        s = s.Replace("System.", "");
        output(s);
    }
    public static string GetNetScript() {
        // The script's net prints a heading for each of the five listings, calls the listing
        // function by name, and prints an empty line between sections.
        return "static function net(o) {\r\n" +
            "output(\"constructors\") \r\n" +
            "constructors(o);\r\n" +
            "output(\"\");\r\n" +
            "output(\"events\")\r\n" +
            "events(o);\r\n" +
            "output(\"\");\r\n" +
            "output(\"fields\")\r\n" +
            "fields(o);\r\n" +
            "output(\"\");\r\n" +
            "output(\"methods\")\r\n" +
            "methods(o);\r\n" +
            "output(\"\");\r\n" +
            "output(\"properties\")\r\n" +
            "properties(o);\r\n" +
            "}";
    }
    public static string GetConstructorsScript() {
        // Written as script text, so the doubled backslash leaves "\n" for the script to turn into
        // a newline.
        return "static function constructors(o) {\r\n" +
            "var t;\r\n" +
            "if (o.GetType().ToString() == \"System.RuntimeType\") t = o;\r\n" +
            "else t = o.GetType();\r\n" +
            "var a = t.GetConstructors();\r\n" +
            "var s = \"\";\r\n" +
            "for (var i = 0; i < a.length; i++) s += a[i].ToString() +  \"\\n\";\r\n" +
            "s = s.Replace(\"System.\", \"\");\r\n" +
            "s = s.Replace(\"Void .ctor\", t.Name);\r\n" +
            "output(s);\r\n" +
            "}";
    }
}
