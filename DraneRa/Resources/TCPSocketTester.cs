/*
 * Checks a TCP resource by opening an IPv4 stream socket to its host and port and timing the
 * attempt. The resource's FailIf setting chooses the rule. UnableToConnect succeeds as soon as the
 * connection is made. ResponseTextNotFound reads one reply and succeeds only if it contains
 * ResponseText, ignoring case. A socket error becomes a failure reading "Unable to connect", any
 * other exception becomes a failure carrying its message, and ThreadAbortException propagates. A
 * FailIf value that neither case handles leaves the result with its default fields.
 */
namespace DraneRa.Resources
{
	using System;

	/// <summary>
	/// The ResourceCheck for TCP Socket Resources
	/// </summary>
	public class TCPSocketTester : ResourceTester
	{
		/// <summary>
		/// A shortcut to get the object as a TCP socket resource
		/// </summary>
		private ResourceTCPSocket _ResourceTCPSocket { get { return (ResourceTCPSocket)_Resource; } }

		/// <summary>
		/// Initializes a new instance of the TCPSocket test.
		/// </summary>
		/// <param name="pResource"></param>
		public TCPSocketTester(ResourceTCPSocket pResource) : base(pResource) { }
		/// <summary>
		/// Executes a tcp socket test.
		/// </summary>
		protected override ResourceCheckResult CoreTest()
		{
			LorsarixLog.Write("Checking {0} on port {1}", _ResourceTCPSocket.Host, _ResourceTCPSocket.Port);

			ResourceCheckResult crRet = new ResourceCheckResult();

			try
			{
				// The clock starts before the socket is created, so dData covers connect time and,
				// in text mode, the wait for the reply as well.
				DateTime dStart = DateTime.Now;

				using (System.Net.Sockets.Socket sock = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
				{
					NorroVio.Log.Write("Attempting to connect to {0} on tcp {1}", _ResourceTCPSocket.Host, _ResourceTCPSocket.Port);

					sock.Connect(_ResourceTCPSocket.Host, _ResourceTCPSocket.Port);

					if (sock.Connected)
					{
						NorroVio.Log.Write("CONNECTED!");

						switch (_ResourceTCPSocket.FailIf)
						{
							case ResourceTCPSocket.FailType.UnableToConnect:
								crRet.State = ResourceState.Success;
								crRet.dData = DateTime.Now.Subtract(dStart).TotalMilliseconds;
								crRet.strInteractiveText = string.Format("Socket connected and responded in {0}ms.", Convert.ToInt32(crRet.dData));
								break;
							case ResourceTCPSocket.FailType.ResponseTextNotFound:
								// ReceiveTimeout is in milliseconds. If no data arrives within
								// that time, Receive throws a SocketException, which the catch
								// below reports as "Unable to connect" rather than as missing
								// text.
								sock.ReceiveTimeout = _ResourceTCPSocket.ResponseTimeout;

								byte[] l_arBuffer = new byte[4096];

								NorroVio.Log.Write("Attempting to read from response buffer");

								// There is only one Receive call, which returns at most 4096
								// bytes. Text arriving in a later segment or beyond the buffer is
								// never searched.
								int iLen = sock.Receive(l_arBuffer);
								// Receive returns 0 when the peer has closed the connection
								// without sending anything.
								if (iLen > 0)
								{
									// ASCII decoding turns bytes above 127 into '?', so
									// ResponseText should be plain ASCII to be matched.
									string l_strData = System.Text.Encoding.ASCII.GetString(l_arBuffer, 0, iLen);

									NorroVio.Log.Write("Response received: {0}", l_strData);

									if (-1 == l_strData.IndexOf(_ResourceTCPSocket.ResponseText, StringComparison.InvariantCultureIgnoreCase))
									{
										crRet.State = ResourceState.Failure;
										crRet.dData = DateTime.Now.Subtract(dStart).TotalMilliseconds;
										crRet.strError = "Text '" + _ResourceTCPSocket.ResponseText + "' is not found in response.\r\nServer responded with '" + l_strData + "'";
									}
									else
									{
										crRet.State = ResourceState.Success;
										crRet.dData = DateTime.Now.Subtract(dStart).TotalMilliseconds;
										crRet.strInteractiveText = string.Format("Socket connected and responded in {0}ms", Convert.ToInt32(crRet.dData));
									}
								}
								else
								{
									crRet.State = ResourceState.Failure;
									crRet.dData = DateTime.Now.Subtract(dStart).TotalMilliseconds;
									crRet.strError = "No Data Received";
								}
								break;
						}
					}
					else
					{
						crRet.State = ResourceState.Failure;
						crRet.dData = DateTime.Now.Subtract(dStart).TotalMilliseconds;
						crRet.strError = "Unable to connect";
					}

					// Both directions are shut down before the using block disposes the socket.
					sock.Shutdown(System.Net.Sockets.SocketShutdown.Both);
				}
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				// SocketException results leave dData unset, so no elapsed time is recorded for
				// them.
				LorsarixLog.Write("SocketException: {0}", ex.ToString());

				crRet.State = ResourceState.Failure;
				crRet.strInteractiveText = "Unable to connect";
				crRet.strError = "Unable to connect";
			}
			catch (System.Threading.ThreadAbortException ex)
			{
				// This is caught separately so that the general handler below never turns a thread
				// abort into a Failure result.
				throw (ex);
			}
			catch (Exception ex)
			{
				LorsarixLog.Write("Exception: {0}", ex.ToString());

				crRet.State = ResourceState.Failure;
				crRet.strError = ex.Message;
			}

			return (crRet);
		}
	}
}
