/*
 * Encrypts and decrypts bytes or strings with Rijndael under a 16-byte key derived from a
 * password, with the string forms going through UTF-8 and Base64. Encryption and decryption derive
 * the key and IV the same way, which is what lets each undo the other.
 */
using System;
using System.IO;
using System.Security.Cryptography;

/*------------------------------------------------------------------
    Класс Crypt
    Предназначен для шифрования и дешифрования данных
    
-------------------------------------------------------------------*/
namespace Sydevia.ParkMaster.Common.Compat
{
    public sealed class Crypt
    {
        private Crypt()
        { }

        public static byte[] Encrypt(byte[] data, string password)
        {
            SymmetricAlgorithm sma = Rijndael.Create();
            byte[] key = new OpenNETCF.Security.Cryptography.PasswordDeriveBytes(password, null).GetBytes(16);

            // InternalDecrypt allocates an identical new 16-byte IV, so both sides agree.
            ICryptoTransform encryptor = sma.CreateEncryptor(key, new byte [16]);

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(data, 0, data.Length);
            // FlushFinalBlock writes the padded last block; without it the output would lack that
            // block and fail to decrypt.
            cryptoStream.FlushFinalBlock();
            return memoryStream.ToArray();
        }

        public static string Encrypt(string data, string password)
        {
            return Convert.ToBase64String( Encrypt( System.Text.Encoding.UTF8.GetBytes( data ), password ) );
        }

        public static byte[] Decrypt(byte[] data, string password)
        {
            var reader = new BinaryReader( InternalDecrypt(data, password));
            // The ciphertext length is an upper bound on the plaintext, so ReadBytes returns all
            // of the decrypted data, which is shorter once the padding is removed.
            return reader.ReadBytes(data.Length);
        }

        public static string Decrypt(string data, string password)
        {
            // StreamReader decodes as UTF-8 by default, matching the encoding used by the string
            // Encrypt.
            CryptoStream m = InternalDecrypt( Convert.FromBase64String( data ), password );

            StreamReader sr = new StreamReader(m);
            return sr.ReadToEnd();
        }

        private static CryptoStream InternalDecrypt(byte[] data, string password)
        {
            SymmetricAlgorithm sma = Rijndael.Create();
            byte[] key = new OpenNETCF.Security.Cryptography.PasswordDeriveBytes(password, null).GetBytes(16);

            //Create a decryption transformation using the symmetric algorithm 
            ICryptoTransform decryptor = sma.CreateDecryptor(key, new byte[16]);

            MemoryStream memoryStream = new MemoryStream(data);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor,
                                                         CryptoStreamMode.Read);
            // The stream is returned unread; decryption happens as the caller reads from it.
            return cryptoStream;
        }
    }
}
