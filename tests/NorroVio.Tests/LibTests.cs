/*
 * Covers the NorroVio utility library. The tests exercise stream compression, string encryption,
 * colour brightness, licence flags and a licence that yields nothing for its key. They also cover
 * a raw HTTP GET to a local listener, registry nodes, date and collection helpers, the startup
 * callback and the thread pool. The HTTP test binds loopback port 80, and the registry test writes
 * under a product key named by a new Guid, so each run starts without stored values. The Pool
 * subclass reads the base class's WorkQueue and WorkerThreads under the queue's SyncRoot to count
 * queued and running items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NorroVio;
using NorroVio.Conversions;
using SeriousBit.Licensing;
using Xunit;

public class LibTests
{
    [Fact]
    public void CompressRoundTripAndDecompressedSize()
    {
        // 5000 repeated bytes plus a short tail must pack smaller than the input.
        byte[] data = Encoding.ASCII.GetBytes(new string('x', 5000) + "tail");
        MemoryStream packed = new MemoryStream();
        Compress.CompressStream(new MemoryStream(data), packed, null);
        Assert.True(packed.Length < data.Length);

        packed.Position = 0;
        // GetDecompressedSize reads the original length and leaves the position at 0, so
        // DeCompressStream can then read from the start.
        Assert.Equal(data.Length, Compress.GetDecompressedSize(packed));
        Assert.Equal(0, packed.Position);
        MemoryStream restored = new MemoryStream();
        Compress.DeCompressStream(packed, restored, null);
        Assert.Equal(data, restored.ToArray());

        packed = new MemoryStream();
        // An empty input packs and unpacks to an empty stream.
        Compress.CompressStream(new MemoryStream(), packed, null);
        packed.Position = 0;
        restored = new MemoryStream();
        Compress.DeCompressStream(packed, restored, null);
        Assert.Equal(0, restored.Length);
        // Seven bytes that CompressStream did not produce make GetDecompressedSize throw.
        Assert.Throws<Exception>(() => Compress.GetDecompressedSize(new MemoryStream(new byte[7])));
    }

    [Fact]
    public void CryptoRoundTrip()
    {
        string secret = Crypto.Encrypt("p@ssw0rd");
        Assert.NotEqual("p@ssw0rd", secret);
        Assert.Equal("p@ssw0rd", Crypto.Decrypt(secret));
        // Decrypting an empty string gives an empty string.
        Assert.Equal("", Crypto.Decrypt(""));
    }

    [Fact]
    public void ModifyBrightnessScalesLightness()
    {
        // Pure red has HSL lightness 0.5. Scaling by 0.5 gives 0.25, which converts to red 127.5
        // and is stored as 127.
        Assert.Equal(Color.FromArgb(127, 0, 0).ToArgb(), HSL.ModifyBrightness(Color.FromArgb(255, 0, 0), 0.5).ToArgb());
        // 200 grey times 3 would pass full lightness, so it is clamped to white. A factor of 0
        // gives black for any colour.
        Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), HSL.ModifyBrightness(Color.FromArgb(200, 200, 200), 3).ToArgb());
        Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), HSL.ModifyBrightness(Color.FromArgb(10, 90, 200), 0).ToArgb());
    }

    class AppLicense : NorroVio.License
    {
        protected override string PublicKey => "public";
        protected override long[] BadKeys => new long[0];
        public override string LicenseKey => "ANY-KEY-AT-ALL";
        protected override TrialLicense AppTrialLicense => new TrialLicense();
    }

    [Fact]
    public void FlagsRoundTripAndTheRefusingLicenceGivesNothing()
    {
        LicenseFlags5Bit flags = new LicenseFlags5Bit { bOption1 = true, bOption3 = true, bOption5 = true };
        // Options 1, 3 and 5 are bits worth 1, 4 and 16 from either end, a total of 21, which is
        // the base-36 digit L. The constructor from 'L' restores the same options.
        Assert.Equal('L', flags.GetBase36());
        LicenseFlags5Bit back = new LicenseFlags5Bit('L');
        Assert.True(back.bOption1 && !back.bOption2 && back.bOption3 && !back.bOption4 && back.bOption5);
        Assert.False(new LicenseFlags5Bit().bAnyOptionSelected);
        // '*' is not a base-36 digit, so the conversion throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => Base36.Base36DigitToNumber('*'));

        using (AppLicense lic = new AppLicense())
        {
            // With this licence, no options are selected, the info at index 3 is empty and the
            // expiration date is already past.
            Assert.False(lic.Get5BitOptions().bAnyOptionSelected);
            Assert.Equal("", lic.GetInfoAtIndex(3));
            Assert.True(lic.ExpirationDate < DateTime.Now);
        }
    }

    [Fact]
    public void RawHttpGetReadsUntilTheServerCloses()
    {
        // Port 80 is needed because GetResponseFromRawHTTPGet takes only a host and a path.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 80);
        listener.Start();
        string request = null;
        Thread server = new Thread(() =>
        {
            using (TcpClient c = listener.AcceptTcpClient())
            {
                NetworkStream s = c.GetStream();
                byte[] buf = new byte[256];
                // The server reads once, up to 256 bytes, sends a 3000-byte body and closes when
                // the client is disposed.
                request = Encoding.ASCII.GetString(buf, 0, s.Read(buf, 0, buf.Length));
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n" + new string('z', 3000));
                s.Write(reply, 0, reply.Length);
            }
        });
        server.Start();
        try
        {
            string response = NetLib.GetResponseFromRawHTTPGet("127.0.0.1", "/status");
            Assert.StartsWith("HTTP/1.0 200 OK", response);
            // The whole 3000-byte body arriving shows that the reader keeps going until the server
            // closes, not just for one read.
            Assert.EndsWith(new string('z', 3000), response);
            // The request is only the GET line with the path and a blank line, with no version and
            // no headers.
            Assert.Equal("GET /status\r\n\r\n", request);
        }
        finally
        {
            // The join is timed and sits in finally, so a failed assertion still stops the
            // listener and frees port 80.
            server.Join(5000);
            listener.Stop();
        }
    }

    [Fact]
    public void RegistryNodesKeepTheirValues()
    {
        string product = "Test " + Guid.NewGuid();
        RAL ral = new RAL("Dorlania Software Tests", product);
        // Values not yet stored return the default passed in.
        Assert.Equal(12, ral.GetIntValue("Port", 12));
        Assert.True(ral.GetBoolValue("Flag", true));
        ral.SetIntValue("Port", 99);
        // Flag is stored as int 0 and reads back false through GetBoolValue.
        ral.SetIntValue("Flag", 0);
        ral.GetSubKeyNode("Form").SetIntValue("top", 5);

        RAL again = new RAL("Dorlania Software Tests", product);
        Assert.Equal(99, again.GetIntValue("Port", 12));
        Assert.False(again.GetBoolValue("Flag", true));
        Assert.Equal(5, again.GetSubKeyNode("Form").GetIntValue("top", -1));
        // "top" was written under the Form subkey only, so the product node itself does not have
        // it.
        Assert.Equal(-1, again.GetIntValue("top", -1));
    }

    enum Shade { [Description("Light grey")] Light, Dark }

    [Fact]
    public void DateTimeHelpersAndExtensionMethods()
    {
        DateTime friday = new DateTime(2026, 12, 11, 15, 30, 0);
        // From a Friday at 15:30, the next Monday is three days later at the same time, and asking
        // for Friday returns the same date.
        Assert.Equal(new DateTime(2026, 12, 14, 15, 30, 0), friday.FindNextDay(DayOfWeek.Monday));
        Assert.Equal(friday, friday.FindNextDay(DayOfWeek.Friday));
        Assert.Equal(new DateTime(2026, 12, 11, 8, 5, 2), friday.DateWithTime(8, 5, 2));

        DateTime a = friday, b = friday.AddHours(1), c = friday.AddHours(2);
        Assert.True(DateTimeUtils.TimeBetween(a, a, b));
        // By default the range includes its start. The extra true argument excludes it, so a is no
        // longer between a and b.
        Assert.False(DateTimeUtils.TimeBetween(a, a, b, true));
        Assert.True(DateTimeUtils.TimesIntersect(a, c, b, c.AddHours(1)));
        Assert.True(DateTimeUtils.TimesIntersect(b, c, a, c));
        // Ranges that only touch at b do not intersect. Overlapping ranges, ranges where one
        // contains the other, and ranges with the same start do.
        Assert.False(DateTimeUtils.TimesIntersect(a, b, b, c));
        Assert.True(DateTimeUtils.TimesIntersect(a, b, a, c));

        // Commas, spaces and "!" all split words, and the empty piece between the two commas is
        // not counted.
        Assert.Equal(3, "one,, two!three".GetWordCount());
        Assert.Equal("Light grey", Shade.Light.GetDescription());
        // A member without a Description attribute falls back to its own name.
        Assert.Equal("Dark", Shade.Dark.GetDescription());
        IDictionary<string, int> d = new Dictionary<string, int> { { "k", 1 } };
        Assert.Equal(1, d.GetValueOrDefault("k", 5));
        Assert.Equal(5, d.GetValueOrDefault("x", 5));
        // The factory overload calls the factory only for a missing key, so the throwing factory
        // is never run.
        Assert.Equal(1, d.GetValueOrDefault("k", () => throw new Exception("evaluated")));
        Assert.Equal(6, d.GetValueOrDefault("x", () => 6));
    }

    [Fact]
    public void StartupCallbackReachesItsListeners()
    {
        AppStartupCallback cb = new AppStartupCallback();
        // Triggering with no listeners does not throw, and a listener added later sees only later
        // statuses.
        cb.TriggerCallback("nobody listens");
        List<string> seen = new List<string>();
        cb.OnCallback += (s, e) => seen.Add(e.strStatus);
        cb.TriggerCallback("Opening database");
        Assert.Equal(new[] { "Opening database" }, seen);
    }

    class Pool : NorroVio.ThreadPool
    {
        public Pool(int n) : base(n) { }
        public int Queued { get { lock (((System.Collections.ICollection)WorkQueue).SyncRoot) return WorkQueue.Count; } }
        public int Busy { get { lock (((System.Collections.ICollection)WorkQueue).SyncRoot) return WorkerThreads.FindAll(w => w.CurrentWorkItem != null).Count; } }
    }

    [Fact]
    public void ThreadPoolRunsQueuedItemsAndStartsNothingAfterStop()
    {
        Pool pool = new Pool(2);
        ManualResetEvent gate = new ManualResetEvent(false);
        int done = 0;
        // Every item waits on the gate, and item 0 throws after the gate opens.
        WaitCallback work = p => { gate.WaitOne(); if ((int)p == 0) throw new Exception("fails"); Interlocked.Increment(ref done); };
        for (int i = 0; i < 5; i++) pool.QueueWorkItem(work, i);
        for (int i = 0; i < 50 && pool.Busy < 2; i++) Thread.Sleep(20);
        Assert.Equal(2, pool.Busy);
        // Two workers each hold a blocked item, so three of the five items wait in the queue.
        Assert.Equal(3, pool.Queued);
        gate.Set();
        for (int i = 0; i < 100 && (done < 4 || pool.Busy > 0); i++) Thread.Sleep(20);
        // Items 1 to 4 complete after item 0 throws, so a failing item does not stop the workers.
        Assert.Equal(4, done);

        gate.Reset();
        pool.QueueWorkItem(work, 7);
        pool.QueueWorkItem(work, 8);
        pool.QueueWorkItem(work, 9);
        for (int i = 0; i < 50 && pool.Busy < 2; i++) Thread.Sleep(20);
        // Once both workers are busy, clearing drops the third of the new items before it starts.
        pool.ClearWorkQueue();
        Assert.Equal(0, pool.Queued);
        gate.Set();
        pool.StopAllThreads();
        pool.QueueWorkItem(work, 10);
        Thread.Sleep(100);
        // Only the two running items finish, taking done from 4 to 6. Item 10, queued after
        // StopAllThreads, neither runs nor stays queued.
        Assert.Equal(6, done);
        Assert.Equal(0, pool.Queued);
    }
}
