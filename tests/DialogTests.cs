/*
 * Tests for Brinotia's dialogs: each test builds an LbcForm or calls an Lbc dialog helper, plays
 * user steps on it through DialogDriver.Run, then checks what the dialog returned or what its
 * controls kept. Lists, handler names and status texts are passed as JScript values made in one
 * static VsaEngine, so the forms receive what a script would pass, and Item reads results back the
 * same way. Controls are found by Names keys made of a kind prefix and the label, with spaces
 * turned to underscores ("New name" gives TextBox_New_name). Pick lists that sort report each
 * item's original index through its item data.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brinotia;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Microsoft.VisualBasic.Compatibility.VB6;
using Xunit;
using D = DialogDriver;

public class DialogTests
{
    /// <summary>
    /// Static, so one engine serves every test in the class: the Brinotia import and the globals
    /// that ScriptHandlerNamedInTheConstructorReceivesTheEvents declares stay in it afterwards.
    /// </summary>
    static readonly VsaEngine engine = VsaEngine.CreateEngine();

    /// <summary>
    /// Builds the array with the engine's own Array constructor, so the form is handed a JScript
    /// array just as script would pass one.
    /// </summary>
    static ArrayObject Arr(params object[] a) { return engine.GetOriginalArrayConstructor().ConstructArray(a); }

    static object Js(string code) { return Eval.JScriptEvaluate(code, engine); }

    /// <summary>
    /// Reads element i as script would with array(i). Numbers in Result come back as double, which
    /// is why the checks below expect 0.0 and 1.0.
    /// </summary>
    static object Item(object array, int i) { return LateBinding.CallValue(null, array, new object[] { i }, false, true, engine); }

    // A form with one of each Add*Box, OK (which closes it with DialogResult.OK) and Cancel.
    static LbcForm Options()
    {
        // The third argument maps a control's Names key to the status-bar text shown while that
        // control has focus.
        var f = new LbcForm("Options", null, Js("({TextBox_Name: 'Your full name'})"));
        f.AddInputBox("Name", "Ann");
        f.AddInputBox("Password", "");
        f.AddMemoBox("Notes", "", false);
        f.AddBand();
        f.AddPickBox("Color", Arr("red", "green", "blue"), true, null);
        f.AddMultiPickBox("Sizes", Arr("S", "M", "L"), Arr(false, true, false), false, null);
        f.AddMultiCheckBox("Extras", Arr("x", "y"), null, false, null);
        f.AddBand();
        f.AddMaskedInputBox("Phone", "", "000-0000");
        f.AddDatePickerBox("Date", new DateTime(2020, 1, 2), null, null);
        f.AddTimePickerBox("Time", new DateTime(2020, 1, 2, 10, 30, 0), null, null);
        f.AddNumericUpDown("Count", 3, 1, 10);
        f.CompleteDialog(Arr("OK", "Cancel"), null)[0].DialogResult = DialogResult.OK;
        return f;
    }

    static T C<T>(LbcForm f, string name) where T : Control { return (T)f.Names[name]; }

    [Fact]
    public void BuiltDialogReturnsItsValuesOnEnterAndShowsFocusStatus()
    {
        LbcForm f = Options();
        // Only the box labelled Password is masked.
        Assert.True(C<TextBox>(f, "TextBox_Password").UseSystemPasswordChar);
        Assert.False(C<TextBox>(f, "TextBox_Name").UseSystemPasswordChar);
        // The first step ends by setting TextBox_Name again because Set focuses the control, and
        // focus must end on the name box for the second step to read its status text. Extras is
        // checked on the control itself, since Set would only select the row. The Color list is
        // sorted (blue, green, red), so row 2 is red.
        Assert.Equal(DialogResult.OK, D.Run(() => f.ShowDialog(),
            d => { D.Set(d, "TextBox_Name", "Bob"); D.Set(d, "ListBox_Color", 2); D.Set(d, "MaskedTextBox_Phone", "5551234"); D.Set(d, "NumericUpDown_Count", 7); C<CheckedListBox>(f, "CheckedListBox_Extras").SetItemChecked(1, true); D.Set(d, "TextBox_Name", "Bob"); },
            d => { Assert.Equal("Your full name", D.Status(d)); D.Key(d, Keys.Enter); }));
        Assert.Equal("Bob", C<TextBox>(f, "TextBox_Name").Text);
        ListBox color = C<ListBox>(f, "ListBox_Color");
        Assert.Equal("red", color.SelectedItem);
        // Item data keeps the original index, and red was first in the given array.
        Assert.Equal(0, Support.GetItemData(color, color.SelectedIndex));
        // Sizes is left untouched, so it keeps the selection given by the array of flags.
        Assert.Equal(new[] { 1 }, C<ListBox>(f, "ListBox_Sizes").SelectedIndices.Cast<int>());
        Assert.Equal(new[] { 1 }, C<CheckedListBox>(f, "CheckedListBox_Extras").CheckedIndices.Cast<int>());
        // The mask inserts its literal hyphen between the typed digits.
        Assert.Equal("555-1234", C<MaskedTextBox>(f, "MaskedTextBox_Phone").Text);
        Assert.Equal(new DateTime(2020, 1, 2), C<DateTimePicker>(f, "DatePicker_Date").Value.Date);
        Assert.Equal(new TimeSpan(10, 30, 0), C<DateTimePicker>(f, "TimePicker_Time").Value.TimeOfDay);
        Assert.Equal(7m, C<NumericUpDown>(f, "NumericUpDown_Count").Value);
    }

    [Fact]
    public void EscapeCancelsTheBuiltDialog()
    {
        // Escape alone yields Cancel; no button is clicked.
        Assert.Equal(DialogResult.Cancel, D.Run(() => Options().ShowDialog(), d => D.Key(d, Keys.Escape)));
    }

    [Fact]
    public void ScriptHandlerNamedInTheConstructorReceivesTheEvents()
    {
        Import.JScriptImport("Brinotia", engine);
        // Each event is logged as its name and the sender's Name. Closing the form on a Click is
        // what ends ShowDialog.
        Js("var aSeen = []; function OnPick(sEvent, oSender, oArgs) { aSeen.push(sEvent + ' ' + oSender.Name); if (sEvent == 'Click') oSender.FindForm().Close() }");
        var f = (LbcForm)Js("var f = new LbcForm('Script', 'OnPick', null); f.AddPickBox('Item', ['a', 'b'], false, 0); f.CompleteDialog(['OK', 'Cancel'], null); f");
        D.Run(() => f.ShowDialog(), d => D.Set(d, "ListBox_Item", 1), d => D.Click(d, "Button_OK"));
        // Load and Shown come from the form, whose Name is empty, hence the space before the bar.
        // GotFocus and Index follow from Set focusing the list and then selecting in it.
        Assert.Equal("Load |Shown |GotFocus ListBox_Item|Index ListBox_Item|Click Button_OK", Js("aSeen.join('|')"));
    }

    // In the folder browser: Desktop, My Computer, the disk, then each folder of path.
    static void BrowseTo(Form browser, string path)
    {
        var tree = browser.Controls.OfType<TreeView>().Single();
        TreeNode node = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "My Computer");
        node.Expand();
        // The disk node is found by its Tag "/" rather than by its text.
        node = node.Nodes.Cast<TreeNode>().First(n => (string)n.Tag == "/");
        // Splitting an absolute path yields an empty first segment, which is dropped, so
        // /tmp/dlg-x/sub walks tmp, dlg-x and sub. Each node is expanded before its children are
        // searched.
        foreach (string name in path.Split('/').Where(s => s != "")) { node.Expand(); node = node.Nodes.Cast<TreeNode>().First(n => n.Text == name); }
        tree.SelectedNode = node;
        D.Key(browser, Keys.Enter);
    }

    [Fact]
    public void OpenFolderBrowseFillsTheBoxAndOkOffersToCreateAMissingFolder()
    {
        // A unique folder under the temp directory. CreateDirectory makes both root and sub, while
        // made is left missing so that OK offers to create it.
        string root = Path.Combine(Path.GetTempPath(), "dlg-" + Guid.NewGuid().ToString("N")), sub = Path.Combine(root, "sub"), made = Path.Combine(root, "new");
        Directory.CreateDirectory(sub);
        // Clicking Browse keeps the first step running, so the second step acts on the nested
        // folder browser. The third step returns to the dialog once the browser closes, and the
        // fourth answers the confirmation that OK raises for the missing folder.
        Assert.Equal(made, D.Run(() => Lbc.DialogOpenFolder("Folder", root),
            d => D.Click(d, "Button_Browse"),
            browser => BrowseTo(browser, sub),
            d => { Assert.Equal(sub, D.Find(d, "TextBox_Folder").Text); D.Set(d, "TextBox_Folder", made); D.Click(d, "Button_OK"); },
            confirm => D.Key(confirm, Keys.Enter)));
        Assert.True(Directory.Exists(made));
        Directory.Delete(root, true);
    }

    [Fact]
    public void DialogPickGivesTheOriginalIndexOrMinusOne()
    {
        string[] fruit = { "pear", "apple", "fig" };
        Assert.Equal(-1, D.Run(() => Lbc.DialogPick("Fruit", "Pick", fruit, true), d => D.Key(d, Keys.Escape)));
        // Sorted, the list shows apple, fig, pear. Row 1 is fig, whose original index is 2.
        Assert.Equal(2, D.Run(() => Lbc.DialogPick("Fruit", "Pick", fruit, true), d => D.Set(d, "ListBox_Pick", 1), d => D.Key(d, Keys.Enter)));
    }

    [Fact]
    public void PickAndChooseGivesItemDataAndButton()
    {
        var f = new LbcForm("Files", "this.HandleDialogPickAndChoose", null);
        // Status-bar text is chosen by original index, not by row.
        f.IndexStatus = Arr("first file", "second file");
        f.AddPickBox("File", Arr("b.txt", "a.txt"), true, null);
        f.CompleteDialog(Arr("Open", "Delete", "Cancel"), null);
        // Sorted, row 1 is b.txt, which is first in the given array. So the status shows the text
        // for index 0, and Result holds 0.
        D.Run(() => f.ShowDialog(), d => D.Set(d, "ListBox_File", 1), d => { Assert.Equal("first file", D.Status(d)); D.Click(d, "Button_Delete"); });
        Assert.Equal(0.0, Item(f.Result, 0));
        Assert.Equal("Delete", Item(f.Result, 1));
    }

    [Fact]
    public void PickInputAndChooseGivesItemDataTextAndButton()
    {
        var f = new LbcForm("Rename", "this.HandleDialogPickInputAndChoose", null);
        // Unsorted, so row 1 is b.txt with item data 1.
        f.AddPickBox("File", Arr("a.txt", "b.txt"), false, null);
        f.AddInputBox("New name", "");
        f.CompleteDialog(Arr("Rename", "Cancel"), null);
        D.Run(() => f.ShowDialog(), d => { D.Set(d, "ListBox_File", 1); D.Set(d, "TextBox_New_name", "c.txt"); D.Click(d, "Button_Rename"); });
        Assert.Equal(new object[] { 1.0, "c.txt", "Rename" }, new[] { Item(f.Result, 0), Item(f.Result, 1), Item(f.Result, 2) });
    }

    [Fact]
    public void DialogTimePickerGivesTheTimeOrNull()
    {
        var start = new DateTime(2021, 5, 6, 8, 0, 0);
        Assert.Null(D.Run(() => Lbc.DialogTimePicker("Alarm", "Time", start), d => D.Key(d, Keys.Escape)));
        Assert.Equal(start.AddHours(1), D.Run(() => Lbc.DialogTimePicker("Alarm", "Time", start), d => D.Set(d, "TimePicker_Time", start.AddHours(1)), d => D.Key(d, Keys.Enter)));
    }

    [Fact]
    public void ProgressBarWindowMovesAndItsButtonEndsItWithResultFalse()
    {
        // Runs from 0 to 10 in steps of 2. SetValue(3) then Step gives 5, which GetValue reads
        // back as a decimal.
        var w = new LbcProgressBarWindow("Copying", 0, 10, 2);
        D.Run(() => w.ShowDialog(), d => {
            // Result is true while the window is open; clicking Button_Closing turns it false.
            Assert.Equal(true, w.Result);
            w.SetValue(3);
            w.Step();
            Assert.Equal(5m, w.GetValue());
            D.Click(d, "Button_Closing");
        });
        Assert.Equal(false, w.Result);
    }

    [Fact]
    public void LbcConfirmShowBrowseForFolderAndInputAnswer()
    {
        Assert.Equal("Y", D.Run(() => Lbc.DialogConfirm("Save", "Save changes?", "Y"), d => D.Key(d, Keys.Enter)));
        Assert.Equal("N", D.Run(() => Lbc.DialogConfirm("Save", "Save changes?", "N"), d => D.Key(d, Keys.Enter)));
        // Escape gives an empty string here, whereas DialogInput below gives null.
        Assert.Equal("", D.Run(() => Lbc.DialogConfirm("Save", "Save changes?", "Y"), d => D.Key(d, Keys.Escape)));
        // The message sits in a box whose label is empty, hence the key TextBox_.
        Assert.Equal("done", D.Run(() => { Lbc.DialogShow("Note", "All done"); return "done"; }, d => { Assert.Equal("All done", D.Find(d, "TextBox_").Text); D.Key(d, Keys.Enter); }));
        Assert.Equal("", D.Run(() => Lbc.DialogBrowseForFolder("Folder", "/tmp"), d => D.Key(d, Keys.Escape)));
        Assert.Equal("b", D.Run(() => Lbc.DialogInput("Find", "Text", "a"), d => { D.Set(d, "TextBox_Text", "b"); D.Key(d, Keys.Enter); }));
        Assert.Null(D.Run(() => Lbc.DialogInput("Find", "Text", "a"), d => D.Key(d, Keys.Escape)));
    }
}
