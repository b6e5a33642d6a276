/*
 * Shared by the stand-ins that speak TLS: a self-signed certificate for 127.0.0.1, made on the first
 * start as cert.pem and key.pem in the given folder and read from there afterwards. A client trusts
 * it through SSL_CERT_FILE=<folder>/cert.pem.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

static class SelfSignedCertificate
{
    public static X509Certificate2 Load(string folder)
    {
        var certFile = Path.Combine(folder, "cert.pem");
        var keyFile = Path.Combine(folder, "key.pem");
        if (!File.Exists(certFile) || !File.Exists(keyFile))
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
            File.WriteAllText(certFile, created.ExportCertificatePem());
            File.WriteAllText(keyFile, key.ExportRSAPrivateKeyPem());
        }

        using var pem = X509Certificate2.CreateFromPemFile(certFile, keyFile);
        return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);
    }
}
