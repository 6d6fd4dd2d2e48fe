using System;
using System.IO;
using NorroVio;

namespace DraneRa
{
    /// <summary>
    /// The application: made once, at which it starts the log, opens its SQLite database and
    /// brings it up to date from the schema that ships in DraneRa. Paths and log level come from
    /// the registry, with defaults under the common application data folder.
    /// </summary>
    public class LorsarixApp : BRASATECApp
    {
        private static LorsarixApp _Instance = null;
        private static object _InstanceLock = new object();

        public LorsarixRAL ral;
        public LorsarixLicense License;

        public static LorsarixApp GetInstance(AppStartupCallback pCallback = null)
        {
            lock (_InstanceLock)
            {
                if (_Instance == null)
                {
                    _Instance = new LorsarixApp(pCallback);
                }
                return _Instance;
            }
        }

        protected LorsarixApp(AppStartupCallback pCallback)
        {
            ral = new LorsarixRAL();
            string strDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorsarix");

            string strLogDirectory = ral.GetStringValue("Log Directory", strDataDirectory);
            Directory.CreateDirectory(strLogDirectory);
            Log.Init((Log.LogLevel)ral.GetIntValue("Log Level", (int)Log.LogLevel.Default), 10, strLogDirectory);

            string strDatabase = ral.GetStringValue("Database", Path.Combine(strDataDirectory, "Lorsarix.db"));
            pCallback?.TriggerCallback("Opening database " + strDatabase);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strDatabase)));
            db = new DAL_SQLite(strDatabase);

            pCallback?.TriggerCallback("Updating database");
            string strError = db.UpdateDatabase(GetSchema());
            if (strError.Length > 0)
            {
                LorsarixLog.Write("LorsarixApp - database update failed: {0}", strError);
            }

            Settings.Defaults["THREAD_POOL_SIZE"] = "10";
            Settings.Defaults["HISTORY_RETENTION_DAYS"] = "30";
            Settings.Defaults["SKIN"] = "Flat";
            License = new LorsarixLicense(ral);
            pCallback?.TriggerCallback("Ready");
        }

        private static string GetSchema()
        {
            using (StreamReader sr = new StreamReader(typeof(LorsarixApp).Assembly.GetManifestResourceStream("DraneRa.LorsarixSchema.xml")))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// This machine's Windows version as major.minor (6.0 is Vista).
        /// </summary>
        public double LocalWindowsVersion
        {
            get { return Environment.OSVersion.Version.Major + Environment.OSVersion.Version.Minor / 10.0; }
        }

        /// <summary>
        /// Deletes the check history older than HISTORY_RETENTION_DAYS.
        /// </summary>
        public void Cleanup()
        {
            using (DALConnection conn = db.ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM ResourceHistory WHERE dCheck < @dBefore";
                    cmd.AddParamWithValue("@dBefore", DateTime.Now.AddDays(-Settings.GetSettingInt("HISTORY_RETENTION_DAYS")));
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }

    public class LorsarixRAL : RAL
    {
        public LorsarixRAL() : base("Dorlania Software", "Lorsarix")
        {
        }
    }

    public class LorsarixLog
    {
        public static void Write(string strData, params object[] args)
        {
            Log.Write(strData, args);
        }

        /// <summary>
        /// An entry in the system's Application event log under the "Lorsarix" source.
        /// </summary>
        public static void WriteToEventLog(string pMessage)
        {
            try
            {
                if (!System.Diagnostics.EventLog.SourceExists("Lorsarix"))
                {
                    System.Diagnostics.EventLog.CreateEventSource("Lorsarix", "Application");
                }
                System.Diagnostics.EventLog.WriteEntry("Lorsarix", pMessage, System.Diagnostics.EventLogEntryType.Warning);
            }
            catch (Exception ex)
            {
                Log.Write("Unable to write to the event log: {0}", ex.Message);
            }
        }
    }

    [Serializable]
    public class LorsarixDataEditableItem : DataEditableItem
    {
        public override DAL GetDB()
        {
            return LorsarixApp.GetInstance().db;
        }
    }
}
