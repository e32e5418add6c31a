/*
 * Computes and stores file hashes in small text files placed next to the hashed file. The MD5 of a
 * file's bytes goes into "<name>.md5", and a given Hash128 goes into "<name>.hash128". Both write
 * methods overwrite any earlier contents. Both read methods return the stored text as it is, or
 * null when that file does not exist.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Jalriren
{
	//ハッシュの取得と保存を行うUtilityクラスを定義
	public class HashUtil
	{

		//md5ファイルに書き込む関数
		public static void WriteMd5File(string path, string filename)
		{
			string md5FilePath = Path.Combine(path, filename);

			// The MD5 is computed from the file at path/filename itself, so that file must exist;
			// FileMode.Open throws if it does not.
			string md5sum = ComputeMD5(md5FilePath);
			string md5FileFullPath = Path.Combine(path, Md5FileName(filename));

			StreamWriter sw = new StreamWriter(md5FileFullPath);
			sw.Write(md5sum);
			sw.Close();

		}

		//ファイルからmd5値を計算する関数
		public static string ComputeMD5(string filePath)
		{
			FileStream fs = new FileStream(filePath, FileMode.Open);
			MD5 md5 = MD5.Create();
			byte[] md5Bytes = md5.ComputeHash(fs);
			fs.Close();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < md5Bytes.Length; i++)
			{
				// "x2" turns each byte into two lowercase hex digits, so a 16-byte MD5 becomes a
				// 32-character string.
				sb.Append(md5Bytes[i].ToString("x2"));
			}
			return sb.ToString();
		}

		//md5ファイルからmd5の内容を読み取る関数
		public static string ReadMd5(string path, string filename)
		{
			string md5FilePath = Path.Combine(path, Md5FileName(filename));

			if (!File.Exists(md5FilePath))
			{
				// Null marks a missing .md5 file, while an existing but empty file returns an
				// empty string.
				return null;
			}

			StreamReader sr = new StreamReader(md5FilePath);

			string md5 = sr.ReadToEnd();

			sr.Close();

			return md5;
		}

		//md5のフルファイルネームを取得する関数
		public static string Md5FileName(string filename)
		{
			// For example, "data.bin" becomes "data.bin.md5", stored in the same directory as the
			// hashed file.
			return filename + ".md5";
		}

		//hash128のフルファイルネームを取得する関数
		public static string Hash128FileName(string filename)
		{
			return filename + ".hash128";
		}

		//hash128ファイルに書き込む関数
		public static void WriteHash128(string path, string filename, Hash128 hash128)
		{

			string md5sum = hash128.ToString();
			string md5FileFullPath = Path.Combine(path, Hash128FileName(filename));

			// Without the append flag, this replaces any earlier hash in the .hash128 file.
			StreamWriter sw = new StreamWriter(md5FileFullPath);
			sw.Write(md5sum);
			sw.Close();

		}

		//hash128ファイルからhash128の内容を読み取る関数
		public static string ReadHash128(string path, string filename)
		{
			string md5FilePath = Path.Combine(path, Hash128FileName(filename));

			if (!File.Exists(md5FilePath))
			{
				// As with ReadMd5, a missing file gives null, and the text is returned without
				// trimming or validation.
				return null;
			}

			StreamReader sr = new StreamReader(md5FilePath);

			string md5 = sr.ReadToEnd();

			sr.Close();

			return md5;
		}
	}

}
