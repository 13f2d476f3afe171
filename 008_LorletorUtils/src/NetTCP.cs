/*
 * TCP implementation of NetSocket: it supplies stream sockets and adds listening and accepting.
 * Accept polls the listening socket and wraps each accepted socket in a new NetTCP that inherits
 * the listener's timeouts. SelfAccept instead moves the accepted socket into this object, which
 * ends the listen.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace Lorletor.Utils
{
	public class NetTCP : NetSocket
	{
		public NetTCP(){}
		public NetTCP(Socket sock, STATE state, NetTCP parent)
			: base(sock, state, parent)
		{
			if(sock.SocketType != SocketType.Stream || sock.ProtocolType != ProtocolType.Tcp)
				throw new InvalidOperationException();
		}
		//creates socket, listens, changes state
		public override void Listen(IPEndPoint ep)
		{
			Close();
			try
			{
				mNet = xCreateSocket(ep.AddressFamily);
				mNet.Bind(ep);
				// Allows a backlog of 5 pending connections.
				mNet.Listen(5);
				State = STATE.LISTENING;
			}
			catch
			{
				Close();
				throw;
			}
		}

		public override void Listen(ushort localPort)
		{
			Listen(new IPEndPoint(IPAddress.Any, localPort));
		}

		public NetTCP Accept()
		{
			if(State != STATE.LISTENING)
				throw new InvalidOperationException(Utils.Properties.Resources.Net_NotListening);
			try
			{
				//blocked
				if(xIsBlocking(true))
					return null;
				Socket s = mNet.Accept();
				if(s == null)
					return null;
				else
					return new NetTCP(s, STATE.CONNECTED, this);
			}
			catch
			{
				Close();
				throw;
			}
		}

		/// <summary>
		/// Returns false when nothing was pending. Otherwise it closes the listener, takes over the
		/// accepted socket and its CONNECTED state, and clears them from the temporary object so
		/// that object owns nothing.
		/// </summary>
		public bool SelfAccept()
		{
			NetTCP r = Accept();
			if(r == null)
				return false;
			else
			{
				Close();
				mNet		= r.mNet;
				State		= r.State;
				r.mNet		= null;
				r.State	= STATE.NONE;
				return true;
			}
		}

		protected override Socket xCreateSocket(AddressFamily family)
		{
			return new Socket(family, SocketType.Stream, ProtocolType.Tcp);
		}

	}//class NetTCP

}//ns Lorletor.Utils
