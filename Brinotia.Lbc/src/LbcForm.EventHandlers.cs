/*
 * Routes WinForms list-selection, rich-text-selection and dialog-shown events to a script function
 * named by the form's Handler member, using a JScript engine the form creates lazily. Each event
 * method first evaluates Handler to check that it names a function. It then builds the call text
 * "<Handler>(sEvent, oSender, oArgs)" and evaluates that in a frame where those three names are
 * locals. The static ...Source methods return JScript source text for these handlers and for
 * dialog helpers: importing control data, building names, captions and labels, mapping key names,
 * and setting status text. The frames EvaluateInFrame pushes land on the engine that GetEngine
 * hands out.
 */
using Microsoft.JScript;

namespace Brinotia {
    using System;
    using System.Windows.Forms;
    
    public partial class LbcForm : System.Windows.Forms.Form, Microsoft.JScript.INeedEngine {
        
        /// <summary>
        /// Passes "Index" as the event name, not "SelectedIndexChanged", so the script function
        /// must match on that string.
        /// </summary>
        public virtual void HandleSelectedIndexChanged(object oSender, System.EventArgs oArgs) {

            // Handler for SelectedIndexChanged event of a ListBox

            string sEvent = "Index";
            object bHandler = false;
            try {
                // If Handler is undefined or its evaluation throws, the catch leaves bHandler
                // false and no script runs; for example, "this.HandleProgressBarWindow" evaluates
                // to a function and passes.
                if (string.Equals(Microsoft.JScript.Typeof.JScriptTypeof(this.EvaluateInFrame(Handler, sEvent, oSender, oArgs)), "function")) {
                    bHandler = true;
                }
            } catch (System.Exception e) {
            }
            object bResult = false;
            if (Microsoft.JScript.Convert.ToBoolean(bHandler)) {
                // The argument names in this call text must match the local names EvaluateInFrame
                // registers; for example, Handler "this.HandleProgressBarWindow" yields
                // "this.HandleProgressBarWindow(sEvent, oSender, oArgs)".
                string sCode = (Microsoft.JScript.Convert.ToString(this.Handler, true) + "(sEvent, oSender, oArgs)");
                bResult = this.EvaluateInFrame(sCode, sEvent, oSender, oArgs);
            }
        }
        
        public static string HandleSelectedIndexChangedSource() {
            return "function HandleSelectedIndexChanged(oSender:Object, oArgs:EventArgs) {\r\n// Handler for SelectedIndexChanged event of a ListBox\r\n\r\nvar sEvent = \'Index\'\r\nvar bHandler = false\r\ntry {\r\nif (typeof(eval(this.Handler, \'unsafe\')) == \'function\') bHandler = true\r\n}\r\ncatch (e) {}\r\n\r\nvar bResult = false\r\nif (bHandler) {\r\nvar sCode = this.Handler + \'(sEvent, oSender, oArgs)\'\r\nbResult = eval(sCode, \'unsafe\')\r\n}\r\nif (bResult) return\r\n}";
        }
        
        /// <summary>
        /// Follows the same check-then-call sequence as HandleSelectedIndexChanged, with the event
        /// name "SelectionChanged".
        /// </summary>
        public virtual void HandleSelectionChanged(object oSender, System.EventArgs oArgs) {

            // Handler for SelectionChanged event of a RichTextBox

            string sEvent = "SelectionChanged";
            object bHandler = false;
            try {
                if (string.Equals(Microsoft.JScript.Typeof.JScriptTypeof(this.EvaluateInFrame(Handler, sEvent, oSender, oArgs)), "function")) {
                    bHandler = true;
                }
            } catch (System.Exception e) {
            }
            object bResult = false;
            if (Microsoft.JScript.Convert.ToBoolean(bHandler)) {
                string sCode = (Microsoft.JScript.Convert.ToString(this.Handler, true) + "(sEvent, oSender, oArgs)");
                bResult = this.EvaluateInFrame(sCode, sEvent, oSender, oArgs);
            }
        }
        
        public static string HandleSelectionChangedSource() {
            return "function HandleSelectionChanged(oSender:Object, oArgs:EventArgs) {\r\n// Handler for SelectionChanged event of a RichTextBox\r\n\r\nvar sEvent = \'SelectionChanged\'\r\nvar bHandler = false\r\ntry {\r\nif (typeof(eval(this.Handler, \'unsafe\')) == \'function\') bHandler = true\r\n}\r\ncatch (e) {}\r\n\r\nvar bResult = false\r\nif (bHandler) {\r\nvar sCode = this.Handler + \'(sEvent, oSender, oArgs)\'\r\nbResult = eval(sCode, \'unsafe\')\r\n}\r\nif (bResult) return\r\n}";
        }
        
