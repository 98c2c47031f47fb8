/*
 * Stores strings in PlayerPrefs encrypted with Rijndael and encoded as Base64, where pat picks one
 * matching entry from Key and iv. SetString returns the MD5 hex hash of the plain text through its
 * out parameter, and the caller passes that hash back to GetString to check the decrypted value.
 */
using UnityEngine;
using System.Text;
using System;
using System.Security.Cryptography;

/// <summary>
/// 暗号化したPlayerPrefs値を扱えるようにする
/// </summary>
public class PlayerPrefsEnc
{
	static byte[][] Key =
	{
		new byte[32],	// 暗号鍵を設定すること
		new byte[32],	// 暗号鍵を設定すること
	};
	static byte[][] iv =
	{
		new byte[] {0x0c, 0x8c, 0xd8, 0x63, 0x60, 0x9c, 0x99, 0xaf, 0x51, 0x4c, 0x7a, 0xcf, 0x18, 0x7a, 0x80, 0xb0},
		new byte[] {0xfc, 0xa0, 0x96, 0x29, 0xa6, 0xa9, 0xbd, 0x83, 0x9e, 0x7c, 0x5c, 0x71, 0x74, 0x6e, 0x4d, 0x82},
	};

	public static void SetString(string key, string value, out string hash, int pat = 0)
	{
		hash = Hash(value);
		PlayerPrefs.SetString(key, Encode(value, pat));
	}

	public static string GetString(string key, string hash, int pat = 0, string defaultvalue = "")
	{
		// A missing key, or a hash that differs from the decrypted text's hash, gives
		// defaultvalue; a null hash skips the check, and a failed decryption returns null instead
		// of defaultvalue.
		if(PlayerPrefs.HasKey(key)) {
			var enc = PlayerPrefs.GetString(key);
			var dec = Decode(enc, pat);
			// v1.4.2
			if(hash == null) {
				return dec;
			} else if (dec == null) {
				return null;
			}
			// 以下がオリジナル.
			else if(hash == Hash(dec)) {
				return dec;
			}
		}
		return defaultvalue;
	}

	public static string Encode(string value, int pat)
	{	
		var bytes = Encoding.UTF8.GetBytes(value);
		var rijndael = new RijndaelManaged();
		
		var transformer = rijndael.CreateEncryptor(Key[pat], iv[pat]);
		string encrypt = Convert.ToBase64String (transformer.TransformFinalBlock (bytes, 0, bytes.Length));
		
		transformer.Dispose ();
		
		return encrypt;
	}
	
	public static string Decode(string value, int pat)
	{
		try
		{
			// Any failure, such as invalid Base64, bad padding or a pat outside the key table,
			// ends in null.
			var bytes = Convert.FromBase64String (value);
			var rijndael = new RijndaelManaged ();
			
			var transformer = rijndael.CreateDecryptor (Key[pat], iv[pat]);
			string decrypt = Encoding.UTF8.GetString (transformer.TransformFinalBlock (bytes, 0, bytes.Length));
			
			transformer.Dispose();
			
			return decrypt;
		}
		catch(System.Exception ex)
		{
			ex.GetType ();
			return null;
		}
	}

	public static string Hash(string value)
	{
		var bytes = Encoding.UTF8.GetBytes(value);
		var md5   = new MD5CryptoServiceProvider();
		var hash  = md5.ComputeHash(bytes);
		md5.Clear();	// Stop md5.
		// Gives 32 lowercase hex characters without dashes, so stored hashes match by plain string
		// equality.
		return BitConverter.ToString(hash).ToLower().Replace("-", string.Empty);
	}
}
