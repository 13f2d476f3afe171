using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Lorletor.Utils
{
	public static class X509Certificate2Extensions
	{
		public static string GetIssuedTo(this X509Certificate2 o)
		{
			// SubjectName
			string[] tSplitted = o.SubjectName.Name.Split(new [] {','});
			// Splitting on ',' breaks names containing quoted commas; more than one CN entry makes
			// SingleOrDefault throw InvalidOperationException.
			string tEntry = tSplitted.Select(r => r.Trim()).Where(r => r.Length > 3 && r.StartsWithI("CN=")).SingleOrDefault();
			
			// Without a CN entry an empty string is returned rather than null.
			if (tEntry == null)
			{
				return string.Empty;
			}
			
			return tEntry.Substring(3);
		}
		
		public static string GetIssuedBy(this X509Certificate2 o)
		{
			// IssuerName
			string[] tSplitted = o.IssuerName.Name.Split(new [] {','});
			string tEntry = tSplitted.Select(r => r.Trim()).Where(r => r.Length > 3 && r.StartsWithI("CN=")).SingleOrDefault();
			
			if (tEntry == null)
			{
				return string.Empty;
			}
			
			return tEntry.Substring(3);
		}
		
		public static string GetIssuedBy(this X509Certificate o)
		{
			// Issuer
			string[] tSplitted = o.Issuer.Split(new [] {','});
			string tEntry = tSplitted.Select(r => r.Trim()).Where(r => r.Length > 3 && r.StartsWithI("CN=")).SingleOrDefault();
			
			if (tEntry == null)
			{
				return string.Empty;
			}
			
			return tEntry.Substring(3);
		}
		
		public static string GetIssuedTo(this X509Certificate o)
		{
			// Subject
			string[] tSplitted = o.Subject.Split(new [] {','});
			string tEntry = tSplitted.Select(r => r.Trim()).Where(r => r.Length > 3 && r.StartsWithI("CN=")).SingleOrDefault();
			
			if (tEntry == null)
			{
				return string.Empty;
			}
			
			return tEntry.Substring(3);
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
