/*
 * Encrypts a string's UTF-8 bytes with DES, using the UTF-8 bytes of Config.LUA_DES_KEY as key and
 * Config.LUA_DES_RGBIV as IV, and returns the ciphertext as Base64. DecryptDES undoes those steps
 * in reverse order. The provider's default CBC mode and PKCS7 padding turn 5 input bytes into one
 * 8-byte block, which is 12 Base64 characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using LuaInterface;

public class LuaDES
{
    public static string EncryptDES(string sEncryptString)
    {
        byte[] rgbKey = Encoding.UTF8.GetBytes(Config.LUA_DES_KEY); 
		byte[] rgbIV = Config.LUA_DES_RGBIV;
        byte[] inputByteArray = Encoding.UTF8.GetBytes(sEncryptString); 
		DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider(); 
		MemoryStream mStream = new MemoryStream();
		CryptoStream cStream = new CryptoStream(mStream, desProvider.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write); 
		cStream.Write(inputByteArray, 0, inputByteArray.Length); 
		// Writes the padded final block; without it the last block would be missing from mStream.
		cStream.FlushFinalBlock(); 
		byte[] outputData = mStream.ToArray();
		string str = Convert.ToBase64String(outputData); 
		return str;
    }

    public static string DecryptDES(string sDecryptString)
    {
        byte[] rgbKey = Encoding.UTF8.GetBytes(Config.LUA_DES_KEY); 
		byte[] rgbIV = Config.LUA_DES_RGBIV;         
		byte[] inputByteArray = Convert.FromBase64String(sDecryptString);
		DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider(); 
		MemoryStream mStream = new MemoryStream();
        CryptoStream cStream = new CryptoStream(mStream, desProvider.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write); 
		cStream.Write(inputByteArray, 0, inputByteArray.Length); 
		cStream.FlushFinalBlock();
		return Encoding.UTF8.GetString(mStream.ToArray());
    }
}
