/*
 * Builds a list box, a date picker and a text box for the form and places each one in the current
 * band of MainPanel, all through late-bound JScript engine calls. Each Add method first looks up
 * its control type, enums, Delegate and EventHandler among the members on top of the engine's
 * scope stack, and uses the framework type when that member is missing. Each then takes its name
 * and accessible name from CurrentControl(), registers itself in Names, wires HandleGotFocus, and
 * adds itself to MainPanel.Controls(CurrentBand()). The static methods ending in Source return
 * JScript function text as strings, and MakeLabel turns text into a caption that ends with a
 * colon.
 */
using System;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Compatibility.VB6;
namespace Brinotia
{
public partial class LbcForm : System.Windows.Forms.Form, Microsoft.JScript.INeedEngine
{
	/// <summary>
	/// Returns a single-selection ListBox filled from aItems, optionally sorted and preselected.
	/// Falsy arguments are replaced first under JScript truthiness: a missing aItems becomes an
	/// empty array, so the fill loop runs zero times, and a falsy bSort becomes false. An empty
	/// array is truthy and is kept as it is.
	/// </summary>
	public virtual System.Windows.Forms.ListBox AddListBox(object aItems, object bSort, object iIndex)
	{
		// Add a listbox
		
		if (!Microsoft.JScript.Convert.ToBoolean(aItems, true)) {
			// The empty array comes from the engine's original Array constructor, not from
			// whatever Array currently names in scope.
			aItems = this.GetEngine().GetOriginalArrayConstructor().ConstructArray(new object[0]);
		}
		if (!Microsoft.JScript.Convert.ToBoolean(bSort, true)) {
			bSort = false;
		}
		// A falsy iIndex, including 0, null or an empty string, ends as 0, so the first item is
		// preselected whenever the list has items.
		if (!Microsoft.JScript.Convert.ToBoolean(iIndex, true)) {
			iIndex = 0;
		}
		
		System.Windows.Forms.ListBox lst;
		// A script-scope member named ListBox, if present, is called as a constructor instead of
		// the framework ListBox. Its result must still cast to ListBox, or the cast throws.
		object ListBoxClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("ListBox", 1);
		if (Microsoft.JScript.Binding.IsMissing(ListBoxClass)) {
			lst = new System.Windows.Forms.ListBox();
		}
		else {
			lst = (System.Windows.Forms.ListBox)Microsoft.JScript.LateBinding.CallValue2(ListBoxClass, ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), new object[0], true, false, this.GetEngine());
		}
		// SelectionMode.One is read by name through the same scope-or-framework lookup and coerced
		// to the enum.
		object SelectionModeEnum = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("SelectionMode", 1);
		Microsoft.JScript.LateBinding oneGetter = new Microsoft.JScript.LateBinding("One");
		if (Microsoft.JScript.Binding.IsMissing(SelectionModeEnum)) {
			SelectionModeEnum = typeof(System.Windows.Forms.SelectionMode);
		}
		oneGetter.obj = Microsoft.JScript.Convert.ToObject(SelectionModeEnum, this.GetEngine());
		lst.SelectionMode = (System.Windows.Forms.SelectionMode)Microsoft.JScript.Convert.CoerceT(oneGetter.GetNonMissingValue(), typeof(System.Windows.Forms.SelectionMode), false);
		// The loop tests i < aItems.length with JScript relational semantics and reads length
		// again on every pass. aItems can therefore be any object with a length and indexable
		// members; a three-element array adds items 0, 1 and 2.
		Microsoft.JScript.Relational lessThan = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.LessThan);
		Microsoft.JScript.LateBinding lengthBinding = new Microsoft.JScript.LateBinding("length");
		lengthBinding.obj = Microsoft.JScript.Convert.ToObject(aItems, this.GetEngine());
		double i = 0;
		while (lessThan.EvaluateRelational(i, lengthBinding.GetNonMissingValue()) < 0) {
			// aItems[i] is read with bracket indexing, so i is passed as a double key.
			lst.Items.Add(Microsoft.JScript.LateBinding.CallValue(((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), aItems, new object[] {i}, false, true, this.GetEngine()));
			// Support is looked up again on each pass. SetItemData(lst, i, i) stores each item's
			// fill position as its item data, so item k carries data k when it is added.
			object SupportClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("Support", 1);
			Microsoft.JScript.LateBinding setItemDataCall = new Microsoft.JScript.LateBinding("SetItemData");
			if (Microsoft.JScript.Binding.IsMissing(SupportClass)) {
				SupportClass = typeof(Microsoft.VisualBasic.Compatibility.VB6.Support);
			}
			setItemDataCall.obj = Microsoft.JScript.Convert.ToObject(SupportClass, this.GetEngine());
			setItemDataCall.Call(new object[] {lst, i, i}, false, false, this.GetEngine());
			i = i + 1;
		}
		// Sorted is set only after every item and its item data are in place.
		lst.Sorted = Microsoft.JScript.Convert.ToBoolean(bSort, false);
		Microsoft.JScript.Relational greaterOrEqual = new Microsoft.JScript.Relational((int)Microsoft.JScript.JSToken.GreaterThanEqual);
		// Preselection requires iIndex >= 0 under JScript comparison and a non-empty list, so a
		// negative index leaves nothing selected. For example, an iIndex of 2 with five items
		// selects the third item.
		if (greaterOrEqual.EvaluateRelational(iIndex, 0) >= 0 && lst.Items.Count != 0) {
			lst.SelectedIndex = (int)Microsoft.JScript.Convert.Coerce2(iIndex, System.TypeCode.Int32, false);
		}
		
		// With no current control, the name stays "ListBox_". With one, its accessible name is
		// copied and a label named "Label_City" yields "ListBox_City" through JScript replace.
		object sName = "ListBox_";
		object lbl = CurrentControl();
		// Loose JScript equality against DBNull.Value, the engine's null, treats a null current
		// control as absent.
		if (!Microsoft.JScript.Equality.JScriptEquals(lbl, System.DBNull.Value)) {
			Microsoft.JScript.LateBinding accessibleNameGetter = new Microsoft.JScript.LateBinding("AccessibleName");
			accessibleNameGetter.obj = Microsoft.JScript.Convert.ToObject(lbl, this.GetEngine());
			lst.AccessibleName = Microsoft.JScript.Convert.ToString(accessibleNameGetter.GetNonMissingValue(), true);
			Microsoft.JScript.LateBinding replaceCall = new Microsoft.JScript.LateBinding("replace");
			Microsoft.JScript.LateBinding nameGetter = new Microsoft.JScript.LateBinding("Name");
			nameGetter.obj = Microsoft.JScript.Convert.ToObject(lbl, this.GetEngine());
			replaceCall.obj = Microsoft.JScript.Convert.ToObject(nameGetter.GetNonMissingValue(), this.GetEngine());
			sName = replaceCall.Call(new object[] {"Label_", "ListBox_"}, false, false, this.GetEngine());
		}
		lst.Name = Microsoft.JScript.Convert.ToString(sName, true);
		// The control is registered in Names under its final name, so other form code can find it
		// by that name.
		this.Names[sName] = lst;
		// Delegate.CreateDelegate(EventHandler, this, "HandleGotFocus") binds the form's instance
		// method of that name as the GotFocus handler. Delegate and EventHandler also go through
		// the scope lookup first.
		Microsoft.JScript.LateBinding gotFocusDelegateCall = new Microsoft.JScript.LateBinding("CreateDelegate");
		object DelegateClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("Delegate", 1);
		if (Microsoft.JScript.Binding.IsMissing(DelegateClass)) {
			DelegateClass = typeof(System.Delegate);
		}
		gotFocusDelegateCall.obj = Microsoft.JScript.Convert.ToObject(DelegateClass, this.GetEngine());
		object[] args = new object[3];
		object handlerType = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("EventHandler", 1);
		if (Microsoft.JScript.Binding.IsMissing(handlerType)) {
			handlerType = typeof(System.EventHandler);
		}
		args[0] = handlerType;
		args[1] = this;
		args[2] = "HandleGotFocus";
		lst.GotFocus += (System.EventHandler)gotFocusDelegateCall.Call(args, false, false, this.GetEngine());
		// A second, separately built delegate binds HandleSelectedIndexChanged, so the form sees
		// selection changes as well as focus.
		Microsoft.JScript.LateBinding indexChangedDelegateCall = new Microsoft.JScript.LateBinding("CreateDelegate");
		object DelegateClass2 = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("Delegate", 1);
		if (Microsoft.JScript.Binding.IsMissing(DelegateClass2)) {
			DelegateClass2 = typeof(System.Delegate);
		}
		indexChangedDelegateCall.obj = Microsoft.JScript.Convert.ToObject(DelegateClass2, this.GetEngine());
		object[] args2 = new object[3];
		object handlerType2 = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("EventHandler", 1);
		if (Microsoft.JScript.Binding.IsMissing(handlerType2)) {
			handlerType2 = typeof(System.EventHandler);
		}
		args2[0] = handlerType2;
		args2[1] = this;
		args2[2] = "HandleSelectedIndexChanged";
		lst.SelectedIndexChanged += (System.EventHandler)indexChangedDelegateCall.Call(args2, false, false, this.GetEngine());

		// Controls.Add(lst)
		Microsoft.JScript.LateBinding bandList = new Microsoft.JScript.LateBinding("Controls");
		// MainPanel.Controls is called as a method with CurrentBand(), and the list box is added
		// to the Controls collection of the container it returns. The control therefore goes into
		// whichever band is current at call time.
		bandList.obj = Microsoft.JScript.Convert.ToObject(MainPanel, this.GetEngine());
		Microsoft.JScript.LateBinding addCall = new Microsoft.JScript.LateBinding("Add");
		Microsoft.JScript.LateBinding bandControls = new Microsoft.JScript.LateBinding("Controls");
		bandControls.obj = Microsoft.JScript.Convert.ToObject(bandList.Call(new object[] {CurrentBand()}, false, false, this.GetEngine()), this.GetEngine());
		addCall.obj = Microsoft.JScript.Convert.ToObject(bandControls.GetNonMissingValue(), this.GetEngine());
		addCall.Call(new object[] {lst}, false, false, this.GetEngine());
		// The returned ListBox is the same instance registered in Names and added to the band, so
		// callers can keep configuring it.
		return lst;
	}
	/// <summary>
	/// Returns JScript source text for a function AddListBox(aItems, bSort, iIndex) that builds,
	/// fills, names, wires and places a ListBox. Nothing in this method runs that text.
	/// </summary>
	public static String AddListBoxSource()
	{
		return "function AddListBox(aItems, bSort, iIndex):ListBox {\r\n// Add a listbox\r\n\r\nif (!aItems) var aItems = []\r\nif (!bSort) var bSort = false\r\nif (!iIndex) var iIndex = 0\r\n\r\nvar lst:ListBox = new ListBox()\r\nlst.SelectionMode = SelectionMode.One\r\nfor (var i = 0; i < aItems.length; i++) {\r\nlst.Items.Add(aItems[i])\r\nSupport.SetItemData(lst, i, i)\r\n}\r\nlst.Sorted = bSort\r\nif (iIndex >= 0 && lst.Items.Count) lst.SelectedIndex = iIndex\r\n\r\nvar sName = 'ListBox_'\r\nvar lbl = CurrentControl()\r\n// if (lbl) {\r\nif (lbl != null) {\r\nlst.AccessibleName = lbl.AccessibleName\r\nsName = lbl.Name.replace('Label_', 'ListBox_')\r\n}\r\nlst.Name = sName\r\nthis.Names[sName] = lst\r\nlst.add_GotFocus(Delegate.CreateDelegate(EventHandler, this, 'HandleGotFocus'))\r\nlst.add_SelectedIndexChanged(Delegate.CreateDelegate(EventHandler, this, 'HandleSelectedIndexChanged'))\r\nthis.MainPanel.Controls(CurrentBand()).Controls.Add(lst)\r\nreturn lst\r\n}";
	}
	/// <summary>
	/// Returns a DateTimePicker in long format, with spin buttons in place of a drop-down calendar
	/// and no check box. Each falsy argument becomes DBNull.Value, which is itself falsy, so the
	/// later assignments skip it and the picker keeps its own value, MinDate and MaxDate.
	/// </summary>
	public virtual System.Windows.Forms.DateTimePicker AddDatePicker(object dtValue, object dtMinValue, object dtMaxValue)
	{
		
		if (!Microsoft.JScript.Convert.ToBoolean(dtValue, true)) {
			dtValue = System.DBNull.Value;
		}
		if (!Microsoft.JScript.Convert.ToBoolean(dtMinValue, true)) {
			dtMinValue = System.DBNull.Value;
		}
		if (!Microsoft.JScript.Convert.ToBoolean(dtMaxValue, true)) {
			dtMaxValue = System.DBNull.Value;
		}
		
		System.Windows.Forms.DateTimePicker dtp;
		object DateTimePickerClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("DateTimePicker", 1);
		if (Microsoft.JScript.Binding.IsMissing(DateTimePickerClass)) {
			dtp = new System.Windows.Forms.DateTimePicker();
		}
		else {
			dtp = (System.Windows.Forms.DateTimePicker)Microsoft.JScript.LateBinding.CallValue2(DateTimePickerClass, ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), new object[0], true, false, this.GetEngine());
		}
		// Only truthy arguments are coerced to DateTime. Value is set before MinDate and MaxDate.
		if (Microsoft.JScript.Convert.ToBoolean(dtValue, true)) {
			dtp.Value = (System.DateTime)Microsoft.JScript.Convert.Coerce2(dtValue, System.TypeCode.DateTime, false);
		}
		if (Microsoft.JScript.Convert.ToBoolean(dtMinValue, true)) {
			dtp.MinDate = (System.DateTime)Microsoft.JScript.Convert.Coerce2(dtMinValue, System.TypeCode.DateTime, false);
		}
		if (Microsoft.JScript.Convert.ToBoolean(dtMaxValue, true)) {
			dtp.MaxDate = (System.DateTime)Microsoft.JScript.Convert.Coerce2(dtMaxValue, System.TypeCode.DateTime, false);
		}
		// DateTimePickerFormat.Long is read through the scope-or-framework lookup and coerced to
		// the enum.
		Microsoft.JScript.LateBinding longGetter = new Microsoft.JScript.LateBinding("Long");
		object DateTimePickerFormatEnum = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("DateTimePickerFormat", 1);
		if (Microsoft.JScript.Binding.IsMissing(DateTimePickerFormatEnum)) {
			DateTimePickerFormatEnum = typeof(System.Windows.Forms.DateTimePickerFormat);
		}
		longGetter.obj = Microsoft.JScript.Convert.ToObject(DateTimePickerFormatEnum, this.GetEngine());
		dtp.Format = (System.Windows.Forms.DateTimePickerFormat)Microsoft.JScript.Convert.CoerceT(longGetter.GetNonMissingValue(), typeof(System.Windows.Forms.DateTimePickerFormat), false);
		dtp.ShowCheckBox = false;
		dtp.ShowUpDown = true;
		// Naming follows the list box scheme with "DatePicker_", so a label named "Label_Start"
		// yields "DatePicker_Start".
		object sName = "DatePicker_";
		object lbl = CurrentControl();
		if (!Microsoft.JScript.Equality.JScriptEquals(lbl, System.DBNull.Value)) {
			Microsoft.JScript.LateBinding accessibleNameGetter = new Microsoft.JScript.LateBinding("AccessibleName");
			accessibleNameGetter.obj = Microsoft.JScript.Convert.ToObject(lbl, this.GetEngine());
			dtp.AccessibleName = Microsoft.JScript.Convert.ToString(accessibleNameGetter.GetNonMissingValue(), true);
			Microsoft.JScript.LateBinding replaceCall = new Microsoft.JScript.LateBinding("replace");
			Microsoft.JScript.LateBinding nameGetter = new Microsoft.JScript.LateBinding("Name");
			nameGetter.obj = Microsoft.JScript.Convert.ToObject(lbl, this.GetEngine());
			replaceCall.obj = Microsoft.JScript.Convert.ToObject(nameGetter.GetNonMissingValue(), this.GetEngine());
			sName = replaceCall.Call(new object[] {"Label_", "DatePicker_"}, false, false, this.GetEngine());
		}
		dtp.Name = Microsoft.JScript.Convert.ToString(sName, true);
		this.Names[sName] = dtp;
		// Only GotFocus is wired here; no handler is attached for changes to the date.
		Microsoft.JScript.LateBinding gotFocusDelegateCall = new Microsoft.JScript.LateBinding("CreateDelegate");
		object DelegateClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("Delegate", 1);
		if (Microsoft.JScript.Binding.IsMissing(DelegateClass)) {
			DelegateClass = typeof(System.Delegate);
		}
		gotFocusDelegateCall.obj = Microsoft.JScript.Convert.ToObject(DelegateClass, this.GetEngine());
		object[] args = new object[3];
		object handlerType = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("EventHandler", 1);
		if (Microsoft.JScript.Binding.IsMissing(handlerType)) {
			handlerType = typeof(System.EventHandler);
		}
		args[0] = handlerType;
		args[1] = this;
		args[2] = "HandleGotFocus";
		dtp.GotFocus += (System.EventHandler)gotFocusDelegateCall.Call(args, false, false, this.GetEngine());

