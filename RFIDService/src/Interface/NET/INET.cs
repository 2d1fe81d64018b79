using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RFID.Service.Module;

namespace RFID.Service.Interface.NET
{
	public class INET : IDisposable
	{
		private Thread ClientSocketThread = null;
		private bool IsNetReceiveEnd = false;
		private Socket ClientSocket = null;
		private string NetReceive = null;
		private StringBuilder NetSubPacket = new StringBuilder();
		private Module.CommandType CommandType = Module.CommandType.Normal;
		private readonly string NetIP = null;
		private readonly string NetPort = null;

		public INET(string ip, string port)
		{
			try
			{
				// Always true in the constructor; the socket is made only once.
				if (ClientSocket == null)
				{
					ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					ClientSocket.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), Int32.Parse(port)));
					if (ClientSocket.Connected)
					{
						NetIP = ip;
						NetPort = port;
						ClientSocketThread = new Thread(new ThreadStart(DoNetReceiveWork))
						{
							IsBackground = true
						};
						ClientSocketThread.Start();
					}
				}
			}
			catch (Exception Ex)
			{
				// The caller gets no object to dispose, so the socket is closed here.
				ClientSocket?.Close();
				// Only the message is kept; the original exception type and stack are lost.
				throw new Exception(Ex.Message);
			}
		}

		public string IP()
		{
			return NetIP;
		}

		public string Port()
		{
			return NetPort;
		}

		public bool IsConnected()
		{
			// Poll returning readable with nothing available means the peer closed the connection.
			// Once the link is closed (or its receive loop ended on an error) the socket may be
			// disposed, so it is not polled.
			return !IsNetReceiveEnd && !(ClientSocket.Poll(1000, SelectMode.SelectRead) && (ClientSocket.Available == 0));
		}

		public void Send(byte[] data, Module.CommandType t = Module.CommandType.Normal)
		{
			if (!IsConnected())
				throw new Exception("SocketException: Destination socket is not connected.");
			try
			{
				CommandType = t;
				if (data != null)
				{
					// Cleared before sending so Receive cannot pick up an older reply.
					NetReceive = "";
					ClientSocket.Send(data);
				}
				else
				{
					NetTCPDataReceive(true, ReadStatus.WaitFail, "data is null");
				}
			}
			catch (SocketException Ex)
			{
				NetTCPDataReceive(true, ReadStatus.WaitFail, Ex.Message);				
			}
		}

		public byte[] Receive()
		{
			// 256 polls of about 4 ms each, roughly one second, before giving up with null.
			int timeout = 256;
			bool isOut = false;
			byte[] data = null;
			do
			{
				timeout--;
				if (timeout == 0)
					isOut = true;
				if (NetReceive?.Length > 0)
				{
					if (CommandType == Module.CommandType.AA)
						data = Format.HexStringToBytes(NetReceive);
					else
						data = Format.StringToBytes(NetReceive);
					timeout = 0;
				}
				Thread.Sleep(4);
			} while (timeout > 0);
			NetReceive = string.Empty;
			CommandType = Module.CommandType.Normal;
			// Null on timeout even if data arrived on the last poll, since isOut is set first.
			return isOut ? null : data;
		}

		public byte[] Receive(int timeOutX1)
		{
			int timeout = timeOutX1;
			bool isOut = false;
			byte[] data = null;
			// Values below zero or above 3000 become 3000 polls of about 1 ms, near three seconds.
			if (timeout < 0 || timeout > 3000)
				timeout = 3000;
			do
			{
				timeout--;
				if (timeout == 0)
					isOut = true;
				if (NetReceive?.Length > 0)
				{
					if (CommandType == Module.CommandType.AA)
						data = Format.HexStringToBytes(NetReceive);
					else
						data = Format.StringToBytes(NetReceive);
					timeout = 0;
				}
				Thread.Sleep(1);
			} while (timeout > 0);
			NetReceive = string.Empty;
			CommandType = Module.CommandType.Normal;
			return isOut ? null : data;
		}

		public void Close()
		{
			IsNetReceiveEnd = true;
			// Join waits for the loop to see the flag, up to about 2 ms plus any running Receive.
			// From a handler on the receive thread there is nothing to wait for: the loop ends
			// once the handler returns.
			if (ClientSocketThread != null && ClientSocketThread != Thread.CurrentThread)
				ClientSocketThread.Join();
			if (ClientSocket.Connected)
			{
				ClientSocket.Shutdown(SocketShutdown.Both);
				ClientSocket.Disconnect(false);
			}
			// Closed even when the peer dropped the link or a socket error ended it.
			ClientSocket.Close();
		}

		private void DoNetReceiveWork()
		{
			int length = 0;
			byte[] data = new byte[1024];
			while (!IsNetReceiveEnd)
			{
				try
				{
					if (ClientSocket.Available > 0)
					{
						// A typed command (ActualCommand) is answered with text lines, as Normal.
						if (CommandType == Module.CommandType.Normal || CommandType == Module.CommandType.ActualCommand)
						{
							length = ClientSocket.Receive(data);
							DoCombine(data, length);
						}
						else if (CommandType == Module.CommandType.AA)
						{
							// In AA mode the wait lets the whole reply arrive, as one Receive call
							// is the whole packet.
							Thread.Sleep(64);
							length = ClientSocket.Receive(data);
							byte[] frame = new byte[length];
							Array.Copy(data, frame, length);
							NetReceive = Format.BytesToHexString(frame);
						}
					}
					// Readable with nothing to read means the peer closed the connection.
					else if (!IsConnected())
						throw new SocketException((int)SocketError.ConnectionReset);
				}
				catch (SocketException Ex)
				{
					// Any socket error ends the receive loop for good; a new INET is needed.
					IsNetReceiveEnd = true;
					NetTCPDataReceive(true, ReadStatus.WaitFail, Ex.Message);					
				}
				Thread.Sleep(2);
			}
		}

		private void DoCombine(byte[] data, int size)
		{
			int iEnd;
			// Bytes are read as ASCII, so values above 127 do not survive.
			NetSubPacket.Append(System.Text.Encoding.ASCII.GetString(data, 0, size));
			// Each complete line, end marker kept, raises one event; the rest waits for the next
			// read, so a marker split across two reads is still found.
			while ((iEnd = NetSubPacket.ToString().IndexOf(ReaderService.COMMAND_END)) != -1)
			{
				NetReceive = NetSubPacket.ToString(0, iEnd + 2);
				NetSubPacket.Remove(0, iEnd + 2);
				// Handlers run on the receive thread, not the caller's.
				NetTCPDataReceive(false, ReadStatus.Success, NetReceive);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				IsNetReceiveEnd = true;
				if (ClientSocketThread != null && ClientSocketThread != Thread.CurrentThread)
					ClientSocketThread.Join();
				if (ClientSocket.Connected)
				{
					ClientSocket.Shutdown(SocketShutdown.Both);
					ClientSocket.Disconnect(false);
				}
				// Closed even when the peer dropped the link or a socket error ended it.
				ClientSocket.Close();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public class DataReceiveArgument : EventArgs
		{
			private readonly bool isError;
			private readonly ReadStatus status;
			private readonly string data;
			public DataReceiveArgument(bool isError, ReadStatus status, string data)
			{
				this.isError = isError;
				this.status = status;
				this.data = data;
			}

			public int Length
			{
				get { return data.Length; }
			}

			public bool IsError
			{
				get { return isError; }
			}

			public ReadStatus Status
			{
				get { return status; }
			}

			public string Data
			{
				get { return data; }
			}
		}

		public event NetTCPDataHandler NetTCPDataReceiveEvent;
		public delegate void NetTCPDataHandler(object sender, DataReceiveArgument e);

		private void NetTCPDataReceive(bool isError, ReadStatus status, string data)
		{
			if (NetTCPDataReceiveEvent != null)
			{
				var e = new DataReceiveArgument(isError, status, data);
				NetTCPDataReceiveEvent(this, e);
			}
		}
	}
}
