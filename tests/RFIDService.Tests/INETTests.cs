using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RFID.Service.Interface.NET;
using RFID.Service.Module;
using Xunit;

namespace RFID.Service.Tests
{
	/// <summary>
	/// INET against a TcpListener on 127.0.0.1 that plays the reader.
	/// </summary>
	public sealed class INETTests : LinkTestBase<INET.DataReceiveArgument>, IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port; the actual port is read back from
		/// LocalEndpoint.
		/// </summary>
		private readonly TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly INET Net;
		private readonly Socket Peer;

		public INETTests()
		{
			// The listener must be started before INET connects. AcceptSocket then blocks until
			// that connection arrives.
			Listener.Start();
			Net = new INET("127.0.0.1", ((IPEndPoint)Listener.LocalEndpoint).Port.ToString());
			Peer = Listener.AcceptSocket();
			Net.NetTCPDataReceiveEvent += (s, e) => Events.Add(e);
		}

		/// <summary>
		/// Each test closes Net itself, so Dispose releases only the peer socket and the listener.
		/// </summary>
		public void Dispose()
		{
			Peer.Dispose();
			Listener.Stop();
		}

		private void PeerSend(string s) => Peer.Send(Encoding.ASCII.GetBytes(s));

		[Fact]
		public void ALineSplitOverReadsArrivesOnceAsOKApartFromTheNext()
		{
			PeerSend("\nR12");
			Thread.Sleep(100);
			PeerSend("34\r");
			Thread.Sleep(100);
			// The read that ends the line also brings the next one.
			PeerSend("\n\nU\r\n");
			var e = Next();
			Assert.Equal(ReadStatus.OK, e.Status);
			Assert.False(e.IsError);
			Assert.Equal("\nR1234\r\n", e.Data);
			Assert.Equal("\nU\r\n", Next().Data);
			Net.Close();
		}

		[Fact]
		public void TwoLinesInOneReadRaiseTwoEvents()
		{
			PeerSend("\nA\r\n\nB\r\n");
			Assert.Equal("\nA\r\n", Next().Data);
			Assert.Equal("\nB\r\n", Next().Data);
			Net.Close();
		}

		[Theory]
		[InlineData(CommandType.Normal)]
		[InlineData(CommandType.ActualCommand)]
		public void ReceiveReturnsTheReplyToSend(CommandType type)
		{
			var sent = new byte[16];
			Net.Send(Format.StringToBytes("\nN7,77\r"), type);
			int n = Peer.Receive(sent);
			Assert.Equal("\nN7,77\r", Encoding.ASCII.GetString(sent, 0, n));
			PeerSend("\nN7\r\n");
			Assert.Equal("\nN7\r\n", Format.BytesToString(Net.Receive()));
			Net.Close();
		}

		[Fact]
		public void AnAAReplyIsExactlyTheFrameReceived()
		{
			byte[] frame = new ReaderService().Command_AA("01", "02", "0003", "04");
			Net.Send(frame, CommandType.AA);
			var sent = new byte[64];
			int n = Peer.Receive(sent);
			// Echo exactly the bytes received, so the reply can be compared with the frame that
			// was sent.
			Peer.Send(sent, n, SocketFlags.None);
			Assert.Equal(frame, Net.Receive());
			Net.Close();
		}

		[Fact]
		public void ReceiveGivesNullWhenNoReplyComes()
		{
			Net.Send(Format.StringToBytes("\nV\r"));
			Assert.Null(Net.Receive());
			Net.Close();
		}

		[Fact]
		public void PeerDroppingRaisesAnErrorAndCloseFromTheHandlerReturns()
		{
			var closed = new ManualResetEventSlim();
			Net.NetTCPDataReceiveEvent += (s, e) =>
			{
				if (e.Status != ReadStatus.OK)
				{
					// As the program's handler does, on the receive thread.
					Net.Close();
					closed.Set();
				}
			};
			// Shutting down before Close lets INET see the end of the stream and raise its error.
			Peer.Shutdown(SocketShutdown.Both);
			Peer.Close();
			var e = Next();
			Assert.True(e.IsError);
			Assert.NotEqual(ReadStatus.OK, e.Status);
			Assert.NotEqual(ReadStatus.OTHER, e.Status);
			Assert.True(closed.Wait(Wait), "Close from the handler hung");
		}
	}
}
