/*
 * Fetches a page by sending a hand-written request over a raw TCP connection to port 80, and
 * returns whatever the server sends back as ASCII text.
 */
namespace NorroVio
{
    using System;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    public class NetLib
    {
        public static string GetResponseFromRawHTTPGet(string pHost, string pPath)
        {
            // Timeouts: 5 s to connect, 5 s for each socket send or receive, and 15 s for the
            // first response bytes.
            int TimeOut = 15 * 1000;
            using (TcpClient client = new TcpClient())
            {
                client.SendTimeout = 5000;
                client.ReceiveTimeout = 5000;

                var result = client.BeginConnect(pHost, 80, null, null);

                var success = result.AsyncWaitHandle.WaitOne(5000);
                if (!success)
                {
                    throw new Exception("Connection timed out");
                }
                using (NetworkStream ns = client.GetStream())
                {
                    // The request is a GET line holding only the path, followed by a blank line;
                    // pPath is sent as given.
                    byte[] arrText = Encoding.ASCII.GetBytes("GET " + pPath + "\r\n\r\n");

                    ns.Write(arrText, 0, arrText.Length);
                    DateTime tWaitStart = DateTime.Now;
                    // Polls every 50 ms until data arrives or 15 seconds pass.
                    while (!ns.DataAvailable)
                    {
                        Thread.Sleep(50);
                        if (DateTime.Now.Subtract(tWaitStart).TotalMilliseconds > TimeOut)
                        {
                            throw new Exception("Server Timed Out");
                        }
                    }

                    return GetAllBytesAsString(ns);
                }
            }
        }

        private static string GetAllBytesAsString(NetworkStream pStream)
        {
            StringBuilder sb = new StringBuilder("");
            if (pStream.CanRead)
            {
                // Read to end of the data that is available
                byte[] readBuffer = new byte[1024];
                int numberOfBytesRead = 0;
                // Incoming message may be larger than the buffer size.
                do
                {
                    // Read returns 0 only when the server closes the connection, so this reads
                    // until the close; a pause longer than the receive timeout throws instead.
                    numberOfBytesRead = pStream.Read(readBuffer, 0, readBuffer.Length);
                    sb.Append(Encoding.ASCII.GetString(readBuffer, 0, numberOfBytesRead));
                }
                while (numberOfBytesRead > 0);
            }
            return sb.ToString();
        }
    }
}
