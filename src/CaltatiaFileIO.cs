/*
 * Reads, writes and deletes text files, optionally in an encrypted container format. Saving
 * creates the target folder, then either writes the text as raw UTF-8 or writes a header made of a
 * marker number and a version byte, followed by the length-prefixed UTF-8 bytes of the
 * AesEncryptor output. When loading is asked to decrypt, it tries the container first. If the
 * encrypted reader returns null, it reads the whole file as plain text, so plain files still load.
 * MAGIC_NUM and VERSION are shared by both directions and must match for a file to be decoded as
 * encrypted.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class CaltatiaFileIO
{
    public CaltatiaFileIO()
    {
		
    }

    //- load text from persistent path
    public static string loadTextFile(string filePath, bool encrypted = false)
    {
        if (File.Exists(filePath))
        {
            string textContent = null;
            if (encrypted)
            {
                textContent = loadEncrypedFile(filePath);
            }

            if (textContent == null)
            {
                StreamReader reader = File.OpenText(filePath);
                textContent = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();
            }
            
            return textContent;
        }

        return null;
    }

    /// <summary>
    /// Returns null on a marker or version mismatch, which loadTextFile treats as a signal to read
    /// the file as plain text.
    /// </summary>
    protected static string loadEncrypedFile(string filePath)
    {
        using FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read);
        byte[] buffer = new byte[8];
        fs.Read(buffer, 0, buffer.Length);
        long magicNum = BitConverter.ToInt64(buffer, 0);
        if (magicNum != MAGIC_NUM)
        {
            Debug.LogWarning("Not legal encryped file : " + filePath);
            fs.Close();
            return null;
        }

        int ver = fs.ReadByte();
        if (ver != VERSION)
        {
            fs.Close();
            return null;
        }

        byte[] lenBytes = new byte[4];
        fs.Read(lenBytes, 0, lenBytes.Length);
        int contentLen = BitConverter.ToInt32(lenBytes, 0);
        byte[] byteBuf = new byte[contentLen];
        int readLen = fs.Read(byteBuf, 0, contentLen);
        if (readLen < contentLen)
        {
            Debug.LogWarning("Read encryped date error : " + filePath);
        }

        string enString = Encoding.UTF8.GetString(byteBuf);
        string orginStr = AvoEx.AesEncryptor.DecryptString(enString);
        fs.Close();

        return orginStr;
    }

    //- delete file
    public static bool deleteFile(string filePath)
    {
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
            return true;
        }

        return false;
    }

    //- save data to new created directory
    public static bool saveTextFile(string filePath, string data, bool encrypt = false)
    {
        string folderName = Path.GetDirectoryName(filePath);
        if (!Directory.Exists(folderName))
            Directory.CreateDirectory(folderName);

        if (encrypt)
        {
            saveEncrypedData(filePath, data);
        }
        else
        {
            File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(data));
        }

        return true;
    }

    /// <summary>
    /// The layout is 8 bytes of MAGIC_NUM, one version byte, then a 4-byte length and the content,
    /// with numbers in BitConverter's machine byte order; the length counts UTF-8 bytes of the
    /// encrypted string, not characters, since that is what the reader allocates.
    /// </summary>
    protected static bool saveEncrypedData(string filePath, string data)
    {
        using FileStream fs = File.Open(filePath, FileMode.Create, FileAccess.Write);
        //encry flag
        byte[] magNum = BitConverter.GetBytes(MAGIC_NUM);
        fs.Write(magNum, 0, magNum.Length);

        //version
        fs.WriteByte(VERSION);

        //encryped content
        string enContent = AvoEx.AesEncryptor.Encrypt(data);
        byte[] enContentBytes = Encoding.UTF8.GetBytes(enContent);
        byte[] lenBytes = BitConverter.GetBytes(enContentBytes.Length);
        fs.Write(lenBytes, 0, lenBytes.Length);
        fs.Write(enContentBytes, 0, enContentBytes.Length);

        fs.Flush();
        fs.Close();

        return true;
    }

    //===================== Private Part ========================

    private static readonly long MAGIC_NUM = 117442566;
    private static readonly byte VERSION = 1;
}