		// Controls.Add(dtp)
		Microsoft.JScript.LateBinding bandList = new Microsoft.JScript.LateBinding("Controls");
		// The picker goes into the Controls of the container that
		// MainPanel.Controls(CurrentBand()) returns, as in AddListBox.
		bandList.obj = Microsoft.JScript.Convert.ToObject(MainPanel, this.GetEngine());
		Microsoft.JScript.LateBinding addCall = new Microsoft.JScript.LateBinding("Add");
		Microsoft.JScript.LateBinding bandControls = new Microsoft.JScript.LateBinding("Controls");
		bandControls.obj = Microsoft.JScript.Convert.ToObject(bandList.Call(new object[] {CurrentBand()}, false, false, this.GetEngine()), this.GetEngine());
		addCall.obj = Microsoft.JScript.Convert.ToObject(bandControls.GetNonMissingValue(), this.GetEngine());
		addCall.Call(new object[] {dtp}, false, false, this.GetEngine());
		return dtp;
	}
	/// <summary>
	/// Returns JScript source text for AddDatePicker(dtValue, dtMinValue, dtMaxValue). The
	/// commented-out lines inside the string are inert.
	/// </summary>
	public static String AddDatePickerSource()
	{
		return "function AddDatePicker(dtValue, dtMinValue, dtMaxValue):DateTimePicker {\r\n// Add a date picker\r\n\r\nif (!dtValue) var dtValue = null\r\nif (!dtMinValue) var dtMinValue = null\r\nif (!dtMaxValue) var dtMaxValue = null\r\n\r\nvar dtp: DateTimePicker = new DateTimePicker()\r\n// dtp.MinDate = new DateTime(1985, 6, 20)\r\n// dtp.MaxDate = DateTime.Today\r\nif (dtValue) dtp.Value = dtValue\r\nif (dtMinValue) dtp.MinDate = dtMinValue\r\nif (dtMaxValue) dtp.MaxDate = dtMaxValue\r\n// dtp.Format = DateTimePickerFormat.Custom\r\n// dtp.CustomFormat = \"MMMM dd, yyyy - dddd\"\r\n// dtp.Format = DateTimePickerFormat.Short\r\ndtp.Format = DateTimePickerFormat.Long\r\n\r\ndtp.ShowCheckBox = false\r\ndtp.ShowUpDown = true\r\nvar sName = 'DatePicker_'\r\nvar lbl = CurrentControl()\r\nif (lbl != null) {\r\ndtp.AccessibleName = lbl.AccessibleName\r\nsName = lbl.Name.replace('Label_', 'DatePicker_')\r\n}\r\ndtp.Name = sName\r\nthis.Names[sName] = dtp\r\ndtp.add_GotFocus(Delegate.CreateDelegate(EventHandler, this, 'HandleGotFocus'))\r\nthis.MainPanel.Controls(CurrentBand()).Controls.Add(dtp)\r\nreturn dtp\r\n}";
	}
	/// <summary>
	/// Returns JScript source text for AddDatePickerBox, which calls AddLabel only when sLabel is
	/// non-empty and then returns the picker from AddDatePicker.
	/// </summary>
	public static String AddDatePickerBoxSource()
	{
		return "function AddDatePickerBox(sLabel, dtValue, dtMinValue, dtMaxValue):DateTimePicker {\r\n// Add a labeled date picker\r\n\r\nif (!sLabel) var sLabel = ''\r\nif (!dtValue) var dtValue = null\r\nif (!dtMinValue) var dtMinValue = null\r\nif (!dtMaxValue) var dtMaxValue = null\r\n\r\nvar lbl:Label = null\r\nif (sLabel) lbl = AddLabel(sLabel)\r\nvar dtp:DateTimePicker = AddDatePicker(dtValue, dtMinValue, dtMaxValue)\r\nreturn dtp\r\n}";
	}
	/// <summary>
	/// Returns a TextBox that holds sText, is twice its initial width, is named after the current
	/// control and sits in the current band. A falsy sText, including null, becomes an empty
	/// string.
	/// </summary>
	public virtual System.Windows.Forms.TextBox AddTextBox(object sText)
	{
		// Add a labeled TextBox
		
		if (!Microsoft.JScript.Convert.ToBoolean(sText, true)) {
			sText = "";
		}
		
		System.Windows.Forms.TextBox txt;
		object TextBoxClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("TextBox", 1);
		if (Microsoft.JScript.Binding.IsMissing(TextBoxClass)) {
			txt = new System.Windows.Forms.TextBox();
		}
		else {
			txt = (System.Windows.Forms.TextBox)Microsoft.JScript.LateBinding.CallValue2(TextBoxClass, ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), new object[0], true, false, this.GetEngine());
		}
		// The width is doubled as a double and turned back into an int through a checked cast, so
		// 100 becomes 200. A result outside the int range throws OverflowException.
		double width = txt.Width;
		txt.Width = checked((int)Microsoft.JScript.Convert.CheckIfDoubleIsInteger(2 * width));
		txt.Text = Microsoft.JScript.Convert.ToString(sText, true);
		
		// A label named "Label_Email" yields "TextBox_Email". With no current control, the name is
		// the bare "TextBox_", and that string is also the key used in Names.
		object sName = "TextBox_";
		object lbl = CurrentControl();
		if (!Microsoft.JScript.Equality.JScriptEquals(lbl, System.DBNull.Value)) {
			Microsoft.JScript.LateBinding accessibleNameGetter = new Microsoft.JScript.LateBinding("AccessibleName");
			accessibleNameGetter.obj = Microsoft.JScript.Convert.ToObject(lbl, this.GetEngine());
			txt.AccessibleName = Microsoft.JScript.Convert.ToString(accessibleNameGetter.GetNonMissingValue(), true);
			Microsoft.JScript.LateBinding replaceCall = new Microsoft.JScript.LateBinding("replace");
			Microsoft.JScript.LateBinding nameGetter = new Microsoft.JScript.LateBinding("Name");
			nameGetter.obj = Microsoft.JScript.Convert.ToObject(lbl, this.GetEngine());
			replaceCall.obj = Microsoft.JScript.Convert.ToObject(nameGetter.GetNonMissingValue(), this.GetEngine());
			sName = replaceCall.Call(new object[] {"Label_", "TextBox_"}, false, false, this.GetEngine());
		}
		txt.Name = Microsoft.JScript.Convert.ToString(sName, true);
		this.Names[sName] = txt;
		// GotFocus goes to the form's HandleGotFocus, the same handler that the list box and date
		// picker use.
		Microsoft.JScript.LateBinding gotFocusDelegateCall = new Microsoft.JScript.LateBinding("CreateDelegate");
		object DelegateClass = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("Delegate", 1);
		if (Microsoft.JScript.Binding.IsMissing(DelegateClass)) {
			DelegateClass = typeof(System.Delegate);
		}
		gotFocusDelegateCall.obj = Microsoft.JScript.Convert.ToObject(DelegateClass, this.GetEngine());
		object[] args = new object[3];
		object handlerType = ((Microsoft.JScript.IActivationObject)this.GetEngine().ScriptObjectStackTop()).GetMemberValue("EventHandler", 1);
		if (Microsoft.JScript.Binding.IsMissing(handlerType)) {
			handlerType = typeof(System.EventHandler);
		}
		args[0] = handlerType;
		args[1] = this;
		args[2] = "HandleGotFocus";
		txt.GotFocus += (System.EventHandler)gotFocusDelegateCall.Call(args, false, false, this.GetEngine());

		// Controls.Add(txt)
		Microsoft.JScript.LateBinding bandList = new Microsoft.JScript.LateBinding("Controls");
		// Placement follows the same MainPanel.Controls(CurrentBand()).Controls.Add path as the
		// other controls.
		bandList.obj = Microsoft.JScript.Convert.ToObject(MainPanel, this.GetEngine());
		Microsoft.JScript.LateBinding addCall = new Microsoft.JScript.LateBinding("Add");
		Microsoft.JScript.LateBinding bandControls = new Microsoft.JScript.LateBinding("Controls");
		bandControls.obj = Microsoft.JScript.Convert.ToObject(bandList.Call(new object[] {CurrentBand()}, false, false, this.GetEngine()), this.GetEngine());
		addCall.obj = Microsoft.JScript.Convert.ToObject(bandControls.GetNonMissingValue(), this.GetEngine());
		addCall.Call(new object[] {txt}, false, false, this.GetEngine());
		return txt;
	}
	/// <summary>
	/// Returns JScript source text for AddInputBox, which adds an optional label and a text box. It
	/// turns on UseSystemPasswordChar when the label's name ends with "Password".
	/// </summary>
	public static String AddInputBoxSource()
	{
		return "function AddInputBox(sLabel, sText):TextBox {\r\n// Add a labeled TextBox\r\n\r\nif (!sLabel) var sLabel = ''\r\nif (!sText) var sText = ''\r\nvar lbl:Label = null\r\nif (sLabel) lbl = AddLabel(sLabel)\r\nvar txt:TextBox = AddTextBox(sText)\r\nif (lbl && lbl.Name.EndsWith('Password')) txt.UseSystemPasswordChar = true\r\n// return [lbl, txt]\r\nreturn txt\r\n}";
	}
	/// <summary>
	/// Builds a caption from MakeCaption(sText) and appends a colon only when the caption has none.
	/// For example, "Name" becomes "Name:", while "Time: start" is returned unchanged.
	/// </summary>
	public virtual object MakeLabel(object sText)
	{
		object sCaption = MakeCaption(sText);
		Microsoft.JScript.LateBinding indexOfBinding = new Microsoft.JScript.LateBinding("indexOf");
		indexOfBinding.obj = Microsoft.JScript.Convert.ToObject(sCaption, this.GetEngine());
		// Equality with -1 means only a caption without any colon gets one appended.
		if (new Microsoft.JScript.Equality((int)Microsoft.JScript.JSToken.Equal).EvaluateEquality(indexOfBinding.Call(new object[] {":"}, false, false, this.GetEngine()), -1)) {
			// Plus.DoOp joins the caption, converted to a string, with ":" under JScript addition
			// rules.
			sCaption = Microsoft.JScript.Plus.DoOp(Microsoft.JScript.Convert.ToString(sCaption, true), ":");
		}
		return sCaption;
	}
	/// <summary>
	/// Returns JScript source text for AddLabel. That function creates a Label captioned by
	/// MakeLabel, takes its accessible name and name from MakeAccessibleName and MakeName,
	/// registers it in Names, and adds it to the current band.
	/// </summary>
	public static String AddLabelSource()
	{
		return "function AddLabel(sText):Label {\r\n// Add a label\r\n\r\nvar lbl:Label = new Label()\r\nvar sText = MakeLabel(sText)\r\nlbl.Text = sText\r\nlbl.AccessibleName = MakeAccessibleName(sText)\r\nvar sName = MakeName(lbl, sText)\r\nlbl.Name = sName\r\nthis.Names[sName] = lbl\r\nthis.MainPanel.Controls(CurrentBand()).Controls.Add(lbl)\r\nreturn lbl\r\n}";
	}
}
}
