/*
 * Drives the WinForms data browsers through their controllers and checks both the grid and the
 * list behind it. Each test clicks buttons, sends keys or raises double clicks on the open form,
 * then checks grid rows. DataBrowserEx tests set the static ThingExController.List and Node before
 * creating controllers. Node is the registry node from which a later browser restores its place
 * and size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorroVio;
using PelviTra;
using Xunit;

public class BrowserTests
{
    /// <summary>
    /// This takes the first column's value from each grid row, in row order.
    /// </summary>
    static List<string> GridNames(DataGridView g) => g.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToList();

    [Fact]
    public void DataBrowserAddsEditsAndDeletesThroughItsController()
    {
        ThingList list = ThingList.Of("alpha", "beta");
        list[0].Owner = list[1].Owner = null;
        DataBrowserController<ThingList, Thing> c = new DataBrowserController<ThingList, Thing>();
        // The title "Things" gives the form the caption "Manage Things".
        c.Init("Things", list, typeof(ThingForm), null);
        c.Columns.Add(new DataBrowserColumn("Name", "Name"));
        // The second column is typed DateTime. An unset date shows as "-" and a set one shows in
        // the default ToString format.
        c.Columns.Add(new DataBrowserColumn("When", "When", typeof(DateTime)));
        // When is set after Init but before Manage, and the grid still shows it.
        list[1].When = new DateTime(2026, 1, 2);

        List<string> said = new List<string>();
        Ui.OnceOpen<DataBrowser<ThingList, Thing>>(b =>
        {
            Assert.Equal("Manage Things", b.Text);
            Assert.Equal(new[] { "alpha", "beta" }, GridNames(b.grdDataBrowser));
            Assert.Equal("-", b.grdDataBrowser.Rows[0].Cells[1].FormattedValue);
            Assert.Equal(new DateTime(2026, 1, 2).ToString(), b.grdDataBrowser.Rows[1].Cells[1].FormattedValue);

            ThingForm.Rename("gamma");
            b.btnAdd.PerformClick();
            Assert.Equal(new[] { "alpha", "beta", "gamma" }, GridNames(b.grdDataBrowser));
            // Add appends both a grid row and an item to the list.
            Assert.Equal(3, list.Count);

            Ui.Focus(b.grdDataBrowser, 1);
            ThingForm.Rename("BETA");
            // Return on the focused row edits it, and the grid shows the new name.
            Ui.Raise(b.grdDataBrowser, "OnKeyDown", new KeyEventArgs(Keys.Return));
            Assert.Equal("BETA", b.grdDataBrowser.Rows[1].Cells[0].Value);

            Ui.Focus(b.grdDataBrowser, 0);
            Ui.Answer("No");
            b.btnDelete.PerformClick();
            // Answering No to the delete question leaves the list unchanged.
            Assert.Equal(3, list.Count);
            Ui.Focus(b.grdDataBrowser, 0);
            Ui.Answer("Yes", said);
            Ui.Raise(b.grdDataBrowser, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            Assert.Equal(new[] { "BETA", "gamma" }, GridNames(b.grdDataBrowser));
            // Delete stays enabled while rows remain.
            Assert.True(b.btnDelete.Enabled);
            b.Close();
        });
        c.Manage();
        // The edits went to the same list object passed to Init, and the question asked was
        // "Delete Item?".
        Assert.Equal(new[] { "BETA", "gamma" }, list.Select(t => t.Name));
        Assert.Equal("Delete Item?", said[0]);
    }

    [Fact]
    public void DataBrowserExSearchesEditsDeletesAndRemembersItsPlace()
    {
        ThingExController.List = ThingList.Of("Bolt", "nut", "locked");
        ThingExController.List[1].When = new DateTime(2026, 3, 4, 15, 0, 0);
        // A Guid product name gives a node with no layout stored by earlier runs.
        ThingExController.Node = new RAL("Dorlania Software Tests", Guid.NewGuid().ToString());
        ThingExController c = new ThingExController();
        List<string> said = new List<string>();

        Ui.OnceOpen<DataBrowserEx>(b =>
        {
            Assert.Equal("Things", b.Text);
            Assert.Equal(new[] { "Bolt", "nut", "locked" }, GridNames(b.grdData));
            b.txtSearchValue.Text = "O";
            b.btnSearch.PerformClick();
            // The search matches a substring regardless of case, so "O" finds Bolt and locked but
            // not nut.
            Assert.Equal(new[] { "Bolt", "locked" }, GridNames(b.grdData));

            b.cboSearchField.SelectedIndex = 1;
            Assert.True(b.dteSearchStart.Visible);
            // With start and end on the same day, an item at 15:00 that day is found.
            b.dteSearchStart.DateTime = b.dteSearchEnd.DateTime = new DateTime(2026, 3, 4);
            b.btnSearch.PerformClick();
            Assert.Equal(new[] { "nut" }, GridNames(b.grdData));

            b.cboSearchField.SelectedIndex = 0;
            b.txtSearchValue.Text = "";
            ThingForm.Rename("washer");
            b.btnNew.PerformClick();
            Assert.Equal(new[] { "Bolt", "nut", "locked", "washer" }, GridNames(b.grdData));

            Ui.Focus(b.grdData, 0);
            ThingForm.Rename("Big bolt");
            // A double click on row 0 edits it.
            Ui.Raise(b.grdData, "OnCellDoubleClick", new DataGridViewCellEventArgs(0, 0));
            Assert.Equal("Big bolt", b.grdData.Rows[0].Cells[0].Value);

            Ui.Focus(b.grdData, 2);
            Ui.Answer("OK", said);
            // Deleting row 2 ("locked") leaves it in place, and the message shown is "Unable to
            // delete Thing". Row 1 ("nut") is then deleted after Yes.
            b.btnDelete.PerformClick();
            Ui.Focus(b.grdData, 1);
            Ui.Answer("Yes");
            b.btnDelete.PerformClick();
            Assert.Equal(new[] { "Big bolt", "locked", "washer" }, GridNames(b.grdData));

            // The place and size set here are what the next Manage restores from Node.
            b.Left = 40; b.Top = 50; b.Width = 500; b.Height = 400;
            b.Close();
        });
        c.Manage();
        Assert.Equal("Unable to delete Thing", said[0]);

        Ui.OnceOpen<DataBrowserEx>(b =>
        {
            Assert.Equal(new[] { 40, 50, 500, 400 }, new[] { b.Left, b.Top, b.Width, b.Height });
            b.Close();
        });
        new ThingExController().Manage();
    }

    [Fact]
    public void ModelessBrowsersAreOnePerControllerType()
    {
        ThingExController.List = ThingList.Of("a");
        ThingExController.Node = null;
        Form parent = new Form { IsMdiContainer = true };
        parent.Show();
        DataBrowserEx first = new ThingExController().ManageModeless(parent);
        // While a browser of this controller type is open, ManageModeless returns that same form
        // inside the MDI parent. After it closes, a new one is made.
        Assert.Same(first, new ThingExController().ManageModeless(parent));
        Assert.Same(parent, first.MdiParent);
        first.Close();
        DataBrowserEx second = new ThingExController().ManageModeless(parent);
        Assert.NotSame(first, second);
        parent.Close();
    }

    [Fact]
    public void ObjectListHandlerFiltersByTextAndByDateRange()
    {
        ThingExController.List = ThingList.Of("Alpha", "beta", "Gamma");
        ThingExController.List[0].When = new DateTime(2026, 5, 1, 23, 59, 0);
        ThingExController.List[1].When = new DateTime(2026, 5, 2);
        ThingExController c = new ThingExController();
        DataBrowserExObjectListHandler<ThingList, Thing> h = new DataBrowserExObjectListHandler<ThingList, Thing>(c);

        // "MA" matches Gamma regardless of case, and the ID column carries the item's ID.
        var byText = h.GetDataTable(ThingExController.List, new GetDataParams { SearchFieldName = "Name", SearchFieldValue = "MA" });
        Assert.Equal(new[] { "Gamma" }, byText.Rows.Cast<System.Data.DataRow>().Select(r => r["Name"]));
        Assert.Equal(ThingExController.List[2].ID, byText.Rows[0]["ID"]);
        // A field with no value, or no field at all, returns every row.
        Assert.Equal(3, h.GetDataTable(ThingExController.List, new GetDataParams { SearchFieldName = "Name" }).Rows.Count);
        Assert.Equal(3, h.GetDataTable(ThingExController.List, new GetDataParams()).Rows.Count);

        // The end day takes in an item at 23:59 on that day and leaves out one at midnight of the
        // next day.
        var byDate = h.GetDataTable(ThingExController.List, new GetDataParams { SearchFieldName = "When", SearchFieldDatetimeStart = new DateTime(2026, 4, 30), SearchFieldDatetimeEnd = new DateTime(2026, 5, 1) });
        Assert.Equal(new[] { "Alpha" }, byDate.Rows.Cast<System.Data.DataRow>().Select(r => r["Name"]));
    }

    [Fact]
    public void FormLayoutIsSavedAndLoaded()
    {
        RAL node = new RAL("Dorlania Software Tests", Guid.NewGuid().ToString());
        Form f = new Form { StartPosition = FormStartPosition.Manual, Left = 30, Top = 60, Width = 320, Height = 240 };
        FormLayoutManager.SaveSizeAndPosition(node, "Layout", f);
        Form g = new Form();
        FormLayoutManager.LoadSizeAndPosition(node, "Layout", g);
        Assert.Equal(new[] { 30, 60, 320, 240 }, new[] { g.Left, g.Top, g.Width, g.Height });
        // Loading applies left, top, width and height, and switches StartPosition to Manual.
        Assert.Equal(FormStartPosition.Manual, g.StartPosition);

        node.GetSubKeyNode("Layout").SetIntValue("top", -32000);
        Form h = new Form();
        // With a stored top of -32000, the position is not applied and StartPosition stays
        // non-Manual.
        new FormLayoutManager(node, "Layout").LoadPosition(h);
        Assert.NotEqual(FormStartPosition.Manual, h.StartPosition);

        f.WindowState = FormWindowState.Maximized;
        // The overload without a name saves under "Form", and a maximised state is restored.
        FormLayoutManager.SaveSizeAndPosition(node, f);
        Form m = new Form();
        FormLayoutManager.LoadSizeAndPosition(node, "Form", m);
        Assert.Equal(FormWindowState.Maximized, m.WindowState);
    }
}
