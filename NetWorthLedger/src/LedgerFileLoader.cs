/*
 * Reads an encrypted ledger file, decrypts it with the password, and deserializes the UTF-8 JSON
 * directly into a LedgerDto, which is the reverse of LedgerFileSaver.
 */
using Finance.Core;
using System;
using System.IO;
using System.Text.Json;
using Encry;

namespace NetWorthLedger
{
    public static class LedgerFileLoader
    {
        public static LedgerDto LoadAndDecrypt(string filePath, string password)
        {
            // Read encrypted file
            byte[] encrypted = File.ReadAllBytes(filePath);

            // Decrypt
            byte[] plainBytes = AesEncryptionHelper.Decrypt(encrypted, password, out string csError);
            // An empty plaintext counts as failure as well; in that case the exception message may
            // be empty.
            if (!string.IsNullOrEmpty(csError) || plainBytes.Length == 0)
                throw new InvalidOperationException(csError);

            // Deserialize JSON -> LedgerDto
            LedgerDto dto = JsonSerializer.Deserialize<LedgerDto>(plainBytes);
            if (dto == null)
                throw new InvalidOperationException("Invalid or corrupted ledger file.");

            return dto;
        }
    }
}
