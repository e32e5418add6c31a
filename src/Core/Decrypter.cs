/*
 * Turns a Base64 string back into text in three steps: Base64 decode, AES-128-CBC decrypt, then
 * zlib decompress to UTF-8. Decrypt drives these steps. DecryptCBC derives the key and IV from the
 * password and returns a CryptoStream opened for reading. CopyStream pumps that stream through a
 * ZlibStream into a MemoryStream, whose bytes become the result.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Ionic.Zlib;

namespace Core {
	public static class Decrypter {
		private const int COPY_LENGTH = 1024;

		/// <summary>
		/// 復号（解凍）化
		/// </summary>
		/// <param name="cdata">暗号化文字列</param>
		/// <param name="key">暗号化パスワード</param>
		/// <returns>string</returns>
		public static string Decrypt( string cdata, string key ) {
			// Null or empty input returns an empty string without using the key. Malformed Base64
			// makes Convert throw FormatException, which is not caught here.
			if( string.IsNullOrEmpty( cdata ) )
				return string.Empty;

			// 復元
			byte[] cipherData = Convert.FromBase64String( cdata );

			// 復号(解凍)化
			CryptoStream cs = DecryptCBC( key, cipherData );
			MemoryStream resOutMS = new MemoryStream();

			// デコンプレッション (ここでDeflate)
			ZlibStream zOut = new ZlibStream( resOutMS, CompressionMode.Decompress, true );
			// Decryption happens lazily while the stream is read, so a padding failure, such as
			// one caused by a mismatched key, surfaces here. It is logged, an error window opens
			// and an empty string is returned. Other exception types are not caught.
			try {
				CopyStream( cs, zOut );
			} catch( CryptographicException e ) {
				Debug.LogError( "CryptographicException. Return to title. ex:" + e );
				App.layer.modal.OpenErrorWindow( "更新", "サーバー情報が更新されています。" );
				return string.Empty;
			}
			// バイナリをUTF-8文字列に変換
			return Encoding.UTF8.GetString( resOutMS.ToArray() );
		}

		private static void CopyStream( Stream src, Stream dest ) {
			byte[] buffer = new byte[COPY_LENGTH];

			int rsLength = src.Read( buffer, 0, COPY_LENGTH );
			while( rsLength > 0 ) {
				dest.Write( buffer, 0, rsLength );
				rsLength = src.Read( buffer, 0, COPY_LENGTH );
			}

			// Flushing pushes any remaining decompressed bytes into dest before the caller reads
			// it.
			dest.Flush();
		}

		private static CryptoStream DecryptCBC( string pass, byte[] data ) {
			SHA256Managed hashSha256 = new SHA256Managed();
			byte[] hash = hashSha256.ComputeHash( Encoding.UTF8.GetBytes( pass ) );
			StringBuilder convertPass = new StringBuilder();
			foreach( var d in hash ) {
				convertPass.Append( d.ToString( "x2" ) );
			}
			string keyAndVi = convertPass.ToString();
			// SHA-256 yields 32 bytes, written as 64 lowercase hex characters. The key takes
			// characters 3 to 18 and the IV takes characters 48 to 63. Each is 16 ASCII bytes,
			// which is 128 bits.
			var key = Encoding.UTF8.GetBytes( keyAndVi.Substring( 3, 16 ) ); // 文字列の4文字目から16文字分、128bit分
			var iv = Encoding.UTF8.GetBytes( keyAndVi.Substring( keyAndVi.Length - 16, 16 ) ); // 文字列の後ろから16文字分、128bit分

			var aes = new AesManaged() {
				Padding = PaddingMode.PKCS7,
				Mode = CipherMode.CBC,
				KeySize = 128, // key bit数
				BlockSize = 128			// iv bit数
			};

			var decryptor = aes.CreateDecryptor( key, iv );

			var msDecrypt = new MemoryStream( data );
			var csDecrypt = new CryptoStream( msDecrypt, decryptor, CryptoStreamMode.Read );

			return csDecrypt;
		}
	}
}
