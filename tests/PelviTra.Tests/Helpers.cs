/*
 * Shared fixtures for the dialog tests. Thing and ThingList behave like database rows held in
 * memory, ThingForm edits a Thing, and ThingExController serves them to a browser. The controller
 * reads its list and registry node from static fields that a test must set first. Ui lets a test
 * act on a form from inside its message loop and gives each caller a fresh app over a new
 * temporary SQLite file holding only a settings table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using NorroVio;
using PelviTra;
using Xunit;

// WinForms under Mono: one form loop at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Thing : DataEditableItem
{
    public ThingList Owner;
    public bool Deleted;
    public int ID { get; set; }
    public string Name { get; set; }
    public DateTime When { get; set; }

    /// <summary>
    /// An ID of 0 means not yet saved; Save assigns the next number from the shared counter.
    /// </summary>
    public override bool New => ID == 0;
    public override int KeyValue => ID;

    // A new item of an owned list joins it when saved, as a database row would.
    public override void Save()
    {
        // IDs come from ThingList.LastID, which is shared by every list, so they stay unique
        // across tests in one run.
        if (New) ID = ++ThingList.LastID;
        if (Owner != null && !Owner.Contains(this)) Owner.Add(this);
    }

    public override void Delete()
    {
        Deleted = true;
        // Marks the item deleted and drops it from its owning list, if there is one.
        Owner?.Remove(this);
    }
}

public class ThingList : DataEditableItemList<Thing>
{
    /// <summary>
    /// Counter shared by Of and Save. Starting at 100 keeps every assigned ID above 0, the value
    /// that means new.
    /// </summary>
    public static int LastID = 100;
    public override DataEditableItem New() => new Thing();

    public static ThingList Of(params string[] names)
    {
        ThingList list = new ThingList();
        foreach (string n in names) list.Add(new Thing { ID = ++LastID, Name = n, Owner = list });
        return list;
    }
}

public class ThingForm : EditFormBase
{
    public TextEdit txtName = new TextEdit();

    /// <summary>
    /// The name box is filled from the item on open, and the name is written back only in the OK
    /// handler, before the base handler runs.
    /// </summary>
    public ThingForm(DataEditableItem pItem) : base(pItem)
    {
        Controls.Add(txtName);
        txtName.Text = ((Thing)pItem).Name;
    }

    protected override void btnOK_Click(object sender, EventArgs e)
    {
        ((Thing)DataItem).Name = txtName.Text;
        base.btnOK_Click(sender, e);
    }

    /// <summary>
    /// Must be called before whatever opens the form, since OnceOpen only waits for the form to
    /// appear.
    /// </summary>
    public static void Rename(string pName)
    {
        Ui.OnceOpen<ThingForm>(f => { f.txtName.Text = pName; f.AcceptButton.PerformClick(); });
    }
}

public class ThingExController : DataBrowserExController
{
    /// <summary>
    /// Set by the test before a browser uses this controller; every member below reads them.
    /// </summary>
    public static ThingList List;
    public static RALNode Node;

    public override void SetSettings(DataBrowserExSettings s)
    {
        s.RecordTypeName = "Thing";
        s.RecordTypeNamePlural = "Things";
        s.RecordEditForm = typeof(ThingForm);
        s.RegistryNode = Node;
        s.RememberBrowserPosition = s.RememberBrowserSize = true;
    }

    public override DataEditableItem GetDataItemByKey(int pKeyValue) => List.GetAtKey(pKeyValue);
    public override DataEditableItem CreateNewDataItem() => new Thing { Owner = List };
    public override void AddFields(List<DataBrowserEx.DataBrowserExField> f)
    {
        f.Add(new DataBrowserEx.DataBrowserExField("Name", "Name"));
        f.Add(new DataBrowserEx.DataBrowserExField("When", "When"));
    }
    public override DataTable GetData(GetDataParams p) => new DataBrowserExObjectListHandler<ThingList, Thing>(this).GetDataTable(List, p);
    /// <summary>
    /// An empty string allows the delete; any other text is the reason for refusing it, here for an
    /// item named "locked".
    /// </summary>
    public override string CanDelete(int pKeyValue) => ((Thing)List.GetAtKey(pKeyValue)).Name == "locked" ? "It is locked" : "";
}

public static class Ui
{
    // A failed assertion in a form's event leaves the form loop, and so the test, at once.
    static Ui() => Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);

    /// <summary>
    /// Runs pAct from the form loop once a visible form of type F is open (a modal dialog too).
    /// </summary>
    public static void OnceOpen<F>(Action<F> pAct, Func<F, bool> pWhich = null) where F : Form
    {
        // A WinForms timer ticks on the message loop of its thread, so it needs a running loop. It
        // stops and disposes itself before acting, so pAct runs only once.
        Timer t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            // Takes the most recently opened visible match, so a dialog opened over another form
            // of the same type is the one chosen.
            F f = Application.OpenForms.OfType<F>().LastOrDefault(x => x.Visible && (pWhich == null || pWhich(x)));
            if (f == null) return;
            t.Stop();
            t.Dispose();
            pAct(f);
        };
        t.Start();
    }

    /// <summary>
    /// Answers the next message box with the button of that text, and keeps what it said.
    /// </summary>
    public static void Answer(string pButton, List<string> pSaid = null)
    {
        OnceOpen<Form>(f =>
        {
            pSaid?.Add(f.Text);
            // Ampersands are removed so that a mnemonic caption such as "&Yes" matches "Yes", and
            // XtraForm windows are excluded from the search.
            All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == pButton).PerformClick();
        }, f => All(f).OfType<Button>().Any(b => b.Text.Replace("&", "") == pButton) && !(f is XtraForm));
    }

    public static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    // What a key press or a double-click on the grid raises.
    public static void Raise(DataGridView grid, string pMethod, EventArgs e) =>
        grid.GetType().GetMethod(pMethod, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { e });

    public static void Focus(DataGridView grid, int row) => grid.CurrentCell = grid.Rows[row].Cells.Cast<DataGridViewCell>().First(x => x.Visible);

    public static BRASATECApp NewApp()
    {
        BRASATECApp app = new BRASATECApp { db = new DAL_SQLite(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")) };
        // UpdateDatabase must return an empty string; the schema creates only the settings table
        // that the app's settings use.
        Assert.Equal("", app.db.UpdateDatabase("<db><table name='settings'><field name='cName' type='varchar' pk='true'/><field name='cValue' type='text' null='true'/></table></db>"));
        return app;
    }
}
