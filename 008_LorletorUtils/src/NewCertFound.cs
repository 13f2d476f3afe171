/*
 * Exception that carries a found certificate together with its CertificateStore and host, using
 * Resources.NewCertificateFound as its message.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
	public class NewCertFound : Exception
	{
		public X509Certificate Certificate { get; private set; }
		public CertificateStore Store { get; private set; }
		public string Host { get; private set; }
		
		public NewCertFound(X509Certificate cert, CertificateStore store, string host) : base(Resources.NewCertificateFound)
		{
			Certificate = cert;
			Store = store;
			Host = host;
		}
	}
}
