// A code file for Interactive JScript (bash run.sh jscript InteractiveJScript/examples/dialog.js): builds a
// dialog with LbcForm, shows it, and prints what the user entered.
var dlg = new LbcForm("Example", null, null)
var txtName = dlg.AddInputBox("Name", "")
var lstColor = dlg.AddPickBox("Color", ["Red", "Green", "Blue"], false, 0)
var aButtons = dlg.CompleteDialog(["OK", "Cancel"], null)
aButtons[0].DialogResult = DialogResult.OK
if (dlg.ShowDialog() == DialogResult.OK) {
	print("Name: " + txtName.Text)
	print("Color: " + lstColor.SelectedItem)
}
else print("Cancelled")
