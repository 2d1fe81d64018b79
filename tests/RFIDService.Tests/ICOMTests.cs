using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using RFID.Service.Interface.COM;
using RFID.Service.Module;
using Xunit;

namespace RFID.Service.Tests
{
	/// <summary>
	/// ICOM over a pseudo-terminal pair made by socat; the far end plays the reader.
	/// Without socat (CI installs it) the tests that need the pair fail.
	/// </summary>
	public sealed class ICOMTests : LinkTestBase<ICOM.CombineDataReceiveArgument>, IDisposable
	{
		/// <summary>
		/// A fresh link name per test instance keeps runs apart and avoids clashing with links left
		/// by an earlier run.
		/// </summary>
		private readonly string Link = Path.Combine(Path.GetTempPath(), "rfid-com-" + Guid.NewGuid().ToString("N"));
		private readonly Process Socat;
		private readonly ICOM Com;
		private readonly FileStream Peer;

		public ICOMTests()
		{
			// The search takes PATH in order, then a few fixed directories, and uses the first
			// socat file that exists.
			string socat = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
				.Concat(new[] { "/usr/bin", "/bin", "/usr/local/bin" })
				.Select(dir => Path.Combine(dir, "socat")).FirstOrDefault(File.Exists);
			// Without socat, Com stays null, so NeedSocat fails each link test with a clear
			// message instead of the constructor throwing.
			if (socat == null) return;
			Socat = Process.Start(new ProcessStartInfo(socat,
				$"pty,raw,echo=0,link={Link}a pty,raw,echo=0,link={Link}b") { RedirectStandardError = true });
			var sw = Stopwatch.StartNew();
			// socat makes the links after it starts, so wait for both, for at most Wait, before
			// opening either end.
			while (!(File.Exists(Link + "a") && File.Exists(Link + "b")) && sw.Elapsed < Wait)
				Thread.Sleep(20);
			Com = new ICOM(Link + "a", BaudRate.BR9600);
			Com.CombineDataReceiveEvent += (s, e) => Events.Add(e);
			// A buffer of one byte sends each write straight to the pseudo-terminal.
			Peer = new FileStream(Link + "b", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1, false);
		}

		public void Dispose()
		{
			// Both ends are closed before socat is killed.
			Com?.Dispose();
			Peer?.Dispose();
			if (Socat != null && !Socat.HasExited) Socat.Kill();
			Socat?.WaitForExit(2000);
			Socat?.Dispose();
		}

		private void NeedSocat() => Assert.True(Com != null, "socat is needed for the serial-link tests: install it (CI does)");

		private void PeerSend(string s)
		{
			Peer.Write(Encoding.ASCII.GetBytes(s));
			Peer.Flush();
		}

		[Fact]
		public void LinesArriveOnceEachAsOKWhetherSplitOrJoined()
		{
			NeedSocat();
			var raw = new ConcurrentQueue<byte[]>();
			Com.RawDataReceiveEvent += (s, e) => raw.Enqueue(e.Data);
			// The pause makes the line arrive in two reads. The second write finishes it and joins
			// two more whole lines.
			PeerSend("\nR12");
			Thread.Sleep(100);
			PeerSend("34\r\n\nA\r\n\nB\r\n");
			var e1 = Next();
			Assert.Equal(ReadStatus.OK, e1.Status);
			Assert.Equal("\nR1234\r\n", e1.Data);
			Assert.Equal("\nA\r\n", Next().Data);
			Assert.Equal("\nB\r\n", Next().Data);
			Assert.NotEmpty(raw);
		}

		[Fact]
		public void SendReachesThePortAndReceiveReturnsTheReply()
		{
			NeedSocat();
			Com.Send(Format.StringToBytes("\nV\r"));
			var buffer = new byte[3];
			int n = 0;
			while (n < 3) n += Peer.Read(buffer, n, 3 - n);
			Assert.Equal("\nV\r", Encoding.ASCII.GetString(buffer));
			PeerSend("\nV1234\r\n");
			Assert.Equal("\nV1234\r\n", Format.BytesToString(Com.Receive()));
			// Nothing more comes: null after about a second.
			Com.Send(Format.StringToBytes("\nV\r"), CommandType.ActualCommand);
			Assert.Null(Com.Receive());
		}

		[Fact]
		public void OpenAtAnotherBaudRateKeepsThePortWorking()
		{
			NeedSocat();
			Com.Open(BaudRate.BR115200);
			Assert.True(Com.IsOpen());
			Assert.Equal(115200, Com.GetSerialPort().BaudRate);
			Assert.Equal(BaudRate.BR115200, ICOM.GetBaudRate(Com.GetSerialPort().BaudRate));
			PeerSend("\nOK\r\n");
			Assert.Equal("\nOK\r\n", Next().Data);
		}

		[Fact]
		public void CloseFromTheHandlerReturnsAndClosesThePort()
		{
			NeedSocat();
			var closed = new ManualResetEventSlim();
			// Close runs on the link's own event thread, so it must return without waiting on that
			// thread.
			Com.CombineDataReceiveEvent += (s, e) => { Com.Close(); closed.Set(); };
			PeerSend("\nX\r\n");
			Assert.True(closed.Wait(Wait), "Close from the handler hung");
			Assert.False(Com.IsOpen());
		}

		[Fact]
		public void SendingOnAClosedPortOrNothingRaisesAnError()
		{
			NeedSocat();
			// A null send is reported through the event as WaitFail; it does not throw.
			Com.Send(null);
			Assert.Equal(ReadStatus.WaitFail, Next().Status);
			Com.Close();
			Com.Send(Format.StringToBytes("\nV\r"));
			var e = Next();
			Assert.NotEqual(ReadStatus.OK, e.Status);
			Assert.NotEqual(ReadStatus.OTHER, e.Status);
		}

		[Fact]
		public void BaudRatesMapBothWays()
		{
			Assert.Equal(BaudRate.BR9600, ICOM.GetBaudRate(9600));
			Assert.Equal(230400, ICOM.GetBaudRate(BaudRate.BR230400));
			// A rate with no member throws rather than mapping to a default.
			Assert.Throws<ArgumentException>(() => ICOM.GetBaudRate(1234));
		}
	}
}
