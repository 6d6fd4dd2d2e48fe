/*
 * Checks the DXPropertyExchange helpers, which copy one named property of an object to or from a
 * DevExpress editor: false as the first argument loads the editor from the property, and true
 * saves the editor back. Each test uses Record as the target and takes one helper per editor kind
 * through a load, an edit and a save. The cases include empty, invalid and unselected input.
 */
using System;
using DevExpress.XtraEditors;
using PelviTra;
using Xunit;

public class ExchangeTests
{
    /// <summary>
    /// Target with one property of each type the helpers handle; each helper call addresses a
    /// property by the name string passed in.
    /// </summary>
    public class Record
    {
        public string S { get; set; }
        public int I { get; set; }
        public decimal D { get; set; }
        public bool B { get; set; }
        public DateTime T { get; set; }
    }

    /// <summary>
    /// Builds a combo box holding the given items, such as caption and value pairs from
    /// DropdownItem or DropdownStringItem.
    /// </summary>
    static ComboBoxEdit Combo(params object[] items)
    {
        ComboBoxEdit c = new ComboBoxEdit();
        c.Properties.Items.AddRange(items);
        return c;
    }

    [Fact]
    public void EveryExchangeLoadsAndSaves()
    {
        Record r = new Record { S = "x", I = 2, D = 1.5m, B = true, T = new DateTime(2026, 2, 3, 4, 5, 0) };
        TextEdit text = new TextEdit();
        DXPropertyExchange.DX_StringTextEdit(false, text, "S", r);
        Assert.Equal("x", text.Text);
        text.Text = "y";
        DXPropertyExchange.DX_StringTextEdit(true, text, "S", r);
        Assert.Equal("y", r.S);

        LookUpEdit look = new LookUpEdit();
        DXPropertyExchange.DX_StringLookupEdit(false, look, "S", r);
        look.EditValue = "z";
        DXPropertyExchange.DX_StringLookupEdit(true, look, "S", r);
        Assert.Equal("z", r.S);

        SpinEdit spin = new SpinEdit();
        DXPropertyExchange.DX_IntSpinEdit(false, spin, "I", r);
        // The int property loads into the spin editor as decimal 2m, the editor's own value type.
        Assert.Equal(2m, spin.Value);
        spin.EditValue = 5m;
        DXPropertyExchange.DX_IntSpinEdit(true, spin, "I", r);
        DXPropertyExchange.DX_DecimalSpinEdit(false, spin, "D", r);
        Assert.Equal(1.5m, spin.Value);
        spin.EditValue = 2.5m;
        DXPropertyExchange.DX_DecimalSpinEdit(true, spin, "D", r);
        // Saving converts the spin editor's decimal 5m back to int 5, while the decimal property
        // gets 2.5m as is.
        Assert.Equal(new object[] { 5, 2.5m }, new object[] { r.I, r.D });

        DXPropertyExchange.DX_IntTextEdit(false, text, "I", r);
        Assert.Equal("5", text.Text);
        text.Text = "not a number";
        // Text that does not parse as an int is saved as 0.
        DXPropertyExchange.DX_IntTextEdit(true, text, "I", r);
        Assert.Equal(0, r.I);

        r.I = 2;
        ComboBoxEdit ints = Combo(new DropdownItem("One", 1), new DropdownItem("Two", 2));
        DXPropertyExchange.DX_IntDropdown(false, ints, "I", r);
        Assert.Equal("Two", ints.Text);
        ints.SelectedIndex = 0;
        DXPropertyExchange.DX_IntDropdown(true, ints, "I", r);
        Assert.Equal(1, r.I);
        // With no item selected, saving leaves the property at 1.
        ints.SelectedItem = null;
        DXPropertyExchange.DX_IntDropdown(true, ints, "I", r);
        Assert.Equal(1, r.I);

        r.S = "b";
        ComboBoxEdit strings = Combo(new DropdownStringItem("Apple", "a"), new DropdownStringItem("Banana", "b"));
        // Loading selects the item by its value "b", at index 1, not by its caption.
        DXPropertyExchange.DX_StringDropdown(false, strings, "S", r);
        Assert.Equal(1, strings.SelectedIndex);
        strings.SelectedIndex = 0;
        DXPropertyExchange.DX_StringDropdown(true, strings, "S", r);
        Assert.Equal("a", r.S);

        CheckEdit check = new CheckEdit();
        DXPropertyExchange.DX_BoolCheckbox(false, check, "B", r);
        Assert.True(check.Checked);
        check.Checked = false;
        DXPropertyExchange.DX_BoolCheckbox(true, check, "B", r);
        Assert.False(r.B);

        RadioGroup radio = new RadioGroup();
        DXPropertyExchange.DX_IntRadioGroup(false, radio, "I", r);
        // The radio group's EditValue is the raw int property, here the 1 left by the dropdown
        // save.
        Assert.Equal(1, radio.EditValue);
        radio.EditValue = 3;
        DXPropertyExchange.DX_IntRadioGroup(true, radio, "I", r);
        Assert.Equal(3, r.I);
    }

