/*
 * Runs an interactive console that evaluates JScript statements one at a time through a single
 * VsaEngine. It also offers built-in commands for the command shell, clipboard and file
 * evaluation, logging, and listing members of .NET types and COM objects. Main first initializes
 * and may return early, then hands off to an existing console window if one is found, and
 * otherwise prints a title and loops. Each pass reads one statement, joining continued lines, and
 * splits it on spaces into a command word and arguments. It then dispatches on the command word,
 * and any line whose first word matches no command is evaluated whole as JScript. Prompt,
 * continuation, logging, pause and quit state live in shared InteractiveConsoleScope fields that
 * the loop reads and writes between passes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Brinotia;

public partial class Program
{
    /// <summary>
    /// A single-threaded apartment is required by the Windows Forms Clipboard calls used by the
    /// clipboard, eval, history and log commands.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        // One engine serves every evaluation in the session, so variables and functions defined by
        // one statement stay available to later statements, evaluated files and clipboard text.
        VsaEngine engine = VsaEngine.CreateEngine();
        string sInput;
        string[] aInput;
        string sCommand, sRest, sParam1, sParam2, sText, sFile;
        // oRest is assigned only for the type-listing commands, and only their cases read it. A
        // value left from an earlier pass is therefore never consulted by any other command.
        object oRest = null, oParam1;
        int i, iLength;
        Process process;

        Lbc.Init();
        // When a code file was named the program ends here, before the single-instance check and
        // before any prompt is shown.
        if ( Lbc.CodeFile != "" )
            return;

        // if another instance is already running, activate it instead
        var h = Acc.FindWindow( "ConsoleWindowClass", "Interactive JScript" );
        // FindWindow matches by window class and exact title, and a nonzero handle means such a
        // console window already exists. This lookup runs before this process sets its own console
        // title further down.
        if ( h != 0 )
        {
            // This instance announces itself, brings the found window forward and returns without
            // ever reaching the input loop.
            Acc.Say( "Activating" );
            Acc.ForceWindow( h );
            Interaction.AppActivate( "Interactive JScript" );
            return;
        }
        // weInit runs at startup only when this check returns true. The weInit command in the
        // switch below lets the user run it again at any later time.
        if ( Acc.IsWinEyesActive() )
            weInit();

        // show the program name in the console title
        Console.Title = System.Convert.ToString( InteractiveConsoleScope.sTitle );
        // The title text is both placed in the console caption and printed as the first line of
        // output.
        output( InteractiveConsoleScope.sTitle );

        // initial greeting and instructions
        output( "Enter help for options" );

        // Each pass handles one complete statement, and the loop ends once the exit or quit
        // command sets bQuit.
        do {
            // read a statement, joining lines that end with " _"
            while ( true )
            {
                // bContinue is true only while a continued statement is being collected. In that
                // state the prompt switches to sContinuePrompt, and the new line is appended after
                // a CRLF to the text gathered so far.
                if ( System.Convert.ToBoolean( InteractiveConsoleScope.bContinue ) )
                {
                    weSay( InteractiveConsoleScope.sContinuePrompt );
                    Console.Write( InteractiveConsoleScope.sContinuePrompt );
                    InteractiveConsoleScope.sInput = System.Convert.ToString( InteractiveConsoleScope.sInput ) + "\r\n" + System.Convert.ToString( input() );
                }
                else
                {
                    weSay( InteractiveConsoleScope.sPrompt );
                    Console.Write( InteractiveConsoleScope.sPrompt );
                    InteractiveConsoleScope.sInput = input();
                }
                // Trim is applied to the whole accumulated text on every pass, so trailing spaces
                // are removed before the continuation marker is tested.
                sInput = System.Convert.ToString( InteractiveConsoleScope.sInput ).Trim();
                InteractiveConsoleScope.sInput = sInput;
                // Example: entering 'var a = 1 _' stores 'var a = 1' and sets bContinue. Entering
                // '+ 2' next gives 'var a = 1' CRLF '+ 2', which ends the inner loop. The marker
                // needs its leading space, so a line ending in a bare underscore is not continued.
                if ( sInput.EndsWith( " _" ) )
                {
                    InteractiveConsoleScope.sInput = sInput.Substring( 0, sInput.Length - 2 );
                    InteractiveConsoleScope.bContinue = true;
                    continue;
                }
                break;
            }
            // Cleared here so the next pass starts again with the normal prompt.
            InteractiveConsoleScope.bContinue = false;

            // split into command and arguments
            aInput = sInput.Split( ' ' );
            // Splitting on a single space keeps empty entries, so two spaces in a row yield an
            // empty word and can leave sParam1 empty. Example: 'doc String Format' gives sCommand
            // 'doc', sParam1 'String', sParam2 'Format' and sRest 'String Format'.
            sCommand = aInput[0];
            sRest = "";
            sParam1 = "";
            sParam2 = "";
            if ( aInput.Length > 1 )
            {
                // sRest rebuilds every word after the command, joined by single spaces. Only the
                // first two arguments are also kept separately.
                for ( i = 1; i < aInput.Length; i++ )
                {
                    if ( i > 1 )
                        sRest += " ";
                    sRest += aInput[i];
                    if ( i == 1 )
                        sParam1 = aInput[i];
                    else if ( i == 2 )
                        sParam2 = aInput[i];
                }
            }
            // The argument text is evaluated before dispatch only for the type-listing commands
            // (net, dir, methods and the like), so they receive an object; for the other commands
            // the argument is plain text, and any other line is evaluated once, whole, below. When
            // evaluation throws, its error is shown and the command is skipped.
            if ( Regex.IsMatch( sCommand, "^(constructors|events|fields|methods|properties|net|dir)$" ) )
            {
                try
                {
                    oRest = Eval.JScriptEvaluate( sRest, engine );
                }
                catch ( Exception err )
                {
                    output( err.Message );
                    continue;
                }
            }

            // check for special user commands
            switch ( sCommand )
            {
                case "weInit":
                    weInit();
                    break;
                case "clear":
                    Console.Clear();
                    break;
                case "clipboard":
                    try {
                        sText = Clipboard.GetText();
                        output( sText );
                        output( Eval.JScriptEvaluate( sText, engine ) );
                    } catch ( Exception err ) {
                        output( err.Message );
                    }
                    break;
                case "cls":
                    Console.Clear();
                    break;
                case "pause":
                    // Any argument other than exactly 'off', including no argument at all, turns
                    // pausing on.
                    if ( sRest == "off" )
                        InteractiveConsoleScope.bPauseOutput = false;
                    else
                        InteractiveConsoleScope.bPauseOutput = true;
                    break;
                case "com":
                    // com, objects and lib take an expression as the first word and an optional
                    // match string as the rest. Example: 'com x ab cd' gives sParam1 'x'; cutting
                    // its length of 1 from 'x ab cd' and trimming leaves 'ab cd'.
                    iLength = sParam1.Length;
                    sRest = sRest.Substring( iLength ).Trim();
                    oParam1 = Eval.JScriptEvaluate( sParam1, engine );
                    ListComMembers( oParam1, sRest, false );
                    break;
                case "objects":
                    iLength = sParam1.Length;
                    sRest = sRest.Substring( iLength ).Trim();
                    oParam1 = Eval.JScriptEvaluate( sParam1, engine );
                    // objects and lib call the same helper and differ only in the final flag,
                    // false here and true for lib.
                    objects( oParam1, sRest, false );
                    break;
                case "lib":
                    iLength = sParam1.Length;
                    sRest = sRest.Substring( iLength ).Trim();
                    oParam1 = Eval.JScriptEvaluate( sParam1, engine );
                    objects( oParam1, sRest, true );
                    break;
                case "doc":
                    // doc evaluates the first argument through evalCatch rather than through the
                    // engine directly. It passes the second word as the member name, which is
                    // empty when only a type is given.
                    WriteMemberDocs( evalCatch( sParam1 ), sParam2 );
                    break;
                case "dos":
                    // The whole argument text goes to cmd.exe after /c, with both output streams
                    // captured instead of a window being shown.
                    sCommand = sRest;
                    process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.Arguments = "/c " + sCommand;
                    try {
                        process.Start();
                    } catch ( Exception err ) {
                        output( err.Message );
                    }
                    // drain standard error in the background while reading standard output
                    var errorReader = process.StandardError.ReadToEndAsync();
                    // Reading standard error asynchronously while standard output is read to its
                    // end keeps the child from blocking on a full error pipe, which would stall
                    // this read.
                    sText = process.StandardOutput.ReadToEnd();
                    // Error text is printed before normal output, not interleaved in the order the
                    // command wrote them.
                    output( errorReader.Result );
                    output( sText );
                    process.Dispose();
                    break;
                case "exit":
                    // exit and quit both only set bQuit. The loop condition then ends the session,
                    // and the process exits.
                    InteractiveConsoleScope.bQuit = true;
                    break;
                case "history":
                    // Arguments other than clear, clipboard or show fall through and do nothing.
                    switch ( sRest )
                    {
                        case "clear" :
                            InteractiveConsoleScope.sHistory = "";
                            break;
                        case "clipboard" :
                            try {
                                Clipboard.SetText( System.Convert.ToString( InteractiveConsoleScope.sHistory ) );
                            } catch ( Exception err ) {
                                output( err.Message );
                            }
                            break;
                        case "show" :
                            output( InteractiveConsoleScope.sHistory );
                            break;
                    }
                    break;
                case "eval":
                    switch ( sRest )
                    {
                        case "clipboard" :
                            try {
                                sText = Clipboard.GetText();
                                output( sText );
                                output( Eval.JScriptEvaluate( sText, engine ) );
                            } catch ( Exception err ) {
                                output( err.Message );
                            }
                            break;
                        default:
                            // Any argument other than clipboard is taken as a file path. The file
                            // text is echoed and then evaluated as one script with the shared
                            // engine.
                            sFile = sRest;
                            if ( !File.Exists( sFile ) )
                            {
                                output( "File not found!" );
                                break;
                            }
                            try {
                                sText = File.ReadAllText( sFile );
                                output( sText );
                                output( Eval.JScriptEvaluate( sText, engine ) );
                            } catch ( Exception err ) {
                                output( err.Message );
                            }
                            break;
                    }
                    break;
                case "log":
                    switch ( sRest )
                    {
                        case "clipboard":
                            // log clipboard copies the entire current log file to the clipboard,
                            // and needs that file to exist already.
                            if ( !File.Exists( System.Convert.ToString( InteractiveConsoleScope.sLog ) ) )
                            {
                                output( "No log file!" );
                                break;
                            }
                            try
                            {
                                sText = File.ReadAllText( System.Convert.ToString( InteractiveConsoleScope.sLog ) );
                                Clipboard.SetText( sText );
                                output( "Done!" );
                            }
                            catch ( Exception err )
                            {
                                output( err.Message );
                            }
                            break;
                        case "off":
                            InteractiveConsoleScope.bLog = false;
                            break;
                        case "on":
                            // Logging resumes only if the file named by sLog already exists.
                            // Otherwise the user is shown how to name a log file instead.
                            if ( !File.Exists( System.Convert.ToString( InteractiveConsoleScope.sLog ) ) )
                            {
                                output( "No log file!  Enter the command" );
                                output( "log FileName" );
                                break;
                            }
                            InteractiveConsoleScope.bLog = true;
                            break;
                        case "show":
                            // Written with Console.WriteLine rather than output, so this status
                            // line and the log contents are printed directly to the console.
                            Console.WriteLine( "log " + ( System.Convert.ToBoolean( InteractiveConsoleScope.bLog ) ? "on" : "off" ) + " " + InteractiveConsoleScope.sLog );
                            if ( File.Exists( System.Convert.ToString( InteractiveConsoleScope.sLog ) ) )
                            {
                                sText = File.ReadAllText( System.Convert.ToString( InteractiveConsoleScope.sLog ) );
                                Console.WriteLine( sText );
                            }
                            break;
                        default:
                            // Any other argument is taken as a log file name. sLog is updated
                            // first, then the file is recreated empty, and logging turns on only
                            // if that write succeeded. On failure sLog keeps the new name while
                            // bLog stays as it was.
                            InteractiveConsoleScope.sLog = sRest;
                            try {
                                if ( File.Exists( sRest ) )
                                    File.Delete( sRest );
                                File.WriteAllText( sRest, "" );
                                InteractiveConsoleScope.bLog = true;
                            } catch ( Exception err ) {
                                output( err.Message );
                            }
                            break;
                    }
                    break;
                // The help text is fixed output and is not derived from the cases of this switch.
                case "help" :
                    output( "Interactive JScript 1.4 by Alex Rivers" );
                    output( "" );
                    output( "Type a JScript statement, followed by Enter" );
                    output( "(a closing semicolon is not needed)." );
                    output( "Use UpArrow to repeat a command." );
                    output( " End a line of input with a space and underline ( _) to continue" );
                    output( "a multiline block of code." );
                    output( "The prompt then changes from a > to _ character." );
                    output( "" );
                    output( "Most classes of the .NET Framework 2.0 may be used in expressions." );
                    output( "Variable types are inferred." );
                    output( "To ease typing, the following namespaces are imported" );
                    output( "(there classes may be referenced without a namespace prefix):" );
                    output( "Accessibility" );
                    output( "Microsoft.VisualBasic" );
                    output( "System" );
                    output( "System.Collections" );
                    output( "System.ComponentModel" );
                    output( "System.Data" );
                    output( "System.Diagnostics" );
                    output( "System.Drawing" );
                    output( "System.IO" );
                    output( "System.Net" );
                    output( "System.Reflection" );
                    output( "System.Runtime.InteropServices" );
                    output( "System.Text" );
                    output( "System.Text.RegularExpressions" );
                    output( "System.Web" );
                    output( "System.Windows.Forms" );
                    output( "System.Xml" );
                    output( "" );
                    // When pausing is enabled, the listing stops once, between the namespace list
                    // and the command list.
                    if ( System.Convert.ToBoolean( InteractiveConsoleScope.bPauseOutput ) )
                        pause();
                    output( "In addition, several built-in commands and functions are available." );
                    output( "A command name is lower case, with a space before each argument," );
                    output( "and no quotes around it.  A function name is lower camel case" );
                    output( "(words after the first are capitalized)." );
                    output( "" );
                    output( "quit = end this program" );
                    output( "cls = clear the screen" );
                    output( "eval FileName = execute a JScript file" );
                    output( "eval clipboard = execute JScript code on the clipboard" );
                    output( "cmd = pass any statement to the Windows command interpreter (cmd.exe)" );
                    output( "dos = execute a console-mode command and display its output" );
                    output( "log FileName = log output to a file" );
                    output( "log off = suspend logging" );
                    output( "pause on = pause output after the screen fills (default)" );
                    output( "pause off = continue output after the screen fills" );
                    output( "log on = continue logging" );
                    output( "net Type = list members of .NET Type" );
                    output( "constructors Type = list its constructors only" );
                    output( "events Type = list its events only" );
                    output( "fields Type = list its fields only" );
                    output( "methods Type = list its methods only" );
                    output( "properties Type = list its properties only" );
                    output( "com Object Match = list members of COM Object, optionally matching a substring" );
                    output( "objects Object Match = list objects in its library, optionally matching a substring" );
                    output( "lib Object Match = list objects and members in its library, optionally matching a substring" );
                    output( "dir Type/Object = directory of members of either .NET Type or COM Object" );
                    output( "doc Type = documentation for constructors of .NET Type" );
                    output( "doc Type Member = documentation for Member of .NET Type" );
                    output( "comCreate(sProgID) = alias for new ActiveXObject(sProgID)" );
                    output( "output(Object) = alias for Console.WriteLine(Object)" );
                    output( "" );
                    output( "If Window-Eyes is running, its Application object is " );
                    output( "automatically assigned to the we variable for typing convenience." );
                    break;
                case "quit":
                    InteractiveConsoleScope.bQuit = true;
                    break;
                case "cmd":
                    // Unlike dos, cmd starts cmd.exe in a normal focused window and returns
                    // without waiting for it or capturing its output.
                    sFile = "cmd.exe /c " + sRest;
                    try {
                        Interaction.Shell( sFile, AppWinStyle.NormalFocus, false, -1 );
                    } catch ( Exception err ) {
                        output( err.Message );
                    }
                    break;
                case "events":
                    events( oRest );
                    break;
                case "constructors":
                    constructors( oRest );
                    break;
                case "fields":
                    fields( oRest );
                    break;
                case "methods":
                    methods( oRest );
                    break;
                case "properties":
                    properties( oRest );
                    break;
                case "net":
                    ListAllMembers( oRest );
                    break;
                case "dir":
                    // dir chooses the listing by the runtime type name. A COM object gets the COM
                    // listing with an empty match string, and any other value gets the .NET
                    // listing.
                    if ( oRest.GetType().ToString() == "System.__ComObject" )
                        ListComMembers( oRest, "", false );
                    else
                        ListAllMembers( oRest );
                    break;
                default:
                    try {
                        // No command matched, so the full statement is evaluated, including its
                        // first word and any joined continuation lines.
                        output( Eval.JScriptEvaluate( InteractiveConsoleScope.sInput, engine ) );
                    } catch ( Exception err ) {
                        output( err.Message );
                    }
                    break;
            }
        } while ( !System.Convert.ToBoolean( InteractiveConsoleScope.bQuit ) );

        // terminate program
        Environment.Exit(0);
    }
}
