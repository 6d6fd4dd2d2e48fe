/*
 * Tests the application layer end to end on database files under TestApp.Directory. The tests
 * cover startup and settings that persist across restarts, the licence state, report header
 * printing, notification persistence and type switching, and TCP socket checks against loopback
 * servers. All three classes belong to the "App" collection, so they run one after another and can
 * share TestApp.Shared, its shared.db file and the process-wide Log. The TCP tests start a
 * one-shot listener on a free loopback port and run a real check. They then query ResourceHistory
 * and Resources through TestApp.Scalar to see what the check recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DraneRa;
using DraneRa.Reports;
using NorroVio;
using Xunit;

[Collection("App")]
public class AppTests
{
    [Fact]
    public void StartsOnANewDatabaseAndAgainOnTheSameFile()
    {
        // Each status string that startup reports is collected in order, so the test can check the
        // last one and look for one that names the file.
        List<string> steps = new List<string>();
        AppStartupCallback callback = new AppStartupCallback();
        callback.OnCallback += (s, e) => steps.Add(e.strStatus);
        LorsarixApp first = TestApp.New("again.db", callback);
        Assert.Equal("Ready", steps[steps.Count - 1]);
        Assert.Contains(steps, s => s.EndsWith("again.db"));
        // Startup on a new file must have created each of these five tables.
        using (DALConnection c = first.db.ConnectDB())
            foreach (string t in new[] { "settings", "Notifications", "NotificationGroup2Notifications", "Resources", "ResourceHistory" })
                Assert.True(first.db.TableExists(t, c), t);
        // These are the values before any row is written: 10 and 30.
        Assert.Equal(10, first.Settings.GetSettingInt("THREAD_POOL_SIZE"));
        Assert.Equal(30, first.Settings.GetSettingInt("HISTORY_RETENTION_DAYS"));
        // Writing 3 here lets the second start on the same file, below, prove that the value was
        // stored in the database and not only in memory.
        first.Settings.SetSetting("THREAD_POOL_SIZE", 3);
        // TestApp sets the log directory during start, so the log file sits in the test directory
        // and begins with the enabled banner.
        Assert.Contains("Logging ENABLED", File.ReadAllText(Log.LogFileName));
        Assert.StartsWith(TestApp.Directory, Log.LogFileName);

        // A second TestApp on the same file gets no callback and reads the setting written above.
        LorsarixApp again = TestApp.New("again.db");
        Assert.Equal(3, again.Settings.GetSettingInt("THREAD_POOL_SIZE"));
        Assert.True(again.LocalWindowsVersion > 0);
    }

    [Fact]
    public void TheLicenceIsInvalidWithTheRefusingLibrary()
    {
        // Before any key is set, the shared licence is a trial that has already expired, so it is
        // not valid.
        LorsarixLicense license = TestApp.Shared.License;
        Assert.True(license.IsTrial);
        Assert.True(license.IsExpired);
        Assert.False(license.IsValid);
        try
        {
            // Setting a user and key changes RegisteredUser and clears IsTrial, but IsValid stays
            // false.
            license.SetLicenseInfo("Tester", "SOME-KEY");
            Assert.Equal("Tester", license.RegisteredUser);
            Assert.False(license.IsTrial);
            Assert.False(license.IsValid);
        }
        finally
        {
            // This resets the info in finally, so later tests on the shared app see the plain
            // trial state again even if an assertion fails.
            license.SetLicenseInfo("", "");
        }
    }

    class DatedReport : LorsarixReport
    {
        /// <summary>
        /// The report name label is set so the first printed line is a known value.
        /// </summary>
        public DatedReport() { xrReportName.Text = "Uptime"; }
    }

    [Fact]
    public void ReportPrintsTheHeaderRangeOnlyWhenBothEndsAreSet()
    {
        DatedReport report = new DatedReport();
        StringWriter open = new StringWriter();
        // With neither dStart nor dEnd set, the first line is the name and no "Start:" text
        // appears. The footer still carries a four-part version and a time.
        report.Print(open);
        Assert.Equal("Uptime", open.ToString().Split('\n')[0].Trim());
        Assert.DoesNotContain("Start:", open.ToString());
        Assert.Matches(@"Printed from Lorsarix Network Monitor \d+\.\d+\.\d+\.\d+ at \S+", open.ToString());

        report = new DatedReport { dStart = new DateTime(2026, 1, 2), dEnd = new DateTime(2026, 1, 9) };
        StringWriter dated = new StringWriter();
        report.Print(dated);
        // With both ends set, the first five trimmed lines are: Start:, the start date in the
        // short "d" format, the name, End:, and the end date.
        Assert.Equal(new[] { "Start:", new DateTime(2026, 1, 2).ToString("d"), "Uptime", "End:", new DateTime(2026, 1, 9).ToString("d") },
            dated.ToString().Split('\n').Take(5).Select(l => l.Trim()));
    }
}

[Collection("App")]
public class NotificationTests
{
    [Fact]
    public void SavedNotificationsReadBackUpdateSwitchTypeAndDelete()
    {
        // Reading Shared forces its static start on shared.db before any Notification call touches
        // the database.
        LorsarixApp app = TestApp.Shared;
        Notification n = NotificationTypes.New(NotificationType.Email);
        n.Name = "Ops"; n.Limit = true; n.LimitValue = 3; n.LimitMeasure = Notification.LimitMeasureValue.PerHour;
        // Every generic value column gets a distinct value, so the Fields comparison fails if any
        // column is not saved or read back.
        n.iVal1 = 1; n.iVal2 = 2; n.nVal1 = 1.5m; n.nVal2 = 2.5m; n.cVal1 = "a"; n.cVal2 = "b"; n.mVal1 = "long"; n.mVal2 = "text";
        n.Save();
        Assert.True(n.ID > 0);
        Notification back = Notification.GetByID(n.ID);
        Assert.Equal(Fields(n), Fields(back));
        Assert.Equal("E-mail", back.TypeName);

        back.Name = "Ops team";
        back.Save();
        Assert.Equal("Ops team", Notification.GetByID(n.ID).Name);

        // SwitchType returns an object of the other type. After Save, the same ID reports the new
        // TypeName and keeps every other field.
        Notification switched = back.SwitchType(NotificationType.EventLog);
        switched.Save();
        Notification again = Notification.GetByID(n.ID);
        Assert.Equal("Event Log", again.TypeName);
        // Type is part of Fields and prints as its enum name, so replacing "Email" with "EventLog"
        // is the only difference allowed.
        Assert.Equal(Fields(back).Replace("Email", "EventLog"), Fields(again));
        // A count of exactly one row shows that the switch updated the existing row rather than
        // inserting a second one.
        Assert.Equal(1L, TestApp.Scalar("SELECT COUNT(*) FROM Notifications WHERE cName='Ops team'"));

        // A link row to group 7 is inserted directly, so the assertion after Delete shows that
        // Delete also removes the notification's group links.
        TestApp.Scalar("INSERT INTO NotificationGroup2Notifications (iGroupID, iNotificationID) VALUES(7, @p0)", n.ID);
        again.Delete();
        Assert.Null(Notification.GetByID(n.ID));
        Assert.Equal(0L, TestApp.Scalar("SELECT COUNT(*) FROM NotificationGroup2Notifications WHERE iNotificationID=@p0", n.ID));
    }

    /// <summary>
    /// This joins every persisted field with "|", so one string comparison covers the whole row,
    /// including ID and Type.
    /// </summary>
    static string Fields(Notification n) => string.Join("|", n.ID, n.Name, n.Type, n.Limit, n.LimitValue, n.LimitMeasure, n.iVal1, n.iVal2, n.nVal1, n.nVal2, n.cVal1, n.cVal2, n.mVal1, n.mVal2);

    [Fact]
    public void LimitNamesAndWindows()
    {
        Assert.Equal("Per Hour", Notification.GetLimitMeasureName(Notification.LimitMeasureValue.PerHour));
        // An out-of-range measure such as 9 gets an empty name rather than an exception.
        Assert.Equal("", Notification.GetLimitMeasureName((Notification.LimitMeasureValue)9));
        Notification n = new Notification(null) { LimitValue = 3 };
        // With LimitValue 3, the window back from now is 3 seconds (3/86400 days) for PerSecond
        // and 3 hours (3/24 days) for PerHour. For PerDay and PerWeek it is one day and seven
        // days. The tolerance of 0.0001 days is about 8.6 seconds.
        foreach (var c in new[] { (Notification.LimitMeasureValue.PerSecond, 3.0 / 86400), (Notification.LimitMeasureValue.PerHour, 3.0 / 24), (Notification.LimitMeasureValue.PerDay, 1.0), (Notification.LimitMeasureValue.PerWeek, 7.0) })
        {
            n.LimitMeasure = c.Item1;
            Assert.InRange(DateTime.Now.Subtract(n.GetLimitBeginDate()).TotalDays, c.Item2 - 0.0001, c.Item2 + 0.0001);
        }
    }
}

[Collection("App")]
public class TCPCheckTests
{
    /// <summary>
    /// Port 0 lets the OS choose a free port. The background thread accepts exactly one connection,
    /// runs the handler, disposes the socket, then stops the listener. Being a background thread,
    /// it does not keep the test process alive if nothing connects.
    /// </summary>
    static int Serve(Action<Socket> pHandle)
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        new Thread(() => { using (Socket s = l.AcceptSocket()) pHandle(s); l.Stop(); }) { IsBackground = true }.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    /// <summary>
    /// The 100 ms pause gives the client time to read the text before the handler returns and the
    /// socket is closed.
    /// </summary>
    static void Say(Socket s, string text) { s.Send(Encoding.ASCII.GetBytes(text)); Thread.Sleep(100); }

    static ResourceCheckResult Check(int pPort, ResourceTCPSocket.FailType pFailIf, string pText = "", bool pInteractive = true)
    {
        LorsarixApp app = TestApp.Shared;
        // ResponseTimeout 300 is short enough that the 1500 ms silent server below passes it.
        var r = new ResourceTCPSocket { Name = "probe", Host = "127.0.0.1", Port = pPort, FailIf = pFailIf, ResponseText = pText, ResponseTimeout = 300 };
        r.Save();
        ResourceCheckResult result = r.GetTester().Test(pInteractive);
        // An interactive test records nothing, so there is no history row and dLastCheck stays
        // NULL. A non-interactive one writes one history row in the result's state and sets
        // dLastCheck.
        Assert.Equal(pInteractive ? 0L : 1L, TestApp.Scalar("SELECT COUNT(*) FROM ResourceHistory WHERE iResourceID=@p0 AND iState=@p1", r.ID, (int)result.State));
        Assert.Equal(pInteractive, TestApp.Scalar("SELECT dLastCheck FROM Resources WHERE iID=@p0", r.ID) is DBNull);
        return result;
    }

    [Fact]
    public void ConnectOnlyAndTheResponseText()
    {
        // A server that accepts and closes without sending succeeds when only the connection is
        // required.
        ResourceCheckResult connect = Check(Serve(s => { }), ResourceTCPSocket.FailType.UnableToConnect, "", false);
        Assert.Equal(ResourceState.Success, connect.State);
        Assert.StartsWith("Socket connected and responded in", connect.strInteractiveText);

        // The reply contains "SMTP" and the expected text is "smtp", so the match ignores case.
        Assert.Equal(ResourceState.Success, Check(Serve(s => Say(s, "220 SMTP ready")), ResourceTCPSocket.FailType.ResponseTextNotFound, "smtp").State);
        ResourceCheckResult missing = Check(Serve(s => Say(s, "220 FTP ready")), ResourceTCPSocket.FailType.ResponseTextNotFound, "SMTP", false);
        Assert.Equal(ResourceState.Failure, missing.State);
        // The failure text quotes the expected text, then a CRLF, then the server's whole reply.
        Assert.Equal("Text 'SMTP' is not found in response.\r\nServer responded with '220 FTP ready'", missing.strError);
    }

    [Fact]
    public void ClosedRefusedAndSilentServersFail()
    {
        // A server that shuts down both directions without sending fails with "No Data Received".
        Assert.Equal("No Data Received", Check(Serve(s => s.Shutdown(SocketShutdown.Both)), ResourceTCPSocket.FailType.ResponseTextNotFound, "x", false).strError);

        // Starting and stopping a listener yields a port that was just free and now has nothing
        // listening, so the connect is refused.
        TcpListener gone = new TcpListener(IPAddress.Loopback, 0);
        gone.Start();
        int port = ((IPEndPoint)gone.LocalEndpoint).Port;
        gone.Stop();
        ResourceCheckResult refused = Check(port, ResourceTCPSocket.FailType.UnableToConnect);
        Assert.Equal(ResourceState.Failure, refused.State);
        Assert.Equal("Unable to connect", refused.strError);

        // The server accepts but stays silent past the 300 ms timeout, and the error reported is
        // "Unable to connect".
        Assert.Equal("Unable to connect", Check(Serve(s => Thread.Sleep(1500)), ResourceTCPSocket.FailType.ResponseTextNotFound, "x", false).strError);
    }
}
