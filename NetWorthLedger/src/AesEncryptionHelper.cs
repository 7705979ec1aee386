using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Encry
{
    /// <summary>
    /// Password encryption of the protected ledger files: AES-256-CBC with a key derived from the
    /// password by PBKDF2 (SHA-256) over a random salt. Layout: Header, salt, IV, then the cipher
    /// text of Header and the plain bytes.
    /// </summary>
    public static class AesEncryptionHelper
    {
        public static readonly byte[] Header = Encoding.ASCII.GetBytes("NWLAES1");
        private const int SaltSize = 16, IvSize = 16, Iterations = 100000;

        public static byte[] Encrypt(byte[] plain, string password)
        {
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using var aes = Aes.Create();
            aes.Key = DeriveKey(password, salt);
            aes.GenerateIV();

            using var ms = new MemoryStream();
            ms.Write(Header, 0, Header.Length);
            ms.Write(salt, 0, salt.Length);
            ms.Write(aes.IV, 0, aes.IV.Length);
            using (var enc = aes.CreateEncryptor())
            {
                // The header is encrypted too: a wrong password can't decrypt it back.
                byte[] body = Header.Concat(plain).ToArray();
                byte[] cipher = enc.TransformFinalBlock(body, 0, body.Length);
                ms.Write(cipher, 0, cipher.Length);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Returns the plain bytes, or an empty array with csError set when the data is not such a
        /// file or the password is wrong. It never throws.
        /// </summary>
        public static byte[] Decrypt(byte[] data, string password, out string csError)
        {
            csError = "";
            int start = Header.Length + SaltSize + IvSize;
            if (data == null || data.Length <= start || !data.Take(Header.Length).SequenceEqual(Header))
            {
                csError = "The file is not a protected Net Worth Ledger file.";
                return Array.Empty<byte>();
            }

            try
            {
                byte[] salt = data.Skip(Header.Length).Take(SaltSize).ToArray();
                using var aes = Aes.Create();
                aes.Key = DeriveKey(password ?? "", salt);
                aes.IV = data.Skip(Header.Length + SaltSize).Take(IvSize).ToArray();
                using var dec = aes.CreateDecryptor();
                byte[] body = dec.TransformFinalBlock(data, start, data.Length - start);
                if (!body.Take(Header.Length).SequenceEqual(Header))
                    throw new CryptographicException();
                return body.Skip(Header.Length).ToArray();
            }
            catch (Exception)
            {
                csError = "Wrong password or damaged file.";
                return Array.Empty<byte>();
            }
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            using var kdf = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256);
            return kdf.GetBytes(32);
        }
    }
}
