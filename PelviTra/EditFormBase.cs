using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using NorroVio;

namespace PelviTra
{
    /// <summary>
    /// The base of every edit form: the item it edits, and OK and Cancel. A derived form copies its
    /// controls into DataItem in an override of btnOK_Click before calling the base.
    /// </summary>
    public class EditFormBase : XtraForm
    {
        public DataEditableItem DataItem { get; protected set; }

        /// <summary>
        /// The browser that opened this form, or null. With a browser nobody else saves the item,
        /// so OK saves it and refreshes that browser; without one (DataBrowserController.Edit) OK
        /// only closes, and the caller saves.
        /// </summary>
        public DataBrowserEx Browser { get; set; }

        protected SimpleButton btnOK;
        protected SimpleButton btnCancel;

        public EditFormBase(DataEditableItem pDataItem)
        {
            DataItem = pDataItem;

            // The buttons come last in the tab order, after the fields a derived form adds.
            btnOK = new SimpleButton { Text = "OK", Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, TabIndex = 1000 };
            btnCancel = new SimpleButton { Text = "Cancel", Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, TabIndex = 1001, DialogResult = DialogResult.Cancel };
            btnOK.Location = new Point(ClientSize.Width - 168, ClientSize.Height - 35);
            btnCancel.Location = new Point(ClientSize.Width - 87, ClientSize.Height - 35);
            btnOK.Click += new EventHandler(btnOK_Click);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            if (Browser != null)
            {
                DataItem.Save();
                Browser.RefreshData();
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
