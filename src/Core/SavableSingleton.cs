/*
 * Gives each derived type one lazily loaded instance, stored in PlayerPrefs as AES-encrypted JSON
 * under the type's full name. The first Instance access for a type registers LitJson conversions,
 * then reads and decrypts the saved string if there is one, or else creates a default object. Save
 * writes the current object back and flushes it; Reset deletes the entry and drops the cached
 * instance. Encrypt and Decrypt must stay mirror images of each other, or earlier saves stop
 * loading.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Savable singleton.
    /// セーブデータを持つシングルトンクラス。
    /// </summary>
    public abstract class SavableSingleton<T> where T : SavableSingleton<T>, new()
    {
        /// <summary>
        /// Static per closed generic type, so each T caches its own object.
        /// </summary>
        private static T instance;

        // セーブデータ暗号用のキー
        private const string AesIV = "YOUR_AES_IV_16BY";
        /// <summary>
        /// Both constants are used as UTF-8 bytes for the 128-bit key and IV, so each must encode
        /// to exactly 16 bytes.
        /// </summary>
        private const string AesKey = "YOUR_AES_KEY_16B";

        /// <summary>
        /// Gets the instance.
        /// インスタンス。
        /// </summary>
        /// <value>The instance.</value>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    // LitJsonの出力設定
                    JsonMapper.RegisterExporter<float>(delegate(float obj, JsonWriter writer)
                    {
                        writer.Write(Convert.ToDouble(obj));
                    });

                    // DecimalをSaveできるように文字列にして保存する
                    JsonMapper.RegisterExporter<decimal>((obj, writer) =>
                    {
                        writer.Write(Convert.ToString(obj));
                    });

                    // LitJsonの読み込み設定
                    JsonMapper.RegisterImporter<double, float>(Convert.ToSingle);
                    JsonMapper.RegisterImporter<int, long>(Convert.ToInt64);
                    JsonMapper.RegisterImporter<string, decimal>(Convert.ToDecimal);

                    // セーブデータを取得
                    var encryptedJson = PlayerPrefs.GetString(GetSaveKey());
                    var json = string.Empty;
                    if (encryptedJson != string.Empty)
                    {
                        Debug.Log("load: " + GetSaveKey());
                        // A stored string that is not valid Base64 or fails PKCS7 unpadding makes
                        // this throw, and instance stays null.
                        json = Decrypt(encryptedJson);
                    }
                    instance = json.Length > 0 ? JsonMapper.ToObject<T>(json) : new T();
                }
                return instance;
            }
        }

        /// <summary>
        /// Save this instance.
        /// セーブする。
        /// </summary>
        public void Save()
        {
            var json = JsonMapper.ToJson(this);
            var encryptJson = Encrypt(json);
            Debug.Log("save: " + GetSaveKey());
            PlayerPrefs.SetString(GetSaveKey(), encryptJson);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reset data.
        /// 初期化する。
        /// </summary>
        public void Reset()
        {
            PlayerPrefs.DeleteKey(GetSaveKey());
            // Objects already obtained from Instance keep their values; only later accesses get a
            // fresh default.
            instance = null;
        }

        /// <summary>
        /// Gets the save key.
        /// セーブデータを読み書きするためのキーを取得する。
        /// </summary>
        /// <returns>The save key.</returns>
        private static string GetSaveKey()
        {
            return typeof(T).FullName;
        }

        /// <summary>
        /// Encrypt the specified text.
        /// 暗号化する。
        /// </summary>
        /// <param name="text">Text.</param>
        private static string Encrypt(string text)
        {
            var aes = new AesManaged();
            aes.BlockSize = 128;
            aes.KeySize = 128;
            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // Encoding.Unicode is UTF-16, so "{}" becomes 4 bytes, pads to one 16-byte block and
            // comes out as 24 Base64 characters.
            var utfBytes = Encoding.Unicode.GetBytes(text);
            using (var transform = aes.CreateEncryptor())
            {
                var encryptedBytes = transform.TransformFinalBlock(utfBytes, 0, utfBytes.Length);
                return Convert.ToBase64String(encryptedBytes);
            }
        }

        /// <summary>
        /// Decrypt the specified text.
        /// 暗号を解く。
        /// </summary>
        /// <param name="text">Text.</param>
        private static string Decrypt(string text)
        {
            var aes = new AesManaged();
            aes.BlockSize = 128;
            aes.KeySize = 128;
            aes.IV = Encoding.UTF8.GetBytes(AesIV);
            aes.Key = Encoding.UTF8.GetBytes(AesKey);
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            var bytes = Convert.FromBase64String(text);
            using (var transform = aes.CreateDecryptor())
            {
                var data = transform.TransformFinalBlock(bytes, 0, bytes.Length);
                return Encoding.Unicode.GetString(data);
            }
        }
    }
}
