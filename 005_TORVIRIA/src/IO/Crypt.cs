using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using TORVIRIA.Modules.Networking;

namespace TORVIRIA.IO
{
    /// <summary>
    /// Symmetrische Verschlüsselung (AES) von Texten mit einem Passwort, sowie Hash- und Zufallstexte.
    /// </summary>
    public class Crypt
    {
        private byte[] Key;

        /// <summary>
        /// The AES key is the SHA-256 of the password, so the same password always gives the same key.
        /// </summary>
        public Crypt(string _Password)
        {
            using (SHA256 sha = SHA256.Create())
                Key = sha.ComputeHash(Encoding.UTF8.GetBytes(_Password));
        }

        /// <summary>
        /// Replaces the text by its Base64 cipher text; a random IV is stored in front of it.
        /// </summary>
        public void EnCrypt(ref string Text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (MemoryStream Output = new MemoryStream())
                {
                    Output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream Stream = new CryptoStream(Output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] Plain = Encoding.UTF8.GetBytes(Text);
                        Stream.Write(Plain, 0, Plain.Length);
                    }
                    Text = Convert.ToBase64String(Output.ToArray());
                }
            }
        }

        /// <summary>
        /// Replaces a text made by EnCrypt with the same password by the plain text.
        /// </summary>
        public void DeCrypt(ref string Text)
        {
            byte[] Data = Convert.FromBase64String(Text);
            using (Aes aes = Aes.Create())
            {
                byte[] IV = new byte[aes.BlockSize / 8];
                Array.Copy(Data, IV, IV.Length);
                aes.Key = Key;
                aes.IV = IV;
                using (ICryptoTransform Decryptor = aes.CreateDecryptor())
                    Text = Encoding.UTF8.GetString(Decryptor.TransformFinalBlock(Data, IV.Length, Data.Length - IV.Length));
            }
        }

        public static string GetSHA1Hash(string TextToHash)
        {
            return CommonNetworking.GetSHA1Hash(TextToHash);
        }

        /// <summary>
        /// Same form as GetSHA1Hash: hyphen-separated hex pairs, empty for null or empty input.
        /// </summary>
        public static string GetSHA512Hash(string TextToHash)
        {
            if (string.IsNullOrEmpty(TextToHash)) { return string.Empty; }
            using (SHA512 sha = SHA512.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.Default.GetBytes(TextToHash)));
        }

        /// <summary>
        /// A text of the given length whose characters are drawn at random from AllowedChars.
        /// </summary>
        public static string RandomString(int Length, string AllowedChars)
        {
            StringBuilder Result = new StringBuilder(Length);
            byte[] Random = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < Length; i++)
                {
                    rng.GetBytes(Random);
                    Result.Append(AllowedChars[(int)(BitConverter.ToUInt32(Random, 0) % (uint)AllowedChars.Length)]);
                }
            }
            return Result.ToString();
        }
    }
}
