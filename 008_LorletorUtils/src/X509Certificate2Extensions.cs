using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Lorletor.Utils
{
	public static class X509Certificate2Extensions
	{
		public static string GetIssuedTo(this X509Certificate2 o)
		{
			// SubjectName
			string[] tSplitted = o.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines).Split(new [] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
			// The entries are only used to detect a CN; the name itself comes from the certificate's name info.
			string tEntry = tSplitted.Select(r => r.Trim()).Any(r => r.Length > 3 && r.StartsWithI("CN=")) ? o.GetNameInfo(X509NameType.SimpleName, false) : null;
			
			// Without a CN entry an empty string is returned rather than null.
			if (tEntry == null)
			{
				return string.Empty;
			}
			
			return tEntry;
		}
		
		public static string GetIssuedBy(this X509Certificate2 o)
		{
			// IssuerName
			string[] tSplitted = o.IssuerName.Decode(X500DistinguishedNameFlags.UseNewLines).Split(new [] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
			string tEntry = tSplitted.Select(r => r.Trim()).Any(r => r.Length > 3 && r.StartsWithI("CN=")) ? o.GetNameInfo(X509NameType.SimpleName, true) : null;
			
			if (tEntry == null)
			{
				return string.Empty;
			}
			
			return tEntry;
		}
		
		public static string GetIssuedBy(this X509Certificate o)
		{
			// Issuer, read as X509Certificate2 so quoted commas and repeated CNs are handled alike
			return new X509Certificate2(o).GetIssuedBy();
		}
		
		public static string GetIssuedTo(this X509Certificate o)
		{
			// Subject, read as X509Certificate2 so quoted commas and repeated CNs are handled alike
			return new X509Certificate2(o).GetIssuedTo();
		}
		
		public static object Clone(this X509Certificate o)
		{
			// The copy holds only the public certificate; any private key is not carried over.
			byte[] tTemp = o.Export(X509ContentType.Cert);
			X509Certificate tResult = new X509Certificate(tTemp);
			// Returned as object so it does not bind to ICloneable semantics of the base type.
			return tResult; // Object to prevent flattening - not loosing the acutal "type".
		}
		
		public static object Clone(this X509Certificate2 o)
		{
			byte[] tTemp = o.Export(X509ContentType.Cert);
			X509Certificate2 tResult = new X509Certificate2(tTemp);
			return tResult; // Object to prevent flattening - not loosing the acutal "type".
		}
	}
}
