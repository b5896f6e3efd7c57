// Stands in for the live race data server: replays recorded race files as a paced loopback feed (TCP, or UDP for the spectator feed).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class Program
{
	// A frame as on the wire: 16, the packet with every 16 doubled, 16,3. Time is the race time in
	// seconds for boat (0xB3) and wind (0xB2) packets, NaN for frames sent as soon as reached.
	class Frame { public byte[] Raw; public double Time; }

	// Type 96, the server heartbeat; a 3-byte body because the viewer seeks 16,3 from a frame's 5th byte.
	static readonly byte[] HeartBeat = { 16, 96, 0, 0, 16, 3 };

	static int Main(string[] args)
	{
		var files = new List<string>();
		int port = 8000, udpPort = 0;
		double speed = 1;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
			else if (args[i] == "--udp" && i + 1 < args.Length) udpPort = int.Parse(args[++i]);
			else if (args[i] == "--speed" && i + 1 < args.Length) speed = double.Parse(args[++i], CultureInfo.InvariantCulture);
			else files.Add(args[i]);
		}
		if (files.Count == 0 || speed <= 0)
		{
			Console.Error.WriteLine("usage: LiveFeed RACEFILE [RACEFILE...] [--udp PORT] [--port PORT] [--speed X]");
			return 2;
		}
		var races = new List<List<Frame>>();
		foreach (string f in files)
		{
			races.Add(ReadFrames(File.ReadAllBytes(f)));
			Console.WriteLine("{0}: {1} frames", f, races[races.Count - 1].Count);
		}

		if (udpPort > 0)
		{
			using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				var to = new IPEndPoint(IPAddress.Loopback, udpPort);
				Console.WriteLine("sending UDP datagrams to {0}", to);
				Send(races, speed, b => udp.Send(b, b.Length, to));
			}
			return 0;
		}

		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		while (true)
		{
			Console.WriteLine("waiting for a viewer on {0}", listener.LocalEndpoint);
			using (TcpClient client = listener.AcceptTcpClient())
			{
				client.NoDelay = true;
				NetworkStream stream = client.GetStream();
				Console.WriteLine("viewer connected from {0}", client.Client.RemoteEndPoint);
				try
				{
					Send(races, speed, b => stream.Write(b, 0, b.Length));
					break;
				}
				catch (IOException) { Console.WriteLine("viewer gone; starting over for the next one"); }
			}
		}
		listener.Stop();
		return 0;
	}

	// Sends every race's frames interleaved: each race's clock starts at its first timed frame and
	// runs at speed x real time; a heartbeat goes out every second, and for 3 s after the last frame.
	static void Send(List<List<Frame>> races, double speed, Action<byte[]> send)
	{
		var next = new int[races.Count];
		var start = new double[races.Count];
		for (int r = 0; r < races.Count; r++) start[r] = double.NaN;
		Stopwatch clock = Stopwatch.StartNew();
		double lastBeat = -1, done = -1;
		int sent = 0;
		while (done < 0 || clock.Elapsed.TotalSeconds < done + 3)
		{
			double now = clock.Elapsed.TotalSeconds;
			bool left = false;
			for (int r = 0; r < races.Count; r++)
			{
				List<Frame> frames = races[r];
				while (next[r] < frames.Count)
				{
					Frame f = frames[next[r]];
					if (!double.IsNaN(f.Time))
					{
						if (double.IsNaN(start[r])) start[r] = f.Time;
						if (f.Time - start[r] > now * speed) break;
					}
					send(f.Raw);
					next[r]++;
					sent++;
				}
				left |= next[r] < frames.Count;
			}
			if (now - lastBeat >= 1)
			{
				send(HeartBeat);
				lastBeat = now;
				Console.WriteLine("{0,7:0.0}s  {1} frames sent", now, sent);
			}
			if (!left && done < 0) done = now;
			Thread.Sleep(10);
		}
		Console.WriteLine("all frames sent");
	}

	// Splits a file the way the framing is written: start byte 16, 16,16 for a data 16, end 16,3.
	static List<Frame> ReadFrames(byte[] data)
	{
		var frames = new List<Frame>();
		int i = 0;
		while (i < data.Length)
		{
			if (data[i] != 16) { i++; continue; }
			var body = new List<byte>();
			int j = i + 1;
			for (; j + 1 < data.Length; j++)
			{
				if (data[j] == 16 && data[j + 1] == 3) break;
				body.Add(data[j]);
				if (data[j] == 16) j++;
			}
			if (j + 1 >= data.Length) break;
			var raw = new byte[j + 2 - i];
			Array.Copy(data, i, raw, 0, raw.Length);
			frames.Add(new Frame { Raw = raw, Time = TimeOf(body) });
			i = j + 2;
		}
		return frames;
	}

	static double TimeOf(List<byte> p)
	{
		if (p.Count >= 10 && p[0] == 0xB3) return (p[6] << 24 | p[7] << 16 | p[8] << 8 | p[9]) / 100.0;
		if (p.Count >= 7 && p[0] == 0xB2) return p[4] << 16 | p[5] << 8 | p[6];
		return double.NaN;
	}
}
