// Stand-in for DevExpress XtraEditors (not served): forms, buttons and editors built on
// System.Windows.Forms, with only the members PelviTra calls. Each editor holds its EditValue and
// shows it as its text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public enum ImageLocation { Default, MiddleLeft, MiddleCenter, MiddleRight }

    public class SimpleButton : Button
    {
        public ImageLocation ImageLocation
        {
            set { ImageAlign = ImageLocation.MiddleLeft == value ? System.Drawing.ContentAlignment.MiddleLeft : System.Drawing.ContentAlignment.MiddleCenter; }
        }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    public class CheckEdit : CheckBox
    {
    }

    /// <summary>
    /// A text box whose EditValue is its text; editors of other values derive from it.
    /// </summary>
    public class TextEdit : TextBox
    {
        private object _EditValue;
        private bool _bSettingText;

        public virtual object EditValue
        {
            get { return _EditValue; }
            set
            {
                bool bChanged = !Equals(_EditValue, value);
                _EditValue = value;
                _bSettingText = true;
                Text = DisplayText(value);
                _bSettingText = false;
                if (bChanged)
                {
                    OnEditValueChanged();
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // What the user types becomes the value.
            if (!_bSettingText)
            {
                _EditValue = Text;
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// The value as a date: a typed text is read as one, and anything else is DateTime.MinValue.
        /// </summary>
        protected DateTime ValueAsDateTime
        {
            get
            {
                DateTime dValue;
                return EditValue is DateTime ? (DateTime)EditValue : DateTime.TryParse(Convert.ToString(EditValue), out dValue) ? dValue : DateTime.MinValue;
            }
        }

        protected virtual string DisplayText(object pValue)
        {
            return null == pValue ? "" : pValue.ToString();
        }

        protected virtual void OnEditValueChanged()
        {
        }
    }

    public class SpinEdit : TextEdit
    {
        public decimal Value
        {
            get { return Convert.ToDecimal(EditValue ?? 0m); }
            set { EditValue = value; }
        }
    }

    public class LookUpEdit : TextEdit
    {
    }

    public class ColorEdit : TextEdit
    {
    }

    public class DateEdit : TextEdit
    {
        public DateTime DateTime
        {
            get { return ValueAsDateTime; }
            set { EditValue = value; }
        }
    }

    public class TimeEdit : TextEdit
    {
        public DateTime Time
        {
            get { return ValueAsDateTime; }
            set { EditValue = value; }
        }
    }

    /// <summary>
    /// A drop-down list: its SelectedItem is its EditValue, and SelectedIndex is the index of an
    /// item equal to that value in Properties.Items (-1 when none is).
    /// </summary>
    public class ComboBoxEdit : TextEdit
    {
        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();

        public event EventHandler SelectedIndexChanged;

        public ComboBoxEdit()
        {
            ReadOnly = true;
        }

        public object SelectedItem
        {
            get { return EditValue; }
            set { EditValue = value; }
        }

        public int SelectedIndex
        {
            get { return Properties.Items.IndexOf(EditValue); }
            set { EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value] : null; }
        }

        protected override string DisplayText(object pValue)
        {
            // Shows the text of the item equal to the value.
            int iIndex = Properties.Items.IndexOf(pValue);
            return base.DisplayText(iIndex >= 0 ? Properties.Items[iIndex] : pValue);
        }

        protected override void OnEditValueChanged()
        {
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Up and Down step through the items, as in a drop-down list.
            if (Keys.Down == e.KeyCode || Keys.Up == e.KeyCode)
            {
                SelectedIndex = Math.Max(0, Math.Min(Properties.Items.Count - 1, SelectedIndex + (Keys.Down == e.KeyCode ? 1 : -1)));
            }
            base.OnKeyDown(e);
        }
    }

    public class RadioGroup : Control
    {
        public int SelectedIndex { get; set; } = -1;
        public object EditValue { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox : ISupportInitialize
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public TextEditStyles TextEditStyle { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple }

    public enum TextEditStyles { Standard, DisableTextEditor }

    public enum ButtonPredefines { Combo }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines pKind)
        {
        }
    }

    public class ComboBoxItemCollection : List<object>
    {
    }
}
