/*
 * Exercises the options dialog, the look-and-feel helpers, the property tree, the tree control and
 * the time scales, asserting what each one shows or stores. MonitorOptions adds one tab page to
 * the base Options dialog, with one editor for each control and setting type, so a single dialog
 * run covers every load and save path. The options test seeds the settings store and registers a
 * callback with Ui.OnceOpen before ShowDialog blocks. That callback inspects and edits the open
 * form from inside its modal loop, and the asserts after ShowDialog returns check what was saved.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using NorroVio;
using PelviTra;
using Xunit;

/// <summary>
/// Options subclass for tests. Its app comes from the public TheApp field, which must be set before
/// the dialog is shown, and its editors are public so the test can read and change them.
/// </summary>
public class MonitorOptions : Options
{
    public BRASATECApp TheApp;
    public XtraTabPage page = new XtraTabPage { Text = "Polling" };
    public TextEdit text = new TextEdit();
    public CheckEdit check = new CheckEdit();
    public RadioGroup radio = new RadioGroup();
    public SpinEdit spinInt = new SpinEdit(), spinDouble = new SpinEdit();
    public ColorEdit color = new ColorEdit();
    public ComboBoxEdit dropInt = new ComboBoxEdit(), dropString = new ComboBoxEdit();

    protected override BRASATECApp App => TheApp;

    /// <summary>
    /// Builds the pages for the base dialog. The page must be in OptionsTabs before its index is
    /// taken for the OptionPage, and each OptionSetting ties one editor to a setting name and the
    /// type it is stored as.
    /// </summary>
    protected override void SetupGroupsAndPages()
    {
        OptionsTabs.TabPages.Add(page);
        // Items pair a caption with a stored value, so LEVEL 2 is expected to select index 1
        // ("Two") and HUE "b" to show the caption "Blue".
        dropInt.Properties.Items.AddRange(new[] { new DropdownItem("One", 1), new DropdownItem("Two", 2) });
        dropString.Properties.Items.AddRange(new[] { new DropdownStringItem("Red", "r"), new DropdownStringItem("Blue", "b") });
        OptionPage p = new OptionPage("Polling", OptionsTabs.TabPages.IndexOf(page));
        p.OptionSettings.Add(new OptionSetting(text, OptionSetting.ControlType.Textbox, "NAME", OptionSetting.SettingType.String));
        p.OptionSettings.Add(new OptionSetting(check, OptionSetting.ControlType.Checkbox, "ON", OptionSetting.SettingType.Bool));
        p.OptionSettings.Add(new OptionSetting(radio, OptionSetting.ControlType.Radiobox, "MODE", OptionSetting.SettingType.Int));
        p.OptionSettings.Add(new OptionSetting(spinInt, OptionSetting.ControlType.SpinBox, "POOL", OptionSetting.SettingType.Int));
        p.OptionSettings.Add(new OptionSetting(spinDouble, OptionSetting.ControlType.SpinBox, "RATE", OptionSetting.SettingType.Double));
        // The colour editor is stored as an Int setting, so the seeded 255 loads back as EditValue
        // 255.
        p.OptionSettings.Add(new OptionSetting(color, OptionSetting.ControlType.ColorBox, "COLOR", OptionSetting.SettingType.Int));
        p.OptionSettings.Add(new OptionSetting(dropInt, OptionSetting.ControlType.DropdownBox, "LEVEL", OptionSetting.SettingType.Int));
        p.OptionSettings.Add(new OptionSetting(dropString, OptionSetting.ControlType.DropdownBox, "HUE", OptionSetting.SettingType.String));
        OptionGroup g = new OptionGroup("Monitoring");
        g.OptionPages.Add(p);
        OptionGroups.Add(g);
        // Only the name box marks the dialog dirty, and that is what enables Apply in the test.
        text.TextChanged += MakeDirty;
    }

    public XtraTabControl Tabs => OptionsTabs;
    public ComboBoxEdit Skin => SKIN;
    /// <summary>
    /// Finds a button by its exact caption among the form's direct child controls; First throws if
    /// none matches.
    /// </summary>
    public Button Button(string pText) => Controls.OfType<Button>().First(b => b.Text == pText);
}

public class DialogTests
{
    [Fact]
    public void OptionsLoadsSavesAppliesAndCancels()
    {
        // Gives the test a fresh app over its own temporary SQLite file, so settings from other
        // tests cannot leak in.
        BRASATECApp app = Ui.NewApp();
        var s = app.Settings;
        s.SetSetting("NAME", "probe"); s.SetSetting("ON", true); s.SetSetting("MODE", 2); s.SetSetting("POOL", 8);
        s.SetSetting("RATE", 1.5); s.SetSetting("COLOR", 255); s.SetSetting("LEVEL", 2); s.SetSetting("HUE", "b"); s.SetSetting("SKIN", "Blue");

        MonitorOptions o = new MonitorOptions { TheApp = app };
        // Registered before ShowDialog because ShowDialog blocks; the timer fires inside the modal
        // loop once the dialog is visible.
        Ui.OnceOpen<MonitorOptions>(f =>
        {
            SimpleTreeControl tree = f.Controls.OfType<SimpleTreeControl>().Single();
            // The base class's General Settings group comes first and the group added in
            // SetupGroupsAndPages second; Display, the first page of the first group, is focused
            // when the dialog opens.
            Assert.Equal(new[] { "General Settings", "Monitoring" }, tree.Nodes.Select(n => n.GetValue("name")));
            Assert.Equal("Display", tree.Nodes[0].Nodes[0].GetValue("name"));
            Assert.Same(tree.Nodes[0].Nodes[0], tree.FocusedNode);
            // Focusing a page node switches the header-less tab control to that page.
            tree.SetFocusedNode(tree.Nodes[1].Nodes[0]);
            Assert.Same(f.page, f.Tabs.SelectedTabPage);
            Assert.Equal(DevExpress.Utils.DefaultBoolean.False, f.Tabs.ShowTabHeader);
            using (Bitmap shot = new Bitmap(f.ClientSize.Width, f.ClientSize.Height))
            {
                f.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                // Samples the pixel just at the bottom edge of the tab control, where a dark gray
                // line is expected.
                Assert.Equal(Color.DarkGray.ToArgb(), shot.GetPixel(f.Tabs.Left + 10, f.Tabs.Bottom).ToArgb());
            }

            Assert.Equal("probe", f.text.Text);
            Assert.True(f.check.Checked);
            Assert.Equal(2, f.radio.SelectedIndex);
            // The int setting loads as a boxed int and the double as a double, so the loaders keep
            // each setting's own type.
            Assert.Equal(8, f.spinInt.EditValue);
            Assert.Equal(1.5, f.spinDouble.EditValue);
            Assert.Equal(255, f.color.EditValue);
            Assert.Equal(1, f.dropInt.SelectedIndex);
            Assert.Equal("Blue", f.dropString.Text);
            Assert.Equal("Blue", f.Skin.Text);
            // Loading values does not count as a change, so Apply starts disabled.
            Assert.False(f.Button("Apply").Enabled);

            f.text.Text = "changed";
            Assert.True(f.Button("Apply").Enabled);
            // Apply saves at once and disables itself again without closing the dialog.
            f.Button("Apply").PerformClick();
            Assert.Equal("changed", s.GetSetting("NAME"));
            Assert.False(f.Button("Apply").Enabled);

            // The spin editors are given decimals, which they hold, yet the Int and Double
            // settings are saved as 3 and 0.25.
            f.check.Checked = false; f.radio.SelectedIndex = 1; f.spinInt.EditValue = 3m; f.spinDouble.EditValue = 0.25m;
            f.color.EditValue = 7; f.dropInt.SelectedIndex = 0; f.dropString.SelectedIndex = 0;
            f.Skin.SelectedItem = AppLookAndFeel.FindSkin("Style 3D");
            f.Button("OK").PerformClick();
        });
        // OK saves the changes and closes the dialog with DialogResult.OK; the values edited in
        // the callback are checked only after ShowDialog returns.
        Assert.Equal(DialogResult.OK, o.ShowDialog());
        Assert.False(s.GetSettingBool("ON"));
        // MODE 1 is the radio index, while LEVEL 1 is the value of the first dropdown item, not
        // its index 0.
        Assert.Equal(new[] { 1, 3, 7, 1 }, new[] { s.GetSettingInt("MODE"), s.GetSettingInt("POOL"), s.GetSettingInt("COLOR"), s.GetSettingInt("LEVEL") });
        Assert.Equal(0.25, s.GetSettingDouble("RATE"));
        Assert.Equal("r", s.GetSetting("HUE"));
        Assert.Equal("Style 3D", s.GetSetting("SKIN"));
        // Saving the Style 3D skin also switches the global look and feel.
        Assert.Equal(LookAndFeelStyle.Style3D, UserLookAndFeel.Default.Style);

        // A second dialog on the same app: text typed before Cancel is not saved, so NAME keeps
        // the value that Apply wrote.
        MonitorOptions cancelled = new MonitorOptions { TheApp = app };
        Ui.OnceOpen<MonitorOptions>(f => { f.text.Text = "dropped"; f.Button("Cancel").PerformClick(); });
        cancelled.ShowDialog();
        Assert.Equal("changed", s.GetSetting("NAME"));
    }

    [Fact]
    public void LookAndFeelListsSortedSkinsAndAppliesTheChosenOne()
    {
        // The skins are expected sorted by name. FindSkin returns a different instance from the
        // list entry, and its lookup is case-sensitive.
        var skins = AppLookAndFeel.GetSkins();
        Assert.Equal(new[] { "Black", "Blue", "Flat", "Office 2003", "Style 3D", "Ultra Flat" }, skins.Select(k => k.SkinName));
        Assert.NotSame(AppLookAndFeel.FindSkin("Blue"), skins[1]);
        Assert.Null(AppLookAndFeel.FindSkin("blue"));

        AppLookAndFeel.CurrentSkin = AppLookAndFeel.FindSkin("Black");
        Assert.Equal(LookAndFeelStyle.Skin, AppLookAndFeel.CurrentSkin.Style);
        Assert.Equal("Black", AppLookAndFeel.CurrentSkin.SkinName);
        // Setting CurrentSkin to null leaves the global look and feel as it was.
        AppLookAndFeel.CurrentSkin = null;
        Assert.Equal("Black", UserLookAndFeel.Default.ActiveLookAndFeel.SkinName);
    }

    [Fact]
    public void PropertyTreeListsTheVisiblePagesAndSwitchesThem()
    {
        Form f = new Form { Text = "Resource" };
        XtraTabControl tabs = new XtraTabControl();
        // Only pages with PageVisible set should appear as nodes, in tab order, under a root node
        // named after the form's caption.
        XtraTabPage general = new XtraTabPage { Text = "General" }, hidden = new XtraTabPage { Text = "Hidden", PageVisible = false }, alerts = new XtraTabPage { Text = "Alerts" };
        tabs.TabPages.AddRange(new[] { general, hidden, alerts });
        PropertyTree tree = new PropertyTree { TabbedProperties = tabs };
        f.Controls.Add(tabs);
        f.Controls.Add(tree);
        tabs.SelectedTabPage = alerts;
        f.Show();

        var root = tree.treeProperties.Nodes.Single();
        Assert.Equal("Resource", root.GetValue("name"));
        Assert.Equal(new[] { "General", "Alerts" }, root.Nodes.Select(n => n.GetValue("name")));
        // The page selected before Show becomes the focused node; Alerts is the second visible
        // node even though it is the third tab.
        Assert.Same(root.Nodes[1], tree.treeProperties.FocusedNode);
        Assert.Equal(DevExpress.Utils.DefaultBoolean.False, tabs.ShowTabHeader);
        // Setting FocusedNode directly also selects the matching tab.
        tree.treeProperties.FocusedNode = root.Nodes[0];
        Assert.Same(general, tabs.SelectedTabPage);
        f.Close();
    }

    [Fact]
    public void SimpleTreeControlHighlightsTheFocusedNode()
    {
        SimpleTreeControl tree = new SimpleTreeControl { Size = new Size(200, 60) };
        int drawn = 0;
        // Counts cell draws; two nodes are expected to give two draws.
        tree.CustomDrawNodeCell += (s, e) => drawn++;
        tree.AppendNode(null, null).SetValue("name", "first");
        var second = tree.AppendNode(null, null);
        second.SetValue("name", "second");
        tree.SetFocusedNode(second);
        Bitmap bmp = new Bitmap(200, 60);
        tree.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 60));
        Assert.Equal(2, drawn);
        // At x 190, past the text, y 9 falls in the first row and y 27 in the second, and only the
        // focused second row uses the highlight colour.
        Assert.Equal(SystemColors.Window.ToArgb(), bmp.GetPixel(190, 9).ToArgb());
        Assert.Equal(SystemColors.Highlight.ToArgb(), bmp.GetPixel(190, 27).ToArgb());
    }

    [Fact]
    public void TimeScalesFloorStepAndCaption()
    {
        // Quarter-hour scale, hidden by default. Floor rounds down to 0, 15, 30 or 45 minutes, so
        // 10:37:42 becomes 10:30 and 10:14:59 becomes 10:00; the next date is 15 minutes on, and
        // the caption is the minute.
        TimeOfWeekTimeScale15 q = new TimeOfWeekTimeScale15();
        Assert.False(q.Visible);
        Assert.Equal(new DateTime(2026, 1, 5, 10, 30, 0), q.Floor(new DateTime(2026, 1, 5, 10, 37, 42)));
        Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), q.Floor(new DateTime(2026, 1, 5, 10, 14, 59)));
        Assert.Equal(new DateTime(2026, 1, 5, 10, 45, 0), q.GetNextDate(new DateTime(2026, 1, 5, 10, 30, 0)));
        Assert.Equal("45", q.FormatCaption(new DateTime(2026, 1, 5, 10, 45, 0), DateTime.MaxValue));

        TimeOfWeekTimeScaleHour h = new TimeOfWeekTimeScaleHour();
        Assert.Equal(new DateTime(2026, 1, 1, 13, 0, 0), h.Floor(new DateTime(2026, 1, 1, 13, 59, 0)));
        Assert.Equal(new DateTime(2026, 1, 1, 14, 0, 0), h.GetNextDate(new DateTime(2026, 1, 1, 13, 0, 0)));
        // Without b24HourDisplay this call is expected to give an empty caption; once it is set,
        // the caption is the 24-hour hour.
        Assert.Equal("", h.FormatCaption(new DateTime(2026, 1, 2, 13, 0, 0), DateTime.MaxValue));
        h.b24HourDisplay = true;
        Assert.Equal("13", h.FormatCaption(new DateTime(2026, 1, 1, 13, 0, 0), DateTime.MaxValue));
    }
}
