/*
 * Wraps a Socket in a small state machine for client and server use with blocking waits and
 * timeouts. A connect takes two steps: ConnectStart begins an asynchronous connect, and
 * ConnectComplete waits on it and moves the state to CONNECTED. SSL is layered on the same way
 * through the SSL start/complete pairs, replacing mStream with an SslStream. Once connected, Recv
 * and Send poll first and then use mStream if one exists, or the raw socket otherwise. Most
 * failures call Close, which drops the socket and stream and returns the state to NONE.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Lorletor.Utils
{
	public abstract class NetSocket : IDisposable
	{
		public enum STATE
		{
			NONE=0,
			CONNECTING=1,
			CONNECTED=2,
			SSLCONNECTING=3,
			SSLACCEPTING=4,
			LISTENING=5
		}

		/// <summary>
		/// Thrown once the peer is found to have closed the connection; the socket has already been
		/// closed by then.
		/// </summary>
		public class Exception_Closed : Exception
		{
			public Exception_Closed() : base(Utils.Properties.Resources.Net_ConnectionClosed)
			{}
		}

		public class SSLStartException : Exception
		{
			public X509Certificate RemoteCertificate { get; private set; }
			public SSLStartException(string message, X509Certificate remoteCert) : base(message)
			{
				RemoteCertificate = remoteCert;
			}
		}

		/// <summary>
		/// Adding UNDERLYINGTIMEOUTEXTRA to this, as TimeOutMS does for the socket timeouts, gives
		/// exactly int.MaxValue, so the sum does not overflow.
		/// </summary>
		public const int INFINITE_TIMEOUT = int.MaxValue-1000;
		public const int DEFAULT_TIMEOUT = 30*1000;
		/// <summary>
		/// Added to TimeOutMS for the raw socket's SendTimeout and ReceiveTimeout; xIsBlocking also
		/// multiplies by it to turn milliseconds into Poll's microseconds.
		/// </summary>
		protected const int UNDERLYINGTIMEOUTEXTRA = 1000;

		/// <summary>
		/// Host name or IP text recorded at connect time and used as the target host for SSL client
		/// authentication; Close clears it.
		/// </summary>
		protected string mNetClientHost = string.Empty;
		protected int mTimeOutMS = DEFAULT_TIMEOUT;
		protected Socket mNet;
		protected SslStream mSSL;
		protected Stream mStream;
		protected IAsyncResult mConnectResult;
		protected IAsyncResult mSSLResult;
		/// <summary>
		/// Set by ConnectSSLStart; selects which rule the certificate validation callback applies.
		/// </summary>
		protected bool mSSLStartVerifyRemoteCert;
		/// <summary>
		/// Subject of the last certificate the callback rejected, exposed through
		/// LastBadRemoteCertificate; Close does not clear it.
		/// </summary>
		protected string mLastBadRemoteCert;

		public delegate bool ProcessCertificate(X509Certificate cert);
		/// <summary>
		/// Consulted only when verification is on and the policy check reported errors; returning
		/// true accepts the certificate anyway.
		/// </summary>
		public event ProcessCertificate OnValidateCertiticate;

		public abstract void Listen(IPEndPoint ep);
		public abstract void Listen(ushort localPort);
		protected abstract Socket xCreateSocket(AddressFamily family);

		//--------------------------------------------

		public NetSocket()
		{
			State = STATE.NONE;
			BlockTimeMs = 0;
		}

		/// <summary>
		/// Wraps a socket that is already connected or accepted. BlockTimeMs and TimeOutMS are
		/// copied from parent, so an accepted connection inherits the listener's settings; because
		/// mNet is already set, setting TimeOutMS also applies the socket timeouts.
		/// </summary>
		public NetSocket(Socket sock, STATE state, NetSocket parent)
		{
			mNet = sock;
			State = state;
			BlockTimeMs = 0;
			if(parent != null)
			{
				BlockTimeMs	= parent.BlockTimeMs;
				TimeOutMS		= parent.TimeOutMS;
			}
		}

		public void Dispose()
		{
			Close();
		}

		// ---------------------------------------------

		public STATE State { get; set; }
		//PROBLEM.1: "For Blocking sockets, the Poll method can be used to determine the status of the socket."
		//PROBLEM.2: Does nothing for long sends!!!
		public int BlockTimeMs { get; set; }
		/// <summary>
		/// Negative values are clamped to 0. Setting it also updates an existing stream and socket:
		/// for example, 30000 gives the stream 30000 ms and the socket 31000 ms.
		/// </summary>
		public int TimeOutMS
		{
			get{ return mTimeOutMS; }
			set
			{
				mTimeOutMS = value;
				if(mTimeOutMS < 0) mTimeOutMS = 0;

				//override
				if(mStream != null)
					mStream.ReadTimeout = mStream.WriteTimeout = mTimeOutMS;
				if(mNet != null)
				{
					mNet.SendTimeout = mNet.ReceiveTimeout = mTimeOutMS + UNDERLYINGTIMEOUTEXTRA;
				}
			}
		}

		public bool IsConnecting { get{ return State == STATE.CONNECTING; } }
		public bool IsSSLConnecting { get{ return State == STATE.SSLCONNECTING; } }
		public bool IsSSLAccepting { get{ return State == STATE.SSLACCEPTING; } }
		public bool IsConnected { get{ return State == STATE.CONNECTED; } }
		public bool IsSSL { get{ return State == STATE.CONNECTED && mSSL != null; } }
		public bool IsListening { get{ return State == STATE.LISTENING; } }
		public bool IsActive { get{ return (State != STATE.NONE); } }

		/// <summary>
		/// The port is cast through ushort. With no socket these members report port 0 and
		/// IPAddress.Any.
		/// </summary>
		public virtual int RemotePort
		{
			get{ return mNet == null? 0 : (ushort)((IPEndPoint)mNet.RemoteEndPoint).Port; }
		}
		public virtual int LocalPort
		{
			get{ return mNet == null? 0 : (ushort)((IPEndPoint)mNet.LocalEndPoint).Port; }
		}
		public virtual IPAddress RemoteIP
		{
			get{ return mNet == null? IPAddress.Any : ((IPEndPoint)mNet.RemoteEndPoint).Address; }
		}
		public virtual IPAddress LocalIP
		{
			get{ return mNet == null? IPAddress.Any : ((IPEndPoint)mNet.LocalEndPoint).Address; }
		}
		public virtual IPEndPoint RemoteIPEndPoint
		{
			get{ return mNet == null? new IPEndPoint(IPAddress.Any, 0) : (IPEndPoint)mNet.RemoteEndPoint; }
		}
		public virtual IPEndPoint LocalIPEndPoint
		{
			get{ return mNet == null? new IPEndPoint(IPAddress.Any, 0) : (IPEndPoint)mNet.LocalEndPoint; }
		}

		/// <summary>
		/// True when the remote and local addresses are equal, as with loopback connections; false
		/// when there is no socket.
		/// </summary>
		public bool IsLocalConnection
		{
			get
			{
				if(mNet == null)
					return false;
				else   
					return RemoteIP.Equals(LocalIP);
			}
		}

		public string LastBadRemoteCertificate { get{ return mLastBadRemoteCert; } }

		// ---------------------------------------------

		//"host" is NOT the same as IP!
		public IAsyncResult ConnectStart(IPAddress remoteIP, int port)
		{
		return xConnectStart(null, remoteIP, port, true);
		}
		public IAsyncResult ConnectStart(string hostOrIP, int port)
		{
		// The string goes to BeginConnect as a host and is also recorded for SSL; the socket is
		// created as IPv4.
		return xConnectStart(hostOrIP, null, port, true);
		}
		/// <summary>
		/// Waits without a limit, because WaitOne(-1) means infinite.
		/// </summary>
		public void ConnectCompleteBlock()
		{
			ConnectComplete(-1);
		}
		/// <summary>
		/// Returns true at once if already connected. Returns false if the wait times out with the
		/// connect still pending; the state stays CONNECTING, so the call can be repeated. If the
		/// connect fails, it closes everything and rethrows.
		/// </summary>
		public bool ConnectComplete(int waitTimeOutMS)
		{
			if(State == STATE.CONNECTED)
				return true;
			if(State != STATE.CONNECTING || mConnectResult == null)
				throw new InvalidOperationException();

			try
			{
				if(!mConnectResult.AsyncWaitHandle.WaitOne(waitTimeOutMS))
					return false;
				mNet.EndConnect(mConnectResult);
				mConnectResult.AsyncWaitHandle.Close();
				State = STATE.CONNECTED;
				mConnectResult = null;
				return true; //done
			}
			catch
			{
				mConnectResult.AsyncWaitHandle.Close();
				Close();
				throw;
			}
		}
		/// <summary>
		/// Needs a pending connect. Close abandons it and resets the state to NONE, and any
		/// exception from the trailing complete call is ignored.
		/// </summary>
		public void ConnectCancel()
		{
			if(State != STATE.CONNECTING || mConnectResult == null)
				throw new InvalidOperationException();
			Close();
			try{ ConnectCompleteBlock(); }catch{}
		}


		/// <summary>
		/// Needs a plain CONNECTED socket and returns null if SSL already exists. The stream must
		/// be obtained before the state changes, because ObtainStream requires CONNECTED. The new
		/// SslStream becomes mStream, so later Recv and Send go through SSL, and client
		/// authentication targets mNetClientHost.
		/// </summary>
		public virtual IAsyncResult ConnectSSLStart(bool verifyRemoteCert)
		{
			if(State != STATE.CONNECTED)
				throw new InvalidOperationException(Utils.Properties.Resources.Net_NotConnected);
			//already started?
			if(mSSL != null)
				return null;

			Stream st = ObtainStream();
			mSSLStartVerifyRemoteCert = verifyRemoteCert;
			mLastBadRemoteCert = null;

			//do SSL connect
			mStream = mSSL = new SslStream(st, false, xRemoteCertificateValidationCallback);
			mSSLResult = mSSL.BeginAuthenticateAsClient(mNetClientHost, null, null);
			State	= STATE.SSLCONNECTING;

			return mSSLResult;
		}//ConnectSSLStart()
		public virtual void ConnectSSLCompleteBlock()
		{
			ConnectSSLComplete(-1);
		}
		/// <summary>
		/// Same wait rules as ConnectComplete. On success the SslStream gets TimeOutMS for reads
		/// and writes and the state returns to CONNECTED.
		/// </summary>
		public virtual bool ConnectSSLComplete(int waitTimeOutMS)
		{
			//fast resolve
			if(State == STATE.CONNECTED && mSSL != null)
				return true;
			if(State != STATE.SSLCONNECTING || mSSLResult == null)
				throw new InvalidOperationException();

			try
			{
				if(!mSSLResult.AsyncWaitHandle.WaitOne(waitTimeOutMS))
					return false;
				mSSL.EndAuthenticateAsClient(mSSLResult);
				mSSLResult.AsyncWaitHandle.Close();
				//set timeouts
				mSSL.WriteTimeout = TimeOutMS;
				mSSL.ReadTimeout = TimeOutMS;
				State		= STATE.CONNECTED;
				mSSLResult	= null;
				return true;
			}
			catch
			{
				mSSLResult.AsyncWaitHandle.Close();
				Close();
				throw;
			}
		}//ConnectSLComplete()

		/// <summary>
		/// Server side: wraps the stream in an SslStream with default certificate validation and
		/// begins authenticating with cert. The state stays SSLACCEPTING until AcceptSSLComplete
		/// finishes.
		/// </summary>
		public virtual IAsyncResult AcceptSSLStart(X509Certificate2 cert)
		{
			if(State != STATE.CONNECTED)
				throw new InvalidOperationException(Utils.Properties.Resources.Net_NotConnected);
			//already done?
			if(mSSL != null)
				return null;

			Stream st = ObtainStream();
			mStream = mSSL = new SslStream(st);
			mSSLResult = mSSL.BeginAuthenticateAsServer(cert, null, null);
			State = STATE.SSLACCEPTING;
			return mSSLResult;
		}
		public virtual void AcceptSSLCompleteBlock()
		{
			AcceptSSLComplete(-1);
		}
		public virtual bool AcceptSSLComplete(int waitTimeOutMS)
		{
			//fast resolve
			if(State == STATE.CONNECTED && mSSL != null)
				return true;
			if(State != STATE.SSLACCEPTING || mSSLResult == null)
				throw new InvalidOperationException();

			try
			{
				if(!mSSLResult.AsyncWaitHandle.WaitOne(waitTimeOutMS))
					return false;
				mSSL.EndAuthenticateAsServer(mSSLResult);
				mSSLResult.AsyncWaitHandle.Close();
				//set timeouts
				mSSL.WriteTimeout = TimeOutMS;
				mSSL.ReadTimeout = TimeOutMS;
				State		= STATE.CONNECTED;
				mSSLResult	= null;
				return true;
			}
			catch
			{
				mSSLResult.AsyncWaitHandle.Close();
				Close();
				throw;
			}
		}

		/// <summary>
		/// Returns 0, leaving the connection open, when the poll finds nothing readable or the read
		/// times out (an IOException wrapping TimedOut or WouldBlock). A zero-byte read means the
		/// peer closed, so it closes and throws Exception_Closed. Other errors close the socket and
		/// rethrow if it was still connected, and otherwise become Exception_Closed.
		/// </summary>
		public int Recv(byte[] data, int index, int size)
		{
			if(State != STATE.CONNECTED)
				throw new InvalidOperationException(Utils.Properties.Resources.Net_NotConnected);
			try
			{
				//blocked
				if(xIsBlocking(true))
					return 0;

				if(mStream != null)
					size = mStream.Read(data, index, size);
				else
					size = mNet.Receive(data, index, size, SocketFlags.None);
				if(size == 0)
					throw new Exception_Closed();
				return size;
			}
			catch(IOException exc)
			{
				SocketException senet = exc.InnerException as SocketException;
				if(senet != null)
				{
					if(senet.SocketErrorCode == SocketError.TimedOut || senet.SocketErrorCode == SocketError.WouldBlock)
						return 0;
				}

				Close();
				throw;
			}
			catch(Exception_Closed)
			{
				Close();
				throw;
			}
			catch
			{
				bool conn = mNet.Connected;
				Close();
				if(conn)
					throw;
				else
					throw new Exception_Closed();
			}
		}

		/// <summary>
		/// Follows the same 0-return and error rules as Recv. Through a stream the whole buffer is
		/// written and flushed and size comes back unchanged; on the raw socket the count reported
		/// by Socket.Send is returned.
		/// </summary>
		public int Send(byte[] data, int index, int size)
		{
			if(State != STATE.CONNECTED)
				throw new InvalidOperationException(Utils.Properties.Resources.Net_NotConnected);
			try
			{
				//blocked
				if(xIsBlocking(false))
					return 0;

				if(mStream != null)
				{
					mStream.Write(data, index, size);
					mStream.Flush();
				}
				else
					size = mNet.Send(data, index, size, SocketFlags.None);
				if(size == 0)
					throw new Exception_Closed();
				return size;
			}
			catch(IOException exc)
			{
				SocketException senet = exc.InnerException as SocketException;
				if(senet != null)
				{
					if(senet.SocketErrorCode == SocketError.TimedOut || senet.SocketErrorCode == SocketError.WouldBlock)
						return 0;
				}

				Close();
				throw;
			}
			catch(Exception_Closed)
			{
				Close();
				throw;
			}
			catch
			{
				bool conn = mNet.Connected;
				Close();
				if(conn)
					throw;
				else
					throw new Exception_Closed();
			}
		}

		/// <summary>
		/// Creates the NetworkStream lazily with ownsSocket false, so closing the stream leaves
		/// closing the socket to Close. Once SSL is set up, it returns the SslStream instead.
		/// </summary>
		public Stream ObtainStream()
		{
			if(State != STATE.CONNECTED)
				throw new InvalidOperationException(Utils.Properties.Resources.Net_NotConnected);
			if(mStream != null)
				return mStream;

			mStream = new NetworkStream(mNet, false);
			mStream.WriteTimeout = TimeOutMS;
			mStream.ReadTimeout = TimeOutMS;
			return mStream;
		}

		/// <summary>
		/// Closes the stream before the socket and resets the connection fields and state, so the
		/// object can be reused for a new connect or listen; errors while closing are swallowed.
		/// </summary>
		public void Close()
		{
			try
			{
				if(mStream != null)
				{
					mStream.Close();
					mStream = null;
				}

				if(mNet != null)
				{
					mNet.Close();
					mNet = null;
				}
				mSSL		= null;
				State		= STATE.NONE;
				mNetClientHost	= string.Empty;
				mConnectResult	= null;
				mSSLResult 	= null;
				mSSLStartVerifyRemoteCert = false;
			}
			catch
			{}
		}

		/// <summary>
		/// Shuts down only while connected; errors are ignored.
		/// </summary>
		public void Shutdown()
		{
			try
			{
				if(mNet != null && IsConnected)
					mNet.Shutdown(SocketShutdown.Both);
			}
			catch
			{}
		}

		public void ShutdownAndClose()
		{
			try
			{
				if(mNet != null)
				{
					if(IsConnected)
						mNet.Shutdown(SocketShutdown.Both);
					Close();
				}
			}
			catch{}
		}
		// ----------------------------------------------

		protected IAsyncResult xConnectStart(string remoteHost, IPAddress remoteIP, int port, bool recordClientHost)
		{
			// Refuses to start while a connect is pending. Otherwise it closes any previous
			// socket, so a connected or listening object can be reused. The socket family comes
			// from the IP, or IPv4 when a host name is given, and recordClientHost stores the
			// host, or the IP's text, for SSL.
			if(IsConnecting)
				throw new InvalidOperationException(Utils.Properties.Resources.Gen_ActionAlreadyProcessing);
			//close socket
			Close();

			try
			{
				//create socket
				if(remoteIP != null)
					mNet = xCreateSocket(remoteIP.AddressFamily);
				else
					mNet = xCreateSocket(AddressFamily.InterNetwork);
				mNet.SendTimeout = mNet.ReceiveTimeout = mTimeOutMS + UNDERLYINGTIMEOUTEXTRA;
				if(recordClientHost)
					mNetClientHost	= remoteHost ?? remoteIP.ToString();
				//begin connecting
				if(remoteIP != null)
					mConnectResult = mNet.BeginConnect(remoteIP, port, null, null);
				else
					mConnectResult = mNet.BeginConnect(remoteHost, port, null, null);
				State = STATE.CONNECTING;
				//return
				return mConnectResult;
			}
			catch
			{
				Close();
				throw;
			}
		}//xConnectStart()

		//recvMode == false - send
		//returns true if send/recv will block
		protected bool xIsBlocking(bool recvMode)
		{
			// Waits the shorter of BlockTimeMs and TimeOutMS. If nothing is ready and TimeOutMS
			// was the shorter, it throws TimeoutException; otherwise it returns true and the
			// caller returns 0. Example: with BlockTimeMs 0 and TimeOutMS 30000 the poll has zero
			// length, so it is a non-blocking check.
			bool b = !mNet.Poll(Math.Min(BlockTimeMs, TimeOutMS) * UNDERLYINGTIMEOUTEXTRA, recvMode? SelectMode.SelectRead : SelectMode.SelectWrite);
			if(b && TimeOutMS < BlockTimeMs)
				throw new TimeoutException();
			return b;
		}
		// ------------------

		protected bool xRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// With verification on, any policy error rejects the certificate unless
			// OnValidateCertiticate accepts it. With verification off, only
			// RemoteCertificateNotAvailable is rejected, so other policy errors pass. Each
			// rejection records the certificate subject.
			mLastBadRemoteCert = null;
			if(mSSLStartVerifyRemoteCert)
			{
				//SSL certificate check failure
				if(sslPolicyErrors != SslPolicyErrors.None)
				{
					//user override?
					if(OnValidateCertiticate != null && OnValidateCertiticate(certificate))
						return true;
					//bad cert
					mLastBadRemoteCert	= certificate.Subject;
					return false;
				}
				//no errors
				else
					return true;
			}
			else
			{
				//"selfsigned" mode: we require client certificate
				if(sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable)
				{
					//cert missing
					mLastBadRemoteCert	= certificate.Subject;
					return false;
				}
				else
					return true;
			}
		}
	}//class NetSocket

}//ns Lorletor.Utils
