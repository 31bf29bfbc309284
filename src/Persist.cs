using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Convenient extension of ISerializable which supports encryption and backup-on-save semantics.
/// </summary>
public static class Persist
{
    // This is not intended to be a security feature, just a way of making the save file
    // a bit harder to decipher for casual users. Please do not misuse the cryptography API.
    // The 32-byte encryption key is actually split into two halves: the xor mask and the masked key.
    // The final key is created by xorring the two halves together.
    // Placeholder values: supply the real key material here.
    private static byte[] keyMask = new byte[32];
    private static byte[] maskedKey = new byte[32];

    /// <summary>
    /// Rebuilds the 32-byte key by xorring the two 32-byte halves byte by byte. Both arrays must
    /// stay at least 32 bytes long or the loop throws. A fresh array is returned on every call.
    /// </summary>
    internal static byte[] GetCryptoKey()
    {
        byte[] key = new byte[32];
        for (int i = 0; i < 32; i++)
        {
            key[i] = (byte)(maskedKey[i] ^ keyMask[i]);
        }

        return key;
    }

    /// <summary>
    /// Perform serialization to temp file then swap the temp with actual
    /// file, keeping the original as a backup. This way, if the game crashes
    /// half way through a save it will not leave a corrupted file.
    /// The 'filePath' would look something like this:
    ///     Path.Combine(Application.persistentDataPath, "saveData.jnk");
    /// The 'tempPath' and 'backupPath' should use extensions that Unity will
    /// ignore, like json.temp / json.backup
    /// </summary>
    public static bool SaveDataWithBackup(string filePath, string tempPath, string backupPath, SaveDataHandler saveData, bool encrypted = false)
    {
        try
        {
            // The real file is touched only after the temp file has been fully written. If writing
            // fails, the main file and the backup stay as they were and false is returned.
            if (SaveDataToPath(tempPath, saveData, encrypted))
            {
                // File.Replace needs the destination to exist, so the very first save moves the
                // temp file into place instead.
                if (!File.Exists(filePath))
                {
                    File.Move(tempPath, filePath);
                }
                else
                {
                    // Swaps the temp file in as the main file and moves the previous main file to
                    // backupPath. The temp file no longer exists afterwards.
                    File.Replace(tempPath, filePath, backupPath);
                }

                return true;
            }
        }
        catch (Exception ex)
        {
            // Something went wrong...
        }

        return false;
    }

    private static bool SaveDataToPath(string filePath, SaveDataHandler saveData, bool encrypted = false)
    {
        try
        {
            using (FileStream outStream = File.Create(filePath))
            {
                if (encrypted)
                {
                    using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                    {
                        // The 16-byte IV is written unencrypted at the start of the file.
                        // LoadDataFromPath reads it back from there before decrypting.
                        outStream.Write(rijndaelManaged.IV, 0, 16);

                        rijndaelManaged.Key = GetCryptoKey();
                        ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);

                        using (CryptoStream cryptoStream = new CryptoStream(outStream, encryptor, CryptoStreamMode.Write))
                        {
                            saveData(cryptoStream);
                            // Closing the CryptoStream writes the final padded block, and it also
                            // closes outStream underneath.
                            cryptoStream.Close();
                        }
                    }
                }
                else
                {
                    saveData(outStream);
                    outStream.Close();
                }
            }
        }
        catch
        {
            // Any exception, including one thrown by the handler, becomes false. The temp file may
            // be left half written, and loading only falls back to it when the main file fails.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Because we use backup-swap-on-save, we can recover from a failure to
    /// complete a save half way through. If you experience errors while loading
    /// the file, for example, if you change the right of your class so that old
    /// saved files no longer parse correctly, you can use this function
    /// to revert to the last save.
    /// The 'filePath' would look something like this:
    ///     Path.Combine(Application.persistentDataPath, "saveData.jnk");
    /// The 'tempPath' and 'backupPath' should use extensions that Unity will
    /// ignore, like json.temp / json.backup
    /// </summary>
    public static bool LoadDataOrBackup(string filePath, string tempPath, string backupPath, LoadDataHandler loadData, bool encrypted = false)
    {
        // First, try loading from the main data file
        if (LoadDataFromPath(filePath, loadData, encrypted))
            return true;

        // Hmm, our main data file was missing or corrupted.
        // Perhaps there was a crash halfway through saving last time?
        // Let's try loading from the temp file...
        if (LoadDataFromPath(tempPath, loadData, encrypted))
        {
            // Success! Normally if we crash mid-save it will corrupt the
            // main file, but since we were able to load from temp, restore
            // that temp file back to main, keeping the old file as a backup...
            if (!File.Exists(filePath))
            {
                // Same swap as in SaveDataWithBackup, so the loaded temp file becomes the main
                // file.
                File.Move(tempPath, filePath);
            }
            else
            {
                File.Replace(tempPath, filePath, backupPath);
            }

            return true;
        }

        // Hmm, OK. Now we can try the backup file. We should only get to this
        // point in a fairly freak circumstance. For example, if the application
        // crashed after having written the 'temp' file, but which also corrupted
        // the main file...
        if (LoadDataFromPath(backupPath, loadData, encrypted))
            return true;

        // OK, at this point we are probably just SOL.
        return false;
    }

    /// <summary>
    /// Returns false for a missing file, for any exception, or when loadData itself reports
    /// failure.
    /// </summary>
    private static bool LoadDataFromPath(string filePath, LoadDataHandler loadData, bool encrypted = false)
    {
        bool returnValue = false;
        try
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            using (FileStream inStream = File.OpenRead(filePath))
            {
                if (encrypted)
                {
                    using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                    {
                        byte[] IV = new byte[16];
                        // This must match the 16 IV bytes that SaveDataToPath writes first.
                        inStream.Read(IV, 0, 16);

                        rijndaelManaged.Key = GetCryptoKey();
                        rijndaelManaged.IV = IV;
                        ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);

                        using (CryptoStream cryptoStream = new CryptoStream(inStream, decryptor, CryptoStreamMode.Read))
                        {
                            // A wrong key or truncated data normally throws at the padding check.
                            // That exception is caught below and becomes false, so the caller
                            // moves on to the next file.
                            returnValue = loadData(cryptoStream);
                            cryptoStream.Close();
                        }
                    }
                }
                else
                {
                    returnValue = loadData(inStream);
                    inStream.Close();
                }
            }
        }
        catch (Exception ex)
        {
            // Something went wrong...
            return false;
        }

        return returnValue;
    }

    /// <summary>
    /// Return true only if the stream parsed. Returning false makes LoadDataOrBackup try the temp
    /// file and then the backup.
    /// </summary>
    public delegate bool LoadDataHandler(Stream input);
    public delegate void SaveDataHandler(Stream output);
}
