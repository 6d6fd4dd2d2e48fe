/*
 * Opens the registry key for a company and product under SOFTWARE in HKEY_LOCAL_MACHINE, or in
 * HKEY_CURRENT_USER when asked, and passes it to the base class through SetKey. Write access is
 * tried first, and read-only access is used when that is refused. Keys are created only when write
 * access allows it.
 */
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Permissions;

namespace NorroVio
{
    public class RAL : RALNode
    {
        protected string _CompanyName;
        protected string _ProductName;
        protected RegistryKey _CompanyKey;
        protected RegistryKey _ProductKey;

        public RAL(string pCompanyName, string pProductName, bool bHKCU=false)
        {
            _CompanyName = pCompanyName;
            _ProductName = pProductName;

            RegistryKey rh = (bHKCU ? Registry.CurrentUser : Registry.LocalMachine);
            bool bAdmin = false;
            bool bCreateKey = false;

            RegistryKey rhSoftware;
            try
            {
                // A SecurityException here means no write rights to SOFTWARE, so the key is
                // reopened read-only.
                rhSoftware = rh.OpenSubKey("SOFTWARE", true);
                bAdmin = true;
            }
            catch (System.Security.SecurityException)
            {
                rhSoftware = rh.OpenSubKey("SOFTWARE", false);
                bAdmin = false;
            }

            if (bAdmin)
            {
                // CreateSubKey opens the company key if it exists and creates it otherwise.
                _CompanyKey = rhSoftware.CreateSubKey(_CompanyName);
                bCreateKey = true;
            }
            else
            {
                try
                {
                    // Without write rights to SOFTWARE, the company key is only opened, never
                    // created, so it may come back null.
                    _CompanyKey = rhSoftware.OpenSubKey(_CompanyName, true);
                    bCreateKey = true;
                }
                catch (System.Security.SecurityException)
                {
                    _CompanyKey = rhSoftware.OpenSubKey(_CompanyName, false);
                    bCreateKey = false;
                }
            }

            rhSoftware.Close();

            // With no company key (no rights to create it) there is no product key either, and
            // values read give their defaults.
            if (_CompanyKey == null)
                _ProductKey = null;
            else if (bCreateKey)
                _ProductKey = _CompanyKey.CreateSubKey(_ProductName);
            else
                _ProductKey = _CompanyKey.OpenSubKey(_ProductName, true);

            SetKey(_ProductKey);
        }
    }
}
