/*
 * Encrypts caller-serialized ledger bytes with the password and overwrites filePath with the
 * result.
 */
using System.IO;
using Encry;

namespace NetWorthLedger
{
    public static class LedgerFileSaver
    {
        public static void Save(string filePath, byte[] plainBytes, string password)
        {
            // Encrypt
            byte[] encrypted = AesEncryptionHelper.Encrypt(plainBytes, password);
            // Write to disk
            File.WriteAllBytes(filePath, encrypted);
        }
    }
}
