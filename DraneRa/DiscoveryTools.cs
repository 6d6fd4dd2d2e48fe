using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.ServiceProcess;

namespace DraneRa
{
    /// <summary>
    /// Finds hosts in the Active Directory and the resources a host can list (its services); both
    /// are Windows calls.
    /// </summary>
    public class DiscoveryTools
    {
        public static DiscoveryHostList DiscoverHostsFromActiveDirectory()
        {
            DiscoveryHostList theHosts = new DiscoveryHostList();
            using (DirectorySearcher theSearcher = new DirectorySearcher("(objectCategory=computer)"))
            {
                theSearcher.PropertiesToLoad.Add("name");
                foreach (SearchResult theResult in theSearcher.FindAll())
                {
                    theHosts.Add(Convert.ToString(theResult.Properties["name"][0]));
                }
            }
            return theHosts;
        }

        public static DiscoveredResourceList DiscoverHostResources(string pMachineName, List<ResourceType> pResourceTypes, int pPasswordID)
        {
            DiscoveredResourceList theResources = new DiscoveredResourceList();
            if (pResourceTypes.Contains(ResourceType.Service))
            {
                using (WNetImpersonator impersonate = new WNetImpersonator())
                {
                    impersonate.MachineName = pMachineName;
                    if (pPasswordID > 0)
                    {
                        impersonate.SetCredential(pPasswordID);
                    }
                    impersonate.Lock();
                    foreach (ServiceController theService in ServiceController.GetServices(impersonate.IsLocal ? "." : pMachineName))
                    {
                        theResources.Add(new ResourceService { Name = theService.DisplayName, MachineName = pMachineName, ServiceName = theService.ServiceName, PasswordID = pPasswordID });
                    }
                    impersonate.UnLock();
                }
            }
            return theResources;
        }
    }

    [Serializable]
    public class DiscoveryHostList : List<string>
    {
    }

    [Serializable]
    public class DiscoveredResourceList : List<Resource>
    {
    }

    [Serializable]
    public class ServiceEntry
    {
        public string ServiceName;
        public string DisplayName;
        public ServiceControllerStatus Status;

        public ServiceEntry(string pServiceName, string pDisplayName, ServiceControllerStatus pStatus)
        {
            ServiceName = pServiceName;
            DisplayName = pDisplayName;
            Status = pStatus;
        }
    }

    [Serializable]
    public class ProcessInfo
    {
        public string Name;
        public string CommandLine;
        public long PrivateBytes;
        public int CPUUsage;

        public ProcessInfo(string pName, string pCommandLine, long pPrivateBytes, int pCPUUsage)
        {
            Name = pName;
            CommandLine = pCommandLine;
            PrivateBytes = pPrivateBytes;
            CPUUsage = pCPUUsage;
        }
    }
}
