// Stand-in for a smart card: replaces the physical card (its card manager and the PKI applet)
// that the smart-card manager talks to. It connects to the vsmartcard-vpcd reader driver of pcscd
// (TCP, by default 127.0.0.1:35963, the first "Virtual PCD" slot) and answers as a card:
// vpcd sends a 2-byte big-endian length and a payload; a 1-byte payload is a control message
// (0 power off, 1 power on, 2 reset, 4 get ATR, answered with the ATR), anything else an APDU,
// answered with the response. The card's state is kept in a file.
//
// Settings (command line):  --state FILE (default virtualcard.state in the current folder)
//   --host H --port P (vpcd's address)    and, used only when the state file is new:
//   --pin PIN (123456) --label LABEL (Virtual Card) --name NAME (Virtual PKI Card)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace VirtualCard
{
	static partial class Program
	{
		static Dictionary<string, string> settings = new Dictionary<string, string>();

		static string Setting(string name, string def)
		{
			string v;
			return settings.TryGetValue(name, out v) ? v : def;
		}

		/// <summary>Applets of other files register here (e.g. the card manager).</summary>
		static partial void RegisterMoreApplets(Card card);

		static int Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i += 2)
				settings[args[i].TrimStart('-').ToLowerInvariant()] = args[i + 1];

			CardState state = new CardState(Path.GetFullPath(Setting("state", "virtualcard.state")));
			Card card = new Card(state);
			PkiApplet pki = new PkiApplet(state);
			card.Register(pki);
			RegisterMoreApplets(card);
			if (state.IsNew)
				pki.Personalise(Setting("label", "Virtual Card"), Setting("name", "Virtual PKI Card"), Setting("pin", "123456"));

			string host = Setting("host", "127.0.0.1");
			int port = int.Parse(Setting("port", "35963"));
			Console.WriteLine("Virtual card: state " + Path.GetFullPath(Setting("state", "virtualcard.state")) + ", vpcd " + host + ":" + port);
			while (true)
			{
				try
				{
					using (TcpClient client = new TcpClient(host, port))
					{
						Console.WriteLine("Connected to vpcd.");
						Serve(client.GetStream(), card);
					}
				}
				catch (IOException) { }
				catch (SocketException) { }
				card.PowerOff();
				Thread.Sleep(500);
			}
		}

		static bool ReadFully(Stream s, byte[] buf)
		{
			int got = 0;
			while (got < buf.Length)
			{
				int n = s.Read(buf, got, buf.Length - got);
				if (n <= 0)
					return false;
				got += n;
			}
			return true;
		}

		static void Send(Stream s, byte[] payload)
		{
			byte[] msg = new byte[payload.Length + 2];
			msg[0] = (byte)(payload.Length >> 8);
			msg[1] = (byte)payload.Length;
			Array.Copy(payload, 0, msg, 2, payload.Length);
			s.Write(msg, 0, msg.Length);
			s.Flush();
		}

		static void Serve(Stream s, Card card)
		{
			byte[] len = new byte[2];
			while (ReadFully(s, len))
			{
				byte[] payload = new byte[(len[0] << 8) | len[1]];
				if (!ReadFully(s, payload))
					return;
				if (payload.Length == 1)
				{
					switch (payload[0])
					{
						case 0: card.PowerOff(); break;
						case 1: case 2: card.Reset(); break;
						case 4: Send(s, card.Atr); break;
					}
					continue;
				}
				byte[] resp;
				try
				{
					resp = card.Process(payload);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("APDU " + CardState.ToHex(payload) + ": " + ex.Message);
					resp = Applet.Sw(0x6F00);
				}
				Send(s, resp);
			}
		}
	}
}
