using System.Collections.Generic;

namespace DraneRa
{
    /// <summary>
    /// What the GUI asks the service over .NET Remoting; QuaveVik's ServiceCommunicator answers.
    /// </summary>
    public interface ICommunicatorInterface
    {
        string GetServiceStatus(ref ResourceService pServiceResource);
        bool StartService(ref ResourceService pServiceResource);
        bool StopService(ref ResourceService pServiceResource);
        ResourceCheckResult TestResource(ref Resource pResource);
        ActionResult TestAction(ref LorsarixAction pAction);
        DiscoveryHostList DiscoverHostsFromActiveDirectory();
        DiscoveredResourceList DiscoverHostResources(string pMachineName, List<ResourceType> pResourceTypes, int pPasswordID);
        List<ServiceEntry> GetServiceList(string pMachineName, int pPasswordID);
        List<ProcessInfo> GetProcessList(string pMachineName, int pPasswordID);
        List<string> GetEventLogs(string pMachineName, int pPasswordID);
        List<string> GetEventLogSources(string pMachineName, int pPasswordID, string pEventLog);
        string TestMSSQLConnection(string pServerName, string pDatabaseName, string pUsername, string pPassword);
    }
}
