/*
 * A TreeList with one "name" column that paints its own cells: each cell is filled with the window
 * colour, then its text is drawn in the content area, on the highlight colour when the node is
 * focused.
 */
using System.Drawing;

using DevExpress.XtraTreeList;

using NorroVio;

namespace PelviTra {
  public partial class SimpleTreeControl : TreeList {

    public SimpleTreeControl() {
      InitializeComponent();
    }

    #region Event-Handlers

    private void SimpleTreeControl_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
      var loTree = (TreeList)sender;

      e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);

      Rectangle loStringBounds = e.EditViewInfo.ContentRect;

      if(e.Node == loTree.FocusedNode) {
        e.Graphics.FillRectangle(SystemBrushes.Highlight, loStringBounds);
        e.Graphics.DrawString(e.CellText, SystemFonts.DefaultFont, SystemBrushes.HighlightText, loStringBounds, e.Appearance.GetStringFormat());
      } else {
        e.Graphics.DrawString(e.CellText, SystemFonts.DefaultFont, SystemBrushes.ControlText, loStringBounds, e.Appearance.GetStringFormat());
      }

      // Marks the cell as painted, so the TreeList does not draw its own rendering over it.
      e.Handled = true;
    }

    #endregion

  }

}
