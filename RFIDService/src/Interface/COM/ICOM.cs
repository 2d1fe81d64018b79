using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace RFID.Service.Interface.COM
{
	/// <summary>
	/// Serial (RS-232) link to the reader: opens a port and reads it on its own thread, raising
	/// one event per "\r\n"-ended line.
	/// </summary>
	public class ICOM : IDisposable
	{
		private readonly SerialPort ComPort;
		private Thread ComReceiveThread = null;
		private volatile bool IsComReceiveEnd = false;
		private volatile string ComReceive = null;
		private readonly StringBuilder ComSubPacket = new StringBuilder();
		private Module.CommandType CommandType = Module.CommandType.Normal;

		/// <summary>
		/// Opens the port at the given baud rate (8 data bits, no parity, one stop bit) and starts
		/// reading it; throws when the port can't be opened.
		/// </summary>
		/// <param name="portName">port name, e.g. COM3 or /dev/ttyUSB0</param>
		/// <param name="baudRate">baud rate</param>
		public ICOM(string portName, Module.BaudRate baudRate)
		{
			ComPort = new SerialPort(portName, GetBaudRate(baudRate), Parity.None, 8, StopBits.One);
			Open(baudRate);
		}

		#region Port
		/// <summary>
		/// (Re)opens the same port at another baud rate and restarts the read thread.
		/// </summary>
		/// <param name="baudRate">baud rate</param>
		public void Open(Module.BaudRate baudRate)
		{
			Close();
			ComPort.BaudRate = GetBaudRate(baudRate);
			ComPort.Open();
			ComSubPacket.Clear();
			IsComReceiveEnd = false;
			ComReceiveThread = new Thread(new ThreadStart(DoComReceiveWork))
			{
				IsBackground = true
			};
			ComReceiveThread.Start();
		}

		public bool IsOpen()
		{
			return ComPort.IsOpen;
		}

		public SerialPort GetSerialPort()
		{
			return ComPort;
		}

		/// <summary>
		/// Stops the read thread and closes the port; safe to call from a handler on the read thread.
		/// </summary>
		public void Close()
		{
			IsComReceiveEnd = true;
			// The read thread can't wait for itself; it ends once its handler returns.
			if (ComReceiveThread != null && ComReceiveThread != Thread.CurrentThread)
				ComReceiveThread.Join();
			ComReceiveThread = null;
			if (ComPort.IsOpen)
				ComPort.Close();
		}

		/// <summary>
		/// The baud rate for a number of bits per second.
		/// </summary>
		public static Module.BaudRate GetBaudRate(int baudRate)
		{
			return (Module.BaudRate)Enum.Parse(typeof(Module.BaudRate), "BR" + baudRate);
		}

		/// <summary>
		/// The number of bits per second of a baud rate.
		/// </summary>
		public static int GetBaudRate(Module.BaudRate baudRate)
		{
			return int.Parse(baudRate.ToString().Substring(2));
		}
		#endregion

		#region Send / Receive
		public void Send(byte[] data, Module.CommandType t = Module.CommandType.Normal)
		{
			try
			{
				CommandType = t;
				if (data != null)
				{
					// Cleared before sending so Receive cannot pick up an older reply.
					ComReceive = string.Empty;
					ComPort.Write(data, 0, data.Length);
				}
				else
				{
					CombineDataReceive(ReadStatus.WaitFail, "data is null");
				}
			}
			catch (Exception Ex) when (Ex is System.IO.IOException || Ex is InvalidOperationException || Ex is TimeoutException)
			{
				CombineDataReceive(ReadStatus.WaitFail, Ex.Message);
			}
		}

		/// <summary>
		/// The reply to the last Send: the last complete line (AA: the frame's bytes), or null after
		/// about one second.
		/// </summary>
		public byte[] Receive()
		{
			byte[] data = null;
			// 256 polls of about 4 ms each, roughly one second.
			for (int timeout = 256; timeout > 0 && data == null; timeout--)
			{
				string s = ComReceive;
				if (s?.Length > 0)
					data = (CommandType == Module.CommandType.AA) ? Format.HexStringToBytes(s) : Format.StringToBytes(s);
				else
					Thread.Sleep(4);
			}
			ComReceive = string.Empty;
			CommandType = Module.CommandType.Normal;
			return data;
		}

		private void DoComReceiveWork()
		{
			byte[] data = new byte[1024];
			while (!IsComReceiveEnd)
			{
				try
				{
					if (ComPort.BytesToRead > 0)
					{
						if (CommandType == Module.CommandType.AA)
						{
							// The wait lets the whole frame arrive, as one read is the whole packet.
							Thread.Sleep(64);
							int length = ComPort.Read(data, 0, data.Length);
							RawDataReceive(data, length);
							ComReceive = Format.BytesToHexString(Copy(data, length));
						}
						else
						{
							int length = ComPort.Read(data, 0, data.Length);
							RawDataReceive(data, length);
							DoCombine(data, length);
						}
					}
				}
				catch (Exception Ex) when (Ex is System.IO.IOException || Ex is InvalidOperationException || Ex is UnauthorizedAccessException)
				{
					// A port error ends the read loop; the port has to be opened again.
					IsComReceiveEnd = true;
					CombineDataReceive(ReadStatus.WaitFail, Ex.Message);
				}
				Thread.Sleep(2);
			}
		}

		/// <summary>
		/// Splits the text read into "\r\n"-ended lines (the end kept) and raises one event per line;
		/// the rest waits for the next read.
		/// </summary>
		private void DoCombine(byte[] data, int size)
		{
			ComSubPacket.Append(Format.BytesToString(Copy(data, size)));
			int iEnd;
			while ((iEnd = ComSubPacket.ToString().IndexOf(ReaderService.COMMAND_END)) != -1)
			{
				string line = ComSubPacket.ToString(0, iEnd + 2);
				ComSubPacket.Remove(0, iEnd + 2);
				ComReceive = line;
				CombineDataReceive(ReadStatus.Success, line);
			}
		}

		private static byte[] Copy(byte[] data, int size)
		{
			byte[] bytes = new byte[size];
			Array.Copy(data, bytes, size);
			return bytes;
		}
		#endregion

		#region IDisposable Support
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Close();
				ComPort.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Events
		public class CombineDataReceiveArgument : EventArgs
		{
			public CombineDataReceiveArgument(ReadStatus status, string data)
			{
				this.Status = status;
				this.Data = data;
			}

			public ReadStatus Status { get; private set; }

			public string Data { get; private set; }
		}

		public class RawDataReceiveArgument : EventArgs
		{
			public RawDataReceiveArgument(byte[] data)
			{
				this.Data = data;
			}

			public byte[] Data { get; private set; }
		}

		public delegate void CombineDataHandler(object sender, CombineDataReceiveArgument e);
		public delegate void RawDataHandler(object sender, RawDataReceiveArgument e);

		/// <summary>
		/// One event per received line, or per error; raised on the read thread.
		/// </summary>
		public event CombineDataHandler CombineDataReceiveEvent;

		/// <summary>
		/// The bytes of each read, as read; raised on the read thread.
		/// </summary>
		public event RawDataHandler RawDataReceiveEvent;

		private void CombineDataReceive(ReadStatus status, string data)
		{
			CombineDataReceiveEvent?.Invoke(this, new CombineDataReceiveArgument(status, data));
		}

		private void RawDataReceive(byte[] data, int size)
		{
			RawDataReceiveEvent?.Invoke(this, new RawDataReceiveArgument(Copy(data, size)));
		}
		#endregion
	}
}
