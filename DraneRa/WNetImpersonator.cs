using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using NorroVio;

namespace DraneRa
{
    /// <summary>
    /// Logs on to another machine with a stored credential while it is locked: a network
    /// connection to its IPC$ share (WNetAddConnection2), and impersonation of the user
    /// (LogonUser), each when asked for. On this machine, or without a credential, it logs nothing
    /// on. The logons are Windows calls.
    /// </summary>
    public class WNetImpersonator : IDisposable
    {
        public string MachineName = "";
        public string UserName = "";
        public string Password = "";
        public bool DoLogonUser = false;
        public bool DoWnet2Login = true;

        private IntPtr _Token = IntPtr.Zero;
        private WindowsImpersonationContext _Context = null;
        private bool _bConnected = false;

        public bool IsLocal
        {
            get
            {
                string strMachine = (MachineName ?? "").Trim();
                // An empty name, ".", "localhost" or this machine's own name (case-insensitive)
                // all count as local.
                return strMachine.Length == 0 || "." == strMachine || "localhost" == strMachine.ToLower()
                    || string.Equals(strMachine, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The domain of UserName ("DOMAIN\user"), else the machine's own name.
        /// </summary>
        public string DomainName
        {
            // "CORP\bob" gives "CORP". Without a backslash it gives the local machine name when
            // local, else MachineName as given.
            get { return UserName.Contains("\\") ? UserName.Substring(0, UserName.IndexOf('\\')) : (IsLocal ? Environment.MachineName : MachineName); }
        }

        public string UserWithoutDomain
        {
            // IndexOf returns -1 when there is no backslash, so the whole name is returned;
            // "CORP\bob" gives "bob".
            get { return UserName.Substring(UserName.IndexOf('\\') + 1); }
        }

        public SecureString SecurePassword
        {
            get
            {
                // Each call builds a new read-only copy, which the caller owns.
                SecureString theSecure = new SecureString();
                foreach (char c in Password)
                {
                    theSecure.AppendChar(c);
                }
                theSecure.MakeReadOnly();
                return theSecure;
            }
        }

        /// <summary>
        /// The remote machine's Windows version as major.minor, read from its registry.
        /// </summary>
        public double RemoteMachineWindowsVersion
        {
            get
            {
                if (IsLocal)
                {
                    return LorsarixApp.GetInstance().LocalWindowsVersion;
                }
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, MachineName.Trim()))
                {
                    using (Microsoft.Win32.RegistryKey version = key.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                    {
                        // Parsed with the invariant culture, so "6.1" reads as 6.1 on any locale;
                        // a missing value reads as 0.
                        return double.Parse(Convert.ToString(version.GetValue("CurrentVersion", "0")), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        /// <summary>
        /// Takes user and password from the stored credential of that ID.
        /// </summary>
        public void SetCredential(int pPasswordID)
        {
            using (DALConnection conn = LorsarixApp.GetInstance().db.ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT cUser, cPassword FROM Passwords WHERE iID=@iID";
                    cmd.AddParamWithValue("@iID", pPasswordID);
                    using (DALDataReader rs = cmd.ExecuteReader())
                    {
                        // With no matching row, UserName and Password keep their previous values.
                        if (rs.Read())
                        {
                            UserName = rs.GetString("cUser");
                            Password = Crypto.Decrypt(rs.GetString("cPassword"));
                        }
                    }
                }
            }
        }

        public void Lock()
        {
            // Without a user name there is nothing to log on with, so both steps are skipped.
            if (IsLocal || UserName.Length == 0)
            {
                return;
            }
            if (DoWnet2Login)
            {
                NETRESOURCE theResource = new NETRESOURCE { dwType = 0, lpRemoteName = @"\\" + MachineName.Trim() + @"\IPC$" };
                int iError = WNetAddConnection2(ref theResource, Password, UserName, 0);
                LorsarixLog.Write("WNetImpersonator - connecting to {0} as {1}: {2}", theResource.lpRemoteName, UserName, iError);
                // Only a successful connection is cancelled in UnLock; the error code is logged
                // either way.
                _bConnected = (0 == iError);
            }
            if (DoLogonUser)
            {
                // LOGON32_LOGON_NEW_CREDENTIALS (9) with the WINNT50 provider (3): the credential
                // is used for remote access only.
                if (LogonUser(UserWithoutDomain, DomainName, Password, 9, 3, out _Token))
                {
                    // From here the thread runs as the new credentials until UnLock undoes it.
                    _Context = WindowsIdentity.Impersonate(_Token);
                }
                else
                {
                    LorsarixLog.Write("WNetImpersonator - LogonUser {0} failed: {1}", UserName, Marshal.GetLastWin32Error());
                }
            }
        }

        public void UnLock()
        {
            // Steps run in reverse order of Lock: impersonation, then token, then connection. Each
            // field is reset, so a second UnLock or Dispose does nothing.
            if (_Context != null)
            {
                _Context.Undo();
                _Context = null;
            }
            if (_Token != IntPtr.Zero)
            {
                CloseHandle(_Token);
                _Token = IntPtr.Zero;
            }
            if (_bConnected)
            {
                // The name must match the one built in Lock; changing MachineName in between
                // targets a different connection.
                WNetCancelConnection2(@"\\" + MachineName.Trim() + @"\IPC$", 0, true);
                _bConnected = false;
            }
        }

        public void Dispose()
        {
            // A using block therefore reverts whatever Lock set up.
            UnLock();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(ref NETRESOURCE pResource, string pPassword, string pUserName, int pFlags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string pName, int pFlags, bool pForce);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(string pUser, string pDomain, string pPassword, int pLogonType, int pLogonProvider, out IntPtr pToken);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr pHandle);
    }
}
