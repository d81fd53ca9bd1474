// Stand-in for the EasySave asset, a small working replacement: strings saved to files under
// Application.persistentDataPath, encrypted with AES (key from encryptionPassword) when encryptionOn.
// A missing or unreadable file reads as "".
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EasySave
{
	public static bool encryptionOn;
	public static string encryptionPassword = "";

	public static void saveString(string text, string fileName)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		if (encryptionOn) {
			using (Aes aes = CreateAes()) {
				byte[] iv = aes.IV;
				byte[] secret = aes.EncryptCbc(data, iv);
				data = new byte[iv.Length + secret.Length];
				iv.CopyTo(data, 0);
				secret.CopyTo(data, iv.Length);
			}
		}
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), data);
	}

	public static string loadString(string fileName)
	{
		try {
			byte[] data = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, fileName));
			if (encryptionOn) {
				using (Aes aes = CreateAes()) {
					data = aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
				}
			}
			return Encoding.UTF8.GetString(data);
		}
		catch (Exception) {
			return "";
		}
	}

	private static Aes CreateAes()
	{
		Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(encryptionPassword));
		return aes;
	}
}
