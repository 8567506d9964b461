using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Tramitedoc.logic.util
{
    public static class ValidarCertificado
    {
        public static bool paraFirmaDigital(X509Certificate2 certUsu)
        {
            bool rpta = false;

            if (certUsu.HasPrivateKey)
            {
                foreach (X509Extension extension in certUsu.Extensions)
                {
                    if (extension.Oid.Value == "2.5.29.15")
                    {
                        X509KeyUsageExtension ext = (X509KeyUsageExtension)extension;
                        if ((ext.KeyUsages & X509KeyUsageFlags.NonRepudiation) != 0)
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached only when no extension qualifies, so a certificate without Key Usage is
            // rejected.
            return rpta;
        }

        /// <summary>
        /// Accepts a server certificate only when SslPolicyErrors reports no error at all.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
