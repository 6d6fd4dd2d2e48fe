/*
 * Mirrors the visible pages of an assigned XtraTabControl as a two-level tree. The tree has one
 * root captioned ParentNodeCaption and one child per visible page, each tagged with its tab index.
 * Focusing a tagged node selects that tab. The tree is rebuilt on Load and whenever RedrawTree is
 * called after pages change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace PelviTra {
  public partial class PropertyTree : UserControl {

    #region Publics

    /// <summary>
    /// When empty at redraw, it falls back to the parent form's caption, or a placeholder if that
    /// is empty; the chosen value is then kept for later redraws.
    /// </summary>
    public string ParentNodeCaption { get; set; }
    public XtraTabControl TabbedProperties { get; set; }

    #endregion

    #region Construc/Destruc

    public PropertyTree() {
      InitializeComponent();
    }

    #endregion

    #region Event-Handlers

    private void treeProperties_AfterFocusNode(object sender, NodeEventArgs e) {
      if (TabbedProperties != null && e.Node.Tag != null) {
        TabbedProperties.SelectedTabPageIndex = (int)e.Node.Tag;
      }
    }

    #endregion

    #region Methods

    public void RedrawTree() {

      // Without a tab control there is nothing to mirror, so the tree is left as it is.
      if (TabbedProperties == null) { return; }
      if (string.IsNullOrEmpty(ParentNodeCaption)) {
        ParentNodeCaption = string.IsNullOrEmpty(ParentForm.Text) ? "Set in Designer" : ParentForm.Text;
      }

      treeProperties.ClearNodes();

      var loRootNode = treeProperties.AppendNode(null, null);
      loRootNode.SetValue("name", ParentNodeCaption);
      loRootNode.Tag = 0;

      TreeListNode loTreeFocusedPage = null;

      foreach (XtraTabPage loTabPageTree in TabbedProperties.TabPages) {
        if (loTabPageTree.PageVisible) {
          var loChildNode = treeProperties.AppendNode(null, loRootNode);
          loChildNode.SetValue("name", loTabPageTree.Text);
          // The tag is the page's position among all pages, hidden ones included: with pages A,
          // hidden B and C, the children are A tagged 0 and C tagged 2.
          loChildNode.Tag = TabbedProperties.TabPages.IndexOf(loTabPageTree);

          if((TabbedProperties.SelectedTabPage == loTabPageTree)) {
            loTreeFocusedPage = loChildNode;
          }
        }
      }

      // Keeps the tree in step with the tab already selected. If the selected page is hidden, no
      // child is focused explicitly.
      if(loTreeFocusedPage != null) {
        treeProperties.FocusedNode = loTreeFocusedPage;
      }

      treeProperties.ExpandAll();

      // Headers show only in the designer; at run time the tree is the way to switch pages.
      TabbedProperties.ShowTabHeader = DesignMode ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;

    }

    private void PropertyTree_Load(object sender, EventArgs e) {
      RedrawTree();
    }

    #endregion

  }

}
