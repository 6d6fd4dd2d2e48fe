/*
 * Starts application instances whose database file and log directory lie in one per-run temp
 * directory. The registry values that tell startup where to find them exist only while Start runs.
 * Shared is started once, on first use of the class, and backs Scalar; New gives a separate
 * instance on any file name.
 */
using System;
using System.IO;
using DraneRa;
using Microsoft.Win32;
using NorroVio;

/// <summary>
/// LorsarixApp on files of the test's own: the registry values that point it at them stand only
/// while it starts.
/// </summary>
public class TestApp : LorsarixApp
{
    /// <summary>
    /// The Guid keeps the files of each test run apart from earlier runs.
    /// </summary>
    public static readonly string Directory = Path.Combine(Path.GetTempPath(), "lorsarix-tests-" + Guid.NewGuid());
    /// <summary>
    /// GetInstance is used here, and New builds a fresh TestApp instead.
    /// </summary>
    public static readonly LorsarixApp Shared = Start(() => GetInstance(), "shared.db");

    TestApp(AppStartupCallback pCallback) : base(pCallback) { }

    public static LorsarixApp New(string pDatabase, AppStartupCallback pCallback = null) => Start(() => new TestApp(pCallback), pDatabase);

    /// <summary>
    /// The values must be written before pStart, because startup reads them. finally removes them
    /// even when startup throws, so no later start picks them up.
    /// </summary>
    static LorsarixApp Start(Func<LorsarixApp> pStart, string pDatabase)
    {
        RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Dorlania Software\Lorsarix");
        key.SetValue("Database", Path.Combine(Directory, pDatabase));
        key.SetValue("Log Directory", Directory);
        try
        {
            return pStart();
        }
        finally
        {
            key.DeleteValue("Database", false);
            key.DeleteValue("Log Directory", false);
        }
    }

    public static object Scalar(string pSQL, params object[] pArgs)
    {
        using (DALConnection c = Shared.db.ConnectDB())
        using (DALCommand cmd = c.CreateCommand())
        {
            cmd.CommandText = pSQL;
            for (int i = 0; i < pArgs.Length; i++) cmd.AddParamWithValue("@p" + i, pArgs[i]);
            return cmd.ExecuteScalar().ScalarReturn;
        }
    }
}
