// Stand-in for the maker's crypto library SolretorCryptLibrary, which no registry serves.
// It holds only the members BelvaVik calls. Sifrele/Sifrecoz are a symmetric cipher keyed
// from the key string (TripleDES for TripleDES, AES for every other algorithm), with a
// random IV in front of the cipher text; GenerateHash is HMAC-SHA512 keyed with the key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SolretorCryptLibrary
{
    public class SirelemeClass
    {
        public enum Algorithm { AES, Rijndael, TripleDES, SHA512, HMACSHA512 }

        public enum EncodingType { UTF8, Base64, Hex }

        public static string Sifrele(string text, string key, Algorithm algorithm, EncodingType encodingType)
        {
            using (SymmetricAlgorithm cipher = Cipher(key, algorithm))
            {
                cipher.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] encrypted = cipher.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] data = new byte[cipher.IV.Length + encrypted.Length];
                Buffer.BlockCopy(cipher.IV, 0, data, 0, cipher.IV.Length);
                Buffer.BlockCopy(encrypted, 0, data, cipher.IV.Length, encrypted.Length);
                return Encode(data, encodingType);
            }
        }

        /// <summary>Gives "" for a text that does not decrypt with this key.</summary>
        public static string Sifrecoz(string text, string key, Algorithm algorithm, EncodingType encodingType)
        {
            try
            {
                using (SymmetricAlgorithm cipher = Cipher(key, algorithm))
                {
                    byte[] data = encodingType == EncodingType.Hex ? FromHex(text) : Convert.FromBase64String(text);
                    int ivLength = cipher.BlockSize / 8;
                    byte[] iv = new byte[ivLength];
                    Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                    cipher.IV = iv;
                    byte[] plain = cipher.CreateDecryptor().TransformFinalBlock(data, ivLength, data.Length - ivLength);
                    return new UTF8Encoding(false, true).GetString(plain);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GenerateHash(string text, string key, Algorithm algorithm, EncodingType encodingType)
        {
            using (HMACSHA512 hmac = new HMACSHA512(Encoding.UTF8.GetBytes(key)))
            {
                return Encode(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)), encodingType);
            }
        }

        private static SymmetricAlgorithm Cipher(string key, Algorithm algorithm)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            SymmetricAlgorithm cipher;
            if (algorithm == Algorithm.TripleDES)
            {
                cipher = TripleDES.Create();
                Array.Resize(ref hash, 24);
            }
            else
            {
                cipher = Aes.Create();
            }
            cipher.Key = hash;
            return cipher;
        }

        private static string Encode(byte[] data, EncodingType encodingType)
        {
            if (encodingType != EncodingType.Hex)
            {
                return Convert.ToBase64String(data);
            }
            StringBuilder hex = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }

        private static byte[] FromHex(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return data;
        }
    }
}
