/*
 * Runs a Windows service that, once it holds a machine-wide named mutex, starts a singleton
 * polling engine and calls ServiceCommunicator.Register. The engine runs on its own thread and
 * wakes about once a second. It rechecks the license every 15 seconds. While the license is valid,
 * it queues each resource returned by ResourceList.GetResourcesThatNeedToBeChecked onto a
 * ResourceThreadPool, skipping any resource whose ID is already running or waiting there, and each
 * queued item runs the resource's tester. About once an hour it starts a separate thread that
 * calls LorsarixApp cleanup. Stopping sets a shared stop event, empties and stops the pool, then
 * waits for the engine thread and aborts it if it is still running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;

using DraneRa;
using NorroVio;

namespace QuaveVik
{
    /// <summary>
    /// Service host whose OnStart and OnStop share the mutex field and the PollingEngine singleton,
    /// so OnStop undoes what OnStart set up.
    /// </summary>
    public class QuaveVik : ServiceBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public QuaveVik()
        {
            //
            // This call is required by the Component Designer.
            //
            InitializeComponent();
        }

        /// <summary>
        /// Stays null until OnStart runs, and is then kept open until OnStop releases and closes
        /// it, so the name stays taken for as long as this instance runs.
        /// </summary>
        Mutex _ServiceMutex = null;

        protected override void OnStart(string[] args)
        {
            LorsarixLog.Write("Starting Lorsarix Service...");

            // Hooked first, so an exception left unhandled on any thread of this domain, including
            // the engine and cleanup threads, is written to both the file log and the event log.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            //
            // Check to see if another instance already exists
            //
            _ServiceMutex = new Mutex(false, @"Global\QuaveVik");
            // The Global\ prefix makes the mutex name machine-wide across sessions. The mutex is
            // created with no initial owner, so ownership comes only from this wait, which gives
            // up after two seconds and sends a second instance to the else branch.
            if( _ServiceMutex.WaitOne(2000) )
            {
                //
                // Start the Polling Engine
                //
                PollingEngine theEngine = PollingEngine.GetInstance();
                // GetInstance returns the static instance, which is built on first use of the type
                // and reads THREAD_POOL_SIZE at that point. Start only creates the engine thread
                // if none exists yet.
                theEngine.Start();

                // Runs only after the mutex is owned and the engine has been started.
                ServiceCommunicator.Register();
            }
            else
            {
                //
                // Just Stop, don't try and start another instance
                //
                LorsarixLog.Write("Lorsarix Service already running!");
                LorsarixLog.WriteToEventLog("Lorsarix Service already running!");
                // ExitCode is reported to the service controller when the service stops. The
                // exception fails the start, so this instance stops without starting the engine.
                this.ExitCode = 1;
                throw new InvalidOperationException("Lorsarix Service already running!");
            }

            // Reached only on the success path, because the else branch throws before this line.
            LorsarixLog.Write("Lorsarix Service Started");
        }

        /// <summary>
        /// Only logs; the full ToString output carries the exception type, message and stack trace.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LorsarixLog.Write("Global Error Unhandled Exception: {0}", e.ExceptionObject.ToString());
            LorsarixLog.WriteToEventLog("Global Error Unhandled Exception: " + e.ExceptionObject.ToString());
        }

        /// <summary>
        /// The engine and pool are stopped before the mutex is released, so no polling is still
        /// running once another instance can take the name. Any failure here is logged, and the
        /// final message is still written.
        /// </summary>
        protected override void OnStop()
        {
            LorsarixLog.Write("Stopping Lorsarix Service...");

            try
            {
                //
                // Stop the Polling Engine
                //
                PollingEngine theEngine = PollingEngine.GetInstance();
                theEngine.Stop();

                //
                // Release the Service Mutex
                //
                try
                {
                    // ReleaseMutex throws when the calling thread does not own the mutex, as when
                    // OnStop runs on another thread than OnStart. That exception is swallowed so
                    // the rest of the stop still runs and logs.
                    _ServiceMutex.ReleaseMutex();
                }
                catch (Exception )
                {
                    // Just binning the exception, this can happen if the service failed to load
                }
                // Closing the handle frees the name for the next instance either way.
                _ServiceMutex.Close();
            }
            catch (Exception theException)
            {
                LorsarixLog.Write("Error stopping service:\n{0}", theException.ToString());
                LorsarixLog.WriteToEventLog("Error stopping service:\n" + theException.ToString());
            }

            // Written whether the stop succeeded or an exception was logged above.
            LorsarixLog.Write("Lorsarix Service Stopped");
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "QuaveVik";
        }
        #endregion

        /// <summary>
        /// The components field is never assigned in this class and stays null, so in practice only
        /// the base class dispose does work.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
    }
}


namespace QuaveVik
{
    /// <summary>
    /// Installs the monitoring service.
    /// </summary>
    [RunInstaller(true)]
    public class QuaveVikInstaller : Installer
    {
        /// <summary>
        /// Runs the service process under the NetworkService account, so Username and Password stay
        /// null.
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller QuaveVikServiceProcessInstaller;
        /// <summary>
        /// Registered as QuaveVik, which matches the ServiceName set on the service class. It
        /// starts automatically, and the service controller starts RPCSS, SamSS and Tcpip before
        /// it.
        /// </summary>
        private System.ServiceProcess.ServiceInstaller QuaveVikServiceInstaller;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public QuaveVikInstaller()
        {
            //
            // This call is required by the Installer designer.
            //
            InitializeComponent();
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            QuaveVikServiceProcessInstaller = new ServiceProcessInstaller();
            QuaveVikServiceInstaller = new ServiceInstaller();
            // 
            // QuaveVikServiceProcessInstaller
            // 
            QuaveVikServiceProcessInstaller.Account = ServiceAccount.NetworkService;
            QuaveVikServiceProcessInstaller.Password = null;
            QuaveVikServiceProcessInstaller.Username = null;
            // 
            // QuaveVikServiceInstaller
            // 
            QuaveVikServiceInstaller.Description = "Lorsarix Network Monitor Service";
            QuaveVikServiceInstaller.DisplayName = "Lorsarix Service";
            QuaveVikServiceInstaller.ServiceName = "QuaveVik";
            QuaveVikServiceInstaller.ServicesDependedOn = new string[] { "RPCSS", "SamSS", "Tcpip" };
            QuaveVikServiceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // QuaveVikInstaller
            // 
            Installers.AddRange(new Installer[] {
            this.QuaveVikServiceProcessInstaller,
            this.QuaveVikServiceInstaller});
		}
		#endregion

        protected override void Dispose( bool disposing )
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}

namespace QuaveVik
{
	public class PollingEngine
	{
		/// <summary>
		/// Built when the type is first initialized. An exception thrown by the private
		/// constructor, for example while reading settings, would surface as a
		/// TypeInitializationException at the first GetInstance call.
		/// </summary>
		static PollingEngine _singleton = new PollingEngine();

		public static PollingEngine GetInstance(){ return _singleton; }

		/// <summary>
		/// Null until Start creates the thread. Stop sets it back to null only on the path where it
		/// aborts the thread.
		/// </summary>
		Thread _EngineThread = null;
		/// <summary>
		/// Manual reset means that, once Set, the event stays signalled for every later wait. This
		/// code never resets it.
		/// </summary>
		EventWaitHandle _StopEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

		LorsarixApp LorsarixApp = null;
		ResourceThreadPool ResourceThreadPool = null;

        /// <summary>
        /// Carries the resource through the pool's untyped work item parameter.
        /// ResourceAlreadyInQueueOrPool casts every work item's Param back to this type, so every
        /// item queued on this pool must use it.
        /// </summary>
        public class TestResourceParams
        {
            public Resource Resource;
            public TestResourceParams(Resource pResource)
            {
                this.Resource = pResource;
            }
        }

		private PollingEngine()
		{
            this.LorsarixApp = LorsarixApp.GetInstance(null);
            // The pool size comes from the THREAD_POOL_SIZE setting.
            this.ResourceThreadPool = new ResourceThreadPool(this.LorsarixApp.Settings.GetSettingInt("THREAD_POOL_SIZE"));
		}

        public void Start()
        {
            LorsarixLog.Write("PollingEngine:Start() - begin");

            if (_EngineThread == null)
            {
                _EngineThread = new Thread(new ThreadStart(EngineThread));
                _EngineThread.Start();
            }
            LorsarixLog.Write("PollingEngine:Start() - end");
        }

		private void EngineThread()
		{
			LorsarixLog.Write("PollingEngine:EngineThread() - start");

            try
            {
                Thread theCleanupThread = null;
                // Starting these at MinValue makes the first pass run both the license check and
                // the cleanup at once, because Now minus MinValue spans about two thousand years.
                System.DateTime LastCleanupTime = System.DateTime.MinValue;
                System.DateTime LastLicenseCheckTime = System.DateTime.MinValue;
                bool InvalidLicense = false;
                bool InvalidSQLLicense = false;
                bool ExceededResources = false;

                System.DateTime LastLicenseLogTime = System.DateTime.MinValue;

                LorsarixLog.Write("PollingEngine:EngineThread() - before loop");

                // WaitOne returns true as soon as the stop event is set, which ends the loop.
                // Otherwise it times out after one second and one pass runs, so passes are spaced
                // one second plus the time each pass takes.
                while (!_StopEvent.WaitOne(1000, false))
                {
                    try
                    {
                        // The license result is cached between checks. For example, after a check
                        // at 10:00:00, the passes up to 10:00:14 reuse InvalidLicense and the pass
                        // at 10:00:15 checks again.
                        if (System.DateTime.Now.Subtract(LastLicenseCheckTime).TotalSeconds >= 15)
                        {
                            InvalidLicense = !this.LorsarixApp.License.IsValid;
                            ExceededResources = false;
                            LastLicenseCheckTime = System.DateTime.Now;
                        }

                        // The license branches come first. While either one holds, no resources
                        // are queued and no cleanup thread is started.
                        if (InvalidLicense)
                        {
                            //
                            // Log this message every minute
                            //
                            if (System.DateTime.Now.Subtract(LastLicenseLogTime).TotalMinutes >= 1)
                            {
                                // LastLicenseLogTime is shared by both warning branches, so
                                // together they write at most one warning per minute.
                                if (InvalidSQLLicense)
                                {
                                    LorsarixLog.Write("PollingEngine:EngineThread() - Logging Invalid SQL module License");
                                    LorsarixLog.WriteToEventLog("Invalid or absent SQL Module License detected. Lorsarix is no longer polling your resources until a valid SQL module license is entered.");
                                }
                                else
                                {
                                    LorsarixLog.Write("PollingEngine:EngineThread() - Logging Invalid License");
                                    LorsarixLog.WriteToEventLog("Invalid or expired License detected. Lorsarix is no longer polling your resources until a valid license is entered.");
                                }
                                LastLicenseLogTime = System.DateTime.Now;
                            }
                        }
                        else if (ExceededResources)
                        {
                            //
                            // Log this message every minute
                            //
                            if (System.DateTime.Now.Subtract(LastLicenseLogTime).TotalMinutes >= 1)
                            {
                                LorsarixLog.Write("PollingEngine:EngineThread() - Logging Exceeded Resources");
                                LorsarixLog.WriteToEventLog("Licensed resource count has been exceeded. Lorsarix is no longer polling your resources until a valid license is entered or an appropriate number of resources are deleted.");
                                LastLicenseLogTime = System.DateTime.Now;
                            }
                        }
                        else
                        {
                            LorsarixLog.Write("PollingEngine:EngineThread() - Pumping Queue");

                            //
                            // Pump the queue
                            //
                            int CheckCount = 0;
                            // Which resources are due is decided inside
                            // GetResourcesThatNeedToBeChecked. This loop only filters out
                            // resources that are already queued or running.
                            ResourceList theCheckList = ResourceList.GetResourcesThatNeedToBeChecked();

                            //
                            // Queue all the Resources that need to be checked
                            //
                            foreach( Resource theResource in theCheckList)
                            {
                                //
                                // Only queue up if not already there
                                //
                                if( this.ResourceThreadPool.ResourceAlreadyInQueueOrPool(theResource) == false )
                                {
                                    LorsarixLog.Write("EngineThread - Adding Resource to queue[name={0}, ID={1}", theResource.Name, theResource.ID);

                                    // The pool later runs TestResourceThread on one of its
                                    // workers, with this params object as its argument.
                                    this.ResourceThreadPool.QueueWorkItem(new WaitCallback(TestResourceThread),
                                        new TestResourceParams(theResource));

                                    // Counts only new items. For example, five due resources with
                                    // two already queued or running gives a count of 3.
                                    CheckCount++;
                                }
                            }
                            LorsarixLog.Write("EngineThread - {0} Resources queued", CheckCount);

                            //
                            // Start Cleanup at first run of app, then every hour
                            //
                            if (System.DateTime.Now.Subtract(LastCleanupTime).TotalHours >= 1)
                            {
                                // A cleanup thread still running an hour later is aborted and
                                // joined before the next one starts, so at most one cleanup thread
                                // exists at a time.
                                if (theCleanupThread != null)
                                {
                                    if (theCleanupThread.IsAlive)
                                    {
                                        theCleanupThread.Abort();
                                        theCleanupThread.Join();
                                    }
                                    theCleanupThread = null;
                                }

                                //
                                // Create a new Cleanup thread in order to clean up database
                                //
                                theCleanupThread = new Thread(new ThreadStart(CleanupThread));
                                theCleanupThread.Start();
                                // The hour is measured from when the last cleanup started, not
                                // from when it finished.
                                LastCleanupTime = System.DateTime.Now;
                            }
                        }
                    }
                    catch (ThreadAbortException anException)
                    {
                        // Caught and rethrown here so that an abort from Stop passes through and
                        // is not logged by the general catch below as a failed pass.
                        throw anException;
                    }
                    catch (System.Exception theErr)
                    {
                        // One failed pass, such as a failed resource query, is logged and the loop polls again.
                        LorsarixLog.Write("ERROR! EngineThread pass Exception!: {0}", theErr.Message);
                    }
                }

                //
                // Shut down our Cleanup thread if active
                //
                if (theCleanupThread != null && theCleanupThread.IsAlive)
                {
                    // After the loop ends, a cleanup that is still running is aborted and waited
                    // for, so it does not outlive the engine thread.
                    theCleanupThread.Abort();
                    theCleanupThread.Join();
                }
            }
            catch (ThreadAbortException anException)
            {
                throw anException;
            }
            catch (System.Exception theErr)
            {
                // An exception that escapes the per-pass try ends the engine thread. The service
                // keeps running, but it stops polling.
                LorsarixLog.Write("FATAL ERROR! EngineThread Exception!: {0}", theErr.Message);
            }

            LorsarixLog.Write("PollingEngine:EngineThread() - end");
        }

        /// <summary>
        /// Runs on a pool worker. The check result is only logged here; Test(false) does its own
        /// work.
        /// </summary>
        private void TestResourceThread(object pParams)
        {
            LorsarixLog.Write("PollingEngine::TestResourceThread - start");
            TestResourceParams theParams = (TestResourceParams)pParams;
            LorsarixLog.Write("PollingEngine::TestResourceThread Resource Info:\r\n\tResource ID:{0}\r\n \tResource Name:{1}\r\n\tResource Type:{2}\r\n",
                theParams.Resource.ID,
                theParams.Resource.Name,
                theParams.Resource.Type.ToString());

            ResourceCheckResult theCheckResult = theParams.Resource.GetTester().Test(false);

            LorsarixLog.Write("PollingEngine::TestResourceThread - Resource State={0}", theCheckResult.State.ToString());
            LorsarixLog.Write("PollingEngine::TestResourceThread - end");
        }

        /// <summary>
        /// Runs on its own thread, started by the engine loop.
        /// </summary>
        private void CleanupThread()
		{
			//
			// Cleanup after yourself
			//
			LorsarixLog.Write("PollingEngine.CleanupThread() - begin");
			try
			{
				// Any exception other than an abort is logged here, so it does not reach the
				// domain's unhandled exception handler.
				LorsarixApp.GetInstance(null).Cleanup();
			}
			catch( ThreadAbortException anException)
			{
				throw anException;
			}
			catch( System.Exception theErr )
			{
				LorsarixLog.Write("FATAL ERROR! CleanupThread Exception!: {0}", theErr.Message);
			}

			LorsarixLog.Write("PollingEngine.CleanupThread() - end");
		}

        /// <summary>
        /// The event is set first, so the engine loop exits at its next one-second wait even while
        /// the pool is being cleared and stopped.
        /// </summary>
        public void Stop()
        {
            //
            // Kill our engine thread
            //
            LorsarixLog.Write("PollingEngine.Stop() - begin");

            //
            // Move this first in case we are stuck in onStop() waiting for something
            //
            _StopEvent.Set();

            //
            // Clear the Work Queue
            //
            ResourceThreadPool.ClearWorkQueue();

            //
            // Stop all the running threads and prevent any more from starting up
            //
            ResourceThreadPool.StopAllThreads();
           
            // The engine thread gets up to ten seconds to leave its loop and stop its cleanup
            // thread. Only after that is it aborted.
            if (_EngineThread != null)
            {
                LorsarixLog.Write("PollingEngine.Stop() - waiting for Engine to stop");

                //
                // Wait for it to die naturally
                //
                _EngineThread.Join(10000);

                //
                // If it's still alive, kill it
                //
                if (_EngineThread.IsAlive)
                {
                    LorsarixLog.Write("PollingEngine.Stop() - attempting to terminate engine");

                    // After the abort, this waits 100 milliseconds and then drops the reference,
                    // so a later Start would create a new thread.
                    _EngineThread.Abort();
                    _EngineThread.Join(100);
                    _EngineThread = null;
                }
            }
            LorsarixLog.Write("PollingEngine.Stop() - end");
        }
	}
}

//
// Create and Start the new Service Object
//
namespace QuaveVik
{
    /// <summary>
    /// Process entry point: it hands the service object to the service controller.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[]{ new QuaveVik() };
            // Blocks and dispatches service control requests, such as start and stop, until the
            // service stops.
            ServiceBase.Run(ServicesToRun);
        }
    }
}

namespace QuaveVik
{
    /// <summary>
    /// Thread pool that runs resource checks.
    /// </summary>
    public class ResourceThreadPool : NorroVio.ThreadPool
    {
        public ResourceThreadPool(int iPoolSize)
            : base(iPoolSize)
        {
        }

        /// <summary>
        /// Matches by resource ID rather than by object, so a new Resource object for an already
        /// queued resource is still found. For example, if ID 7 is on a worker, this returns true
        /// without scanning the queue.
        /// </summary>
        public bool ResourceAlreadyInQueueOrPool(Resource pResource)
        {
            bool theResult = false;

            // Holds the queue's SyncRoot lock while it scans both the workers' current items and
            // the queue.
            lock (((System.Collections.ICollection)WorkQueue).SyncRoot)
            {
                foreach( WorkerThread theThread in WorkerThreads )
                {
                    WorkItem theWorkItem = theThread.CurrentWorkItem;
                    if( theWorkItem != null )
                    {
                        // A worker with no current item is skipped. Any other item is cast to
                        // TestResourceParams, the only parameter type PollingEngine queues.
                        if( ((PollingEngine.TestResourceParams)theWorkItem.Param).Resource.ID == pResource.ID )
                        {
                            theResult = true;
                            break;
                        }
                    }
                }


                //
                // If still not found, look in the queue
                //
                if( theResult == false )
                {
                    // Reached only when no worker is running the resource. It returns on the first
                    // queued item with the same ID.
                    foreach( WorkItem theWorkItem in WorkQueue )
                    {
                        if( ((PollingEngine.TestResourceParams)theWorkItem.Param).Resource.ID == pResource.ID )
                        {
                            theResult = true;
                            break;
                        }
                    }
                }
            }

            return theResult;
        }
    }
}
