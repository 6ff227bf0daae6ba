/*
 * Encrypts and decrypts text one separator-delimited segment at a time with AES. Each segment gets
 * a fresh random salt and IV, and its key comes from a fixed passphrase stretched by PBKDF2 with
 * that salt. The encrypted segment is base64 of salt, IV and ciphertext, and DecryptSegment reads
 * that same layout back. Both sides must keep the same salt size, iteration count and key length.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Branelia.DiagnosticTool.Desktop.Helpers
{
    /// <summary>
    /// Symmetric encryption (AES-256) of the user's token at rest. Each "|"-separated segment is
    /// encrypted on its own, so a stored token keeps its separators (UserService only decrypts a
    /// value holding them).
    /// </summary>
    public static class StringCipher
    {
        private const string PassPhrase = "Branelia.DiagnosticTool.Desktop.Token";
        private const int SaltSize = 16;
        /// <summary>
        /// PBKDF2 rounds; changing this makes stored tokens decrypt wrongly.
        /// </summary>
        private const int Iterations = 10000;
        private const char Separator = '|';

        public static string Encrypt(string plainText)
        {
            // An empty input still makes one segment: 16 salt + 16 IV + 16 padding bytes = 48
            // bytes, or 64 base64 characters.
            return string.Join(Separator.ToString(), plainText.Split(Separator).Select(EncryptSegment));
        }

        public static string Decrypt(string cipherText)
        {
            // Base64 never contains '|', so splitting here restores the encrypted segments.
            return string.Join(Separator.ToString(), cipherText.Split(Separator).Select(DecryptSegment));
        }

        private static string EncryptSegment(string segment)
        {
            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            using (var aes = CreateAes(salt))
            using (var output = new MemoryStream())
            {
                aes.GenerateIV();
                output.Write(salt, 0, salt.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                // Closing the CryptoStream writes the final padded block, so output is read only
                // after this block.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(segment);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        private static string DecryptSegment(string segment)
        {
            var bytes = Convert.FromBase64String(segment);
            var salt = bytes.Take(SaltSize).ToArray();

            using (var aes = CreateAes(salt))
            {
                // AES's 128-bit block gives a 16-byte IV, so the ciphertext starts at byte 32.
                aes.IV = bytes.Skip(SaltSize).Take(aes.BlockSize / 8).ToArray();
                var offset = SaltSize + aes.IV.Length;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, offset, bytes.Length - offset));
                }
            }
        }

        private static Aes CreateAes(byte[] salt)
        {
            var aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(PassPhrase, salt, Iterations))
            {
                // 32 bytes give a 256-bit key; the same salt always derives the same key.
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }
    }
}
