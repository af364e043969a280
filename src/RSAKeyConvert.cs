using System;
using System.Security.Cryptography;

public static class RSAKeyConvert
{
    /// <summary>
    /// Converts a base64 Java (X.509 SubjectPublicKeyInfo) public key to .NET's RSA key XML.
    /// </summary>
    public static string RSAPublicKeyJava2DotNet(string publicKey)
    {
        using (RSA rsa = RSA.Create())
        {
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            return rsa.ToXmlString(false);
        }
    }
}
