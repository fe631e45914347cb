/*
 * Routes a control's GotFocus event through a script-defined handler, falling back to a status-bar
 * message. HandleGotFocus runs inside a JScript engine stack frame whose eight local slots mirror
 * its C# locals, so each string passed to eval can read and rewrite those locals by name. The
 * locals are copied into the frame before each eval and back out after it. The handler named by
 * Handler gets the first chance, and a truthy return stops the default step. Otherwise the
 * FocusStatus entry for the sender's Name is shown through SetStatus, while the two Source methods
 * return handler code as JScript text.
 */
using Microsoft.JScript;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brinotia
{
    public partial class LbcForm : System.Windows.Forms.Form, Microsoft.JScript.INeedEngine
    {
        /// <summary>
        /// Returns script text only; unlike the GotFocus version, this DoWork function has no
        /// status fallback, so a falsy handler result simply ends it.
        /// </summary>
        public static string HandleDoWorkSource()
        {
            return ("function HandleDoWork(oSender:Object, oArgs:DoWorkEventArgs) {\r\n" + "// Handler for DoWork event\r\n" + "\r\n" + "var sEvent = \'DoWork\'\r\n" + "// var sCode = this.Handler + \'(sEvent, oSender, oArgs)\'\r\n" + "// eval(sCode, \'unsafe\')\r\n" + "var bHandler = false\r\n" + "try {\r\n" + "if (typeof(eval(this.Handler, \'unsafe\')) == \'function\') bHandler = true\r\n" + "}\r\n" + "catch (e) {}\r\n" + "\r\n" + "var bResult = false\r\n" + "if (bHandler) {\r\n" + "var sCode = this.Handler + \'(sEvent, oSender, oArgs)\'\r\n" + "bResult = eval(sCode, \'unsafe\')\r\n" + "}\r\n" + "if (bResult) return\r\n" + "}");
        }
        /// <summary>
        /// HasStackFrame goes with the script-visible frame that PushStackFrameForMethod creates
        /// below and the finally block pops.
        /// </summary>
        [Microsoft.JScript.JSFunction(Microsoft.JScript.JSFunctionAttributeEnum.HasStackFrame)]
        public virtual void HandleGotFocus(object oSender, System.EventArgs oArgs)
        {
            // Every local is typed object so it can hold whatever value eval writes back, and
            // values such as bHandler are later tested with script truthiness.
            object sEvent = null, bHandler = null, error = null, bResult = null, sCode = null, sText = null;
            // Slots 0 to 7 fix the order used by every storedVars and loadedVars copy below; slot
            // 4, named "e:4", holds the catch value that the C# code calls error.
            Microsoft.JScript.StackFrame.PushStackFrameForMethod(this, new Microsoft.JScript.JSLocalField[] { new Microsoft.JScript.JSLocalField("oSender", typeof(object).TypeHandle, 0), new Microsoft.JScript.JSLocalField("oArgs", typeof(System.EventArgs).TypeHandle, 1), new Microsoft.JScript.JSLocalField("sEvent", typeof(object).TypeHandle, 2), new Microsoft.JScript.JSLocalField("bHandler", typeof(object).TypeHandle, 3), new Microsoft.JScript.JSLocalField("e:4", typeof(object).TypeHandle, 4), new Microsoft.JScript.JSLocalField("bResult", typeof(object).TypeHandle, 5), new Microsoft.JScript.JSLocalField("sCode", typeof(object).TypeHandle, 6), new Microsoft.JScript.JSLocalField("sText", typeof(object).TypeHandle, 7) }, ((Microsoft.JScript.INeedEngine)this).GetEngine());
            try
            {
                // Reused later to read the Name property of the sender without knowing its type at
                // compile time.
                Microsoft.JScript.LateBinding nameBinding = new Microsoft.JScript.LateBinding("Name");
                sEvent = "GotFocus";
                bHandler = false;
                try
                {
                    // Push current values into the frame so the evaluated text sees them as script
                    // variables.
                    object[] storedVars = ((Microsoft.JScript.StackFrame)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).localVars;
                    storedVars[0] = oSender;
                    storedVars[1] = oArgs;
                    storedVars[2] = sEvent;
                    storedVars[3] = bHandler;
                    storedVars[4] = error;
                    storedVars[5] = bResult;
                    storedVars[6] = sCode;
                    storedVars[7] = sText;
                    // Evaluating the Handler string yields the value it names; any failure, such
                    // as an undefined name, lands in the catch and leaves bHandler false.
                    object handlerValue = Microsoft.JScript.Eval.JScriptEvaluate(Handler, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                    // Pull the values back because the evaluated code may have assigned to them.
                    object[] loadedVars = ((Microsoft.JScript.StackFrame)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).localVars;
                    oSender = loadedVars[0];
                    oArgs = (EventArgs)loadedVars[1];
                    sEvent = loadedVars[2];
                    bHandler = loadedVars[3];
                    error = loadedVars[4];
                    bResult = loadedVars[5];
                    sCode = loadedVars[6];
                    sText = loadedVars[7];
                    // Only a value whose script typeof is "function" counts; a string or number
                    // under that name is ignored.
                    if (string.Equals(Microsoft.JScript.Typeof.JScriptTypeof(handlerValue), "function"))
                    {
                        bHandler = true;
                    }
                }
                catch (System.Exception exception)
                {
                    // The converted exception is stored but not used further, so a bad Handler
                    // just means no custom handler runs.
                    error = Microsoft.JScript.Try.JScriptExceptionValue(exception, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                }
                bResult = false;
                // Conversions follow script truthiness, so null, false, 0 and "" all count as
                // false.
                if (Microsoft.JScript.Convert.ToBoolean(bHandler, true))
                {
                    // For a Handler of "OnEvent" the call text becomes "OnEvent(sEvent, oSender,
                    // oArgs)", which resolves against the frame locals stored next.
                    sCode = Microsoft.JScript.Convert.ToString(Handler, true) + "(sEvent, oSender, oArgs)";
                    object[] storedVars = ((Microsoft.JScript.StackFrame)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).localVars;
                    storedVars[0] = oSender;
                    storedVars[1] = oArgs;
                    storedVars[2] = sEvent;
                    storedVars[3] = bHandler;
                    storedVars[4] = error;
                    storedVars[5] = bResult;
                    storedVars[6] = sCode;
                    storedVars[7] = sText;
                    // This eval has no surrounding try, so an exception from the handler
                    // propagates to the caller after the finally pops the frame.
                    object handlerResult = Microsoft.JScript.Eval.JScriptEvaluate(sCode, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                    object[] loadedVars = ((Microsoft.JScript.StackFrame)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).localVars;
                    oSender = loadedVars[0];
                    oArgs = (EventArgs)loadedVars[1];
                    sEvent = loadedVars[2];
                    bHandler = loadedVars[3];
                    error = loadedVars[4];
                    bResult = loadedVars[5];
                    sCode = loadedVars[6];
                    sText = loadedVars[7];
                    // Replaces whatever slot 5 held; the handler's return value decides whether
                    // the default step runs.
                    bResult = handlerResult;
                }
                // A truthy handler result means the event was handled, so the status update is
                // skipped.
                if (!Microsoft.JScript.Convert.ToBoolean(bResult, true))
                {
                    nameBinding.obj = Microsoft.JScript.Convert.ToObject(oSender, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                    object[] statusArgs = new object[] { nameBinding.GetNonMissingValue() };
                    // The brackets flag makes this an index lookup, FocusStatus[name]; a sender
                    // named "txtCity" reads the entry under "txtCity".
                    sText = Microsoft.JScript.LateBinding.CallValue(this, FocusStatus, statusArgs, false, true, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                    // A missing or empty entry becomes "", so the status line is cleared rather
                    // than given an undefined value.
                    if (!Microsoft.JScript.Convert.ToBoolean(sText, true))
                    {
                        sText = "";
                    }
                    // SetStatus is looked up in the script scope first, so a script-level
                    // definition takes precedence over the class method.
                    object setStatusMember = ((Microsoft.JScript.IActivationObject)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).GetMemberValue("SetStatus", 1);
                    if (Microsoft.JScript.Binding.IsMissing(setStatusMember))
                    {
                        SetStatus(sText);
                    }
                    else
                    {
                        Microsoft.JScript.LateBinding.CallValue2(setStatusMember, ((Microsoft.JScript.IActivationObject)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), new object[] { sText }, false, false, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                    }
                }
                // The final write-back leaves the frame holding the C# locals' values at exit.
                object[] finalVars = ((Microsoft.JScript.StackFrame)((Microsoft.JScript.INeedEngine)this).GetEngine().ScriptObjectStackTop()).localVars;
                finalVars[0] = oSender;
                finalVars[1] = oArgs;
                finalVars[2] = sEvent;
                finalVars[3] = bHandler;
                finalVars[4] = error;
                finalVars[5] = bResult;
                finalVars[6] = sCode;
                finalVars[7] = sText;
            }
            finally
            {
                ((Microsoft.JScript.INeedEngine)this).GetEngine().PopScriptObject();
            }
        }
        /// <summary>
        /// Returns the same GotFocus steps as JScript source text, including the FocusStatus lookup
        /// and the SetStatus call.
        /// </summary>
        public static string HandleGotFocusSource()
        {
            return ("function HandleGotFocus(oSender:Object, oArgs:EventArgs) {\r\n" + "// Handler for GotFocus event of a control\r\n" + "\r\n" + "var sEvent = \'GotFocus\'\r\n" + "var bHandler = false\r\n" + "try {\r\n" + "if (typeof(eval(this.Handler, \'unsafe\')) == \'function\') bHandler = true\r\n" + "}\r\n" + "catch (e) {}\r\n" + "\r\n" + "var bResult = false\r\n" + "if (bHandler) {\r\n" + "var sCode = this.Handler + \'(sEvent, oSender, oArgs)\'\r\n" + "bResult = eval(sCode, \'unsafe\')\r\n" + "}\r\n" + "if (bResult) return\r\n" + "\r\n" + "var sText = this.FocusStatus[oSender.Name]\r\n" + "if (!sText) sText = \'\'\r\n" + "SetStatus(sText)\r\n" + "}");
        }
    }
}
