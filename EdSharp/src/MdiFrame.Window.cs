/*
 * Adds the Window menu's commands to the shared table: stepping forward or back through the
 * document windows and the four MDI layouts, each announcing what it did.
 */
using System;
using System.Windows.Forms;

namespace EdSharp
{
public partial class MdiFrame : Form
{
    partial void RegisterWindowCommands()
    {
        commands[this.menuWindowNext] = () => SelectNextDocument(true);
        commands[this.menuWindowPrior] = () => SelectNextDocument(false);
        commands[this.menuWindowArrangeIcons] = () => { LayoutMdi(MdiLayout.ArrangeIcons); Say("Arrange Icons"); };
        commands[this.menuWindowCascade] = () => { LayoutMdi(MdiLayout.Cascade); Say("Cascade"); };
        commands[this.menuWindowTileHorizontal] = () => { LayoutMdi(MdiLayout.TileHorizontal); Say("Tile Horizontal"); };
        commands[this.menuWindowTileVertical] = () => { LayoutMdi(MdiLayout.TileVertical); Say("Tile Vertical"); };
    }

    // Activates the next (or prior) document window in the order they were opened, and says its title.
    private void SelectNextDocument(bool bForward)
    {
        var docs = this.MdiChildren;
        int i = Array.IndexOf(docs, ActiveDoc);
        // Adding Length - 1 steps backward without going negative. With 3 windows and the first
        // active, backward gives (0 + 2) % 3 = 2, the last one, and forward from the last gives 0.
        var doc = docs[(i + (bForward ? 1 : docs.Length - 1)) % docs.Length];
        doc.Activate();
        Say(doc.Text);
    }
}
}