        /// <summary>
        /// Follows the same check-then-call sequence, with the event name "Shown".
        /// </summary>
        public virtual void HandleShown(object oSender, System.EventArgs oArgs) {

            // Handle for Shown event of a dialog

            string sEvent = "Shown";
            object bHandler = false;
            try {
                if (string.Equals(Microsoft.JScript.Typeof.JScriptTypeof(this.EvaluateInFrame(Handler, sEvent, oSender, oArgs)), "function")) {
                    bHandler = true;
                }
            } catch (System.Exception e) {
            }
            object bResult = false;
            if (Microsoft.JScript.Convert.ToBoolean(bHandler)) {
                string sCode = (Microsoft.JScript.Convert.ToString(this.Handler, true) + "(sEvent, oSender, oArgs)");
                bResult = this.EvaluateInFrame(sCode, sEvent, oSender, oArgs);
            }
        }
        
        public static string HandleShownSource() {
            return "function HandleShown(oSender:Object, oArgs:EventArgs) {\r\n// Handle for Shown event of a dialog\r\n\r\nvar sEvent = \'Shown\'\r\nvar bHandler = false\r\ntry {\r\nif (typeof(eval(this.Handler, \'unsafe\')) == \'function\') bHandler = true\r\n}\r\ncatch (e) {}\r\n\r\nvar bResult = false\r\nif (bHandler) {\r\nvar sCode = this.Handler + \'(sEvent, oSender, oArgs)\'\r\nbResult = eval(sCode, \'unsafe\')\r\n}\r\nif (bResult) return\r\n}";
        }
        
        public static string ImportSource() {
            // The script reads an XML file and selects the children of Root/Dialog_<title>, where
            // the title has '&' removed and spaces turned to '_', so "&Find Text" becomes
            // Dialog_Find_Text. Nodes named MenuItem_ and nodes with no matching control are
            // skipped. A control with Items is refilled with one item per line and its first item
            // is selected; any other control gets the node text as Text.
            return "function Import(sFile) {\r\n// Import data from a file into controls of the current dialog\r\n\r\nvar oDoc = Jax.XmlOpenFile(sFile)\r\nvar sName = \'Dialog_\' + this.Text\r\nsName = sName.Replace(\'&\', \'\').Replace(\' \', \'_\')\r\nvar oNodes = oDoc.selectNodes(\'Root/\' + sName + \'/*\')\r\nfor (var i = 0; i < oNodes.length; i++) {\r\nvar oNode = oNodes.item(i)\r\nvar sName = oNode.nodeName\r\nif (sName.StartsWith(\'MenuItem_\')) continue\r\nvar ctl = this.Names[sName]\r\nif (!ctl) continue\r\n\r\nvar sText = oNode.text\r\nif (ctl.Items) {\r\nvar aLines = sText.split(\'\\n\')\r\nctl.Items.Clear()\r\nfor (var j = 0; j < aLines.length; j++) ctl.Items.Add(aLines[j], j)\r\nif (ctl.Items.Count) ctl.SelectedIndex = 0\r\n}\r\nelse ctl.Text = sText\r\n} // i\r\n\r\noNodes = null\r\n}";
        }
        
        public static string MakeAccessibleNameSource() {
            // Strips '&' and ':' from the label, so "&File Name:" becomes "File Name".
            return "function MakeAccessibleName(sLabel) {\r\n// Make an accessible control name\r\n\r\nvar sName = sLabel.Replace(\'&\', \'\')\r\nsName = sName.Replace(\':\', \'\')\r\nreturn sName\r\n}";
        }
        
        public static string MakeCaptionSource() {
            // Adds an access-key '&' only when none is present, so "Save" becomes "&Save" and
            // "Sa&ve" stays as it is.
            return "function MakeCaption(sText) {\r\n// Make a control caption\r\n\r\nvar sReturn = sText\r\nif (sText.IndexOf(\'&\') == -1) sReturn = \'&\' + sText\r\nreturn sReturn\r\n}";
        }
        
        public static string MakeFriendlyKeyNameSource() {
            // Only tokens preceded by '+' are rewritten, so a key with no modifier passes through
            // unchanged; for example, "Control+OemQuestion" becomes "Control+Slash".
            return "function MakeFriendlyKeyName(sKey) {\r\n// Make a key string more friendly\r\n\r\nif (sKey.Contains(\'+OemQuotes\')) sKey = sKey.Replace(\'+OemQuotes\', \'+Apostrophe\')\r\nif (sKey.Contains(\'+Back\')) sKey = sKey.Replace(\'+Back\', \'+Backspace\')\r\nif (sKey.Contains(\'+Oem5\')) sKey = sKey.Replace(\'+Oem5\', \'+Backslash\')\r\nif (sKey.Contains(\'+Oemplus\')) sKey = sKey.Replace(\'+Oemplus\', \'+Equals\')\r\nif (sKey.Contains(\'+OemMinus\')) sKey = sKey.Replace(\'+OemMinus\', \'+Dash\')\r\nif (sKey.Contains(\'+OemSemicolon\')) sKey = sKey.Replace(\'+OemSemicolon\', \'+Semicolon\')\r\nif (sKey.Contains(\'+D6\')) sKey = sKey.Replace(\'+D6\', \'+Caret\')\r\nif (sKey.Contains(\'+D0\')) sKey = sKey.Replace(\'+D0\', \'+0\')\r\nif (sKey.Contains(\'+OemQuestion\')) sKey = sKey.Replace(\'+OemQuestion\', \'+Slash\')\r\nif (sKey.Contains(\'+OemOpenBrackets\')) sKey = sKey.Replace(\'+OemOpenBrackets\', \'+LeftBracket\')\r\nif (sKey.Contains(\'+OemCloseBrackets\')) sKey = sKey.Replace(\'+OemCloseBrackets\', \'+RightBracket\')\r\nif (sKey.Contains(\'+Oemcomma\')) sKey = sKey.Replace(\'+Oemcomma\', \'+Comma\')\r\nif (sKey.Contains(\'+OemPeriod\')) sKey = sKey.Replace(\'+OemPeriod\', \'+Period\')\r\nreturn sKey\r\n}";
        }
        
