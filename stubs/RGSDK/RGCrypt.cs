// Stand-in for the studio SDK's RGCrypt (not the real SDK): AES round-trip with a key derived (SHA-256)
// from the key string the caller passes. Output of Encrypt = 16-byte IV followed by the AES-CBC cipher text.
// Also declares the SDK namespaces the game imports without using any of their types.
using System;
using System.Security.Cryptography;
using System.Text;

namespace RGCrypt
{
	public static class Crypto
	{
		static Aes Create(string key)
		{
			Aes aes = Aes.Create();
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
			return aes;
		}

		public static byte[] Encrypt(byte[] data, string key)
		{
			using (Aes aes = Create(key))
			{
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(data, aes.IV);
				byte[] result = new byte[16 + cipher.Length];
				aes.IV.CopyTo(result, 0);
				cipher.CopyTo(result, 16);
				return result;
			}
		}

		public static byte[] Decrypt(byte[] data, string key)
		{
			using (Aes aes = Create(key))
				return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
		}

		public static string Encrypt(string text, string key) { return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), key)); }
		public static string Decrypt(string base64, string key) { return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(base64), key)); }
	}
}

namespace RG { internal static class NamespaceMarker { } }
namespace RG.CS { internal static class NamespaceMarker { } }
namespace com.rg.iap { internal static class NamespaceMarker { } }
namespace GameUtilRepository.Components { internal static class NamespaceMarker { } }
namespace JalleLix.SMQTypes { internal static class NamespaceMarker { } }
