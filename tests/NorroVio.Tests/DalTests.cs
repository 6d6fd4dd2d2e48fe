/*
 * Tests the data access layer on throwaway SQLite files. The tests cover creating and growing a
 * schema from XML, dropping fields, TOP/LIMIT rewriting, item save, get and delete, keyed lists
 * bound to a DataTable, copying tables between files, and the settings table. Part maps the parts
 * table onto DataEditableItem. GetFieldValues supplies the non-key columns, Save and Delete pass
 * the table and key names to the base helpers, and the reader constructor maps a row back by
 * column name. Part.DB is static, so a test must set it before any Part save or lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NorroVio;
using Xunit;

public class Part : DataEditableItem
{
    /// <summary>
    /// There are two tables: parts, with an identity key, a nullable price and a name index, and
    /// settings, which the Settings test reads and writes.
    /// </summary>
    public const string Schema = "<db><table name='parts'>" +
        "<field name='iID' type='int identity(1,1)' pk='true'/><field name='cName' type='varchar' length='50'/>" +
        "<field name='nPrice' type='decimal' null='true'/><index name='ix_parts_name' on='cName'/></table>" +
        "<table name='settings'><field name='cName' type='varchar' pk='true'/><field name='cValue' type='text' null='true'/></table></db>";

    public static DAL_SQLite DB;
    public int ID { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }

    public Part() { }
    public Part(DALDataReader rs) { ID = rs.GetInt32("iID"); Name = rs.GetString("cName"); Price = rs.GetDecimal("nPrice"); }

    /// <summary>
    /// An ID of 0 marks an unsaved item. Save stores the key CoreSave returns, so the first save
    /// gives the identity value and a later save updates that row.
    /// </summary>
    public override bool New => ID == 0;
    public override int KeyValue => ID;
    public override DAL GetDB() => DB;
    public override void GetFieldValues(DataFieldList f) { f["cName"] = Name; f["nPrice"] = Price; }
    public override void Save() { ID = CoreSave("parts", "iID", ID); }
    public override void Delete() { CoreDelete("parts", "iID", ID); }
    public static Part GetByID(int id) => GetByIDCore<Part>(DB, "parts", id);
}

public class DalTests
{
    public static DAL_SQLite NewDB(string schema = Part.Schema)
    {
        // A Guid file name gives every call its own empty database.
        DAL_SQLite dal = new DAL_SQLite(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
        // UpdateDatabase returns an empty string on success and a non-empty message on failure, as
        // the Bad schema shows later.
        Assert.Equal("", dal.UpdateDatabase(schema));
        return dal;
    }

    [Fact]
    public void UpdateDatabaseCreatesThenAddsMissingFieldsAndDropField()
    {
        DAL_SQLite dal = NewDB();
        using (DALConnection c = dal.ConnectDB())
        {
            Assert.True(dal.TableExists("parts", c));
            Assert.False(dal.TableExists("nothing", c));
            Assert.True(dal.FieldExists("parts", "nPrice", c));
            Assert.True(dal.IndexExists("parts", "ix_parts_name", c));
            // This row exists before the schema grows, so the new column's default can be checked
            // on an existing row.
            c.QuickExec("INSERT INTO parts (cName) VALUES('bolt')");
        }

        // The grown schema adds iStock with default 7 and its index, placed before the existing
        // index element.
        string grown = Part.Schema.Replace("<index", "<field name='iStock' type='int' default='7'/><index name='ix_parts_stock' on='iStock'/><index");
        Assert.Equal("", dal.UpdateDatabase(grown));
        using (DALConnection c = dal.ConnectDB())
        {
            Assert.True(dal.FieldExists("parts", "iStock", c));
            Assert.True(dal.IndexExists("parts", "ix_parts_stock", c));
            using (DALCommand cmd = c.CreateCommand())
            {
                cmd.CommandText = "SELECT iStock FROM parts WHERE cName='bolt'";
                // The row inserted earlier reads the default 7 in the added column.
                Assert.Equal(7, cmd.ExecuteScalarInt32());
            }

            // Dropping nPrice keeps the existing rows and the other columns: bolt is still found
            // through iStock.
            dal.DropField("parts", "nPrice", c);
            Assert.False(dal.FieldExists("parts", "nPrice", c));
            using (DALCommand cmd = c.CreateCommand())
            {
                cmd.CommandText = "SELECT cName FROM parts WHERE iStock=7";
                Assert.Equal("bolt", cmd.ExecuteScalarString());
            }
        }
        // Bad declares field x twice, and UpdateDatabase reports this as a message rather than
        // throwing.
        Assert.NotEqual("", dal.UpdateDatabase(Bad));

        using (DALConnection c = dal.ConnectDB())
        {
            // This checks a composite key: after c is dropped, (1,2) and (1,3) insert but a second
            // (1,2) is rejected, so the dropped table's key survives.
            c.QuickExec("CREATE TABLE pairs (a INTEGER, b INTEGER, c TEXT, PRIMARY KEY (a, b))");
            dal.DropField("pairs", "c", c);
            Assert.False(dal.FieldExists("pairs", "c", c));
            c.QuickExec("INSERT INTO pairs (a, b) VALUES(1, 2)");
            c.QuickExec("INSERT INTO pairs (a, b) VALUES(1, 3)");
            Assert.ThrowsAny<Exception>(() => c.QuickExec("INSERT INTO pairs (a, b) VALUES(1, 2)"));
        }
    }

    const string Bad = "<db><table name='bad'><field name='x' type='int'/><field name='x' type='int'/></table></db>";

    [Fact]
    public void TopAndLimitAreRewrittenInSubqueriesToo()
    {
        // LimitFormatted turns a leading TOP n into a trailing LIMIT n, and TopFormatted does the
        // reverse.
        Assert.Equal("SELECT a FROM t ORDER BY a LIMIT 5", DALUtil.TopLimitParse("SELECT TOP 5 a FROM t ORDER BY a", DALUtil.TopLimitOutput.LimitFormatted));
        Assert.Equal("SELECT TOP 5 a FROM t", DALUtil.TopLimitParse("SELECT a FROM t LIMIT 5", DALUtil.TopLimitOutput.TopFormatted));
        // Each SELECT level is rewritten on its own, so the subquery's TOP 2 becomes its own LIMIT
        // 2 inside the parentheses.
        Assert.Equal("SELECT COUNT(*) FROM (SELECT a FROM t LIMIT 2) x LIMIT 1",
            DALUtil.TopLimitParse("SELECT TOP 1 COUNT(*) FROM (SELECT TOP 2 a FROM t) x", DALUtil.TopLimitOutput.LimitFormatted));
        // With no TOP or LIMIT present, the text only loses its surrounding spaces.
        Assert.Equal("SELECT a FROM t", DALUtil.TopLimitParse(" SELECT a FROM t ", DALUtil.TopLimitOutput.TopFormatted));

        DAL_SQLite dal = NewDB();
        using (DALConnection c = dal.ConnectDB())
        using (DALCommand cmd = c.CreateCommand())
        {
            c.QuickExec("INSERT INTO parts (cName) VALUES('a')");
            c.QuickExec("INSERT INTO parts (cName) VALUES('b')");
            // SQLite has no TOP, so "b" coming back shows the command rewrites the text before
            // running it.
            cmd.CommandText = "SELECT TOP 1 cName FROM parts ORDER BY cName DESC";
            Assert.Equal("b", cmd.ExecuteScalarString());
        }
    }

    [Fact]
    public void ItemInsertUpdateGetAndDelete()
    {
        Part.DB = NewDB();
        Part p = new Part { Name = "nut", Price = 1.5m };
        p.Save();
        Assert.True(p.ID > 0);
        p.Name = "wing nut";
        p.Save();
        Part back = Part.GetByID(p.ID);
        Assert.Equal("wing nut", back.Name);
        Assert.Equal(1.5m, back.Price);
        back.Delete();
        Assert.Null(Part.GetByID(p.ID));
    }

    class PartList : DataEditableItemList<Part> { }

    [Fact]
    public void ListLookupsAndUpdateTableKeepTheListOrder()
    {
        // The items are never saved; their IDs are set by hand, so KeyValue gives the keys 1, 2
        // and 3.
        PartList list = new PartList { new Part { ID = 1, Name = "a" }, new Part { ID = 2, Name = "b" }, new Part { ID = 3, Name = "c" } };
        Assert.True(list.ContainsKey(2));
        Assert.Equal("b", ((Part)list.GetAtKey(2)).Name);
        // A missing key gives null, not an exception.
        Assert.Null(list.GetAtKey(9));

        DataTable t = new DataTable();
        t.Columns.Add("object", typeof(object));
        t.Columns.Add("Name", typeof(string));
        // UpdateTable writes one row per item in list order, with Name taken from the item.
        list.UpdateTable(t);
        Assert.Equal(new[] { "a", "b", "c" }, RowNames(t));

        // After removing key 2, renaming the first item and inserting at index 1, a second
        // UpdateTable on the same table gives A, d, c. The rows follow the list's current order
        // and values, and the removed item's row is gone.
        list.RemoveAtKey(2);
        list[0].Name = "A";
        list.Insert(1, new Part { ID = 4, Name = "d" });
        list.UpdateTable(t);
        Assert.Equal(new[] { "A", "d", "c" }, RowNames(t));
    }

    static List<string> RowNames(DataTable t)
    {
        List<string> names = new List<string>();
        foreach (DataRow dr in t.Rows) names.Add((string)dr["Name"]);
        return names;
    }

    [Fact]
    public void ImportExportCopiesTablesBetweenFiles()
    {
        DAL_SQLite from = NewDB();
        DAL_SQLite to = new DAL_SQLite(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
        using (DALConnection c = from.ConnectDB())
        {
            c.QuickExec("INSERT INTO parts (cName, nPrice) VALUES('a', 2)");
            c.QuickExec("INSERT INTO parts (cName) VALUES('b')");
        }
        // UpdateToWithSchema builds the schema in the empty target file. The Bad schema makes it
        // return a message instead.
        DALImportExport ie = new DALImportExport(from, to, Part.Schema);
        Assert.Equal("", ie.UpdateToWithSchema());
        Assert.NotEqual("", new DALImportExport(from, to, Bad).UpdateToWithSchema());
        List<string> progress = new List<string>();
        ie.OnTableCopyProgress += (s, e) => progress.Add(e.strTableName);
        // The two parts rows are the whole count, because settings is empty.
        Assert.Equal(2, ie.CountRowsForAllTables());
        ie.CopyAllTables();

        Assert.Contains("parts", progress);
        using (DALConnection c = to.ConnectDB())
        using (DALCommand cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT nPrice FROM parts WHERE cName='a'";
            // The decimal price 2 reads back as the string "2", and the row without a price keeps
            // NULL.
            Assert.Equal("2", cmd.ExecuteScalarString());
            cmd.CommandText = "SELECT COUNT(*) FROM parts WHERE nPrice IS NULL";
            Assert.Equal(1, cmd.ExecuteScalarInt32());
        }
        // An unknown table name throws Exception itself, not a subtype.
        Assert.Throws<Exception>(() => ie.CopyOneTable("nothing"));

        // In this target nPrice is NOT NULL and already holds the row 'kept', so copying the
        // source row with a NULL price must fail.
        DAL_SQLite strict = NewDB(Part.Schema.Replace("type='decimal' null='true'", "type='decimal'"));
        using (DALConnection c = strict.ConnectDB()) c.QuickExec("INSERT INTO parts (cName, nPrice) VALUES('kept', 1)");
        int ended = 0;
        strict.AfterExclusiveDataOperation += (s, e) => ended++;
        Assert.ThrowsAny<Exception>(() => new DALImportExport(from, strict, Part.Schema).CopyOneTable("parts"));
        // AfterExclusiveDataOperation is raised once even though the copy throws.
        Assert.Equal(1, ended);
        using (DALConnection c = strict.ConnectDB())
        using (DALCommand cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT cName FROM parts";
            // After the failed copy, the first row read from the target is still 'kept'.
            Assert.Equal("kept", cmd.ExecuteScalarString());
        }
    }

    [Fact]
    public void SettingsAreRowsOfTheSettingsTableWithDefaults()
    {
        // Settings reads and writes rows of the settings table in db.
        BRASATECApp app = new BRASATECApp { db = NewDB() };
        // Defaults supplies a value when no row exists, and a name with neither a row nor a
        // default reads as an empty string.
        app.Settings.Defaults["POOL"] = "4";
        Assert.Equal(4, app.Settings.GetSettingInt("POOL"));
        Assert.Equal("", app.Settings.GetSetting("UNKNOWN"));

        // Each typed SetSetting overload (int, string, bool, double) reads back through the
        // matching getter, and a bool can be set back to false.
        app.Settings.SetSetting("POOL", 9);
        app.Settings.SetSetting("NAME", "x");
        app.Settings.SetSetting("ON", true);
        app.Settings.SetSetting("RATE", 2.25);
        Assert.Equal(9, app.Settings.GetSettingInt("POOL"));
        Assert.Equal("x", app.Settings.GetSetting("NAME"));
        Assert.True(app.Settings.GetSettingBool("ON"));
        Assert.Equal(2.25, app.Settings.GetSettingDouble("RATE"));
        app.Settings.SetSetting("ON", false);
        Assert.False(app.Settings.GetSettingBool("ON"));
    }
}
