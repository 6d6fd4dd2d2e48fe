namespace PelviTra
{
    /// <summary>
    /// A drop-down entry shown by its text; two entries are equal when their values are, so an
    /// entry is found in a list by its value alone.
    /// </summary>
    public class DropdownItem
    {
        public string Text;
        public int Value;

        public DropdownItem(string pText, int pValue)
        {
            Text = pText;
            Value = pValue;
        }

        public override string ToString()
        {
            return Text;
        }

        public override bool Equals(object obj)
        {
            return obj is DropdownItem && ((DropdownItem)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return Value;
        }
    }

    /// <summary>
    /// As DropdownItem, with a string value.
    /// </summary>
    public class DropdownStringItem
    {
        public string Text;
        public string Value;

        public DropdownStringItem(string pText, string pValue)
        {
            Text = pText;
            Value = pValue;
        }

        public override string ToString()
        {
            return Text;
        }

        public override bool Equals(object obj)
        {
            return obj is DropdownStringItem && ((DropdownStringItem)obj).Value == Value;
        }

        public override int GetHashCode()
        {
            return null == Value ? 0 : Value.GetHashCode();
        }
    }

    /// <summary>
    /// The time editor that DXPropertyExchange.DX_TimeTimeEditDropdown binds through its Time.
    /// </summary>
    public class TimeEditDropdown : DevExpress.XtraEditors.TimeEdit
    {
    }
}
