using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// This class is used to encode and decode the passwords
/// </summary>
public class Encryption
{
    #region Private Methods
    /// <summary>
    /// This method will generate the key
    /// </summary>
    private void GenerateKey(byte[] data, ref byte[] key, ref byte[] iv)
    {
        SHA256Managed cryptHelper = new SHA256Managed();
        byte[] hash = new byte[32];
        hash = cryptHelper.ComputeHash(data);
        Buffer.BlockCopy(hash, 0, key, 0, 24);
        Buffer.BlockCopy(hash, 24, iv, 0, 8);
    }

    /// <summary>
    /// This method will encrypt the password
    /// </summary>
    private byte[] Encrypt(byte[] Data, byte[] Key, byte[] IV)
    {
        CryptoStream encryptionStream = null;
        MemoryStream encryptionMemoryStream = null;
        byte[] cipherData = null;

        try
        {
            encryptionMemoryStream = new MemoryStream();
            TripleDES tripleDES = new TripleDESCryptoServiceProvider();
            encryptionStream = new CryptoStream(encryptionMemoryStream, tripleDES.CreateEncryptor(Key, IV), CryptoStreamMode.Write);
            encryptionStream.Write(Data, 0, Data.Length);
            encryptionStream.FlushFinalBlock();
            cipherData = encryptionMemoryStream.ToArray();
            encryptionStream.Close();
            encryptionMemoryStream.Close();
            return cipherData;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    /// <summary>
    /// This method will decrypt the pasword
    /// </summary>
    private string Decrypt(byte[] Data, byte[] Key, byte[] IV)
    {
        string decryptedText;

        //
        // MemoryStream is a stream in which the data is in memory.
        //
        MemoryStream msEncryptedText = new MemoryStream(Data);

        TripleDES tripleDES = new TripleDESCryptoServiceProvider();

        CryptoStream cs = new CryptoStream(msEncryptedText, tripleDES.CreateDecryptor(Key, IV), CryptoStreamMode.Read);

        byte[] decryptedData = new Byte[Data.Length];
        int totalRead = 0, read;
        while ((read = cs.Read(decryptedData, totalRead, decryptedData.Length - totalRead)) > 0)
            totalRead += read;
        decryptedText = new UTF8Encoding().GetString(decryptedData, 0, totalRead);

        return decryptedText;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// This method will encrypt the string with base64 encoding
    /// </summary>
    public string EncryptBase64(string data)
    {
        byte[] key = new byte[24];
        byte[] iv = new byte[8];
        byte[] Data = new UTF8Encoding().GetBytes(data);
        string pwd = "<ENCRYPTION_PASSPHRASE>" + "<ENCRYPTION_SALT>";

        byte[] passwordData = new UTF8Encoding().GetBytes(pwd);
        GenerateKey(passwordData, ref key, ref iv);

        byte[] cipher = Encrypt(Data, key, iv);
        return Convert.ToBase64String(cipher);
    }

    /// <summary>
    /// This method will decrypt the string
    /// </summary>
    public string DecryptBase64(string data)
    {
        byte[] key = new byte[24];
        byte[] iv = new byte[8];

        //
        // EncryptBase64 computes the key and IV from the built-in password,
        // so this method computes the Key and the IV from the same password
        // 
        string pwd = "<ENCRYPTION_PASSPHRASE>" + "<ENCRYPTION_SALT>";
        byte[] passwordData = new UTF8Encoding().GetBytes(pwd);
        GenerateKey(passwordData, ref key, ref iv);

        byte[] dataBytes = Convert.FromBase64String(data);
        return Decrypt(dataBytes, key, iv);
    }
    #endregion
}
