/*
 * Encrypts and decrypts strings and byte arrays with Rijndael in CBC mode, encoding strings as
 * UTF-8 and ciphertext as Base64. The key comes from the static table, from a salt mixed into that
 * table, or from an algorithm the caller supplies.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class SimplerAES
{
    private static byte[] SUPER_DUPER_SECRET_KEY_SHHHH = { 
        0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00
    };

    #region Settings		

    private SymmetricAlgorithm Algorithm;

    #endregion

    #region Constructors

    public SimplerAES()
    {
        Algorithm = new RijndaelManaged();
        Algorithm.Mode = CipherMode.CBC;
        Algorithm.Key = SUPER_DUPER_SECRET_KEY_SHHHH;
        // The IV is random for each instance and is not written into the output. Data can
        // therefore only be decrypted by the same instance, or by one given the same IV.
        Algorithm.GenerateIV();
    }

    public SimplerAES(string salt)
    {
        Algorithm = new RijndaelManaged();
        Algorithm.Mode = CipherMode.CBC;
        Algorithm.Key = CreateKey(salt, new UTF8Encoding());
        Algorithm.GenerateIV();
    }

    public SimplerAES(SymmetricAlgorithm algorithm)
    {
        // The algorithm is used exactly as the caller configured it; no key, IV or mode is set
        // here.
        Algorithm = algorithm;
    }

    #endregion

    #region Transforms

    public string Encrypt(string unencrypted)
    {
        return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(unencrypted)));
    }

    public string Decrypt(string encrypted)
    {
        return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encrypted)));
    }

    // using a memory stream instead of fixed buffer --------------------------
    public byte[] Encrypt(byte[] buffer)
    {
        return Transform(buffer, Algorithm.CreateEncryptor());
    }

    public byte[] Decrypt(byte[] buffer)
    {
        return Transform(buffer, Algorithm.CreateDecryptor());
    }

    protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
    {
        byte[] data;
        using (MemoryStream stream = new MemoryStream())
        {
            // Disposing the CryptoStream writes the final padded block, so the array is read only
            // after this block ends.
            using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
            {
                cs.Write(buffer, 0, buffer.Length);
            }
            stream.Flush();
            data = stream.ToArray();
        }
        return data;
    }

    /// Creates a byte array key of 16 bytes in length from the given string.
    private static byte[] CreateKey(string salt, Encoding encoder)
    {
        byte[] saltedKey = encoder.GetBytes(salt);
        byte[] key = new byte[16];
        // Each of the 16 key bytes is a salt byte XOR a table byte. A salt shorter than 16 bytes
        // is padded with zero bytes, and a longer one is cut off.
        for (int i = 0; i < key.Length; ++i) {
            byte keyByte = 0;
            if (i < saltedKey.Length) {
                keyByte = saltedKey[i];
            }
            key[i] = (byte) (keyByte ^ SUPER_DUPER_SECRET_KEY_SHHHH[i]);
        }
        return key;
    }
    #endregion
}
