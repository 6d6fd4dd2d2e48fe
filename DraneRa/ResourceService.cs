using System;
using System.ServiceProcess;
using System.Threading;
using NorroVio;

namespace DraneRa
{
    /// <summary>
    /// A Windows service on a machine ("" for this one), watched with a stored credential
    /// (PasswordID, 0 for none).
    /// </summary>
    [Serializable]
    public class ResourceService : Resource
    {
        public ResourceService() : base(ResourceType.Service)
        {
        }

        public ResourceService(DALDataReader dr) : base(dr)
        {
        }

        public string MachineName
        {
            get { return _cVal1; }
            set { _cVal1 = value; }
        }

        public string ServiceName
        {
            get { return _cVal2; }
            set { _cVal2 = value; }
        }

        public int PasswordID
        {
            get { return _iVal1; }
            set { _iVal1 = value; }
        }

        public override ResourceTester GetTester()
        {
            return new ServiceTester(this);
        }
    }

    /// <summary>
    /// Reads, starts and stops the service through the Service Control Manager of its machine
    /// (Windows only); the check passes while the service is running.
    /// </summary>
    public class ServiceTester : ResourceTester
    {
        private ResourceService _ResourceService { get { return (ResourceService)_Resource; } }

        public ServiceTester(ResourceService pResource) : base(pResource)
        {
        }

        private T WithService<T>(Func<ServiceController, T> pAction)
        {
            using (WNetImpersonator impersonate = new WNetImpersonator())
            {
                impersonate.MachineName = _ResourceService.MachineName;
                if (_ResourceService.PasswordID > 0)
                {
                    impersonate.SetCredential(_ResourceService.PasswordID);
                }
                impersonate.Lock();
                try
                {
                    using (ServiceController theService = new ServiceController(_ResourceService.ServiceName, impersonate.IsLocal ? "." : _ResourceService.MachineName))
                    {
                        return pAction(theService);
                    }
                }
                finally
                {
                    impersonate.UnLock();
                }
            }
        }

        public string GetServiceStatus()
        {
            return WithService(s => s.Status.ToString());
        }

        public bool StartService()
        {
            return WithService(s =>
            {
                s.Start();
                s.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                return true;
            });
        }

        public bool StopService()
        {
            return WithService(s =>
            {
                s.Stop();
                s.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                return true;
            });
        }

        protected override ResourceCheckResult CoreTest()
        {
            ResourceCheckResult theResult = new ResourceCheckResult();
            try
            {
                string strStatus = GetServiceStatus();
                theResult.State = ServiceControllerStatus.Running.ToString() == strStatus ? ResourceState.Success : ResourceState.Failure;
                theResult.strInteractiveText = "Service is " + strStatus;
                if (ResourceState.Failure == theResult.State)
                {
                    theResult.strError = theResult.strInteractiveText;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LorsarixLog.Write("ServiceTester - {0}", ex.ToString());
                theResult.State = ResourceState.Failure;
                theResult.strError = ex.Message;
            }
            return theResult;
        }
    }

    public class EventLogTester
    {
        /// <summary>
        /// How event logs are read: Vista and later have the new event log API.
        /// </summary>
        public enum EventLogMethod
        {
            Vista,
            Pre_Vista,
        }
    }
}
