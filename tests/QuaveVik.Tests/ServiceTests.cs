/*
 * Exercises the polling service end to end: which resources are due, a single check run through
 * the thread pool, history cleanup, the remoting communicator and the service process itself. The
 * tests share one app and database through TestApp.Shared and the App collection, so they run one
 * at a time and see each other's rows. Local TCP listeners from Serve act as monitored endpoints.
 * WaitFor polls for effects that happen on other threads or in other processes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DraneRa;
using Microsoft.Win32;
using NorroVio;
using QuaveVik;
using Xunit;

[Collection("App")]
public class ServiceTests
{
    /// <summary>
    /// Lets the system choose an unused loopback port and closes it again before returning, so
    /// nothing listens on the number returned.
    /// </summary>
    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Accepts a single connection on a background thread, passes it to pHandle, then closes the
    /// socket and the listener. The port is returned before any client connects.
    /// </summary>
    static int Serve(Action<Socket> pHandle)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        new Thread(() => { using (Socket s = l.AcceptSocket()) pHandle(s); l.Stop(); }) { IsBackground = true }.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    static ResourceTCPSocket Socket(int pPort) => new ResourceTCPSocket { Name = "web", Host = "127.0.0.1", Port = pPort };

    static bool Due(Resource r) => ResourceList.GetResourcesThatNeedToBeChecked().Any(d => d.ID == r.ID);

    static bool WaitFor(Func<bool> pCondition, int pSeconds = 10)
    {
        // Polls every 50 ms for up to pSeconds and then checks once more, so the result reflects
        // the final state.
        for (int i = 0; i < pSeconds * 20 && !pCondition(); i++) Thread.Sleep(50);
        return pCondition();
    }

    [Fact]
    public void BehindTheLicenceDueResourcesArePolledOnceAndHistoryIsCleanedUp()
    {
        LorsarixApp app = TestApp.Shared;
        ManualResetEvent gate = new ManualResetEvent(false);
        // The endpoint holds back its reply until gate is set, which keeps the check in the pool
        // long enough to be observed there.
        ResourceTCPSocket never = Socket(Serve(s => { gate.WaitOne(); s.Send(Encoding.ASCII.GetBytes("OK")); }));
        never.FailIf = ResourceTCPSocket.FailType.ResponseTextNotFound;
        never.ResponseText = "OK";
        never.Save();
        ResourceService recent = new ResourceService { Name = "spooler", ServiceName = "Spooler", CheckInterval = 300 };
        ResourceService stale = new ResourceService { Name = "dns", ServiceName = "Dnscache", CheckInterval = 60 };
        recent.Save();
        stale.Save();
        // dLastCheck is written directly. The 300-second service checked just now is not due, the
        // 60-second one checked two minutes ago is due, and the never-checked socket is due too.
        TestApp.Scalar("UPDATE Resources SET dLastCheck=@p0 WHERE iID=@p1", DateTime.Now, recent.ID);
        TestApp.Scalar("UPDATE Resources SET dLastCheck=@p0 WHERE iID=@p1", DateTime.Now.AddMinutes(-2), stale.ID);

        ResourceList due = ResourceList.GetResourcesThatNeedToBeChecked();
        Assert.IsType<ResourceTCPSocket>(due.Single(r => r.ID == never.ID));
        Assert.IsType<ResourceService>(due.Single(r => r.ID == stale.ID));
        Assert.False(Due(recent));

        PollingEngine engine = PollingEngine.GetInstance();
        engine.Start();
        // Without a valid licence the engine thread only logs, so the socket is still due
        // afterwards.
        Assert.True(WaitFor(() => File.ReadAllText(Log.LogFileName).Contains("PollingEngine:EngineThread() - Logging Invalid License")));
        Assert.True(Due(never));

        ResourceThreadPool pool = new ResourceThreadPool(2);
        // Binds the engine's TestResourceThread to a pool of two threads so that one check runs
        // outside the engine loop.
        WaitCallback test = (WaitCallback)Delegate.CreateDelegate(typeof(WaitCallback), engine, "TestResourceThread");
        pool.QueueWorkItem(test, new PollingEngine.TestResourceParams(due.Single(r => r.ID == never.ID)));
        // The pool reports a resource while it is queued or running; the stale service was never
        // queued.
        Assert.True(pool.ResourceAlreadyInQueueOrPool(never));
        Assert.False(pool.ResourceAlreadyInQueueOrPool(stale));
        gate.Set();
        // When the check ends the socket is no longer due, and exactly one history row with state
        // 0 has been written for it.
        Assert.True(WaitFor(() => !pool.ResourceAlreadyInQueueOrPool(never)));
        Assert.False(Due(never));
        Assert.Equal(1L, TestApp.Scalar("SELECT COUNT(*) FROM ResourceHistory WHERE iResourceID=@p0 AND iState=0", never.ID));
        pool.StopAllThreads();
        engine.Stop();

        // One history row 31 days old and one 29 days old; Cleanup is expected to remove only the
        // older one.
        TestApp.Scalar("INSERT INTO ResourceHistory (iResourceID, dCheck, iState) VALUES(@p0, @p1, 1)", stale.ID, DateTime.Now.AddDays(-31));
        TestApp.Scalar("INSERT INTO ResourceHistory (iResourceID, dCheck, iState) VALUES(@p0, @p1, 1)", stale.ID, DateTime.Now.AddDays(-29));
        app.Cleanup();
        Assert.Equal(1L, TestApp.Scalar("SELECT COUNT(*) FROM ResourceHistory WHERE iResourceID=@p0", stale.ID));
        Assert.Equal(1L, TestApp.Scalar("SELECT COUNT(*) FROM ResourceHistory WHERE iResourceID=@p0", never.ID));
    }

    static ICommunicatorInterface Client(int pPort) =>
        (ICommunicatorInterface)Activator.GetObject(typeof(ICommunicatorInterface), "tcp://127.0.0.1:" + pPort + "/ServiceCommunicator");

    [Fact]
    public void TheCommunicatorAnswersOverRemoting()
    {
        LorsarixApp app = TestApp.Shared;
        int port = FreePort();
        // The port setting exists only while Register reads it and is then deleted from the
        // registry key.
        app.ral.SetIntValue("Service TCP Port", port);
        try { ServiceCommunicator.Register(); }
        finally { Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Dorlania Software\Lorsarix", true).DeleteValue("Service TCP Port"); }
        ICommunicatorInterface remote = Client(port);
        // The communicator must be reachable only on loopback, so connecting through any
        // non-loopback IPv4 address of this machine is expected to fail.
        foreach (IPAddress other in NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)))
            Assert.Throws<SocketException>(() => new TcpClient().Connect(other, port));

        Resource up = Socket(Serve(s => { }));
        // The communicator runs the check and returns its result; the resource is passed by ref.
        ResourceCheckResult ok = remote.TestResource(ref up);
        Assert.Equal(ResourceState.Success, ok.State);
        Assert.StartsWith("Socket connected", ok.strInteractiveText);
        // A fresh free port has no listener, so the check reports "Unable to connect".
        Resource down = Socket(FreePort());
        Assert.Equal("Unable to connect", remote.TestResource(ref down).strError);

        // Standard output and standard error are captured separately, and the exit code 3 makes
        // bSuccess false.
        LorsarixAction echo = new LorsarixAction { Program = "/bin/sh", Arguments = "-c \"echo hello; echo oops >&2; exit 3\"" };
        ActionResult ran = remote.TestAction(ref echo);
        Assert.Equal(new object[] { false, "hello\n", "oops\n" }, new object[] { ran.bSuccess, ran.strOutput, ran.strError });
        LorsarixAction missing = new LorsarixAction { Program = "/no/such/program" };
        Assert.StartsWith("Exception:", remote.TestAction(ref missing).strError);

        // Nothing answers on port 1, so the connection test returns a non-empty error text.
        Assert.NotEqual("", remote.TestMSSQLConnection("127.0.0.1,1", "Lorsarix", "sa", "none"));
    }

    [Fact]
    public void TheServiceStartsUnderMonoServiceAnswersAndStopsOnKill()
    {
        string dir = Path.Combine(TestApp.Directory, "service");
        Directory.CreateDirectory(dir);
        int port = FreePort();
        // The service reads its database path, log directory and port from this key, so they are
        // flushed before the process starts and removed once it reports that it started.
        RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Dorlania Software\Lorsarix");
        key.SetValue("Database", Path.Combine(dir, "service.db"));
        key.SetValue("Log Directory", dir);
        key.SetValue("Service TCP Port", port, RegistryValueKind.DWord);
        key.Flush();
        // Runs the service assembly in the foreground under mono-service, with a lock file that
        // holds the process ID used later by kill.
        ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(dir, "lock") + " " + typeof(QuaveVik.QuaveVik).Assembly.Location) { UseShellExecute = false };
        // Sends event log entries to a local store in the test folder.
        start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(dir, "eventlog");
        Process service = Process.Start(start);
        Func<string> log = () => string.Concat(Directory.GetFiles(dir, "*.log").Select(File.ReadAllText));
        try
        {
            try
            {
                Assert.True(WaitFor(() => log().Contains("Lorsarix Service Started"), 30));
            }
            finally
            {
                foreach (string v in new[] { "Database", "Log Directory", "Service TCP Port" }) key.DeleteValue(v, false);
                key.Flush();
            }
            Resource up = Socket(Serve(s => { }));
            Assert.Equal(ResourceState.Success, Client(port).TestResource(ref up).State);
            // Sends kill's default signal to the process ID in the lock file; the service must
            // exit within 30 seconds and log that it stopped.
            Process.Start("kill", File.ReadAllText(Path.Combine(dir, "lock")).Trim()).WaitForExit();
            Assert.True(service.WaitForExit(30000));
            Assert.Contains("Lorsarix Service Stopped", log());
        }
        finally
        {
            // Kills the process if a failed assertion left it running.
            if (!service.HasExited) service.Kill();
        }
    }
}
