// Example: NorroVio as a caller uses it. A SQLite database made from a schema, an item saved and
// read back, a setting kept, and a file compressed and restored.
using System;
using System.IO;
using NorroVio;

/// <summary>
/// ID 0 marks a contact not yet saved, which is what New reports.
/// </summary>
class Contact : DataEditableItem
{
    public static DAL Database;
    public int ID;
    public string Name = "";

    public Contact() { }
    public Contact(DALDataReader rs) { ID = rs.GetInt32("iID"); Name = rs.GetString("cName"); }

    public override bool New { get { return ID == 0; } }
    public override int KeyValue { get { return ID; } }
    public override DAL GetDB() { return Database; }
    public override void GetFieldValues(DataFieldList pFieldValues) { pFieldValues["cName"] = Name; }
    /// <summary>
    /// The key returned by CoreSave is stored back, so a new contact gets its identity value and
    /// New turns false.
    /// </summary>
    public override void Save() { ID = CoreSave("contacts", "iID", ID); }
    public static Contact GetByID(int pID) { return GetByIDCore<Contact>(Database, "contacts", pID); }
}

class Program
{
    /// <summary>
    /// iID is an identity primary key; settings rows are keyed by name.
    /// </summary>
    const string Schema = "<db>" +
        "<table name='contacts'><field name='iID' type='int identity(1,1)' pk='true'/><field name='cName' type='varchar' length='100'/></table>" +
        "<table name='settings'><field name='cName' type='varchar' length='50' pk='true'/><field name='cValue' type='text' null='true'/></table>" +
        "</db>";

    static void Main(string[] args)
    {
        // The first argument picks the folder; otherwise a fixed subfolder of the temp path is
        // used.
        string dir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "norrovio-example");
        Directory.CreateDirectory(dir);
        Log.Init(Log.LogLevel.Default, 1, dir);

        BRASATECApp app = new BRASATECApp();
        app.db = Contact.Database = new DAL_SQLite(Path.Combine(dir, "example.db"));
        string error = app.db.UpdateDatabase(Schema);
        // An empty string from UpdateDatabase is treated as success; any other text is printed as
        // the error.
        Console.WriteLine("Database {0} brought up to date{1}", ((DAL_SQLite)app.db).strDatabase, error == "" ? "" : ": " + error);

        Contact contact = new Contact { Name = "Ada Lovelace" };
        contact.Save();
        Console.WriteLine("Saved contact {0}; read back: {1}", contact.ID, Contact.GetByID(contact.ID).Name);

        // Each run adds one to the stored count, so it grows across runs on the same database
        // file.
        app.Settings.SetSetting("RUNS", app.Settings.GetSettingInt("RUNS") + 1);
        Console.WriteLine("This example has run {0} time(s) on this database", app.Settings.GetSettingInt("RUNS"));

        string original = Path.Combine(dir, "original.txt");
        File.WriteAllText(original, "Lorem ipsum dolor sit amet. " + new string('=', 4000));
        using (FileStream input = File.OpenRead(original))
        using (FileStream packed = File.Create(original + ".lzma"))
        {
            Compress.CompressStream(input, packed, null);
        }
        using (FileStream packed = File.OpenRead(original + ".lzma"))
        using (FileStream restored = File.Create(original + ".restored"))
        {
            Console.WriteLine("Compressed {0} bytes to {1}; restoring {2} bytes", new FileInfo(original).Length, packed.Length, Compress.GetDecompressedSize(packed));
            Compress.DeCompressStream(packed, restored, null);
        }
        Console.WriteLine("Restored file is identical: {0}", File.ReadAllText(original) == File.ReadAllText(original + ".restored"));
        Console.WriteLine("Log written to {0}", Log.LogFileName);
    }
}
