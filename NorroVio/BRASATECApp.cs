using System.Collections.Generic;
using System.Globalization;

namespace NorroVio
{
    /// <summary>
    /// The application base: the application's database and the settings kept in it.
    /// </summary>
    public class BRASATECApp
    {
        public DAL db = null;
        public AppSettings Settings { get; private set; }

        public BRASATECApp()
        {
            // AppSettings reads db only on each call, so db may be assigned after construction.
            Settings = new AppSettings(this);
        }
    }

    /// <summary>
    /// Settings are rows (cName, cValue) of the settings table in the application's database; a
    /// name with no row reads as its default from Defaults, else as "".
    /// </summary>
    public class AppSettings
    {
        private BRASATECApp _App;
        public Dictionary<string, string> Defaults = new Dictionary<string, string>();

        public AppSettings(BRASATECApp pApp)
        {
            _App = pApp;
        }

        public string GetSetting(string pName)
        {
            using (DALConnection conn = _App.db.ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT cValue FROM settings WHERE cName=@cName";
                    cmd.AddParamWithValue("@cName", pName);
                    DALScalar theValue = cmd.ExecuteScalar();
                    // An existing row wins even when its value is empty; only a missing row falls
                    // back to Defaults.
                    return theValue.Exists ? theValue.ValueString : Defaults.GetValueOrDefault(pName, "");
                }
            }
        }

        public int GetSettingInt(string pName)
        {
            int iValue;
            // A failed parse leaves 0, so a missing or non-numeric setting reads as 0, and as
            // false through GetSettingBool.
            int.TryParse(GetSetting(pName), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue);
            return iValue;
        }

        public bool GetSettingBool(string pName)
        {
            return 0 != GetSettingInt(pName);
        }

        public double GetSettingDouble(string pName)
        {
            double dValue;
            double.TryParse(GetSetting(pName), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
            return dValue;
        }

        public void SetSetting(string pName, string pValue)
        {
            using (DALConnection conn = _App.db.ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.AddParamWithValue("@cName", pName);
                    // Deleting and then inserting keeps at most one row per name. The two
                    // statements run without a transaction.
                    cmd.CommandText = "DELETE FROM settings WHERE cName=@cName";
                    cmd.ExecuteNonQuery();
                    cmd.AddParamWithValue("@cValue", pValue);
                    cmd.CommandText = "INSERT INTO settings (cName, cValue) VALUES(@cName, @cValue)";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public void SetSetting(string pName, bool pValue)
        {
            // Stored as "1" or "0" so that GetSettingBool reads it back.
            SetSetting(pName, pValue ? 1 : 0);
        }

        public void SetSetting(string pName, int pValue)
        {
            SetSetting(pName, pValue.ToString(CultureInfo.InvariantCulture));
        }

        public void SetSetting(string pName, double pValue)
        {
            // The "R" format round-trips, so GetSettingDouble reads back the same value.
            SetSetting(pName, pValue.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
