/*
 * Reads, builds, saves and looks up X.509 certificates and their private keys, using BouncyCastle
 * for key generation, PEM parsing and PKCS#12 writing, and the .NET X509 classes and certificate
 * stores for loading. sLoad is the main entry for loading: a string starting with '*' is parsed
 * into a store location and search criteria and handed to sLoadFromStore, and anything else is
 * treated as a certificate file path. sFormatStoreSearch builds such '*' strings. Generator builds
 * a self-signed certificate from its properties, using sGenerateRSAKeys and sSaveP12 to write key
 * and certificate to a new .p12 file. sCreateRandomSeedFromSystem gathers system values that can
 * seed a SecureRandom for Generator.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Generators;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
	public static class Certificates
	{
		/// <summary>
		/// Key names accepted in a '*' store search string; sLoad matches each with StartsWithI
		/// followed by '='.
		/// </summary>
		public const string SERIALNUMBER = "SerialNumber";
		public const string FRIENDLYNAME = "FriendlyName";
		public const string STORELOCATION = "StoreLocation";
		public const string ISSUEDTO = "IssuedTo";

		/// <summary>
		/// Location values accepted for the StoreLocation key of a store search string.
		/// </summary>
		public const string CURRENTUSER = "CurrentUser";
		public const string LOCALMACHINE = "LocalMachine";

		/// <summary>
		/// Reads every PEM file in inPaths with one shared password and writes all certificates
		/// found, in file and read order, plus the last key pair found, into one PKCS#12 file. At
		/// least one file must hold a key pair, otherwise tTheKey stays null and reading its
		/// Private member throws.
		/// </summary>
		public static void sConvertPEMsToP12(string outPath,
			string friendlyName,
			string password,
			string[] inPaths)
		{
			password = password ?? string.Empty;

            List<X509CertificateEntry> tCertChain = new List<X509CertificateEntry>();
            AsymmetricCipherKeyPair tTheKey = null;
			// PemReader asks this finder for the password when it meets an encrypted PEM object;
			// the same password later protects the output file.
			IPasswordFinder pf = new PasswordStore(password.ToCharArray());

			foreach (string pem in inPaths)
			{
				using (StreamReader sr = System.IO.File.OpenText(pem))
				{
					PemReader pr = new PemReader(sr, pf);
					object o;
					// Objects of any other type are skipped, and a later key pair replaces an
					// earlier one.
					while ((o = pr.ReadObject()) != null)
					{
						if (o is Org.BouncyCastle.X509.X509Certificate)
						{
							tCertChain.Add(new X509CertificateEntry((Org.BouncyCastle.X509.X509Certificate)o));
						}
						else if (o is AsymmetricCipherKeyPair)
						{
							tTheKey = (AsymmetricCipherKeyPair)o;
						}
					}
					sr.Close();
				}
			}

			sSaveP12(outPath, friendlyName, tCertChain.ToArray(), tTheKey.Private, password);
		}

		/// <summary>
		/// The enum value is the modulus size in bits, e.g. Bits_2048 gives a 2048-bit RSA key.
		/// </summary>
		public static AsymmetricCipherKeyPair sGenerateRSAKeys(SecureRandom rand, KEYLENGTH keyLength)
		{
			RsaKeyPairGenerator tKeyPair = new RsaKeyPairGenerator();
            tKeyPair.Init(new KeyGenerationParameters(rand, (int)keyLength));				
			return tKeyPair.GenerateKeyPair();
		}

		/// <summary>
		/// Stores the private key with its chain under the alias friendlyName and writes the store
		/// to outPath, replacing any existing file because File.Create truncates it.
		/// </summary>
		public static void sSaveP12(string outPath,
			string friendlyName,
			X509CertificateEntry[] certChain,
			AsymmetricKeyParameter privateKey,
			string password)
		{
			// null or empty means 'no password'
			password = password ?? string.Empty;

			// build pkcs12 'store'
			Pkcs12Store pks12_store = new Pkcs12StoreBuilder().Build();

			// associate private key to cert chain with alias = 'friendly'
            pks12_store.SetKeyEntry(friendlyName, new AsymmetricKeyEntry(privateKey), certChain);

			// save to disk
			using (FileStream outStream = System.IO.File.Create(outPath))
			{
				// A new SecureRandom supplies the randomness for the password-based protection; an
				// empty password still goes through the same call.
				pks12_store.Save(outStream, password.ToCharArray(), new SecureRandom());
				outStream.Flush();
				outStream.Close();
			}
		}

		/// <summary>
		/// Writes only the public certificate in DER form, without any private key, replacing an
		/// existing file.
		/// </summary>
		public static void sSaveCert(string outPath, System.Security.Cryptography.X509Certificates.X509Certificate cert)
		{
			using (FileStream outStream = System.IO.File.Create(outPath))
			{
				byte[] tEncoded = cert.Export(X509ContentType.Cert);
				outStream.Write(tEncoded, 0, tEncoded.Length);
				outStream.Flush();
                outStream.Close();
			}
		}

		/// <summary>
		/// Returns the first certificate, in store enumeration order, that passes every criterion
		/// given; a null criterion is ignored, while a non-null empty one still takes part. Throws
		/// with Resources.CertNotExists when all three are null or empty, or when nothing matches.
		/// </summary>
		public static X509Certificate2 sLoadFromStore(StoreLocation location, string searchSerialNumber, string searchFriendlyName, string searchIssuedTo)
		{
			if (string.IsNullOrEmpty(searchSerialNumber) && string.IsNullOrEmpty(searchFriendlyName) && string.IsNullOrEmpty(searchIssuedTo))
			{
				throw new Exception(Resources.CertNotExists);
			}

			X509Store tStore = new X509Store(location);
			tStore.Open(OpenFlags.ReadOnly);

			// Remove spaces (no encryption or secret info, it's about search purposes only).
			searchSerialNumber = searchSerialNumber == null ? null : searchSerialNumber.Replace(" ", string.Empty);

			// Each criterion has three states: null when not given, otherwise true or false after
			// comparison with EqualsI.
			foreach (X509Certificate2 tCert in tStore.Certificates)
			{
				bool? match1 = null;
				bool? match2 = null;
				bool? match3 = null;

				if (searchSerialNumber != null)
				{
					match1 = tCert.SerialNumber.EqualsI(searchSerialNumber);
				}

				if (searchFriendlyName != null)
				{
					match2 = tCert.FriendlyName.EqualsI(searchFriendlyName);
				}

				if (searchIssuedTo != null)
				{
					match3 = tCert.GetIssuedTo().EqualsI(searchIssuedTo);
				}

				// Example: with only searchFriendlyName "web" set, match1 and match3 stay null and
				// the certificate is returned when its FriendlyName compares equal to "web".
				if ((!match1.HasValue || match1.Value) &&
					(!match2.HasValue || match2.Value) &&
					(!match3.HasValue || match3.Value))
				{
					return tCert;
				}
			}

			throw new Exception(Resources.CertNotExists);
		}

		/// <summary>
		/// Loads either from a store search string or from a file; with ensurePrivateKey set it
		/// throws with Resources.NoPrivateKeyFoud when the result has no private key.
		/// </summary>
		public static X509Certificate2 sLoad(string pathOrStoreSearch, string password, bool ensurePrivateKey)
		{
			X509Certificate2 tResult;

			// Format: "*StoreLocation=CurrentUser;SerialNumber=18322d9181b15662496a47a8245c5ed8".
			if (pathOrStoreSearch.StartsWith("*"))
			{
				StoreLocation? tStoreLocation = null;
				string tSerialNumber = null;
				string tFriendlyName = null;
				string tIssuedTo = null;

				try
				{
					// Example: "*StoreLocation=LocalMachine;FriendlyName=web" gives LocalMachine
					// and "web"; values are trimmed, and a repeated key overwrites the earlier
					// value.
					string[] tSplitted = pathOrStoreSearch.Substring(1).Split(';');

					foreach (string s in tSplitted)
					{
						if (s.StartsWithI(STORELOCATION + "="))
						{
							string v = s.Substring(STORELOCATION.Length + 1).Trim();

							if (v.EqualsI(CURRENTUSER))
							{
								tStoreLocation = StoreLocation.CurrentUser;
							}
							else if (v.EqualsI(LOCALMACHINE))
							{
								tStoreLocation = StoreLocation.LocalMachine;
							}
							else
							{
								// An unknown location, an unknown key or an empty segment, such as
								// one left by a trailing ';', throws here and is turned into a
								// FormatException below.
								throw new Exception();
							}
						}
						else if (s.StartsWithI(SERIALNUMBER + "="))
						{
							tSerialNumber = s.Substring(SERIALNUMBER.Length + 1).Trim();
						}
						else if (s.StartsWithI(FRIENDLYNAME + "="))
						{
							tFriendlyName = s.Substring(FRIENDLYNAME.Length + 1).Trim();
						}
						else if (s.StartsWithI(ISSUEDTO + "="))
						{
							tIssuedTo = s.Substring(ISSUEDTO.Length + 1).Trim();
						}
						else
						{
							throw new Exception();
						}
					}

					// StoreLocation is required, plus at least one non-empty criterion.
					if (tStoreLocation == null || (string.IsNullOrEmpty(tSerialNumber) && string.IsNullOrEmpty(tFriendlyName) && string.IsNullOrEmpty(tIssuedTo)))
					{
						throw new Exception();
					}
				}
				catch
				{
					// Every parse error ends here as one FormatException; the store lookup runs
					// later, outside this try, and keeps its own exception.
					throw new FormatException(Resources.InvalidCertStore);
				}

				tResult = sLoadFromStore(tStoreLocation.Value, tSerialNumber, tFriendlyName, tIssuedTo);
			}
			else
			{
				// An empty password loads the file with the single-argument constructor.
				if (string.IsNullOrEmpty(password))
				{
					tResult = new X509Certificate2(pathOrStoreSearch);
				}
				else
				{
					tResult = new X509Certificate2(pathOrStoreSearch, password);
				}
			}

			if (ensurePrivateKey && !tResult.HasPrivateKey)
			{
				throw new Exception(Resources.NoPrivateKeyFoud);
			}

			return tResult;
		}
		
		/// <summary>
		/// Builds the string sLoad parses, e.g. CurrentUser with serial "ab12" gives
		/// "*StoreLocation=CurrentUser;SerialNumber=ab12". Null criteria are left out; values are
		/// written as given, so a ';' inside a value would split it when parsed.
		/// </summary>
		public static string sFormatStoreSearch(StoreLocation location, string searchSerialNumber, string searchFriendlyName, string searchIssuedTo)
		{
			List<string> tParts = new List<string>();
			
			if (location == StoreLocation.CurrentUser)
			{
				tParts.Add("StoreLocation=" + CURRENTUSER);
			}
			else if (location == StoreLocation.LocalMachine)
			{
				tParts.Add("StoreLocation=" + LOCALMACHINE);
			}
			else
			{
				// Any other value is written with the enum's ToString, which sLoad rejects as an
				// unknown location.
				tParts.Add("StoreLocation=" + location);
			}
			
			if (searchSerialNumber != null)
			{
				tParts.Add("SerialNumber=" + searchSerialNumber);
			}
			
			if (searchFriendlyName != null)
			{
				tParts.Add("FriendlyName=" + searchFriendlyName);
			}
			
			if (searchIssuedTo != null)
			{
				tParts.Add("IssuedTo=" + searchIssuedTo);
			}
			
			return '*' + string.Join(";", tParts);
		}
		
		/// <summary>
		/// As an iterator, the method opens the store only when enumeration starts.
		/// </summary>
		public static IEnumerable<X509Certificate2> sGetStoreCertificates(StoreLocation location)
		{
			X509Store tStore = new X509Store(location);
			tStore.Open(OpenFlags.ReadOnly);

			foreach (X509Certificate2 c in tStore.Certificates)
			{
				yield return c;
			}
		}
		
		/// <summary>
		/// Without a length the result holds only the collected system bytes, neither padded nor
		/// cut.
		/// </summary>
		public static IEnumerable<byte> sCreateRandomSeedFromSystem()
		{
			return sCreateRandomSeedFromSystem(0);
		}

		/// <summary>
		/// Collects time, GUID, process and drive values into a byte list. With length &gt; 0 the
		/// result is exactly length bytes: padded with cryptographic random bytes when fewer were
		/// collected, otherwise cut. Example: 60 bytes always come from the two counters (4 + 8)
		/// and three GUIDs (3 × 16); asking for 128 with 96 collected appends 32 random bytes, and
		/// asking for 32 returns the first 32.
		/// </summary>
		public static IEnumerable<byte> sCreateRandomSeedFromSystem(int length)
		{
			// Text used by both.
			Encoding tEnc = Encoding.UTF8;
			List<byte> tBytes = new List<byte>();

			// Add dynmaic platform stuff.
			tBytes.AddRange(BitConverter.GetBytes(Environment.TickCount)); // Tickcount is in ms.
			tBytes.AddRange(BitConverter.GetBytes(DateTime.Now.Ticks)); // Ticks are 100ns.
			tBytes.AddRange(Guid.NewGuid().ToByteArray());
			tBytes.AddRange(Guid.NewGuid().ToByteArray());
			tBytes.AddRange(Guid.NewGuid().ToByteArray());
			
			// Add prog stuff.
			try
			{
				// Sources that fail are skipped by the empty catch blocks, so the collected count
				// varies between machines and runs.
				tBytes.AddRange(BitConverter.GetBytes(Thread.CurrentThread.ManagedThreadId));
				
				using (Process tP = Process.GetCurrentProcess())
				{
					tBytes.AddRange(BitConverter.GetBytes(tP.Id));
					tBytes.AddRange(BitConverter.GetBytes(tP.SessionId));
				}
			}
			catch
			{
			}

			// Add drive stuff.
			try
			{
				// Each drive has its own try so one unreadable drive does not stop the rest;
				// drives that are not ready add nothing.
				foreach (DriveInfo tD in DriveInfo.GetDrives())
				{
					try
					{
						if (tD.IsReady)
						{
							tBytes.AddRange(tEnc.GetBytes(Files.sGetDriveSerialNo(tD.Name[0])));
							tBytes.AddRange(tEnc.GetBytes(tD.VolumeLabel));
							tBytes.AddRange(tEnc.GetBytes(tD.DriveFormat));
							tBytes.AddRange(BitConverter.GetBytes((int)tD.DriveType));
							tBytes.AddRange(BitConverter.GetBytes(tD.AvailableFreeSpace));
							tBytes.AddRange(BitConverter.GetBytes(tD.TotalFreeSpace));
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}

			// Random if specified length.
			if (length > 0 && tBytes.Count < length)
			{
				byte[] tPadding = new byte[length - tBytes.Count];
				using (RNGCryptoServiceProvider tTempRand = new RNGCryptoServiceProvider())
				{
					tTempRand.GetBytes(tPadding);
				}

				tBytes.AddRange(tPadding);
			}
			
			// Take returns a lazy sequence over the list.
			return length > 0 ? tBytes.Take(length) : tBytes;
		}

		/// <summary>
		/// Supplies a fixed password to BouncyCastle's PEM reader.
		/// </summary>
		private class PasswordStore : IPasswordFinder
		{
			private readonly char[] mPassword;

			public PasswordStore(char[] password)
			{
				mPassword = password;
			}

			public char[] GetPassword()
			{
				// Hands out a copy each time, so a caller clearing the returned array leaves the
				// stored password intact.
				return (char[])mPassword.Clone();
			}
		}
		
		/// <summary>
		/// Settings for a self-signed certificate; every string property must be non-null, since
		/// each passes through xFilterQuotes.
		/// </summary>
		public class Generator
		{
			public string FriendlyName { get; set; }
			public string CommonName { get; set; }
			public string Email { get; set; }
			public string Organization { get; set; }
			public string Department { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Country { get; set; }
			public KEYLENGTH KeyLength { get; set; }
			public DateTime Expire { get; set; }
			
			public Generator()
			{
				this.FriendlyName = string.Empty;
				this.CommonName = string.Empty;
				this.Email = string.Empty;
				this.Organization = string.Empty;
				this.Department = string.Empty;
				this.City = string.Empty;
				this.State = string.Empty;
				this.Country = "UK";
				this.KeyLength = KEYLENGTH.Bits_2048;
				// The expiry is fixed when the Generator is constructed, one year after that
				// moment, not when GenerateP12 runs.
				this.Expire = DateTime.UtcNow.AddYears(1);
			}
			
			/// <summary>
			/// Seeds a new SecureRandom from randSeed, e.g. bytes from sCreateRandomSeedFromSystem.
			/// </summary>
			public void GenerateP12(byte[] randSeed, string outPath, string password)
			{
				SecureRandom tRand = new SecureRandom(randSeed);
				this.GenerateP12(tRand, outPath, password);
			}
			
			public void GenerateP12(SecureRandom rand, string outPath, string password)
			{
				// Refuses to overwrite an existing file, unlike sSaveP12 on its own.
				if (File.Exists(outPath))
				{
					throw new Exception(Resources.FileAlreadyExists);
				}
			
				X509V3CertificateGenerator pCertificateGenerator = new X509V3CertificateGenerator();
				AsymmetricCipherKeyPair tKeyPair = sGenerateRSAKeys(rand, this.KeyLength);
				
				X509Name tDN = new X509Name(this.xGenerateDN());
				
				// Key pair, serial number and signature all draw from the same rand.
				pCertificateGenerator.SetSerialNumber(BigInteger.ValueOf(Math.Abs(rand.NextLong())));
				// Issuer and subject are the same name and the certificate is signed with its own
				// private key, which makes it self-signed.
				pCertificateGenerator.SetIssuerDN(tDN);
				// Backdated one day, so the certificate is already valid on clocks running behind.
				pCertificateGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
				pCertificateGenerator.SetNotAfter(this.Expire);
				pCertificateGenerator.SetSubjectDN(tDN);
				pCertificateGenerator.SetPublicKey(tKeyPair.Public);
				pCertificateGenerator.SetSignatureAlgorithm(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.Sha256WithRsaEncryption.Id);
				
				Org.BouncyCastle.X509.X509Certificate tNewCertificate = pCertificateGenerator.Generate(tKeyPair.Private, rand);
				
				sSaveP12(outPath,
					xFilterQuotes(this.FriendlyName),	
					new [] {
						new X509CertificateEntry(tNewCertificate)},
					tKeyPair.Private,
					password);
			}
			
			/// <summary>
			/// Each value is wrapped in double quotes, e.g. CommonName My "Box" becomes CN="My
			/// 'Box'", so a comma inside a value stays part of it.
			/// </summary>
			private string xGenerateDN()
			{
				return string.Format("CN=\"{0}\",E=\"{1}\",O=\"{2}\",OU=\"{3}\",L=\"{4}\",ST=\"{5}\",C=\"{6}\"",
					xFilterQuotes(this.CommonName),
					xFilterQuotes(this.Email),
					xFilterQuotes(this.Organization),
					xFilterQuotes(this.Department),
					xFilterQuotes(this.City),
					xFilterQuotes(this.State),
					xFilterQuotes(this.Country));
			}
			
			private string xFilterQuotes(string orig)
			{ // Clean up " from data, to avoid breaking the topology.
				return orig.Replace('"', '\'');
			}
		}
		
		/// <summary>
		/// Modulus sizes for sGenerateRSAKeys, cast straight to the bit count.
		/// </summary>
		public enum KEYLENGTH
		{
			Bits_1024 = 1024,
			Bits_2048 = 2048,
		}
	}
}
