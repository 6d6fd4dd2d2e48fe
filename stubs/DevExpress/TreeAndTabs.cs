// Stand-in for the DevExpress XtraTreeList and XtraTab (not served), built on System.Windows.Forms
// with only the members PelviTra calls: a tree that draws its nodes row by row, and a tab control.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class NodeEventArgs : EventArgs
    {
        public TreeListNode Node { get; private set; }

        public NodeEventArgs(TreeListNode pNode)
        {
            Node = pNode;
        }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class CellViewInfo
    {
        public Rectangle ContentRect;
    }

    public class CellAppearance
    {
        public StringFormat GetStringFormat()
        {
            return new StringFormat { LineAlignment = StringAlignment.Center };
        }
    }

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        public Graphics Graphics { get; internal set; }
        public Rectangle Bounds { get; internal set; }
        public CellViewInfo EditViewInfo { get; } = new CellViewInfo();
        public TreeListNode Node { get; internal set; }
        public string CellText { get; internal set; }
        public CellAppearance Appearance { get; } = new CellAppearance();
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class TreeListOptions
    {
        public bool Editable, ShowColumns, ShowHorzLines, ShowIndicator;
    }

    /// <summary>
    /// A tree of nodes, one row each, indented by level; the first column's value is the row's
    /// text. A click focuses the clicked row.
    /// </summary>
    public class TreeList : Control, ISupportInitialize
    {
        private const int RowHeight = 18;
        private const int Indent = 16;
        private TreeListNode _FocusedNode;

        public List<TreeListColumn> Columns { get; } = new List<TreeListColumn>();
        public TreeListNodes Nodes { get; } = new TreeListNodes();
        public TreeListOptions OptionsBehavior { get; } = new TreeListOptions();
        public TreeListOptions OptionsView { get; } = new TreeListOptions();

        public event NodeEventHandler AfterFocusNode;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

        public TreeList()
        {
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
        }

        public TreeListNode FocusedNode
        {
            get { return _FocusedNode; }
            set
            {
                if (_FocusedNode != value)
                {
                    _FocusedNode = value;
                    Invalidate();
                    if (value != null)
                    {
                        AfterFocusNode?.Invoke(this, new NodeEventArgs(value));
                    }
                }
            }
        }

        public TreeListNode AppendNode(object pNodeData, TreeListNode pParentNode)
        {
            // pNodeData is not used, so the node starts with no cell values, unlike XtraTreeList,
            // which fills the node's cells from it; here values come only through SetValue.
            TreeListNode node = new TreeListNode(this, pParentNode);
            (null == pParentNode ? Nodes : pParentNode.Nodes).Add(node);
            Invalidate();
            return node;
        }

        public void ClearNodes()
        {
            Nodes.Clear();
            FocusedNode = null;
            Invalidate();
        }

        public void SetFocusedNode(TreeListNode pNode)
        {
            FocusedNode = pNode;
        }

        public void ExpandAll()
        {
            foreach (TreeListNode node in VisibleNodes(Nodes, true))
            {
                node.Expanded = true;
            }
            Invalidate();
        }

        private IEnumerable<TreeListNode> VisibleNodes(TreeListNodes pNodes, bool pAll = false)
        {
            foreach (TreeListNode node in pNodes)
            {
                yield return node;
                if (pAll || node.Expanded)
                {
                    foreach (TreeListNode child in VisibleNodes(node.Nodes, pAll))
                    {
                        yield return child;
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int iRow = 0;
            foreach (TreeListNode node in VisibleNodes(Nodes))
            {
                Rectangle bounds = new Rectangle(0, iRow++ * RowHeight, Width, RowHeight);
                CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs { Graphics = e.Graphics, Bounds = bounds, Node = node };
                // Only the first column's value is drawn, whatever its Visible, VisibleIndex and
                // Width, unlike XtraTreeList, which draws each visible column in a cell of its
                // own.
                args.CellText = Convert.ToString(Columns.Count > 0 ? node.GetValue(Columns[0].FieldName) : null);
                args.EditViewInfo.ContentRect = new Rectangle(node.Level * Indent, bounds.Y, Width - node.Level * Indent, RowHeight);
                CustomDrawNodeCell?.Invoke(this, args);
                if (!args.Handled)
                {
                    TextRenderer.DrawText(e.Graphics, args.CellText, Font, args.EditViewInfo.ContentRect,
                        node == FocusedNode ? SystemColors.HighlightText : ForeColor, node == FocusedNode ? SystemColors.Highlight : BackColor, TextFormatFlags.VerticalCenter);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int iRow = e.Y / RowHeight;
            foreach (TreeListNode node in VisibleNodes(Nodes))
            {
                if (0 == iRow--)
                {
                    FocusedNode = node;
                }
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption, FieldName, Name;
        public bool Visible;
        public int VisibleIndex, Width;
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : List<TreeListNode>
    {
    }

    public class TreeListNode
    {
        private Dictionary<string, object> _Values = new Dictionary<string, object>();

        public TreeList TreeList { get; private set; }
        public TreeListNode ParentNode { get; private set; }
        public TreeListNodes Nodes { get; } = new TreeListNodes();
        public object Tag { get; set; }
        public bool Expanded { get; set; }

        public TreeListNode(TreeList pTreeList, TreeListNode pParentNode)
        {
            TreeList = pTreeList;
            ParentNode = pParentNode;
        }

        public int Level
        {
            get { return null == ParentNode ? 0 : ParentNode.Level + 1; }
        }

        public void SetValue(object pColumn, object pValue)
        {
            // The key is the argument's ToString, so a TreeListColumn object is stored under its
            // type name and an index under its digits, unlike XtraTreeList, which accepts a
            // column, a field name or an index; only a string equal to a column's FieldName is
            // found by OnPaint's lookup.
            _Values[Convert.ToString(pColumn)] = pValue;
            TreeList.Invalidate();
        }

        public object GetValue(object pColumn)
        {
            object value;
            return _Values.TryGetValue(Convert.ToString(pColumn), out value) ? value : null;
        }
    }
}

namespace DevExpress.XtraTab
{
    public class PageAppearanceOptions
    {
        public bool UseBorderColor;
    }

    public class PageAppearance
    {
        public PageAppearanceOptions Options { get; } = new PageAppearanceOptions();
    }

    public class PageAppearances
    {
        public PageAppearance PageClient { get; } = new PageAppearance();
    }

    public class XtraTabPage : TabPage
    {
        public PageAppearances Appearance { get; } = new PageAppearances();
        /// <summary>
        /// PageVisible is a plain property that nothing here reads, so setting it to false leaves
        /// the page's tab shown, unlike XtraTab, which hides the page.
        /// </summary>
        public bool PageVisible { get; set; } = true;
    }

    /// <summary>
    /// A tab control whose page headers are hidden when ShowTabHeader is False.
    /// </summary>
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private DefaultBoolean _ShowTabHeader = DefaultBoolean.Default;

        public PageAppearances AppearancePage { get; } = new PageAppearances();
        public BorderStyles BorderStyle { get; set; }
        public BorderStyles BorderStylePage { get; set; }
        public string PaintStyleName { get; set; }

        public XtraTabPage SelectedTabPage
        {
            get { return (XtraTabPage)SelectedTab; }
            set { SelectedTab = value; }
        }

        public int SelectedTabPageIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        public DefaultBoolean ShowTabHeader
        {
            get { return _ShowTabHeader; }
            set
            {
                _ShowTabHeader = value;
                bool bHide = DefaultBoolean.False == value;
                Appearance = bHide ? System.Windows.Forms.TabAppearance.FlatButtons : System.Windows.Forms.TabAppearance.Normal;
                SizeMode = bHide ? TabSizeMode.Fixed : TabSizeMode.Normal;
                ItemSize = bHide ? new Size(0, 1) : new Size(0, 18);
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
