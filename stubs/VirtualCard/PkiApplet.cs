// Stand-in for the card's PKI applet (see Program.cs), the counterpart of GlobalPlatformLib's
// card module (MDIWrapper). Its commands, ISO 7816-4/-9 where one fits, the rest proprietary
// (CLA 80); a short APDU each, command chaining (CLA | 0x10) for IMPORT KEY:
//
//   AID            C0 00 00 00 00 00 00 00 01 01 (package C0 00 00 00 00 00 00 00 01)
//   SELECT         00 A4 04 00 Lc AID                    -> 9000; ends the PIN session
//   SELECT FILE    80 A4 00 00 Lc "dir/file" (ASCII)     -> size (2 bytes) 9000 | 6A82 absent
//   READ BINARY    00 B0 offset(2) Le                    -> data 9000 | 6B00 past the end
//   CREATE FILE    00 E0 00 00 Lc "dir/file"             -> 9000 (empty file, selected)    [PIN]
//   UPDATE BINARY  00 D6 offset(2) Lc data               -> 9000 | 6A84 card full          [PIN]
//   DELETE FILE    00 E4 00 00 Lc "dir/file"             -> 9000 | 6A82 absent             [PIN]
//   VERIFY         00 20 00 80 Lc PIN                    -> 9000 | 63Cx x tries left | 6983 blocked
//   VERIFY         00 20 00 80 (no data)                 -> 9000 verified | 63Cx not verified
//   CHANGE REF.    00 24 00 80 20 old(16) new(16)        -> as VERIFY (each PIN padded with FF)
//   GET DATA       00 CA 01 01                           -> free bytes(4) max keys(1) free keys(1)
//   GET DATA       00 CA 01 02                           -> serial number
//   IMPORT KEY     80 E2 slot 00 Lc key blob (chained)   -> 9000 | 6A84 | 6A86 bad slot    [PIN]
//   DELETE KEY     80 E4 slot 00                         -> 9000 | 6A88 no key             [PIN]
//   INITIALIZE     80 10 00 00 Lc TLV 01 label 02 serial 03 PIN 04 tool 05 time
//                  -> 9000; only while not initialised (after install); sets PIN, 3 tries,
//                     cscm/TokenLabel, cscm/TokenInitTool, cscm/TokenCreated, clears the rest
//                     but cscm/CardName.
//   [PIN] = refused with 6982 unless the PIN was verified since SELECT; 6983 while blocked.
//
// State keys: pki.installed (present = installed, answers SELECT), pki.pin, pki.tries,
// pki.serial, pki.file.<dir/file>, pki.key.<slot>. A card manager that installs the applet sets
// pki.installed after removing every "pki." key (an uninitialised applet); deleting it removes them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VirtualCard
{
	public class PkiApplet : Applet
	{
		public static readonly byte[] AID = { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x01 };
		public const int Capacity = 32768;
		public const int MaxKeys = 8;
		public const int MaxTries = 3;

		private readonly CardState state;
		private bool verified;
		private string current;
		private List<byte> chain = new List<byte>();

		public PkiApplet(CardState state)
		{
			this.state = state;
		}

		public override byte[] Aid { get { return AID; } }

		public override bool Selectable { get { return state.Has("pki.installed"); } }

		public override byte[] Select()
		{
			verified = false;
			current = null;
			chain.Clear();
			return Sw(0x9000);
		}

		public override void Deselect()
		{
			verified = false;
			current = null;
			chain.Clear();
		}

		/// <summary>A new card: installed and initialised from the virtual card's settings.</summary>
		public void Personalise(string label, string name, string pin)
		{
			state.Set("pki.installed", new byte[] { 1 });
			Initialise(Encoding.UTF8.GetBytes(label), Guid.NewGuid().ToByteArray().Take(10).ToArray(), Encoding.UTF8.GetBytes(pin),
				Encoding.UTF8.GetBytes("virtual card"), Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")));
			state.Set("pki.file.cscm/CardName", Encoding.UTF8.GetBytes(name));
		}

		private void Initialise(byte[] label, byte[] serial, byte[] pin, byte[] tool, byte[] created)
		{
			byte[] cardName = state.Get("pki.file.cscm/CardName");
			foreach (string k in state.Keys("pki.").ToList())
				if (k != "pki.installed")
					state.Remove(k);
			state.Set("pki.pin", pin);
			state.Set("pki.tries", new byte[] { MaxTries });
			state.Set("pki.serial", serial);
			state.Set("pki.file.cscm/TokenLabel", label);
			state.Set("pki.file.cscm/TokenInitTool", tool);
			state.Set("pki.file.cscm/TokenCreated", created);
			if (cardName != null)
				state.Set("pki.file.cscm/CardName", cardName);
		}

		private int Used()
		{
			return state.Keys("pki.file.").Sum(k => state.Get(k).Length) + state.Keys("pki.key.").Sum(k => state.Get(k).Length);
		}

		private int Tries()
		{
			byte[] t = state.Get("pki.tries");
			return t == null ? 0 : t[0];
		}

		/// <summary>Checks a PIN, counting down the tries; gives the status word.</summary>
		private int CheckPin(byte[] pin)
		{
			int tries = Tries();
			if (tries == 0)
				return 0x6983;
			if (pin.SequenceEqual(state.Get("pki.pin")))
			{
				state.Set("pki.tries", new byte[] { MaxTries });
				verified = true;
				return 0x9000;
			}
			verified = false;
			tries--;
			state.Set("pki.tries", new byte[] { (byte)tries });
			return tries == 0 ? 0x6983 : 0x63C0 | tries;
		}

		private static byte[] Unpad(byte[] b)
		{
			int n = b.Length;
			while (n > 0 && b[n - 1] == 0xFF)
				n--;
			return b.Take(n).ToArray();
		}

		public override byte[] Process(byte[] apdu)
		{
			byte cla = apdu[0], ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
			byte[] data = Data(apdu);
			bool initialised = state.Has("pki.pin");
			if (ins != 0x10 && !initialised)
				return Sw(0x6985);
			bool needsPin = (cla & 0x80) != 0 ? ins == 0xE2 || ins == 0xE4 : ins == 0xE0 || ins == 0xD6 || ins == 0xE4;
			if (needsPin && Tries() == 0)
				return Sw(0x6983);
			if (needsPin && !verified)
				return Sw(0x6982);
			int offset = (p1 << 8) | p2;

			switch ((cla & 0x80) != 0 ? 0x8000 | ins : ins)
			{
				case 0x80A4:
				{
					string name = Encoding.ASCII.GetString(data);
					byte[] f = state.Get("pki.file." + name);
					if (f == null)
						return Sw(0x6A82);
					current = name;
					return Resp(new byte[] { (byte)(f.Length >> 8), (byte)f.Length }, 0x9000);
				}
				case 0xB0:
				{
					byte[] f = current == null ? null : state.Get("pki.file." + current);
					if (f == null)
						return Sw(0x6986);
					if (offset > f.Length || (offset == f.Length && f.Length > 0))
						return Sw(0x6B00);
					return Resp(f.Skip(offset).Take(Math.Max(Le(apdu), 1)).ToArray(), 0x9000);
				}
				case 0xE0:
				{
					string name = Encoding.ASCII.GetString(data);
					if (name.Length == 0 || name.IndexOf('/') <= 0)
						return Sw(0x6A80);
					byte[] old = state.Get("pki.file." + name);
					state.Set("pki.file." + name, new byte[0]);
					current = name;
					return Sw(0x9000);
				}
				case 0xD6:
				{
					byte[] f = current == null ? null : state.Get("pki.file." + current);
					if (f == null)
						return Sw(0x6986);
					if (offset > f.Length)
						return Sw(0x6B00);
					int newLen = Math.Max(f.Length, offset + data.Length);
					if (Used() - f.Length + newLen > Capacity)
						return Sw(0x6A84);
					byte[] n = new byte[newLen];
					Array.Copy(f, n, f.Length);
					Array.Copy(data, 0, n, offset, data.Length);
					state.Set("pki.file." + current, n);
					return Sw(0x9000);
				}
				case 0xE4:
				{
					string name = Encoding.ASCII.GetString(data);
					if (!state.Has("pki.file." + name))
						return Sw(0x6A82);
					state.Remove("pki.file." + name);
					if (current == name)
						current = null;
					return Sw(0x9000);
				}
				case 0x20:
					if (p2 != 0x80)
						return Sw(0x6A88);
					if (data.Length == 0)
						return Sw(verified ? 0x9000 : Tries() == 0 ? 0x6983 : 0x63C0 | Tries());
					return Sw(CheckPin(data));
				case 0x24:
				{
					if (p2 != 0x80)
						return Sw(0x6A88);
					if (data.Length != 32)
						return Sw(0x6700);
					byte[] newPin = Unpad(data.Skip(16).ToArray());
					if (newPin.Length == 0)
						return Sw(0x6A80);
					int sw = CheckPin(Unpad(data.Take(16).ToArray()));
					if (sw == 0x9000)
						state.Set("pki.pin", newPin);
					return Sw(sw);
				}
				case 0xCA:
					if (offset == 0x0101)
					{
						int free = Capacity - Used();
						int keys = state.Keys("pki.key.").Count();
						return Resp(new byte[] { (byte)(free >> 24), (byte)(free >> 16), (byte)(free >> 8), (byte)free, MaxKeys, (byte)(MaxKeys - keys) }, 0x9000);
					}
					if (offset == 0x0102)
						return Resp(state.Get("pki.serial"), 0x9000);
					return Sw(0x6A88);
				case 0x80E2:
				{
					if (p1 >= MaxKeys)
						return Sw(0x6A86);
					chain.AddRange(data);
					if ((cla & 0x10) != 0)
						return Sw(0x9000);
					byte[] key = chain.ToArray();
					chain.Clear();
					byte[] old = state.Get("pki.key." + p1);
					if (Used() - (old == null ? 0 : old.Length) + key.Length > Capacity)
						return Sw(0x6A84);
					state.Set("pki.key." + p1, key);
					return Sw(0x9000);
				}
				case 0x80E4:
					if (!state.Has("pki.key." + p1))
						return Sw(0x6A88);
					state.Remove("pki.key." + p1);
					return Sw(0x9000);
				case 0x8010:
				{
					if (initialised)
						return Sw(0x6985);
					Dictionary<int, byte[]> tlv = new Dictionary<int, byte[]>();
					for (int i = 0; i + 1 < data.Length; )
					{
						int t = data[i], l = data[i + 1];
						if (i + 2 + l > data.Length)
							return Sw(0x6A80);
						tlv[t] = data.Skip(i + 2).Take(l).ToArray();
						i += 2 + l;
					}
					if (!tlv.ContainsKey(3) || tlv[3].Length == 0)
						return Sw(0x6A80);
					Func<int, byte[]> v = t => tlv.ContainsKey(t) ? tlv[t] : new byte[0];
					Initialise(v(1), v(2), v(3), v(4), v(5));
					verified = false;
					return Sw(0x9000);
				}
			}
			return Sw(0x6D00);
		}
	}
}
