/*
 * Runs as a singleton object reached over a local TCP channel. Through it a client can query,
 * start and stop watched services, and run resource checks and actions. It can also discover hosts
 * and their resources, and list services, processes, event logs and event log sources on the local
 * or a remote machine. It can also test a SQL Server connection. Register must run before any
 * client call can arrive. The listing methods follow one pattern: set the machine name on a
 * WNetImpersonator, optionally set a stored credential, call Lock, query, then call UnLock before
 * the using block disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;

using System.ServiceProcess;
using System.Management;
using DraneRa;

using System.Diagnostics.Eventing.Reader;
using NorroVio;

namespace QuaveVik
{
  // This class is used by the main Lorsarix.exe to communicate with the service via .NET Remoting
  public class ServiceCommunicator : MarshalByRefObject, DraneRa.ICommunicatorInterface
  {
    /// <summary>
    /// Singleton mode hands every client the same instance; the class has no instance fields, so
    /// calls share no state through it.
    /// </summary>
    public static void Register()
    {
      // Get the .NET Remoting mechanism to expose the ServiceCommunicator class
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServiceCommunicator), "ServiceCommunicator", WellKnownObjectMode.Singleton);

      // Get .NET Remoting to set a port for our use; the GUI runs on this machine, so remote requests are refused
      System.Collections.IDictionary properties = new System.Collections.Hashtable();
      // The port comes from the "Service TCP Port" setting via ral, with 12344 passed as the
      // default value.
      properties["port"] = LorsarixApp.GetInstance().ral.GetIntValue("Service TCP Port", 12344);
      // With rejectRemoteRequests set, the channel accepts only connections from this machine, and
      // the null sink providers leave the default formatters in place.
      properties["rejectRemoteRequests"] = true;
      TcpChannel channel = new TcpChannel(properties, null, null);
      ChannelServices.RegisterChannel(channel, false);
    }

    #region ICommunicatorInterface Members

    /// <summary>
    /// If the resource's tester is not a ServiceTester, the cast throws, the general catch logs it,
    /// and the caller gets an empty string instead of a status.
    /// </summary>
    public string GetServiceStatus(ref ResourceService pServiceResource)
    {
      try
      {
        ServiceTester tester = (ServiceTester)pServiceResource.GetTester();
        return tester.GetServiceStatus();
      }
      catch (ThreadAbortException ex)
      {
        // A thread abort is caught apart from other exceptions so it skips the logging and failure
        // result and propagates to the caller.
        throw ex;
      }
      catch (Exception ex)
      {
        LorsarixLog.Write("GetServiceStatus() - EXCEPTION:{0}", ex.ToString());
        return "";
      }
    }

    /// <summary>
    /// Any exception is logged and reported as false, so a false result alone does not tell a
    /// refused start from an error; the log does.
    /// </summary>
    public bool StartService(ref ResourceService pServiceResource)
    {
      try
      {
        ServiceTester tester = (ServiceTester)pServiceResource.GetTester();
        return tester.StartService();
      }
      catch (ThreadAbortException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        LorsarixLog.Write("StartService() - EXCEPTION:{0}", ex.ToString());
        return false;
      }
    }

    public bool StopService(ref ResourceService pServiceResource)
    {
      try
      {
        ServiceTester tester = (ServiceTester)pServiceResource.GetTester();
        return tester.StopService();
      }
      catch (ThreadAbortException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        LorsarixLog.Write("StopService() - EXCEPTION:{0}", ex.ToString());
        return false;
      }
    }

    /// <summary>
    /// Exceptions become a ResourceCheckResult in state lorsarixFailure with strError "Exception:"
    /// plus the message, so callers get a result object rather than a remote exception.
    /// </summary>
    public ResourceCheckResult TestResource(ref Resource pResource)
    {
      try
      {
        ResourceTester tester = pResource.GetTester();
        return tester.Test(true);
      }
      catch (ThreadAbortException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        LorsarixLog.Write("TestResource() - EXCEPTION:{0}", ex.ToString());
        ResourceCheckResult result = new ResourceCheckResult();
        result.State = ResourceState.lorsarixFailure;
        result.strError = "Exception:" + ex.Message;
        return result;
      }
    }

    public ActionResult TestAction(ref LorsarixAction pAction)
    {
      try
      {
        // Only the check result argument is supplied; its error text marks the run as a test, and
        // the four other arguments are passed as null.
        return pAction.ExecuteAction(null, null, null, new ResourceCheckResult { strError = "Lorsarix test resource Action" }, null);
      }
      catch (ThreadAbortException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        LorsarixLog.Write("TestAction() - EXCEPTION:{0}", ex.ToString());
        // Unlike TestResource, the failure text here carries the full ex.ToString(), stack trace
        // included.
        return new ActionResult(false, "", "Exception:" + ex.ToString(), DateTime.Now);
      }
    }

    /// <summary>
    /// Plain pass-through with no catch, so discovery exceptions reach the remote caller.
    /// </summary>
    public DiscoveryHostList DiscoverHostsFromActiveDirectory()
    {
      return DiscoveryTools.DiscoverHostsFromActiveDirectory();
    }

    public DiscoveredResourceList DiscoverHostResources(string pMachineName, List<ResourceType> pResourceTypes, int pPasswordID)
    {
      return DiscoveryTools.DiscoverHostResources(pMachineName, pResourceTypes, pPasswordID);
    }

    /// <summary>
    /// A pPasswordID above zero selects a stored credential; zero or less leaves the impersonator
    /// without one.
    /// </summary>
    public List<ServiceEntry> GetServiceList(string pMachineName, int pPasswordID)
    {
      List<ServiceEntry> listServices = new List<ServiceEntry>();

      using (WNetImpersonator impersonate = new WNetImpersonator())
      {
        impersonate.MachineName = pMachineName;
        if (pPasswordID > 0)
        {
          impersonate.SetCredential(pPasswordID);
        }
        impersonate.Lock();

        // An empty or all-whitespace machine name is replaced by ".", the local machine.
        ServiceController[] services = ServiceController.GetServices(pMachineName.Trim().Length > 0 ? pMachineName : ".");
        foreach (ServiceController service in services)
        {
          listServices.Add(new ServiceEntry(service.ServiceName, service.DisplayName, service.Status));
        }

        impersonate.UnLock();
      }
      return listServices;
    }

    /// <summary>
    /// Joins Win32_Process rows with Win32_PerfRawData_PerfProc_Process rows by process id to
    /// attach each process's PrivateBytes value.
    /// </summary>
    public List<ProcessInfo> GetProcessList(string pMachineName, int pPasswordID)
    {
      List<ProcessInfo> listProcesses = new List<ProcessInfo>();

      using (WNetImpersonator impersonate = new WNetImpersonator())
      {
        impersonate.MachineName = pMachineName;
        if (pPasswordID > 0)
        {
          impersonate.SetCredential(pPasswordID);
        }
        impersonate.Lock();

        ConnectionOptions connection = new ConnectionOptions();
        // Explicit credentials are set only for a remote name, because WMI refuses user
        // credentials on local connections.
        if (string.IsNullOrEmpty(pMachineName) == false && pMachineName.ToUpper() != Environment.MachineName)
        {
          connection.Username = impersonate.UserName;
          connection.Password = impersonate.Password;
        }
        // An empty name uses the default scope, which is the local root\cimv2 namespace.
        ManagementScope scope = string.IsNullOrEmpty(pMachineName) ? new ManagementScope() : new ManagementScope(@"\\" + pMachineName + @"\root\cimv2", connection);
        scope.Connect();

        const string queryProcess = @"select ProcessId,Name,CommandLine from Win32_Process";
        using (ManagementObjectSearcher searcherProcess = new ManagementObjectSearcher(scope, new ObjectQuery(queryProcess)))
        {
          const string queryPrivateBytes = @"select IDProcess,PrivateBytes from Win32_PerfRawData_PerfProc_Process";
          using (ManagementObjectSearcher searcherPrivateBytes = new ManagementObjectSearcher(scope, new ObjectQuery(queryPrivateBytes)))
          {
            // The perf data collection is fetched once and rescanned for every process until the
            // first row whose IDProcess matches.
            using (ManagementObjectCollection processes = searcherPrivateBytes.Get())
            {
              foreach (ManagementObject proc in searcherProcess.Get())
              {
                foreach (ManagementObject privateBytes in processes)
                {
                  // Both ids are converted before comparing, because the WMI values arrive boxed
                  // and == on the objects would compare references.
                  if (Convert.ToInt32(privateBytes["IDProcess"]) == Convert.ToInt32(proc["ProcessId"]))
                  {
                    // A process with no matching perf row, for example one that exited between the
                    // two queries, is left out of the list.
                    listProcesses.Add(new ProcessInfo((string)proc["Name"], (string)proc["CommandLine"], Convert.ToInt64(privateBytes["PrivateBytes"]), 0));
                    break;
                  }
                } //for each PrivateBytes returned
              } //for each process returned
            } //using searcher get
          } //using searcher
        }//using searcher

        impersonate.UnLock();
      }

      return listProcesses;
    }

    /// <summary>
    /// Returns log names through one of two APIs. The newer EventLogSession path is used only when
    /// both the local and the remote Windows version are 6.0 or later; otherwise the classic
    /// EventLog API is used. For example, local 6.1 with remote 5.2 takes the classic path.
    /// </summary>
    public List<string> GetEventLogs(string pMachineName, int pPasswordID)
    {
      LorsarixLog.Write("ServiceCommunicator.GetEventLogs() - start");

      List<string> listStrings = new List<string>();

      try
      {
        using (WNetImpersonator impersonate = new WNetImpersonator())
        {
          impersonate.MachineName = pMachineName;
          if (pPasswordID > 0)
          {
            impersonate.SetCredential(pPasswordID);
          }

          // Vista/W2K8 workaround
          impersonate.DoLogonUser = !impersonate.IsLocal;
          // Both flags are set only when the target is not local.
          impersonate.DoWnet2Login = !impersonate.IsLocal;

          impersonate.Lock();

          // the way to interact with event logs changed in Vista/W2K8+
          EventLogTester.EventLogMethod eventLogCodePath = EventLogTester.EventLogMethod.Vista;
          // When the local version is below 6.0, the remote version is not consulted at all.
          if (LorsarixApp.GetInstance().LocalWindowsVersion < 6.0)
          {
            LorsarixLog.Write("ServiceCommunicatory.GetEventLogs() - local machine is pre-Vista/W2K8+({0}); using old event log code", LorsarixApp.GetInstance().LocalWindowsVersion);
            eventLogCodePath = EventLogTester.EventLogMethod.Pre_Vista;
          }
          else
          {
            if (impersonate.RemoteMachineWindowsVersion < 6.0)
            {
              LorsarixLog.Write("ServiceCommunicatory.GetEventLogs() - remote machine is pre-Vista/W2K8+({0}); using old event log code", impersonate.RemoteMachineWindowsVersion);
              eventLogCodePath = EventLogTester.EventLogMethod.Pre_Vista;
            }
            else
            {
              LorsarixLog.Write("ServiceCommunicatory.GetEventLogs() - remote machine is Vista/W2K8+({0}); using new event log code", impersonate.RemoteMachineWindowsVersion);
              eventLogCodePath = EventLogTester.EventLogMethod.Vista;
            }
          }

          switch (eventLogCodePath)
          {
            case EventLogTester.EventLogMethod.Vista:

              // The session reuses the impersonator's domain, user and secure password, and
              // GetLogNames lists every channel, not only the classic logs.
              using (EventLogSession session = new EventLogSession(pMachineName.Trim().Length > 0 ? pMachineName : ".", impersonate.DomainName, impersonate.UserWithoutDomain, impersonate.SecurePassword, SessionAuthentication.Default))
              {
                foreach (string logName in session.GetLogNames())
                {
                  listStrings.Add(logName);
                } //for each log name
              } //using session

              break;
            case EventLogTester.EventLogMethod.Pre_Vista:

              // The classic API lists only the classic logs, so the two paths can return different
              // sets for the same machine.
              EventLog[] logs = EventLog.GetEventLogs(pMachineName.Trim().Length > 0 ? pMachineName : ".");
              foreach (EventLog log in logs)
              {
                listStrings.Add(log.Log);
              }

              break;
          }

          impersonate.UnLock();          
        } //using impersonate
      }
      catch (ThreadAbortException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        LorsarixLog.Write("ServiceCommunicator.GetEventLogs() ERROR - {0}", ex.ToString());
        // After logging, the exception is rethrown so the caller sees it, unlike the resource
        // methods, which convert errors to results.
        throw ex;
      }

      LorsarixLog.Write("ServiceCommunicator.GetEventLogs() - end");
      return listStrings;
    }

    /// <summary>
    /// Sources come first from the subkey names under the log's registry key. When the
    /// AggressiveEventLogSourceDetection setting is on, providers found in entries newer than a
    /// cutoff are added as well.
    /// </summary>
    public List<string> GetEventLogSources(string pMachineName, int pPasswordID, string pEventLog)
    {
      LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - start");

      List<string> listStrings = new List<string>();

      using (WNetImpersonator impersonate = new WNetImpersonator())
      {
        impersonate.MachineName = pMachineName;
        if (pPasswordID > 0)
        {
          impersonate.SetCredential(pPasswordID);
        }

        impersonate.DoLogonUser = !impersonate.IsLocal;
        impersonate.DoWnet2Login = !impersonate.IsLocal;

        impersonate.Lock();

        LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - opening registry");
        // A non-empty name opens the remote hive; otherwise the static local key is used, which is
        // why the key is closed later only in the remote case.
        Microsoft.Win32.RegistryKey key = pMachineName.Trim().Length > 0 ? Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, pMachineName.Trim()) : Microsoft.Win32.Registry.LocalMachine;
        LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - opening subkey");
        // A null subKey means the log has no registry entry; the result is then empty and the
        // aggressive scan is skipped.
        using (Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\EventLog\" + pEventLog, false))
        {
          if (subKey != null)
          {
            LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - getting sub key names");
            listStrings.AddRange(subKey.GetSubKeyNames());

            LorsarixRAL ral = new LorsarixRAL();
            // The window defaults to 7 days and the aggressive scan defaults to off.
            int nDaysCheck = ral.GetIntValue("AggressiveEventLogSourceDetectionDays", 7);
            bool doAggressiveDetection = ral.GetBoolValue("AggressiveEventLogSourceDetection", false);
            if (doAggressiveDetection == true)
            {
              // the way to interact with event logs changed in Vista/W2K8+
              EventLogTester.EventLogMethod eventLogCodePath = EventLogTester.EventLogMethod.Vista;
              if (LorsarixApp.GetInstance().LocalWindowsVersion < 6.0)
              {
                LorsarixLog.Write("Local machine is pre-Vista/W2K8+({0}); using old event log code", LorsarixApp.GetInstance().LocalWindowsVersion);
                eventLogCodePath = EventLogTester.EventLogMethod.Pre_Vista;
              }
              else
              {
                if (impersonate.RemoteMachineWindowsVersion < 6.0)
                {
                  LorsarixLog.Write("Remote machine({0}) is pre-Vista/W2K8+({1}); using old event log code", impersonate.MachineName, impersonate.RemoteMachineWindowsVersion);
                  eventLogCodePath = EventLogTester.EventLogMethod.Pre_Vista;
                }
                else
                {
                  LorsarixLog.Write("Remote machine({0}) is Vista/W2K8+({1}); using new event log code", impersonate.MachineName, impersonate.RemoteMachineWindowsVersion);
                  eventLogCodePath = EventLogTester.EventLogMethod.Vista;
                }
              }

              LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - aggressive event log source detection ENABLED via registry key");
              LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - aggressive event log source detection going back {0} days", nDaysCheck);
              // With nDaysCheck at 7, the cutoff is this same time of day seven days earlier.
              DateTime dateBack = DateTime.Now.Subtract(new TimeSpan(nDaysCheck, 0, 0, 0));

              LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - opening Event Log");

              switch (eventLogCodePath)
              {
                case EventLogTester.EventLogMethod.Vista:

                  LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - New Way");

                  EventLogSession session = new EventLogSession(pMachineName.Trim().Length > 0 ? pMachineName : ".", impersonate.DomainName, impersonate.UserWithoutDomain, impersonate.SecurePassword, SessionAuthentication.Default);

                  EventLogQuery query = new EventLogQuery(pEventLog, PathType.LogName);
                  query.Session = session;
                  // Reading newest first lets the loop stop at the first record that is too old,
                  // instead of reading the whole log.
                  query.ReverseDirection = true;

                  LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - Iterating event log entries");

                  EventLogReader reader = new EventLogReader(query);
                  EventLogRecord record;
                  // The loop ends at the end of the log or at a record with TimeCreated at or
                  // before the cutoff. A record with no TimeCreated makes the lifted comparison
                  // false, so that record is processed and reading continues.
                  for (record = (EventLogRecord)reader.ReadEvent(); record != null && !(record.TimeCreated <= dateBack); record = (EventLogRecord)reader.ReadEvent())
                  {
                    // Contains uses ordinal string equality, so a provider differing only in case
                    // from a registry subkey name is added as a separate entry.
                    if (listStrings.Contains(record.ProviderName) == false)
                    {
                      LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - source found using aggressive detection:{0}", record.ProviderName);
                      listStrings.Add(record.ProviderName);
                    }
                    record.Dispose();
                  } //for each event log entry
                  // The record that ended the loop by being too old is disposed here; the loop
                  // body disposes each of the others.
                  if (record != null) record.Dispose();
                  LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - done iterating event log entries");
                  reader.Dispose();
                  session.Dispose();

                  break;
                case EventLogTester.EventLogMethod.Pre_Vista:

                  LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - Old Way");

                  using (EventLog log = new EventLog(pEventLog, pMachineName.Length > 0 ? pMachineName : "."))
                  {
                    EventLogEntryCollection entries = log.Entries;
                    LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - Iterating event log entries");
                    // Classic entries are indexed oldest first, so walking from the last index
                    // gives newest first. The loop breaks at the first entry whose TimeWritten is
                    // not after the cutoff, matching the stop rule of the other path.
                    for (int i = entries.Count - 1; i >= 0; i--)
                    {
                      EventLogEntry entry = entries[i];
                      if (entry.TimeWritten > dateBack)
                      {
                        if (listStrings.Contains(entry.Source) == false)
                        {
                          LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - source found using aggressive detection:{0}", entry.Source);
                          listStrings.Add(entry.Source);
                        }
                      } //if time check meets minimum
                      else
                      {
                        break;
                      }
                    } //for each event log entry
                    LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - done iterating event log entries");
                  }

                  break;
              }
            }
          }
        }
        // Only a key opened with OpenRemoteBaseKey is closed; the shared static local key is left
        // open.
        if (pMachineName.Trim().Length > 0)
        {
          key.Close();
        }
        impersonate.UnLock();
      }

      LorsarixLog.Write("ServiceCommunicator.GetEventLogSources() - end");

      return listStrings;
    }

    /// <summary>
    /// Checks the login's rights by creating, filling, reading and dropping a scratch table. It
    /// returns "" on success, "Identity test failed" when the first identity value is not 1, or the
    /// full exception text on any error.
    /// </summary>
    public string TestMSSQLConnection(string pServerName, string pDatabaseName, string pUsername, string pPassword)
    {
      string errorMessage = "";
      try
      {
        DAL_MSSQL testDAL = new DAL_MSSQL(pServerName, pDatabaseName, pUsername, pPassword);
        using (DALConnection con = testDAL.ConnectDB())
        {
          using (DALCommand com = con.CreateCommand())
          {
            // Dropping a leftover table first, such as one left by an earlier run that failed
            // mid-way, makes CREATE succeed and restarts the identity at 1.
            if (testDAL.TableExists("LorsarixTestConnection", con))
            {
              com.CommandText = "DROP TABLE LorsarixTestConnection";
              com.ExecuteNonQuery();
            }

            com.CommandText = "CREATE TABLE LorsarixTestConnection (iID int identity(1,1), cName varchar(20))";
            com.ExecuteNonQuery();

            com.CommandText = "INSERT INTO LorsarixTestConnection (cName) VALUES('Test 1')";
            com.ExecuteNonQuery();

            com.CommandText = "SELECT iID FROM LorsarixTestConnection WHERE cName='Test 1'";
            // With identity(1,1) on a freshly created table, the first inserted row must receive
            // 1; any other value is reported as a failure.
            if (1 != com.ExecuteScalarInt32())
            {
              errorMessage += "Identity test failed";
            }

            com.CommandText = "DROP TABLE LorsarixTestConnection";
            com.ExecuteNonQuery();
          }
        }
      }
      catch (Exception ex)
      {
        errorMessage = ex.ToString();
      }

      return errorMessage;
    }

    #endregion
  }
}
