// Example: PelviTra's browsers, edit form and options dialog, and DraneRa's notifications and
// report, on LorsarixApp's database. The word on the command line picks the window:
//   browse    DataBrowserController + DataBrowser over the notifications
//   browseex  a DataBrowserExController + DataBrowserEx over the notifications (search, new, modify, delete)
//   options   the Options dialog, whose settings live in the database
//   report    prints a report of the notifications
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.UI;
using DraneRa;
using DraneRa.Reports;
using NorroVio;
using PelviTra;

/// <summary>
/// New creates an email notification. Load reads every row, sorted by name, and both browsers and
/// the report use it.
/// </summary>
class NotificationList : DataEditableItemList<Notification>
{
    public override DataEditableItem New() { return NotificationTypes.New(NotificationType.Email); }

    public static NotificationList Load()
    {
        NotificationList list = new NotificationList();
        using (DALConnection conn = LorsarixApp.GetInstance().db.ConnectDB())
        using (DALCommand cmd = conn.CreateCommand())
        {
            cmd.CommandText = "SELECT * FROM Notifications ORDER BY cName";
            using (DALDataReader rs = cmd.ExecuteReader())
                while (rs.Read()) list.Add(new Notification(rs));
        }
        return list;
    }
}

class NotificationForm : EditFormBase
{
    TextEdit txtName = new TextEdit { Location = new Point(12, 12), Width = 260 };

    public NotificationForm(DataEditableItem pItem) : base(pItem)
    {
        Text = "Notification";
        Controls.Add(txtName);
        txtName.Text = ((Notification)pItem).Name;
    }

    /// <summary>
    /// The name is copied into the item before the base handler runs, so the base handler sees the
    /// edited value.
    /// </summary>
    protected override void btnOK_Click(object sender, EventArgs e)
    {
        ((Notification)DataItem).Name = txtName.Text;
        base.btnOK_Click(sender, e);
    }
}

class NotificationExController : DataBrowserExController
{
    public override void SetSettings(DataBrowserExSettings pSettings)
    {
        pSettings.RecordTypeName = "Notification";
        pSettings.RecordTypeNamePlural = "Notifications";
        pSettings.RecordEditForm = typeof(NotificationForm);
        pSettings.RegistryNode = LorsarixApp.GetInstance().ral;
        // Position and size are stored under LorsarixApp's ral node.
        pSettings.RememberBrowserPosition = pSettings.RememberBrowserSize = true;
    }

    public override DataEditableItem GetDataItemByKey(int pKeyValue) { return Notification.GetByID(pKeyValue); }
    public override DataEditableItem CreateNewDataItem() { return NotificationTypes.New(NotificationType.Email); }
    public override void AddFields(List<DataBrowserEx.DataBrowserExField> pFieldList)
    {
        pFieldList.Add(new DataBrowserEx.DataBrowserExField("Name", "Name"));
        pFieldList.Add(new DataBrowserEx.DataBrowserExField("TypeName", "Type"));
    }
    public override DataTable GetData(GetDataParams pParams)
    {
        // Each call reloads the whole list; pParams goes to the handler that builds the table.
        return new DataBrowserExObjectListHandler<NotificationList, Notification>(this).GetDataTable(NotificationList.Load(), pParams);
    }
    public override string CanDelete(int pKeyValue) { return ""; }
}

class LorsarixOptions : Options
{
    /// <summary>
    /// The Options dialog reads and writes its settings through this app's database.
    /// </summary>
    protected override BRASATECApp App { get { return LorsarixApp.GetInstance(); } }
}

class NotificationReport : LorsarixReport
{
    public NotificationReport()
    {
        // The labels are built once, in the constructor, from a fresh load.
        xrReportName.Text = "Notifications";
        foreach (Notification n in NotificationList.Load())
            Detail.Controls.Add(new XRLabel { Text = n.Name + " (" + n.TypeName + ")" });
    }
}

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // This is called first so the app instance and its database exist before any window or
        // report loads data.
        LorsarixApp.GetInstance();
        // With no argument, the usage text is printed.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "browse":
                DataBrowserController<NotificationList, Notification> controller = new DataBrowserController<NotificationList, Notification>();
                controller.Init("Notifications", NotificationList.Load(), typeof(NotificationForm), null);
                controller.Columns.Add(new DataBrowserColumn("Name", "Name"));
                controller.Columns.Add(new DataBrowserColumn("Type", "TypeName"));
                controller.Manage();
                break;
            case "browseex":
                new NotificationExController().Manage();
                break;
            case "options":
                new LorsarixOptions().ShowDialog();
                break;
            case "report":
                new NotificationReport().Print(Console.Out);
                break;
            default:
                Console.WriteLine("Usage: PelviTra.Example.exe browse|browseex|options|report");
                break;
        }
    }
}
