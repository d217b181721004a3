// Stand-in for the GlobalPlatform card manager (issuer security domain) of a real card, part of
// the virtual card (see Program.cs); it answers GlobalPlatformLib's GP.GlobalPlatform.
//
//   AID            A0 00 00 00 03 00 00 00, the default applet (power-on, SELECT without AID)
//   Secure channel SCP02, option i=55: INITIALIZE UPDATE 80 50 kvn 00 08 host-challenge ->
//                  diversification data(10) kvn(1) 02 sequence-counter(2) card-challenge(6)
//                  card-cryptogram(8); EXTERNAL AUTHENTICATE 84 82 level 00 10 host-cryptogram
//                  C-MAC -> 9000 | 6300 (wrong host cryptogram or C-MAC: the host has other keys).
//                  Session keys from the card's ENC, MAC and KEK keys (state gp.keys, 3 x 16 bytes,
//                  all zero on a new card) and the sequence counter (gp.seq, counted up per session).
//                  While a session is open every command but SELECT must carry a right C-MAC
//                  (CLA 84, MAC over the command with that CLA and Lc, ICV = the previous C-MAC
//                  DES-encrypted with the first half of the C-MAC key), else 6982 ends it.
//   GET DATA       80 CA 9F 7F -> 9F 7F 2A CPLC (IC serial number gp.serial at bytes 12-15)
//   GET STATUS     80 F2 80|40|20 00|01 Lc 4F AID-prefix -> per entry: AID length, AID, life
//                  cycle, privileges; 6310 more (P2 01 fetches them), 6A88 none         [session]
//   DELETE         80 E4 00 00|80 Lc 4F len AID -> 00 9000 | 6A88 not found | 6985 in use [session]
//   INSTALL        80 E6 02 (for load): load file AID, SD AID, hash, parameters, token;
//                  80 E6 04|0C (for install [and make selectable]): load file AID, module AID,
//                  instance AID, privileges, parameters, token                         [session]
//   LOAD           80 E8 00|80(last) block-number: the load file C4 len components, whose
//                  Header component must name the package of the INSTALL [for load]   [session]
//
// Registry in the state file: gp.isd (life cycle, privileges), gp.elf.<AID> (the module AIDs of
// the Applet component, each length + AID), gp.app.<AID> (load file AID and module AID, each
// length + AID, then life cycle and privileges). An instance of the PKI applet's module
// (PkiApplet.AID) turns the PKI applet on (pki.installed, its other keys cleared); deleting it
// clears them. Instances of other modules answer SELECT only.
// 3DES is OpenSSL's (libcrypto), which also takes the weak all-zero default keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace VirtualCard
{
	static partial class Program
	{
		static partial void RegisterMoreApplets(Card card)
		{
			CardManager cm = new CardManager(card);
			card.Register(cm);
			card.Default = cm;
		}
	}

	/// <summary>An installed instance of a module the virtual card has no code for.</summary>
	public class InstalledApplet : Applet
	{
		private readonly byte[] aid;

		public InstalledApplet(byte[] aid)
		{
			this.aid = aid;
		}

		public override byte[] Aid { get { return aid; } }

		public override byte[] Process(byte[] apdu)
		{
			return Sw(0x6D00);
		}
	}

	public class CardManager : Applet
	{
		public static readonly byte[] AID = { 0xA0, 0x00, 0x00, 0x00, 0x03, 0x00, 0x00, 0x00 };
		public static readonly byte[] PkiPackage = { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01 };
		private const byte KeyVersion = 0x01;

		private readonly Card card;
		private readonly CardState state;
		private byte[] hostChallenge, cardChallenge, sequence, sEnc, sMac;
		private byte[] lastMac;
		private bool session;
		private byte[] loadAid;
		private MemoryStream loadData;
		private int loadBlock;
		private List<byte[]> statusRest;

		public CardManager(Card card)
		{
			this.card = card;
			state = card.State;
			foreach (string k in state.Keys("gp.app."))
			{
				byte[] aid = CardState.FromHex(k.Substring(7)), v = state.Get(k);
				if (!aid.SequenceEqual(PkiApplet.AID) && v[v.Length - 2] == 0x07)
					card.Register(new InstalledApplet(aid));
			}
		}

		public override byte[] Aid { get { return AID; } }

		public override byte[] Select()
		{
			Registry();
			EndSession();
			return Resp(new byte[] { 0x6F, (byte)(AID.Length + 2), 0x84, (byte)AID.Length }.Concat(AID).ToArray(), 0x9000);
		}

		public override void Deselect()
		{
			EndSession();
		}

		private void EndSession()
		{
			session = false;
			lastMac = null;
			hostChallenge = null;
			loadAid = null;
			statusRest = null;
		}

		/// <summary>A new card's registry: the card manager, and the PKI applet with its package if it is on the card.</summary>
		private void Registry()
		{
			if (state.Has("gp.isd"))
				return;
			byte[] serial = new byte[4];
			new RNGCryptoServiceProvider().GetBytes(serial);
			state.Set("gp.serial", serial);
			state.Set("gp.seq", new byte[] { 0x00, 0x00 });
			if (!state.Has("gp.keys"))
				state.Set("gp.keys", new byte[48]);
			if (state.Has("pki.installed"))
			{
				state.Set("gp.elf." + CardState.ToHex(PkiPackage), Lv(PkiApplet.AID));
				state.Set("gp.app." + CardState.ToHex(PkiApplet.AID), Lv(PkiPackage).Concat(Lv(PkiApplet.AID)).Concat(new byte[] { 0x07, 0x00 }).ToArray());
			}
			state.Set("gp.isd", new byte[] { 0x0F, 0x9E });
		}

		public override byte[] Process(byte[] apdu)
		{
			Registry();
			byte ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
			if (ins == 0x50 && apdu[0] == 0x80)
				return InitializeUpdate(apdu);
			if (ins == 0x82 && apdu[0] == 0x84)
				return ExternalAuthenticate(apdu);
			if (session)
			{
				if ((apdu[0] & 0x04) == 0 || apdu.Length < 13 || !CheckMac(apdu))
				{
					EndSession();
					return Sw(0x6982);
				}
				apdu = Unwrap(apdu);
			}
			byte[] data = Data(apdu);
			if (ins == 0xCA && p1 == 0x9F && p2 == 0x7F)
			{
				byte[] cplc = new byte[42];
				Array.Copy(state.Get("gp.serial"), 0, cplc, 12, 4);
				return Resp(new byte[] { 0x9F, 0x7F, 0x2A }.Concat(cplc).ToArray(), 0x9000);
			}
			if (ins != 0xF2 && ins != 0xE4 && ins != 0xE6 && ins != 0xE8)
				return Sw(0x6D00);
			if (!session)
				return Sw(0x6982);
			switch (ins)
			{
				case 0xF2: return GetStatus(p1, p2, data);
				case 0xE4: return Delete(p2, data);
				case 0xE6: return Install(p1, data);
			}
			return Load(p1, p2, data);
		}

		private byte[] InitializeUpdate(byte[] apdu)
		{
			EndSession();
			byte[] data = Data(apdu);
			if (data.Length != 8)
				return Sw(0x6700);
			if (apdu[2] != 0 && apdu[2] != KeyVersion)
				return Sw(0x6A88);
			byte[] keys = state.Get("gp.keys");
			hostChallenge = data;
			sequence = state.Get("gp.seq");
			cardChallenge = new byte[6];
			new RNGCryptoServiceProvider().GetBytes(cardChallenge);
			sEnc = Scp02.DeriveKey(keys.Take(16).ToArray(), 0x01, 0x82, sequence);
			sMac = Scp02.DeriveKey(keys.Skip(16).Take(16).ToArray(), 0x01, 0x01, sequence);
			byte[] cryptogram = Scp02.FullMac(sEnc, hostChallenge.Concat(sequence).Concat(cardChallenge).ToArray());
			byte[] r = new byte[10].Concat(new byte[] { KeyVersion, 0x02 }).Concat(sequence).Concat(cardChallenge).Concat(cryptogram).ToArray();
			return Resp(r, 0x9000);
		}

		private byte[] ExternalAuthenticate(byte[] apdu)
		{
			if (hostChallenge == null)
				return Sw(0x6985);
			byte[] data = Data(apdu);
			byte[] expected = Scp02.FullMac(sEnc, sequence.Concat(cardChallenge).Concat(hostChallenge).ToArray());
			hostChallenge = null;
			lastMac = new byte[8];
			if (data.Length != 16 || !data.Take(8).SequenceEqual(expected) || !CheckMac(apdu))
			{
				EndSession();
				return Sw(0x6300);
			}
			if (apdu[2] != 0x00 && apdu[2] != 0x01)
			{
				EndSession();
				return Sw(0x6A86);
			}
			session = true;
			int seq = ((sequence[0] << 8) | sequence[1]) + 1;
			state.Set("gp.seq", new byte[] { (byte)(seq >> 8), (byte)seq });
			return Sw(0x9000);
		}

		/// <summary>Checks the C-MAC at the end of the command data; the first after INITIALIZE UPDATE has a zero ICV.</summary>
		private bool CheckMac(byte[] apdu)
		{
			int lc = apdu[4];
			if (lc < 8 || apdu.Length < 5 + lc)
				return false;
			byte[] icv = apdu[1] == 0x82 ? lastMac : Scp02.Des(sMac.Take(8).ToArray(), lastMac, true);
			byte[] mac = Scp02.RetailMac(sMac, icv, apdu.Take(5 + lc - 8).ToArray());
			if (!mac.SequenceEqual(apdu.Skip(5 + lc - 8).Take(8)))
				return false;
			lastMac = mac;
			return true;
		}

		/// <summary>The command as sent before the C-MAC was added.</summary>
		private static byte[] Unwrap(byte[] apdu)
		{
			int lc = apdu[4] - 8;
			byte[] r = new byte[] { (byte)(apdu[0] & ~0x04), apdu[1], apdu[2], apdu[3], (byte)lc }.Concat(apdu.Skip(5).Take(lc)).ToArray();
			return lc == 0 ? r.Take(4).ToArray() : r;
		}

		private byte[] GetStatus(byte p1, byte p2, byte[] data)
		{
			if ((p2 & 0x01) == 0)
			{
				if (data.Length < 2 || data[0] != 0x4F)
					return Sw(0x6A80);
				byte[] prefix = data.Skip(2).Take(data[1]).ToArray();
				List<byte[]> entries = new List<byte[]>();
				if (p1 == 0x80)
					entries.Add(Lv(AID).Concat(state.Get("gp.isd")).ToArray());
				else if (p1 == 0x40)
				{
					foreach (string k in state.Keys("gp.app."))
					{
						byte[] v = state.Get(k);
						entries.Add(Lv(CardState.FromHex(k.Substring(7))).Concat(v.Skip(v.Length - 2)).ToArray());
					}
				}
				else if (p1 == 0x20)
				{
					foreach (string k in state.Keys("gp.elf."))
						entries.Add(Lv(CardState.FromHex(k.Substring(7))).Concat(new byte[] { 0x01, 0x00 }).ToArray());
				}
				else
					return Sw(0x6A86);
				statusRest = entries.Where(e => e.Skip(1).Take(prefix.Length).SequenceEqual(prefix) && e[0] >= prefix.Length).ToList();
			}
			if (statusRest == null || statusRest.Count == 0)
			{
				statusRest = null;
				return Sw(0x6A88);
			}
			List<byte> r = new List<byte>();
			while (statusRest.Count > 0 && r.Count + statusRest[0].Length <= 240)
			{
				r.AddRange(statusRest[0]);
				statusRest.RemoveAt(0);
			}
			return Resp(r.ToArray(), statusRest.Count > 0 ? 0x6310 : 0x9000);
		}

		private byte[] Delete(byte p2, byte[] data)
		{
			if (data.Length < 2 || data[0] != 0x4F || data.Length < 2 + data[1])
				return Sw(0x6A80);
			byte[] aid = data.Skip(2).Take(data[1]).ToArray();
			string hex = CardState.ToHex(aid);
			if (aid.SequenceEqual(AID))
				return Sw(0x6985);
			if (state.Has("gp.app." + hex))
			{
				RemoveApplication(aid);
				return Resp(new byte[] { 0x00 }, 0x9000);
			}
			if (!state.Has("gp.elf." + hex))
				return Sw(0x6A88);
			List<string> instances = state.Keys("gp.app.").Where(k => Field(state.Get(k), 0).SequenceEqual(aid)).ToList();
			if (instances.Count > 0 && (p2 & 0x80) == 0)
				return Sw(0x6985);
			foreach (string k in instances)
				RemoveApplication(CardState.FromHex(k.Substring(7)));
			state.Remove("gp.elf." + hex);
			return Resp(new byte[] { 0x00 }, 0x9000);
		}

		private void RemoveApplication(byte[] aid)
		{
			state.Remove("gp.app." + CardState.ToHex(aid));
			if (aid.SequenceEqual(PkiApplet.AID))
				state.RemovePrefix("pki.");
			card.Applets.RemoveAll(a => a is InstalledApplet && a.Aid.SequenceEqual(aid));
		}

		private byte[] Install(byte p1, byte[] data)
		{
			byte[] elf = Field(data, 0);
			if (elf == null)
				return Sw(0x6A80);
			string elfKey = "gp.elf." + CardState.ToHex(elf);
			if (p1 == 0x02)
			{
				if (state.Has(elfKey))
					return Sw(0x6985);
				loadAid = elf;
				loadData = new MemoryStream();
				loadBlock = 0;
				return Resp(new byte[] { 0x00 }, 0x9000);
			}
			if (p1 != 0x04 && p1 != 0x0C)
				return Sw(0x6A86);
			byte[] module = Field(data, 1), instance = Field(data, 2), privileges = Field(data, 3);
			if (module == null || instance == null || privileges == null || privileges.Length != 1)
				return Sw(0x6A80);
			if (!state.Has(elfKey) || !Modules(state.Get(elfKey)).Any(m => m.SequenceEqual(module)))
				return Sw(0x6A88);
			if (state.Has("gp.app." + CardState.ToHex(instance)) || instance.SequenceEqual(AID))
				return Sw(0x6985);
			byte lifeCycle = (byte)(p1 == 0x0C ? 0x07 : 0x03);
			state.Set("gp.app." + CardState.ToHex(instance), Lv(elf).Concat(Lv(module)).Concat(new byte[] { lifeCycle, privileges[0] }).ToArray());
			if (instance.SequenceEqual(PkiApplet.AID) && module.SequenceEqual(PkiApplet.AID))
			{
				state.RemovePrefix("pki.");
				if (lifeCycle == 0x07)
					state.Set("pki.installed", new byte[] { 1 });
			}
			else if (lifeCycle == 0x07)
				card.Register(new InstalledApplet(instance));
			return Resp(new byte[] { 0x00 }, 0x9000);
		}

		private byte[] Load(byte p1, byte p2, byte[] data)
		{
			if (loadAid == null)
				return Sw(0x6985);
			if (p2 != (byte)loadBlock)
			{
				loadAid = null;
				return Sw(0x6A86);
			}
			loadData.Write(data, 0, data.Length);
			loadBlock++;
			if ((p1 & 0x80) == 0)
				return Resp(new byte[] { 0x00 }, 0x9000);
			byte[] file = loadData.ToArray();
			byte[] package = loadAid;
			loadAid = null;
			// C4, BER length, then the components: tag, size (2), contents.
			int pos = 2, len = file.Length > 1 ? file[1] : 0;
			if (len == 0x81)
				len = file[pos++];
			else if (len == 0x82)
			{
				len = (file[2] << 8) | file[3];
				pos = 4;
			}
			if (file[0] != 0xC4 || pos + len != file.Length)
				return Sw(0x6A80);
			List<byte[]> modules = new List<byte[]>();
			bool header = false;
			while (pos + 3 <= file.Length)
			{
				int tag = file[pos], size = (file[pos + 1] << 8) | file[pos + 2];
				byte[] c = file.Skip(pos + 3).Take(size).ToArray();
				if (c.Length != size)
					return Sw(0x6A80);
				if (!header)
				{
					// Header: magic DECAFFED, minor, major, flags, package minor, major, AID length, AID.
					if (tag != 1 || size < 10 || c[0] != 0xDE || c[1] != 0xCA || c[2] != 0xFF || c[3] != 0xED || !c.Skip(10).Take(c[9]).SequenceEqual(package) || c[9] != package.Length)
						return Sw(0x6A80);
					header = true;
				}
				if (tag == 3)
				{
					for (int i = 0, p = 1; i < c[0]; i++, p += 1 + c[p] + 2)
						modules.Add(c.Skip(p + 1).Take(c[p]).ToArray());
				}
				pos += 3 + size;
			}
			if (!header || pos != file.Length)
				return Sw(0x6A80);
			state.Set("gp.elf." + CardState.ToHex(package), modules.SelectMany(Lv).ToArray());
			return Resp(new byte[] { 0x00 }, 0x9000);
		}

		private static byte[] Lv(byte[] b)
		{
			return new byte[] { (byte)b.Length }.Concat(b).ToArray();
		}

		/// <summary>The n-th length-value field, or null.</summary>
		private static byte[] Field(byte[] b, int n)
		{
			int pos = 0;
			for (int i = 0; i < n && pos < b.Length; i++)
				pos += 1 + b[pos];
			if (pos >= b.Length || pos + 1 + b[pos] > b.Length)
				return null;
			return b.Skip(pos + 1).Take(b[pos]).ToArray();
		}

		private static List<byte[]> Modules(byte[] b)
		{
			List<byte[]> r = new List<byte[]>();
			for (int pos = 0; pos < b.Length; pos += 1 + b[pos])
				r.Add(b.Skip(pos + 1).Take(b[pos]).ToArray());
			return r;
		}
	}

	/// <summary>SCP02 cryptography over OpenSSL's DES.</summary>
	static class Scp02
	{
		[DllImport("libcrypto.so.3")]
		static extern void DES_set_key_unchecked(byte[] key, byte[] schedule);

		[DllImport("libcrypto.so.3")]
		static extern void DES_ecb_encrypt(byte[] input, byte[] output, byte[] schedule, int enc);

		public static byte[] Des(byte[] key8, byte[] block, bool encrypt)
		{
			byte[] schedule = new byte[128], r = new byte[8];
			DES_set_key_unchecked(key8, schedule);
			DES_ecb_encrypt(block, r, schedule, encrypt ? 1 : 0);
			return r;
		}

		/// <summary>Two-key 3DES (EDE) of one block.</summary>
		static byte[] Des3(byte[] key, byte[] block)
		{
			byte[] k1 = key.Take(8).ToArray(), k2 = key.Skip(8).Take(8).ToArray();
			return Des(k1, Des(k2, Des(k1, block, true), false), true);
		}

		static byte[] Xor(byte[] a, byte[] b, int offset)
		{
			byte[] r = new byte[8];
			for (int i = 0; i < 8; i++)
				r[i] = (byte)(a[i] ^ b[offset + i]);
			return r;
		}

		/// <summary>ISO 9797-1 padding method 2.</summary>
		static byte[] Pad(byte[] data)
		{
			byte[] r = new byte[(data.Length / 8 + 1) * 8];
			Array.Copy(data, r, data.Length);
			r[data.Length] = 0x80;
			return r;
		}

		public static byte[] DeriveKey(byte[] key, byte c1, byte c2, byte[] sequence)
		{
			byte[] d = new byte[16];
			d[0] = c1;
			d[1] = c2;
			d[2] = sequence[0];
			d[3] = sequence[1];
			byte[] b1 = Des3(key, Xor(new byte[8], d, 0));
			byte[] b2 = Des3(key, Xor(b1, d, 8));
			return b1.Concat(b2).ToArray();
		}

		/// <summary>3DES CBC MAC with a zero ICV (the cryptograms).</summary>
		public static byte[] FullMac(byte[] key, byte[] data)
		{
			byte[] d = Pad(data), h = new byte[8];
			for (int i = 0; i < d.Length; i += 8)
				h = Des3(key, Xor(h, d, i));
			return h;
		}

		/// <summary>ISO 9797-1 MAC algorithm 3 (single DES CBC, 3DES on the last block).</summary>
		public static byte[] RetailMac(byte[] key, byte[] icv, byte[] data)
		{
			byte[] d = Pad(data), h = icv, k1 = key.Take(8).ToArray(), k2 = key.Skip(8).Take(8).ToArray();
			for (int i = 0; i < d.Length; i += 8)
				h = Des(k1, Xor(h, d, i), true);
			return Des(k1, Des(k2, h, false), true);
		}
	}
}
