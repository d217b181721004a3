// Stand-in for a smart card (see Program.cs): the card itself, its applets and its saved state.
//
// Extension point: an applet derives from Applet (its AID, Process for the APDUs sent to it while
// it is selected) and is registered with Card.Register; SELECT (00 A4 04 00 + AID) chooses it.
// Card.Default is the applet selected at power-on, reset and by a SELECT without AID (a card
// manager). Applets keep what must survive in the shared CardState (keys "<applet>.<name>"),
// which is written to the state file after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VirtualCard
{
	/// <summary>An on-card application.</summary>
	public abstract class Applet
	{
		/// <summary>The AID it answers SELECT to.</summary>
		public abstract byte[] Aid { get; }

		/// <summary>False while the applet is not installed: SELECT then does not find it.</summary>
		public virtual bool Selectable { get { return true; } }

		/// <summary>Selected: answers SELECT (data + status word).</summary>
		public virtual byte[] Select() { return Sw(0x9000); }

		/// <summary>Power off, reset, or another applet selected: session state ends.</summary>
		public virtual void Deselect() { }

		/// <summary>An APDU sent while selected; returns response data + status word.</summary>
		public abstract byte[] Process(byte[] apdu);

		public static byte[] Sw(int sw)
		{
			return new byte[] { (byte)(sw >> 8), (byte)sw };
		}

		public static byte[] Resp(byte[] data, int sw)
		{
			byte[] r = new byte[data.Length + 2];
			Array.Copy(data, r, data.Length);
			r[data.Length] = (byte)(sw >> 8);
			r[data.Length + 1] = (byte)sw;
			return r;
		}

		/// <summary>The command data of a short APDU (empty when there is none).</summary>
		public static byte[] Data(byte[] apdu)
		{
			if (apdu.Length <= 5)
				return new byte[0];
			int lc = apdu[4];
			return apdu.Skip(5).Take(Math.Min(lc, apdu.Length - 5)).ToArray();
		}

		/// <summary>Le of a short APDU (256 for 00), or 0 when it has none.</summary>
		public static int Le(byte[] apdu)
		{
			if (apdu.Length == 5)
				return apdu[4] == 0 ? 256 : apdu[4];
			if (apdu.Length > 5 && apdu.Length == 6 + apdu[4])
				return apdu[apdu.Length - 1] == 0 ? 256 : apdu[apdu.Length - 1];
			return 0;
		}
	}

	/// <summary>The card's lasting state: named byte strings, saved to a file after each change.</summary>
	public class CardState
	{
		private readonly string path;
		private readonly SortedDictionary<string, byte[]> values = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);

		public CardState(string path)
		{
			this.path = path;
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int sp = line.IndexOf(' ');
					if (line.Length == 0 || line[0] == '#' || sp < 0)
						continue;
					values[line.Substring(0, sp)] = FromHex(line.Substring(sp + 1));
				}
			}
		}

		public bool IsNew { get { return values.Count == 0; } }

		public bool Has(string key) { return values.ContainsKey(key); }

		public byte[] Get(string key)
		{
			byte[] v;
			return values.TryGetValue(key, out v) ? v : null;
		}

		public string GetString(string key)
		{
			byte[] v = Get(key);
			return v == null ? null : Encoding.UTF8.GetString(v);
		}

		public IEnumerable<string> Keys(string prefix)
		{
			return values.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
		}

		public void Set(string key, byte[] value)
		{
			values[key] = value;
			Save();
		}

		public void Remove(string key)
		{
			if (values.Remove(key))
				Save();
		}

		public void RemovePrefix(string prefix)
		{
			foreach (string k in Keys(prefix))
				values.Remove(k);
			Save();
		}

		public void Save()
		{
			StringBuilder sb = new StringBuilder("# virtual smart card state: key hex-value\n");
			foreach (KeyValuePair<string, byte[]> kv in values)
				sb.Append(kv.Key).Append(' ').Append(ToHex(kv.Value)).Append('\n');
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, sb.ToString());
			if (File.Exists(path))
				File.Delete(path);
			File.Move(tmp, path);
		}

		public static string ToHex(byte[] b)
		{
			return string.Concat(b.Select(x => x.ToString("X2")));
		}

		public static byte[] FromHex(string s)
		{
			s = s.Trim();
			byte[] b = new byte[s.Length / 2];
			for (int i = 0; i < b.Length; i++)
				b[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
			return b;
		}
	}

	/// <summary>The card: its ATR, its applets and which one is selected.</summary>
	public class Card
	{
		public readonly CardState State;
		public readonly List<Applet> Applets = new List<Applet>();
		public Applet Default;
		private Applet selected;

		public Card(CardState state)
		{
			State = state;
		}

		public void Register(Applet applet)
		{
			Applets.Add(applet);
		}

		/// <summary>T=1, historical bytes "VCARDPKI01".</summary>
		public byte[] Atr
		{
			get
			{
				List<byte> atr = new List<byte> { 0x3B, 0x8A, 0x80, 0x01 };
				atr.AddRange(Encoding.ASCII.GetBytes("VCARDPKI01"));
				byte tck = 0;
				for (int i = 1; i < atr.Count; i++)
					tck ^= atr[i];
				atr.Add(tck);
				return atr.ToArray();
			}
		}

		public Applet Selected { get { return selected; } }

		/// <summary>Power on or reset: session state ends, the default applet is selected.</summary>
		public void Reset()
		{
			if (selected != null)
				selected.Deselect();
			selected = Default != null && Default.Selectable ? Default : null;
			if (selected != null)
				selected.Select();
		}

		public void PowerOff()
		{
			if (selected != null)
				selected.Deselect();
			selected = null;
		}

		public byte[] Process(byte[] apdu)
		{
			if (apdu.Length < 4)
				return Applet.Sw(0x6700);
			// SELECT by AID (ISO 7816-4): an exact AID, else the first AID it begins; none = the default.
			if ((apdu[0] & 0xFC) == 0x00 && apdu[1] == 0xA4 && apdu[2] == 0x04)
			{
				byte[] aid = Applet.Data(apdu);
				Applet found = null;
				if (aid.Length == 0)
					found = Default;
				else
				{
					found = Applets.FirstOrDefault(a => a.Selectable && a.Aid.SequenceEqual(aid));
					if (found == null)
						found = Applets.FirstOrDefault(a => a.Selectable && a.Aid.Length > aid.Length && a.Aid.Take(aid.Length).SequenceEqual(aid));
				}
				if (found == null || !found.Selectable)
					return Applet.Sw(0x6A82);
				if (selected != null)
					selected.Deselect();
				selected = found;
				return found.Select();
			}
			if (selected == null || !selected.Selectable)
				return Applet.Sw(0x6D00);
			return selected.Process(apdu);
		}
	}
}