        public static string MakeLabelSource() {
            // Builds on MakeCaption and appends ':' only when it is missing, so "Name" becomes
            // "&Name:".
            return "function MakeLabel(sText) {\r\n// Make a control label\r\n\r\nvar sReturn = MakeCaption(sText)\r\nif (sReturn.indexOf(\':\') == -1) sReturn += \':\'\r\nreturn sReturn\r\n}";
        }
        
        public static string MakeNameSource() {
            // Joins GetClass's prefix to the cleaned label with spaces as underscores, so the
            // label "&Go Ahead:" gives "<prefix>_Go_Ahead".
            return "function MakeName(ctl, sLabel) {\r\n// Make a control name\r\n\r\nvar sType = GetClass(ctl)\r\nvar sName = MakeAccessibleName(sLabel)\r\nsName = sName.Replace(\' \', \'_\')\r\nsName = sType + \'_\' + sName\r\nreturn sName\r\n}";
        }
        
        public static string SetStatusSource() {
            // The script expects the StatusStrip to be the last control and its first item to hold
            // the text. It returns the previous text so a caller can restore it.
            return "function SetStatus(sText) {\r\n// Set status text\r\n\r\nvar iIndex = this.Controls.Count - 1\r\nvar sb:StatusStrip = this.Controls(iIndex)\r\nvar lbl = sb.Items(0)\r\nvar sOldStatus = lbl.Text\r\nlbl.Text = sText\r\nreturn sOldStatus\r\n}";
        }
        
        /// <summary>
        /// Lets the evaluated code refer to oSender, oArgs and sEvent by name. Any exception from
        /// the evaluation propagates to the caller, which the handlers' catch relies on.
        /// </summary>
        private object EvaluateInFrame(object oCode, object sEvent, object oSender, System.EventArgs oArgs) {

            // Evaluate script code with this form and the handler arguments in scope

            Microsoft.JScript.Vsa.VsaEngine oEngine = ((Microsoft.JScript.INeedEngine)this).GetEngine();
            // Registers the three locals in slots 0 to 2; the slot numbers must match the indexes
            // filled below.
            Microsoft.JScript.StackFrame.PushStackFrameForMethod(this, new Microsoft.JScript.JSLocalField[] {
                new Microsoft.JScript.JSLocalField("oSender", typeof(object).TypeHandle, 0),
                new Microsoft.JScript.JSLocalField("oArgs", typeof(System.EventArgs).TypeHandle, 1),
                new Microsoft.JScript.JSLocalField("sEvent", typeof(object).TypeHandle, 2)}, oEngine);
            try {
                // The frame just pushed is the top script object, so its localVars array receives
                // the actual argument values.
                object[] aLocals = ((Microsoft.JScript.StackFrame)oEngine.ScriptObjectStackTop()).localVars;
                aLocals[0] = oSender;
                aLocals[1] = oArgs;
                aLocals[2] = sEvent;
                return Microsoft.JScript.Eval.JScriptEvaluate(oCode, oEngine);
            } finally {
                // Popping in finally keeps the engine's scope stack balanced even when the
                // evaluation throws.
                oEngine.PopScriptObject();
            }
        }
        
        /// <summary>
        /// Creates the engine once on first use and reuses it afterward, so every frame lands on
        /// the same engine.
        /// </summary>
        Microsoft.JScript.Vsa.VsaEngine Microsoft.JScript.INeedEngine.GetEngine() {
            if (vsaEngine == null) {
                vsaEngine = Microsoft.JScript.Vsa.VsaEngine.CreateEngineWithType(typeof(LbcForm).TypeHandle);
            }
            return vsaEngine;
        }
        
        /// <summary>
        /// Replaces the cached engine; later GetEngine calls return this one instead of creating a
        /// new one.
        /// </summary>
        void Microsoft.JScript.INeedEngine.SetEngine(Microsoft.JScript.Vsa.VsaEngine oEngine) {
            vsaEngine = oEngine;
        }
    }
}
