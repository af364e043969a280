/*
 * Wraps one RSA public key, converted from Java encoding to .NET XML by RSAKeyConvert, to encrypt
 * client strings and to check SHA-256 signatures over UTF-8 text.
 */
using System.Text;
using System.Security.Cryptography;
using System;

public  class SolvatiaSecure
{
	string mRsaPublicKeyForClient;
	RSACryptoServiceProvider mLocalEncrpytProvider;

	public SolvatiaSecure(string encrpytKey)
	{		
		// convert java rsa public key to .net
		mRsaPublicKeyForClient = RSAKeyConvert.RSAPublicKeyJava2DotNet(encrpytKey);
		mLocalEncrpytProvider = new RSACryptoServiceProvider();
		mLocalEncrpytProvider.FromXmlString(mRsaPublicKeyForClient);
	}

	public string EncrpytForClientData(string strContent)
	{
		// false selects PKCS#1 v1.5 padding instead of OAEP; the receiver must decrypt with
		// matching padding, then undo the Base64.
		string strCipher = Convert.ToBase64String(mLocalEncrpytProvider.Encrypt(Encoding.UTF8.GetBytes(strContent), false));
		return strCipher;
	}

	public bool verifyString(string signContent, string localContent, bool base64Decode = true)
	{
		var rsaFormatter = mLocalEncrpytProvider;
		HashAlgorithm sha256 = HashAlgorithm.Create("SHA256");
		byte[] dataHashed = Encoding.UTF8.GetBytes(localContent);
		byte[] signedHashValue = base64Decode ? Convert.FromBase64String(signContent) : Encoding.UTF8.GetBytes(signContent);
		return rsaFormatter.VerifyData(dataHashed, sha256, signedHashValue);
	}
}
