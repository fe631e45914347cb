/*
 * Builds a window holding one progress bar, filling in a title, range and step when they are not
 * given, and sends its events to HandleProgressBarWindow. The constructor runs Init,
 * AddProgressBar and CompleteWindow in that order. GetValue, SetValue and Step then find the bar
 * in Names under "ProgressBar_" and reach its members through late binding. The ...Source methods
 * return the JScript text of each member.
 */
using Microsoft.JScript;

namespace Brinotia {
    using Microsoft.VisualBasic;
    using System;
    using System.Windows.Forms;
    
    [System.Serializable]
    public class LbcProgressBarWindow : LbcForm {
        
        /// <summary>
        /// Passes DBNull for every argument, and each one converts to false, so all four defaults
        /// apply.
        /// </summary>
        public LbcProgressBarWindow() : 
                this(System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, System.DBNull.Value) {
        }
        
        public LbcProgressBarWindow(object sTitle, object iMinValue, object iMaxValue, object iStep) {
            // Convert.ToBoolean treats DBNull, null, "" and 0 as false. As a result, iMaxValue 0
            // becomes 100 and iStep 0 becomes 1, while iMinValue 0 stays 0.
            if (!Microsoft.JScript.Convert.ToBoolean(sTitle)) {
                sTitle = "Progress Bar";
            }
            if (!Microsoft.JScript.Convert.ToBoolean(iMinValue)) {
                iMinValue = 0;
            }
            if (!Microsoft.JScript.Convert.ToBoolean(iMaxValue)) {
                iMaxValue = 100;
            }
            if (!Microsoft.JScript.Convert.ToBoolean(iStep)) {
                iStep = 1;
            }
            // Passes the handler as a script expression string, the kind the event methods
            // evaluate and then call with (sEvent, oSender, oArgs).
            this.Init(sTitle, "this.HandleProgressBarWindow", System.DBNull.Value);
            System.Windows.Forms.ProgressBar pb = this.AddProgressBar(iMinValue, iMaxValue, iStep);
            // Passes a one-element script array ["Closing"]; the Click branch below reacts to a
            // sender named Button_Closing.
            this.CompleteWindow(((Microsoft.JScript.INeedEngine)this).GetEngine().GetOriginalArrayConstructor().ConstructArray(new object[] {"Closing"}), System.DBNull.Value);
        }
        
        public static string ConstructorSource() {
            return "function LbcProgressBarWindow() {\r\nthis(null, null, null, null)\r\n}\nfunction LbcProgressBarWindow(sTitle, iMinValue, iMaxValue, iStep) {\r\n\r\nif (!sTitle) var sTitle = \'Progress Bar\'\r\nif (!iMinValue) var iMinValue = 0\r\nif (!iMaxValue) var iMaxValue = 100\r\nif (!iStep) var iStep = 1\r\n\r\nthis.Init(sTitle, \'this.HandleProgressBarWindow\', null)\r\nvar pb:ProgressBar = this.AddProgressBar(iMinValue, iMaxValue, iStep)\r\nthis.CompleteWindow([\'Closing\'], null)\r\n}";
        }

        /// <summary>
        /// Receives events by name. "Load" sets Result to true; a click on Button_Closing sets Result
        /// to false before closing, so callers can tell a user close from a normal run.
        /// </summary>
        public virtual void HandleProgressBarWindow(object sEvent, object oSender, object oArgs) {

            // Custom event handler for ProgressBarWindow

            switch (sEvent) {
            case "Load":
                Result = true;
                return;
            
            case "Click":
                // oSender is typed as object, so its Name is read through late binding.
                LateBinding name = new LateBinding("Name");
                name.obj = Microsoft.JScript.Convert.ToObject(oSender, ((Microsoft.JScript.INeedEngine)this).GetEngine());
                object oSenderName = name.GetNonMissingValue();
                // Strict equality means only a Name of exactly "Button_Closing" closes the window;
                // other clicks fall through to the break.
                if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(oSenderName, "Button_Closing")) {
                    Result = false;
                    this.Close();
                    return;
                }
                break;
            }
        }
        
        public static string HandleProgressBarWindowSource() {
            return "function HandleProgressBarWindow(sEvent, oSender, oArgs) {\r\n// Custom event handler for ProgressBarWindow\r\n\r\nswitch (sEvent) {\r\ncase \'Load\' :\r\nthis.Result = true\r\nreturn\r\ncase \'Click\' :\r\nswitch(oSender.Name) {\r\ncase \'Button_Closing\' :\r\n// this.Dispose()\r\nthis.Result = false\r\nthis.Close()\r\nreturn\r\n} // oSender.Name\r\n} // sEvent\r\n}";
        }
        
        public virtual System.Decimal GetValue() {
            LateBinding value = new LateBinding("Value");
            // Looks up the bar by the key "ProgressBar_"; SetValue and Step use the same key.
            object oPB = this.Names["ProgressBar_"];
            value.obj = Microsoft.JScript.Convert.ToObject(oPB, ((Microsoft.JScript.INeedEngine)this).GetEngine());
            // Converts the late-bound Value to Decimal to match the declared return type.
            return (decimal)Microsoft.JScript.Convert.Coerce2(value.GetNonMissingValue(), System.TypeCode.Decimal, false);
        }
        
        public static string GetValueSource() {
            return "function GetValue():Decimal {\r\nvar pb = this.Names[\'ProgressBar_\']\r\nreturn pb.Value\r\n}";
        }
        
        public virtual void SetValue(object nValue) {
            LateBinding value = new LateBinding("Value");
            object oPB = this.Names["ProgressBar_"];
            value.obj = Microsoft.JScript.Convert.ToObject(oPB, ((Microsoft.JScript.INeedEngine)this).GetEngine());
            // Range checking is left to ProgressBar.Value, which throws
            // ArgumentOutOfRangeException for values outside Minimum..Maximum.
            value.SetValue(nValue);
        }
        
        public static string SetValueSource() {
            return "function SetValue(nValue) {\r\nvar pb = this.Names[\'ProgressBar_\']\r\npb.Value = nValue\r\n}";
        }
        
        public virtual void Step() {
            LateBinding performStep = new LateBinding("PerformStep");
            object oPB = this.Names["ProgressBar_"];
            performStep.obj = Microsoft.JScript.Convert.ToObject(oPB, ((Microsoft.JScript.INeedEngine)this).GetEngine());
            // Calls PerformStep with no arguments; it advances the bar by its Step amount, which
            // the constructor set to 1 unless given.
            performStep.Call(new object[0], false, false, ((Microsoft.JScript.INeedEngine)this).GetEngine());
        }
        
        public static string StepSource() {
            return "function Step() {\r\nvar pb = this.Names[\'ProgressBar_\']\r\npb.PerformStep()\r\n}";
        }
    }
}
