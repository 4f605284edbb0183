/*
 * Encrypts and decrypts strings with Triple DES in ECB mode, using the MD5 hash of the static Key
 * string as the key, and carries the ciphertext as Base64. Encrypt and Decrypt each build their
 * own provider from that same key, so Decrypt reverses only output that Encrypt made with the same
 * Key.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography;
namespace TransportEntities
{
    public class RijndaelSimple
    {
        private static string Key="YOUR_ENCRYPTION_KEY";
        
       
        public static string Encrypt(string plainText )
        {
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which Triple DES accepts as a two-part key.
            tdes.Key = md5.ComputeHash(Encoding.ASCII.GetBytes(Key));
            tdes.Mode = CipherMode.ECB;
            ICryptoTransform ct = tdes.CreateEncryptor();
            byte[] input = Encoding.ASCII.GetBytes(plainText);
           
            string output=Convert.ToBase64String(ct.TransformFinalBlock(input, 0, input.Length));
            return output;
        }

        public static string Decrypt(string base64Text )
        {
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            tdes.Key = md5.ComputeHash(Encoding.ASCII.GetBytes(Key));
            tdes.Mode = CipherMode.ECB;
            ICryptoTransform ct = tdes.CreateDecryptor();
            // Throws FormatException when the input is not valid Base64.
            byte[] input = Convert.FromBase64String(base64Text);
            input=ct.TransformFinalBlock(input, 0, input.Length);
            string output = Encoding.ASCII.GetString(input, 0, input.Length);
            return output;

        }
    }
}
