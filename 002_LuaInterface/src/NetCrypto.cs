/*
 * Both methods run Rijndael in ECB mode with PKCS7 padding on the input after its first four
 * bytes. The caller must prefix the data with four bytes, and the result leaves them out.
 */
using System.Security.Cryptography;

public class NetCrypto
{
	public static byte [] Encrypt(byte [] keyArray, byte [] toEncryptArray)
	{
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
		ICryptoTransform cTransform = rDel.CreateEncryptor();
		// An input shorter than four bytes gives a negative count, and the transform rejects it.
		byte[] ret = cTransform.TransformFinalBlock (toEncryptArray, 4, toEncryptArray.Length - 4);
		cTransform.Dispose();
		return ret;
	}

	public static byte [] Decrypt(byte [] keyArray, byte [] toDecryptArray)
	{
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;
		ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] ret = cTransform.TransformFinalBlock (toDecryptArray, 4, toDecryptArray.Length - 4);
		cTransform.Dispose();
		return ret;
	}

}
