/*
 * Event handlers for the form's dialogs: open folder, pick, pick-and-choose, pick-input-and-choose
 * and time picker. They run against the JScript engine that GetEngine supplies, and each is paired
 * with a static method that returns JScript text for a function of the same name with the same
 * event steps. Every handler takes an event name, a sender and arguments. On "Load" it seeds
 * Result with a default, on "Index" some of them show a status text for the selected list item,
 * and on "Click" it fills Result from the dialog's controls and in most paths closes the form.
 * Controls are found by name through FindControl and read through late-bound member lookups.
 * HandleDoWork handles a background worker's DoWork event: it pushes a script stack frame holding
 * its locals, evaluates the name in Handler and, if that is a function, calls it with the event
 * "DoWork".
 */
namespace Brinotia {
    
    
    public partial class LbcForm : System.Windows.Forms.Form, Microsoft.JScript.INeedEngine {
        
        /// <summary>
        /// Drives a folder-choosing dialog with a TextBox, a Button_Browse and a Button_OK. Result
        /// is an empty string after Load. Browse fills the text box and keeps the dialog open, and
        /// OK accepts an existing folder or, after a "Y" confirmation, creates it. A click on any
        /// other control closes the dialog with Result unchanged, so the caller sees "" unless OK
        /// succeeded. A declined confirmation or a failed create returns without closing, which
        /// leaves the user in the dialog.
        /// </summary>
        public virtual void HandleDialogOpenFolder(System.Object sEvent, System.Object oSender, System.Object oArgs) {
            System.Object txt;
            System.Object sFolder;
            System.Object sMessage;
            System.Object error;
            // Each LateBinding below lives only for this call and names one member. Its obj is set
            // just before use, so the lookup resolves against whatever object FindControl or the
            // sender turned out to be.
            Microsoft.JScript.Vsa.VsaEngine engine = ((Microsoft.JScript.INeedEngine)(this)).GetEngine();
            Microsoft.JScript.LateBinding textGetter = new Microsoft.JScript.LateBinding("Text");
            Microsoft.JScript.LateBinding trimCall = new Microsoft.JScript.LateBinding("Trim");
            Microsoft.JScript.LateBinding nameGetter = new Microsoft.JScript.LateBinding("Name");
            Microsoft.JScript.LateBinding textSetter = new Microsoft.JScript.LateBinding("Text");
            Microsoft.JScript.LateBinding selectCall = new Microsoft.JScript.LateBinding("Select");
            Microsoft.JScript.LateBinding selectAllCall = new Microsoft.JScript.LateBinding("SelectAll");
            Microsoft.JScript.LateBinding existsCall = new Microsoft.JScript.LateBinding("Exists");
            Microsoft.JScript.LateBinding createDirectoryCall = new Microsoft.JScript.LateBinding("CreateDirectory");
            Microsoft.JScript.LateBinding descriptionGetter = new Microsoft.JScript.LateBinding("Description");
            // The folder text is read and trimmed before the event is checked, so this happens on
            // every event, Load included. A text of "  logs  " gives sFolder "logs".
            txt = this.FindControl("TextBox");
            textGetter.obj = Microsoft.JScript.Convert.ToObject(txt, engine);
            trimCall.obj = Microsoft.JScript.Convert.ToObject(textGetter.GetNonMissingValue(), engine);
            sFolder = trimCall.Call(new System.Object[0], false, false, engine);
            // Strict equality means only the exact string "Load" matches. Load seeds Result and
            // returns without closing the form.
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Load")) {
                this.Result = "";
                return;
            }
            // Events other than Load and Click, such as "Index", are ignored here.
            if (!Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Click")) {
                return;
            }
            // The sender's Name picks the action. Senders whose name matches neither button fall
            // through to Close below.
            nameGetter.obj = Microsoft.JScript.Convert.ToObject(oSender, engine);
            System.Object senderName = nameGetter.GetNonMissingValue();
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(senderName, "Button_Browse")) {
                // The trimmed text is passed as the starting folder, and the returned value
                // replaces sFolder.
                sFolder = Lbc.DialogBrowseForFolder("", sFolder);
                // By JScript truthiness, an empty string, null or undefined from the browse dialog
                // leaves the text box as it was.
                if (Microsoft.JScript.Convert.ToBoolean(sFolder, true)) {
                    textSetter.obj = Microsoft.JScript.Convert.ToObject(txt, engine);
                    // When the found control is a Form, its Text is set directly as a string.
                    // Otherwise the late-bound setter assigns sFolder to the Text member of
                    // whatever object txt is.
                    System.Windows.Forms.Form form = textSetter.obj as System.Windows.Forms.Form;
                    if (form != null) {
                        form.Text = Microsoft.JScript.Convert.ToString(sFolder, true);
                    }
                    else {
                        textSetter.SetValue(sFolder);
                    }
                }
                // Focus goes back to the text box, directly on a Control or through a late-bound
                // Select otherwise. The early return below keeps the dialog open after browsing.
                System.Windows.Forms.Control control = txt as System.Windows.Forms.Control;
                if (control != null) {
                    control.Select();
                }
                else {
                    selectCall.obj = Microsoft.JScript.Convert.ToObject(txt, engine);
                    selectCall.Call(new System.Object[0], false, false, engine);
                }
                // SelectAll is always called late-bound, since Control itself has no such member.
                selectAllCall.obj = Microsoft.JScript.Convert.ToObject(txt, engine);
                selectAllCall.Call(new System.Object[0], false, false, engine);
                return;
            }
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(senderName, "Button_OK")) {
                // Directory is first looked up by name in the current script scope, so a Directory
                // defined there is used. When that lookup comes back missing, System.IO.Directory
                // is used instead, and Exists is then called late-bound with sFolder.
                System.Object directory = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Directory", 1);
                if (Microsoft.JScript.Binding.IsMissing(directory)) {
                    directory = typeof(System.IO.Directory);
                }
                existsCall.obj = Microsoft.JScript.Convert.ToObject(directory, engine);
                // An existing folder becomes Result, and control falls through to Close.
                if (Microsoft.JScript.Convert.ToBoolean(existsCall.Call(new System.Object[] {
                                sFolder}, false, false, engine), true))
                {
                    this.Result = sFolder;
                }
                else {
                    // The message puts the folder on its own line between the two prompt lines.
                    sMessage = "Cannot find folder\n" + Microsoft.JScript.Convert.ToString(sFolder, true) + "\nCreate it?";
                    // Any answer from DialogConfirm other than exactly "Y" returns with the dialog
                    // still open and Result unchanged.
                    if (!System.String.Equals(Lbc.DialogConfirm("", sMessage, "Y"), "Y")) {
                        return;
                    }
                    try {
                        // The same scope lookup and System.IO.Directory fallback as the Exists
                        // check are repeated here for CreateDirectory.
                        System.Object directoryType = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Directory", 1);
                        if (Microsoft.JScript.Binding.IsMissing(directoryType)) {
                            directoryType = typeof(System.IO.Directory);
                        }
                        createDirectoryCall.obj = Microsoft.JScript.Convert.ToObject(directoryType, engine);
                        createDirectoryCall.Call(new System.Object[] {
                                sFolder}, false, false, engine);
                        // Result is set only after CreateDirectory returns, so a failed create
                        // never reports the folder.
                        this.Result = sFolder;
                    }
                    catch (System.Exception exception) {
                        // The .NET exception is turned into a script error value so its
                        // Description can be read as a script catch block would. The message is
                        // shown and the dialog stays open.
                        error = Microsoft.JScript.Try.JScriptExceptionValue(exception, engine);
                        descriptionGetter.obj = Microsoft.JScript.Convert.ToObject(error, engine);
                        Lbc.DialogShow("Error", descriptionGetter.GetNonMissingValue());
                        return;
                    }
                }
            }
            // Reached after a successful OK or after a click on any other control. Result keeps
            // whatever the branches above or Load left in it.
            this.Close();
        }
        
        /// <summary>
        /// Returns, joined with Environment.NewLine, JScript text for a function
        /// HandleDialogOpenFolder(sEvent, oSender, oArgs) with the same Load, Browse and OK steps,
        /// using FindControl, Lbc and Directory from the scope it is evaluated in. The doubled
        /// backslashes leave \n escapes in the text, so those newlines appear only when the script
        /// builds its message.
        /// </summary>
        public static System.String GetOpenFolderHandlerSource() {
            return "function HandleDialogOpenFolder(sEvent, oSender, oArgs) {" + System.Environment.NewLine
                + "// Custom event handler for OpenFolder dialog" + System.Environment.NewLine
                + System.Environment.NewLine
                + "var txt = FindControl(\'TextBox\')" + System.Environment.NewLine
                + "var sFolder = txt.Text.Trim()" + System.Environment.NewLine
                + "switch (sEvent) {" + System.Environment.NewLine
                + "case \'Load\' :" + System.Environment.NewLine
                + "this.Result = \'\'" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Click\' :" + System.Environment.NewLine
                + "switch (oSender.Name) {" + System.Environment.NewLine
                + "case \'Button_Browse\' :" + System.Environment.NewLine
                + "sFolder = Lbc.DialogBrowseForFolder(\'\', sFolder)" + System.Environment.NewLine
                + "if (sFolder) txt.Text = sFolder" + System.Environment.NewLine
                + "txt.Select()" + System.Environment.NewLine
                + "txt.SelectAll()" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Button_OK\' :" + System.Environment.NewLine
                + "if (Directory.Exists(sFolder)) {" + System.Environment.NewLine
                + "this.Result = sFolder" + System.Environment.NewLine
                + "break" + System.Environment.NewLine
                + "}" + System.Environment.NewLine
                + System.Environment.NewLine
                + "var sMessage = \'Cannot find folder\\n\' + sFolder + \'\\nCreate it?\'" + System.Environment.NewLine
                + "if (Lbc.DialogConfirm(\'\', sMessage, \'Y\') != \'Y\') return" + System.Environment.NewLine
                + System.Environment.NewLine
                + "try {" + System.Environment.NewLine
                + "Directory.CreateDirectory(sFolder)" + System.Environment.NewLine
                + "this.Result = sFolder" + System.Environment.NewLine
                + "break" + System.Environment.NewLine
                + "}" + System.Environment.NewLine
                + "catch (e) {" + System.Environment.NewLine
                + "Lbc.DialogShow(\'Error\', e.Description)" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "}" + System.Environment.NewLine
                + "} // oSender.Name" + System.Environment.NewLine
                + "this.Close()" + System.Environment.NewLine
                + "} // sEvent" + System.Environment.NewLine
                + "}";
        }
        
        /// <summary>
        /// Drives a single-choice list dialog. Result is -1 after Load and becomes the item data of
        /// the selected ListBox item only when Button_OK is clicked with a selection. Every Click
        /// closes the dialog, so another button, or OK with nothing selected, leaves -1. The Index
        /// event shows a status text keyed by the selected item's data.
        /// </summary>
        public virtual void HandleDialogPick(System.Object sEvent, System.Object oSender, System.Object oArgs) {
            System.Object lst;
            System.Object iIndex;
            System.Object iData;
            System.Object sValue;
            Microsoft.JScript.Vsa.VsaEngine engine = ((Microsoft.JScript.INeedEngine)(this)).GetEngine();
            Microsoft.JScript.LateBinding selectedIndexGetter = new Microsoft.JScript.LateBinding("SelectedIndex");
            Microsoft.JScript.Relational lessThan = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.LessThan);
            Microsoft.JScript.LateBinding indexItemDataCall = new Microsoft.JScript.LateBinding("GetItemData");
            Microsoft.JScript.LateBinding nameGetter = new Microsoft.JScript.LateBinding("Name");
            Microsoft.JScript.Relational greaterThanOrEqual = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.GreaterThanEqual);
            Microsoft.JScript.LateBinding clickItemDataCall = new Microsoft.JScript.LateBinding("GetItemData");
            // The selected index is read before the event is checked, so the ListBox is looked up
            // on every event. A ListBox reports -1 when nothing is selected.
            lst = this.FindControl("ListBox");
            selectedIndexGetter.obj = Microsoft.JScript.Convert.ToObject(lst, engine);
            iIndex = selectedIndexGetter.GetNonMissingValue();
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Load")) {
                // -1 is what the caller sees when the dialog closes without an accepted choice.
                this.Result = -1;
                return;
            }
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Index")) {
                // The sign of the comparison result is tested. With iIndex -1 it is negative, and
                // the handler returns without touching the status.
                if (lessThan.EvaluateRelational(iIndex, 0) < 0) {
                    return;
                }
                // Support is resolved by name in the script scope first and falls back to the VB6
                // compatibility Support type. Its GetItemData returns the integer stored with the
                // list item at that index.
                System.Object support = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Support", 1);
                if (Microsoft.JScript.Binding.IsMissing(support)) {
                    support = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
                }
                indexItemDataCall.obj = Microsoft.JScript.Convert.ToObject(support, engine);
                iData = indexItemDataCall.Call(new System.Object[] {
                        lst,
                        iIndex}, false, false, engine);
                // Passing true for brackets makes this an index lookup, IndexStatus[iData], rather
                // than a call. With item data 4 it reads IndexStatus[4].
                sValue = Microsoft.JScript.LateBinding.CallValue(this, this.IndexStatus, new System.Object[] {
                        iData}, false, true, engine);
                // Only a truthy status (not empty, null or undefined) is shown, so items without
                // an entry leave the status line as it was.
                if (Microsoft.JScript.Convert.ToBoolean(sValue, true)) {
                    this.SetStatus(sValue);
                }
                return;
            }
            // Any other event name is ignored.
            if (!Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Click")) {
                return;
            }
            nameGetter.obj = Microsoft.JScript.Convert.ToObject(oSender, engine);
            System.Object senderName = nameGetter.GetNonMissingValue();
            // Because && short-circuits, the comparison runs only when the sender is Button_OK.
            // For an index of 0 or more, the item data becomes Result.
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(senderName, "Button_OK")
                    && greaterThanOrEqual.EvaluateRelational(iIndex, 0) >= 0)
            {
                System.Object support = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Support", 1);
                if (Microsoft.JScript.Binding.IsMissing(support)) {
                    support = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
                }
                clickItemDataCall.obj = Microsoft.JScript.Convert.ToObject(support, engine);
                // Result gets the value stored with the item, not the item's position in the list.
                this.Result = clickItemDataCall.Call(new System.Object[] {
                            lst,
                            iIndex}, false, false, engine);
            }
            // Every Click reaches here, whichever control was clicked.
            this.Close();
        }
        
        /// <summary>
        /// Returns JScript text for a function HandleDialogPick with the same Load, Index and Click
        /// steps. It relies on FindControl, Support, IndexStatus and SetStatus from the scope it is
        /// evaluated in.
        /// </summary>
        public static System.String GetPickHandlerSource() {
            return "function HandleDialogPick(sEvent, oSender, oArgs) {" + System.Environment.NewLine
                + "// Custom event handler for Pick dialog" + System.Environment.NewLine
                + System.Environment.NewLine
                + "var lst = FindControl(\'ListBox\')" + System.Environment.NewLine
                + "var iIndex = lst.SelectedIndex" + System.Environment.NewLine
                + "switch (sEvent) {" + System.Environment.NewLine
                + "case \'Load\' :" + System.Environment.NewLine
                + "this.Result = -1" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Index\' :" + System.Environment.NewLine
                + "if (iIndex < 0) return" + System.Environment.NewLine
                + "var iData = Support.GetItemData(lst, iIndex)" + System.Environment.NewLine
                + "var sValue = this.IndexStatus[iData]" + System.Environment.NewLine
                + "if (sValue) SetStatus(sValue)" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Click\' :" + System.Environment.NewLine
                + "switch(oSender.Name) {" + System.Environment.NewLine
                + "case \'Button_OK\' :" + System.Environment.NewLine
                + "if (iIndex >= 0) this.Result = Support.GetItemData(lst, iIndex)" + System.Environment.NewLine
                + "} // oSender.Name" + System.Environment.NewLine
                + "this.Close()" + System.Environment.NewLine
                + "} // sEvent" + System.Environment.NewLine
                + "}";
        }
        
        /// <summary>
        /// Drives a list dialog that reports both the chosen item and the control that closed it.
        /// Load seeds Result with an empty script array. Any Click, from whichever control, builds
        /// a new array [item data, sender's AccessibleName] and closes. With item data 7 selected
        /// and a sender whose AccessibleName is "Yes", Result becomes [7, "Yes"]; with nothing
        /// selected it is [-1, "Yes"]. The ListBox is looked up only inside the Index and Click
        /// branches, so Load does not touch it.
        /// </summary>
        public virtual void HandleDialogPickAndChoose(System.Object sEvent, System.Object oSender, System.Object oArgs) {
            System.Object lst;
            System.Object iIndex;
            System.Object iData;
            System.Object sValue;
            Microsoft.JScript.ArrayObject aResults;
            Microsoft.JScript.Vsa.VsaEngine engine = ((Microsoft.JScript.INeedEngine)(this)).GetEngine();
            Microsoft.JScript.LateBinding indexSelectedIndexGetter = new Microsoft.JScript.LateBinding("SelectedIndex");
            Microsoft.JScript.Relational lessThan = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.LessThan);
            Microsoft.JScript.LateBinding indexItemDataCall = new Microsoft.JScript.LateBinding("GetItemData");
            Microsoft.JScript.LateBinding clickSelectedIndexGetter = new Microsoft.JScript.LateBinding("SelectedIndex");
            Microsoft.JScript.Relational greaterThanOrEqual = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.GreaterThanEqual);
            Microsoft.JScript.LateBinding clickItemDataCall = new Microsoft.JScript.LateBinding("GetItemData");
            Microsoft.JScript.LateBinding pushDataCall = new Microsoft.JScript.LateBinding("push");
            Microsoft.JScript.LateBinding pushNameCall = new Microsoft.JScript.LateBinding("push");
            Microsoft.JScript.LateBinding accessibleNameGetter = new Microsoft.JScript.LateBinding("AccessibleName");
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Load")) {
                // Result starts as an empty script array built by the engine's Array constructor.
                this.Result = engine.GetOriginalArrayConstructor().ConstructArray(new System.Object[0]);
                return;
            }
            // Same status lookup as HandleDialogPick: no selection returns early, and otherwise
            // IndexStatus[item data] is shown when it is truthy.
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Index")) {
                lst = this.FindControl("ListBox");
                indexSelectedIndexGetter.obj = Microsoft.JScript.Convert.ToObject(lst, engine);
                iIndex = indexSelectedIndexGetter.GetNonMissingValue();
                if (lessThan.EvaluateRelational(iIndex, 0) < 0) {
                    return;
                }
                System.Object support = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Support", 1);
                if (Microsoft.JScript.Binding.IsMissing(support)) {
                    support = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
                }
                indexItemDataCall.obj = Microsoft.JScript.Convert.ToObject(support, engine);
                iData = indexItemDataCall.Call(new System.Object[] {
                        lst,
                        iIndex}, false, false, engine);
                sValue = Microsoft.JScript.LateBinding.CallValue(this, this.IndexStatus, new System.Object[] {
                        iData}, false, true, engine);
                if (Microsoft.JScript.Convert.ToBoolean(sValue, true)) {
                    this.SetStatus(sValue);
                }
                return;
            }
            if (!Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Click")) {
                return;
            }
            // A fresh array is built on every Click, so it replaces the one seeded on Load and
            // results never pile up across clicks.
            aResults = engine.GetOriginalArrayConstructor().ConstructArray(new System.Object[0]);
            lst = this.FindControl("ListBox");
            clickSelectedIndexGetter.obj = Microsoft.JScript.Convert.ToObject(lst, engine);
            iIndex = clickSelectedIndexGetter.GetNonMissingValue();
            // -1 stands for no selection and is pushed as is when SelectedIndex is below 0.
            iData = -1;
            if (greaterThanOrEqual.EvaluateRelational(iIndex, 0) >= 0) {
                System.Object support = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Support", 1);
                if (Microsoft.JScript.Binding.IsMissing(support)) {
                    support = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
                }
                clickItemDataCall.obj = Microsoft.JScript.Convert.ToObject(support, engine);
                iData = clickItemDataCall.Call(new System.Object[] {
                        lst,
                        iIndex}, false, false, engine);
            }
            // push is fetched as a member of aResults and then called with aResults as this, which
            // is how a script method call on the array is carried out. The item data goes first,
            // at element 0.
            pushDataCall.obj = aResults;
            Microsoft.JScript.LateBinding.CallValue(aResults, pushDataCall.GetNonMissingValue(), new System.Object[] {
                    iData}, false, false, engine);
            // The sender's AccessibleName goes second, so the caller can tell which control closed
            // the dialog.
            pushNameCall.obj = aResults;
            System.Object pushName = pushNameCall.GetNonMissingValue();
            accessibleNameGetter.obj = Microsoft.JScript.Convert.ToObject(oSender, engine);
            Microsoft.JScript.LateBinding.CallValue(aResults, pushName, new System.Object[] {
                    accessibleNameGetter.GetNonMissingValue()}, false, false, engine);
            // Result is replaced and the dialog closed on every Click.
            this.Result = aResults;
            this.Close();
        }
        
        /// <summary>
        /// Returns JScript text for a function HandleDialogPickAndChoose with the same Load, Index
        /// and Click steps. The [] literals in it create the empty arrays.
        /// </summary>
        public static System.String GetPickAndChooseHandlerSource() {
            return "function HandleDialogPickAndChoose(sEvent, oSender, oArgs) {" + System.Environment.NewLine
                + "// Custom event handler for PickAndChoose dialog" + System.Environment.NewLine
                + System.Environment.NewLine
                + "switch (sEvent) {" + System.Environment.NewLine
                + "case \'Load\' :" + System.Environment.NewLine
                + "this.Result = []" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Index\' :" + System.Environment.NewLine
                + "var lst = FindControl(\'ListBox\')" + System.Environment.NewLine
                + "var iIndex = lst.SelectedIndex" + System.Environment.NewLine
                + "if (iIndex < 0) return" + System.Environment.NewLine
                + "var iData = Support.GetItemData(lst, iIndex)" + System.Environment.NewLine
                + "var sValue = this.IndexStatus[iData]" + System.Environment.NewLine
                + "if (sValue) SetStatus(sValue)" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Click\' :" + System.Environment.NewLine
                + "var aResults = []" + System.Environment.NewLine
                + "var lst = FindControl(\'ListBox\')" + System.Environment.NewLine
                + "var iIndex = lst.SelectedIndex" + System.Environment.NewLine
                + "var iData = -1" + System.Environment.NewLine
                + "if (iIndex >= 0) iData = Support.GetItemData(lst, iIndex)" + System.Environment.NewLine
                + "aResults.push(iData)" + System.Environment.NewLine
                + "aResults.push(oSender.AccessibleName)" + System.Environment.NewLine
                + "this.Result = aResults" + System.Environment.NewLine
                + "this.Close()" + System.Environment.NewLine
                + "} // sEvent" + System.Environment.NewLine
                + "}";
        }
        
        /// <summary>
        /// Works like HandleDialogPickAndChoose, but each Click yields a three-element array [item
        /// data, TextBox text, sender's AccessibleName]. With nothing selected, "abc" typed and a
        /// sender whose AccessibleName is "OK", Result is [-1, "abc", "OK"]. The text is taken
        /// untrimmed, and a Click looks up both the ListBox and the TextBox.
        /// </summary>
        public virtual void HandleDialogPickInputAndChoose(System.Object sEvent, System.Object oSender, System.Object oArgs) {
            System.Object lst;
            System.Object iIndex;
            System.Object iData;
            System.Object sValue;
            Microsoft.JScript.ArrayObject aResults;
            System.Object txt;
            Microsoft.JScript.Vsa.VsaEngine engine = ((Microsoft.JScript.INeedEngine)(this)).GetEngine();
            Microsoft.JScript.LateBinding indexSelectedIndexGetter = new Microsoft.JScript.LateBinding("SelectedIndex");
            Microsoft.JScript.Relational lessThan = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.LessThan);
            Microsoft.JScript.LateBinding indexItemDataCall = new Microsoft.JScript.LateBinding("GetItemData");
            Microsoft.JScript.LateBinding clickSelectedIndexGetter = new Microsoft.JScript.LateBinding("SelectedIndex");
            Microsoft.JScript.Relational greaterThanOrEqual = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.GreaterThanEqual);
            Microsoft.JScript.LateBinding clickItemDataCall = new Microsoft.JScript.LateBinding("GetItemData");
            Microsoft.JScript.LateBinding pushDataCall = new Microsoft.JScript.LateBinding("push");
            Microsoft.JScript.LateBinding pushTextCall = new Microsoft.JScript.LateBinding("push");
            Microsoft.JScript.LateBinding textGetter = new Microsoft.JScript.LateBinding("Text");
            Microsoft.JScript.LateBinding pushNameCall = new Microsoft.JScript.LateBinding("push");
            Microsoft.JScript.LateBinding accessibleNameGetter = new Microsoft.JScript.LateBinding("AccessibleName");
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Load")) {
                this.Result = engine.GetOriginalArrayConstructor().ConstructArray(new System.Object[0]);
                return;
            }
            // Same status lookup as in HandleDialogPickAndChoose.
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Index")) {
                lst = this.FindControl("ListBox");
                indexSelectedIndexGetter.obj = Microsoft.JScript.Convert.ToObject(lst, engine);
                iIndex = indexSelectedIndexGetter.GetNonMissingValue();
                if (lessThan.EvaluateRelational(iIndex, 0) < 0) {
                    return;
                }
                System.Object support = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Support", 1);
                if (Microsoft.JScript.Binding.IsMissing(support)) {
                    support = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
                }
                indexItemDataCall.obj = Microsoft.JScript.Convert.ToObject(support, engine);
                iData = indexItemDataCall.Call(new System.Object[] {
                        lst,
                        iIndex}, false, false, engine);
                sValue = Microsoft.JScript.LateBinding.CallValue(this, this.IndexStatus, new System.Object[] {
                        iData}, false, true, engine);
                if (Microsoft.JScript.Convert.ToBoolean(sValue, true)) {
                    this.SetStatus(sValue);
                }
                return;
            }
            if (!Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Click")) {
                return;
            }
            // A new array is built on each Click, with elements in the fixed order data, text,
            // sender name.
            aResults = engine.GetOriginalArrayConstructor().ConstructArray(new System.Object[0]);
            lst = this.FindControl("ListBox");
            clickSelectedIndexGetter.obj = Microsoft.JScript.Convert.ToObject(lst, engine);
            iIndex = clickSelectedIndexGetter.GetNonMissingValue();
            iData = -1;
            // With a selection, the item data replaces -1, and Support is resolved as in the Index
            // branch.
            if (greaterThanOrEqual.EvaluateRelational(iIndex, 0) >= 0) {
                System.Object support = ((Microsoft.JScript.IActivationObject)engine.ScriptObjectStackTop()).GetMemberValue("Support", 1);
                if (Microsoft.JScript.Binding.IsMissing(support)) {
                    support = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
                }
                clickItemDataCall.obj = Microsoft.JScript.Convert.ToObject(support, engine);
                iData = clickItemDataCall.Call(new System.Object[] {
                        lst,
                        iIndex}, false, false, engine);
            }
            pushDataCall.obj = aResults;
            Microsoft.JScript.LateBinding.CallValue(aResults, pushDataCall.GetNonMissingValue(), new System.Object[] {
                    iData}, false, false, engine);
            // The TextBox is looked up only now, after the item data is pushed, and its Text goes
            // in as element 1 without trimming.
            txt = this.FindControl("TextBox");
            pushTextCall.obj = aResults;
            System.Object pushText = pushTextCall.GetNonMissingValue();
            textGetter.obj = Microsoft.JScript.Convert.ToObject(txt, engine);
            Microsoft.JScript.LateBinding.CallValue(aResults, pushText, new System.Object[] {
                    textGetter.GetNonMissingValue()}, false, false, engine);
            pushNameCall.obj = aResults;
            System.Object pushName = pushNameCall.GetNonMissingValue();
            // The sender's AccessibleName becomes element 2.
            accessibleNameGetter.obj = Microsoft.JScript.Convert.ToObject(oSender, engine);
            Microsoft.JScript.LateBinding.CallValue(aResults, pushName, new System.Object[] {
                    accessibleNameGetter.GetNonMissingValue()}, false, false, engine);
            this.Result = aResults;
            this.Close();
        }
        
        /// <summary>
        /// Returns JScript text for a function HandleDialogPickInputAndChoose with the same steps,
        /// including the push of txt.Text between the item data and the sender name.
        /// </summary>
        public static System.String GetPickInputAndChooseHandlerSource() {
            return "function HandleDialogPickInputAndChoose(sEvent, oSender, oArgs) {" + System.Environment.NewLine
                + "// Custom event handler for PickInputAndChoose dialog" + System.Environment.NewLine
                + System.Environment.NewLine
                + "switch (sEvent) {" + System.Environment.NewLine
                + "case \'Load\' :" + System.Environment.NewLine
                + "this.Result = []" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Index\' :" + System.Environment.NewLine
                + "var lst = FindControl(\'ListBox\')" + System.Environment.NewLine
                + "var iIndex = lst.SelectedIndex" + System.Environment.NewLine
                + "if (iIndex < 0) return" + System.Environment.NewLine
                + "var iData = Support.GetItemData(lst, iIndex)" + System.Environment.NewLine
                + "var sValue = this.IndexStatus[iData]" + System.Environment.NewLine
                + "if (sValue) SetStatus(sValue)" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Click\' :" + System.Environment.NewLine
                + "var aResults = []" + System.Environment.NewLine
                + "var lst = FindControl(\'ListBox\')" + System.Environment.NewLine
                + "var iIndex = lst.SelectedIndex" + System.Environment.NewLine
                + "var iData = -1" + System.Environment.NewLine
                + "if (iIndex >= 0) iData = Support.GetItemData(lst, iIndex)" + System.Environment.NewLine
                + "aResults.push(iData)" + System.Environment.NewLine
                + "var txt = FindControl(\'TextBox\')" + System.Environment.NewLine
                + "aResults.push(txt.Text)" + System.Environment.NewLine
                + "aResults.push(oSender.AccessibleName)" + System.Environment.NewLine
                + "this.Result = aResults" + System.Environment.NewLine
                + "this.Close()" + System.Environment.NewLine
                + "} // sEvent" + System.Environment.NewLine
                + "}";
        }
        
        /// <summary>
        /// Drives a time-picker dialog. Result is DBNull.Value after Load and becomes the
        /// TimePicker's Value only when Button_OK is clicked. Every Click closes the dialog, so
        /// other buttons leave DBNull.Value. The TimePicker is looked up before the event test but
        /// read only on OK.
        /// </summary>
        public virtual void HandleDialogTimePicker(System.Object sEvent, System.Object oSender, System.Object oArgs) {
            System.Object dtp;
            Microsoft.JScript.Vsa.VsaEngine engine = ((Microsoft.JScript.INeedEngine)(this)).GetEngine();
            Microsoft.JScript.LateBinding nameGetter = new Microsoft.JScript.LateBinding("Name");
            Microsoft.JScript.LateBinding valueGetter = new Microsoft.JScript.LateBinding("Value");
            dtp = this.FindControl("TimePicker");
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Load")) {
                // DBNull.Value is how the script engine represents null, so script code comparing
                // Result with null sees it as null.
                this.Result = System.DBNull.Value;
                return;
            }
            // Only Load and Click are handled here.
            if (!Microsoft.JScript.StrictEquality.JScriptStrictEquals(sEvent, "Click")) {
                return;
            }
            nameGetter.obj = Microsoft.JScript.Convert.ToObject(oSender, engine);
            System.Object senderName = nameGetter.GetNonMissingValue();
            if (Microsoft.JScript.StrictEquality.JScriptStrictEquals(senderName, "Button_OK")) {
                // Value is read late-bound from whatever FindControl returned for "TimePicker".
                valueGetter.obj = Microsoft.JScript.Convert.ToObject(dtp, engine);
                this.Result = valueGetter.GetNonMissingValue();
            }
            this.Close();
        }
        
        /// <summary>
        /// Returns JScript text for a function HandleDialogTimePicker that sets Result to null on
        /// Load and to dtp.Value on Button_OK.
        /// </summary>
        public static System.String GetTimePickerHandlerSource() {
            return "function HandleDialogTimePicker(sEvent, oSender, oArgs) {" + System.Environment.NewLine
                + "// Custom event handler for time picker dialog" + System.Environment.NewLine
                + System.Environment.NewLine
                + "var dtp = FindControl(\'TimePicker\')" + System.Environment.NewLine
                + "switch (sEvent) {" + System.Environment.NewLine
                + "case \'Load\' :" + System.Environment.NewLine
                + "this.Result = null" + System.Environment.NewLine
                + "return" + System.Environment.NewLine
                + "case \'Click\' :" + System.Environment.NewLine
                + "switch(oSender.Name) {" + System.Environment.NewLine
                + "case \'Button_OK\' :" + System.Environment.NewLine
                + "this.Result = dtp.Value" + System.Environment.NewLine
                + "} // oSender.Name" + System.Environment.NewLine
                + "this.Close()" + System.Environment.NewLine
                + "} // sEvent" + System.Environment.NewLine
                + "}";
        }
        
        /// <summary>
        /// Runs the script function named by Handler for a background worker's DoWork event,
        /// passing the event name "DoWork". The attribute marks the method as keeping a script
        /// stack frame, which is what lets evaluated code see its locals by name. An error while
        /// resolving Handler is recorded in the frame rather than thrown, and the handler's return
        /// value is written to the frame's bResult slot.
        /// </summary>
        [Microsoft.JScript.JSFunctionAttribute(Microsoft.JScript.JSFunctionAttributeEnum.HasStackFrame)]
        public virtual void HandleDoWork(System.Object oSender, System.ComponentModel.DoWorkEventArgs oArgs) {
            // These start as null and are copied into the frame before each evaluation.
            System.Object error = null;
            System.Object bResult = null;
            System.Object sCode = null;
            Microsoft.JScript.Vsa.VsaEngine engine = ((Microsoft.JScript.INeedEngine)(this)).GetEngine();
            // The frame declares seven named slots in a fixed order. Each index here must match
            // the frameVars indexes used below, or evaluated code would read and write the wrong
            // variable. Slot 4, named "e:3", carries error.
            Microsoft.JScript.StackFrame.PushStackFrameForMethod(this, new Microsoft.JScript.JSLocalField[] {
                            new Microsoft.JScript.JSLocalField("oSender", typeof(System.Object).TypeHandle, 0),
                            new Microsoft.JScript.JSLocalField("oArgs", typeof(System.ComponentModel.DoWorkEventArgs).TypeHandle, 1),
                            new Microsoft.JScript.JSLocalField("sEvent", typeof(System.Object).TypeHandle, 2),
                            new Microsoft.JScript.JSLocalField("bHandler", typeof(System.Object).TypeHandle, 3),
                            new Microsoft.JScript.JSLocalField("e:3", typeof(System.Object).TypeHandle, 4),
                            new Microsoft.JScript.JSLocalField("bResult", typeof(System.Object).TypeHandle, 5),
                            new Microsoft.JScript.JSLocalField("sCode", typeof(System.Object).TypeHandle, 6)}, engine);
            // The frame is pushed before this try so that the finally block pops exactly the frame
            // pushed here, even when evaluation throws.
            try {
                System.Object sEvent = "DoWork";
                System.Object bHandler = false;
                try {
                    // Locals are copied into the frame before Eval because the evaluated code
                    // reads its variables from there. They are copied back afterwards because that
                    // code can assign to them.
                    System.Object[] frameVars = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
                    frameVars[0] = oSender;
                    frameVars[1] = oArgs;
                    frameVars[2] = sEvent;
                    frameVars[3] = bHandler;
                    frameVars[4] = error;
                    frameVars[5] = bResult;
                    frameVars[6] = sCode;
                    // The Handler text itself is evaluated as a script expression. A Handler of
                    // "HandleDialogPick" yields that function object when it is defined in scope.
                    System.Object handler = Microsoft.JScript.Eval.JScriptEvaluate(this.Handler, engine);
                    frameVars = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
                    oSender = frameVars[0];
                    oArgs = ((System.ComponentModel.DoWorkEventArgs)(frameVars[1]));
                    sEvent = frameVars[2];
                    bHandler = frameVars[3];
                    error = frameVars[4];
                    bResult = frameVars[5];
                    sCode = frameVars[6];
                    // Only a value whose script typeof is "function" enables the call below. A
                    // number, string or plain object leaves bHandler false.
                    if (System.String.Equals(Microsoft.JScript.Typeof.JScriptTypeof(handler), "function")) {
                        bHandler = true;
                    }
                }
                catch (System.Exception exception) {
                    // A failure, such as an undefined name or a syntax error in Handler, is
                    // converted to a script error and stored in error. bHandler stays false, so
                    // nothing is called and no exception leaves this block.
                    error = Microsoft.JScript.Try.JScriptExceptionValue(exception, engine);
                }
                // bResult stays false when no handler runs.
                bResult = false;
                if (Microsoft.JScript.Convert.ToBoolean(bHandler, true)) {
                    // Builds a call by appending the argument names to Handler, so
                    // "HandleDialogPick" becomes "HandleDialogPick(sEvent, oSender, oArgs)". The
                    // names resolve to the frame slots filled just below, so the handler receives
                    // "DoWork", the worker's sender and its DoWorkEventArgs.
                    sCode = Microsoft.JScript.Convert.ToString(this.Handler, true) + "(sEvent, oSender, oArgs)";
                    System.Object[] frameVars = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
                    frameVars[0] = oSender;
                    frameVars[1] = oArgs;
                    frameVars[2] = sEvent;
                    frameVars[3] = bHandler;
                    frameVars[4] = error;
                    frameVars[5] = bResult;
                    frameVars[6] = sCode;
                    // Exceptions from the handler itself are not caught here. They propagate once
                    // the finally block has popped the frame.
                    System.Object value = Microsoft.JScript.Eval.JScriptEvaluate(sCode, engine);
                    frameVars = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
                    oSender = frameVars[0];
                    oArgs = ((System.ComponentModel.DoWorkEventArgs)(frameVars[1]));
                    sEvent = frameVars[2];
                    bHandler = frameVars[3];
                    error = frameVars[4];
                    bResult = frameVars[5];
                    sCode = frameVars[6];
                    // The handler's return value overrides whatever the copy-back put in bResult.
                    bResult = value;
                }
                // The final values, including bResult, are written back into the frame before it
                // is popped.
                System.Object[] finalVars = ((Microsoft.JScript.StackFrame)engine.ScriptObjectStackTop()).localVars;
                finalVars[0] = oSender;
                finalVars[1] = oArgs;
                finalVars[2] = sEvent;
                finalVars[3] = bHandler;
                finalVars[4] = error;
                finalVars[5] = bResult;
                finalVars[6] = sCode;
            }
            finally {
                // Pops the frame pushed above, keeping the engine's scope stack balanced for later
                // evaluations on this engine.
                engine.PopScriptObject();
            }
        }
    }
}
