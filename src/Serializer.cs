/*
 * Saves and loads objects to files with BinaryFormatter, either plainly or AES-encrypted, after
 * resolving each name through FileTools.GetFullPath. An encrypted file starts with a 16-byte IV
 * followed by the ciphertext. The key is derived from the device ID and the salt, so a file
 * decrypts only where both are the same. One AES object is built lazily and shared, and each
 * encrypt or decrypt call sets its IV on that object. Exceptions in loading and saving are logged
 * and swallowed, and a failed load returns null.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

// data serializering, encryption, save / load functions
public static class Serializer
{
    #region Attributes

    const int IVSize = 16;
    const int keySize = 128;
    const string SaltString = "REPLACE_WITH_SALT_STRING";

    #endregion

    #region AES 

    /// <summary>
    /// Built once by GetAESObject and then reused; GetEncryptor and GetDecryptor overwrite its IV
    /// on every call.
    /// </summary>
    static AesManaged _aesObject = null;

    static AesManaged GetAESObject()
    {
        if (_aesObject != null)
            return _aesObject;

        AesManaged aes = new AesManaged();
        aes.KeySize = keySize;

        // The salt and the device ID together fix the key, so changing either, the derivation or
        // the byte swap below makes previously saved encrypted files unreadable.
        var saltByteArray = System.Text.Encoding.ASCII.GetBytes(SaltString);
        var rfc = new Rfc2898DeriveBytes(DeviceIDManager.GetDeviceID(), saltByteArray);

        // 16 derived bytes times 8 gives a 128-bit key, matching keySize.
        byte[] derivedKey = rfc.GetBytes(IVSize);
        // Swap the first and second bytes of the derived key.
        var tempByte = derivedKey[0];
        derivedKey[0] = derivedKey[1];
        derivedKey[1] = tempByte;

        aes.Key = derivedKey;
        aes.Padding = PaddingMode.Zeros;

        _aesObject = aes;

        return aes;
    }

    static ICryptoTransform GetEncryptor(out byte[] IV)
    {
        var aes = GetAESObject();
        // A new random IV for each save; the caller writes it in front of the ciphertext so
        // LoadEncrypted can read it back.
        aes.GenerateIV();

        IV = aes.IV;

        return aes.CreateEncryptor();
    }

    static ICryptoTransform GetDecryptor(byte[] IV)
    {
        var aes = GetAESObject();
        // The IV read from the head of the file is set on the shared object before the decryptor
        // is created from it.
        aes.IV = IV;

        return aes.CreateDecryptor();
    }

    #endregion

    #region Load / Save

    public static T Load<T>(string filename) where T : class
    {
        StopWatchHelper.Start();
        // Stays null when the path is empty, the file is missing, deserialization throws, or the
        // stored object is not a T.
        T retVal = null;
        string fileFullPath = FileTools.GetFullPath(filename);

        if (!string.IsNullOrEmpty(fileFullPath))
        {
            if (File.Exists(fileFullPath))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(fileFullPath))
                    {
                        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        retVal = bf.Deserialize(fs) as T;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Serializer.Load exception at " + filename + " : " + ex.Message);
                }
            }
        }

        return retVal;

    }

    public static void Save<T>(string filename, T data) where T : class
    {
        string fileFullPath = FileTools.GetFullPath(filename);

        if (!string.IsNullOrEmpty(fileFullPath))
        {
            try
            {
                // FileMode.Create replaces any existing file.
                using (FileStream fs = File.Open(fileFullPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Serialize(fs, data);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Serializer.Save exception at " + filename + " : " + ex.Message);
            }
        }
    }

    public static T LoadEncrypted<T>(string filename) where T : class
    {
        StopWatchHelper.Start();

        T retVal = null;
        string fileFullPath = FileTools.GetFullPath(filename);

        if (!string.IsNullOrEmpty(fileFullPath))
        {
            if (File.Exists(fileFullPath))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(fileFullPath))
                    {
                        // The first 16 bytes are the IV written by SaveEncrypted; the CryptoStream
                        // then reads the rest of the same stream as ciphertext.
                        byte[] IV = new byte[IVSize];
                        fs.Read(IV, 0, IV.Length);

                        var transform = GetDecryptor(IV);

                        using (var cs = new CryptoStream(fs, transform, CryptoStreamMode.Read))
                        {
                            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            retVal = bf.Deserialize(cs) as T;
                            cs.Close();
                            cs.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Serializer.LoadEncrypted exception at " + filename + " : " + ex.Message);
                }
            }
        }
        return retVal;
    }

    public static void SaveEncrypted<T>(string filename, T data) where T : class
    {
        string fileFullPath = FileTools.GetFullPath(filename);

        if (!string.IsNullOrEmpty(fileFullPath))
        {
            try
            {
                using (var fs = File.Open(fileFullPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    byte[] IV = null;
                    var transform = GetEncryptor(out IV);

                    // The IV is written first and unencrypted, so LoadEncrypted can read it before
                    // it builds the decryptor.
                    fs.Write(IV, 0, IV.Length);

                    using (var cs = new CryptoStream(fs, transform, CryptoStreamMode.Write))
                    {
                        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        bf.Serialize(cs, data);

                        // Closing the CryptoStream flushes the final padded block into fs before
                        // fs itself is disposed.
                        cs.Close();
                        cs.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Serializer.SaveEncrypted exception at " + filename + " : " + ex.Message);
            }
        }
    }

    public static void Clear(string filename)
    {
        string fileFullPath = FileTools.GetFullPath(filename);

        if (!string.IsNullOrEmpty(fileFullPath))
        {
            // File.Delete does nothing for a missing file; unlike the save and load paths, other
            // exceptions are not caught here.
            File.Delete(fileFullPath);
        }
    }
    #endregion
}