    [Fact]
    public void DatesAndTimesUseMinValueForEmpty()
    {
        // Empty editors map to DateTime.MinValue in both directions: saving null stores MinValue,
        // and loading MinValue clears the editor.
        Record r = new Record { T = new DateTime(2026, 2, 3, 4, 5, 0) };
        DateEdit date = new DateEdit();
        DXPropertyExchange.DX_DateDateEdit(false, date, "T", r);
        // The date editor takes only the date part of the property and drops its time of day.
        Assert.Equal(new DateTime(2026, 2, 3), date.DateTime);
        date.EditValue = null;
        DXPropertyExchange.DX_DateDateEdit(true, date, "T", r);
        Assert.Equal(DateTime.MinValue, r.T);
        DXPropertyExchange.DX_DateDateEdit(false, date, "T", r);
        Assert.Null(date.EditValue);
        date.DateTime = new DateTime(2026, 7, 8, 9, 10, 0);
        DXPropertyExchange.DX_DateDateEdit(true, date, "T", r);
        // Saving from the date editor also drops the time of day, leaving midnight.
        Assert.Equal(new DateTime(2026, 7, 8), r.T);

        TimeEdit time = new TimeEdit();
        r.T = DateTime.MinValue;
        DXPropertyExchange.DX_TimeTimeEdit(false, time, "T", r);
        Assert.Null(time.EditValue);
        time.Time = new DateTime(2026, 1, 1, 6, 30, 0);
        DXPropertyExchange.DX_TimeTimeEdit(true, time, "T", r);
        // The time editor saves its full DateTime unchanged.
        Assert.Equal(time.Time, r.T);
        time.EditValue = null;
        DXPropertyExchange.DX_TimeTimeEdit(true, time, "T", r);
        Assert.Equal(DateTime.MinValue, r.T);

        TimeEditDropdown drop = new TimeEditDropdown();
        r.T = new DateTime(2026, 1, 1, 7, 15, 0);
        DXPropertyExchange.DX_TimeTimeEditDropdown(false, drop, "T", r);
        // The dropdown time editor loads the property's time as is, so adding an hour to 7:15
        // saves hour 8.
        Assert.Equal(r.T, drop.Time);
        drop.Time = drop.Time.AddHours(1);
        DXPropertyExchange.DX_TimeTimeEditDropdown(true, drop, "T", r);
        Assert.Equal(8, r.T.Hour);
    }

    [Fact]
    public void TimeDropdownStoresSecondsAndPicksTheLargestEvenUnit()
    {
        Record r = new Record();
        SpinEdit spin = new SpinEdit();
        ComboBoxEdit unit = Combo(new DropdownItem("Seconds", 0), new DropdownItem("Minutes", 1), new DropdownItem("Hours", 2), new DropdownItem("Other", -1));
        // Each tuple is unit index, number and expected seconds: 2 hours gives 7200, 3 minutes
        // 180, 90 seconds 90, and the Other item, valued -1, turns 5 into -5.
        foreach (var c in new[] { (2, 2, 7200), (1, 3, 180), (0, 90, 90), (3, 5, -5) })
        {
            spin.Value = c.Item2;
            unit.SelectedIndex = c.Item1;
            DXPropertyExchange.DX_TimeDropdown(true, spin, unit, "I", r);
            Assert.Equal(c.Item3, r.I);
        }
        // Loading picks the largest unit that divides evenly. 7200 is 2 hours, 120 is 2 minutes,
        // and 90 stays 90 seconds because it is not a whole number of minutes; a negative count
        // selects Other with its absolute value.
        foreach (var c in new[] { (7200, 2, 2), (120, 2, 1), (90, 90, 0), (-5, 5, 3) })
        {
            r.I = c.Item1;
            DXPropertyExchange.DX_TimeDropdown(false, spin, unit, "I", r);
            Assert.Equal(new[] { c.Item2, c.Item3 }, new[] { (int)spin.Value, unit.SelectedIndex });
        }
    }
}
