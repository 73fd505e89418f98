/*
 * Decides whether a server certificate passes by parsing the raw bytes and building an X.509 chain
 * with revocation checking off. Null, empty or unparsable data is rejected.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

internal class AcceptAllCertificates : CertificateHandler
{
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        if (certificateData == null || certificateData.Length == 0)
            return false;

        try
        {
            var certificate = new X509Certificate2(certificateData);
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(certificate);
        }
        catch (CryptographicException)
        {
            return false;
        }
    }
}
