/*
 * Keeps one table of keys and values in memory and stores it as a single DES-encrypted, Base64
 * line in a text file named after the table. Load clears the Hashtable and decrypts and splits the
 * line back into entries, or calls the overridable WriteDefaultData when the file is missing or
 * yields nothing. The getters and setters then work on the Hashtable and set the isUpdated flag
 * when something changes. Save writes the file only while that flag is set, so a subclass sets
 * tableName, calls Load before any Save, and calls Save after changes it wants kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System;

public abstract class BaseTable
{
    /// <summary>
    /// Dirty flag: Save writes only while it is true and clears it after writing.
    /// </summary>
    protected bool isUpdated;
    protected string tableName;
    /// <summary>
    /// Load assigns this from tableName, so Save reaches the right file only after Load has run.
    /// </summary>
    private string filePath;
    /// <summary>
    /// Serialize appends to this field and treats null as "no entry yet", which is why Save sets it
    /// back to null after each write.
    /// </summary>
    private string serializedOutput;
    private string serializedInput;
    private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    /// <summary>
    /// Values read from the file are strings, while values put in through SetValue keep their own
    /// type until a Save and a later Load turn them into text.
    /// </summary>
    protected Hashtable database = new Hashtable();
    private System.Random randomObject = new System.Random();

    public static string keyss = "CHANGEME";
    protected BaseTable()
    {
    }

    public virtual void Load()
    {
        if (tableName == null)
        {
            Debug.LogError("Table name not set!");
            return;
        }

        filePath = TwFunc.GetTablePath(tableName + ".txt");

        database.Clear();
        StreamReader reader = null;

        // WriteDefaultData runs on the table that was just cleared above, so its Add calls never
        // meet an existing key.
        if (File.Exists(filePath))
        {
            reader = new StreamReader(filePath);
            // Only the first line of the file is read. DecryptDES returns its input unchanged when
            // decryption fails, so an empty file gives a null line, which leads to the defaults,
            // and an unencrypted line goes to Deserialize as it is.
            serializedInput = DecryptDES(reader.ReadLine(), keyss);

            if (serializedInput != null && serializedInput != string.Empty)
            {
                Deserialize();
            }
            else
            {
                WriteDefaultData();
            }
        }
        else
        {
            // A missing file is first created empty so that filePath exists. The table is then
            // filled by WriteDefaultData, and the file stays empty until Save runs.
            StreamWriter writer = null;
            writer = File.CreateText(filePath);
            writer.Close();

            reader = new StreamReader(filePath);
            serializedInput = reader.ReadLine();
            WriteDefaultData();
        }

        reader.Close();
    }

    /// <summary>
    /// Subclasses add their entries and then call this version, which only marks the table dirty;
    /// nothing is written until Save.
    /// </summary>
    public virtual void WriteDefaultData()
    {
        // Forces the database to be saved with current defaults
        isUpdated = true;
    }

    /// <summary>
    /// Scales NextDouble, which lies in [0, 1), by (max - min), adds min and rounds to digitLength
    /// places. For example, min 1, max 3 and a draw of 0.4567 give 1.9134, which rounds to 1.9.
    /// Rounding can reach max itself: 2.96 becomes 3.0.
    /// </summary>
    protected double GetRandomValue(double min, double max, int digitLength = 1)
    {
        double rand = 0;

        if (max == min)
        {
            rand = 0;
        }
        else
        {
            rand = (randomObject.NextDouble() * (max - min));
        }

        return System.Math.Round(min + rand, digitLength);
    }

    public bool HasKey(string key)
    {
        return database.ContainsKey(key);
    }

    public void SetValue<T>(string key, T value)
    {
        if (!database.ContainsKey(key))
        {
            database.Add(key, value);
            isUpdated = true;
        }
        else
        {
            string pretmpString = null;
            if (database[key] != pretmpString)
            {
                database[key] = value;
                isUpdated = true;
            }
        }
    }

    /// <summary>
    /// Convert.ToInt32 parses strings loaded from the file as well as boxed ints stored by
    /// SetValue. A missing key gives 0 and stores nothing.
    /// </summary>
    public int GetInt(string key)
    {
        if (database.ContainsKey(key))
        {
            return Convert.ToInt32(database[key]);
        }

        return 0;
    }

    /// <summary>
    /// Unlike the one-argument overload, a missing key is stored with the default and marks the
    /// table dirty, so the next Save writes it.
    /// </summary>
    public int GetInt(string key, int defaultValue)
    {
        if (database.ContainsKey(key))
        {
            return Convert.ToInt32(database[key]);
        }

        database.Add(key, defaultValue);
        isUpdated = true;

        return defaultValue;
    }

    public string GetValue(string key)
    {
        if (database.ContainsKey(key))
        {
            return database[key].ToString();
        }

        return null;
    }

    public string GetValue(string key, string defaultValue)
    {
        if (database.ContainsKey(key))
        {
            return database[key].ToString();
        }

        database.Add(key, defaultValue);
        isUpdated = true;

        return defaultValue;
    }

    public void DeleteKey(string key)
    {
        if (database.ContainsKey(key))
        {
            database.Remove(key);
            isUpdated = true;
        }
    }

    public void DeleteAll()
    {
        database.Clear();
        isUpdated = true;
    }

    /// <summary>
    /// Keeps a counter under FID. The first call stores 10000, increments it and returns 10001; the
    /// next call returns 10002. The counter survives a restart only after Save has run.
    /// </summary>
    public int CreateID()
    {
        int iFID = GetInt("FID", 10000);
        iFID++;
        SetValue<int>("FID", iFID);
        return iFID;
    }

    public Hashtable GetDatabase()
    {
        return database;
    }

    public void Save()
    {
        if (isUpdated)
        {
            Serialize();

            StreamWriter writer = null;
            writer = File.CreateText(filePath);
            writer.WriteLine(EncryptDES(serializedOutput, keyss));
            writer.Close();

            serializedOutput = null;
            isUpdated = false;
        }
    }

    /// <summary>
    /// Builds "key : value ; key : value" from the entries. For example, FID 10001 and CHAR0001
    /// "true,1" give "FID : 10001 ; CHAR0001 : true,1", in whatever order the Hashtable enumerates
    /// them.
    /// </summary>
    private void Serialize()
    {
        IDictionaryEnumerator enumerator = database.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (serializedOutput != null)
            {
                serializedOutput += " ; ";
            }

            serializedOutput += (EscapeNonSeperators(enumerator.Key.ToString()) + " : " + EscapeNonSeperators(enumerator.Value.ToString()));
        }
    }

    private void Deserialize()
    {
        // Each segment must contain " : " or the [1] index throws, and database.Add throws on a
        // repeated key. Any parts after the second are dropped once the warning is logged.
        string[] parameterArray = serializedInput.Split(new string[] { " ; " }, System.StringSplitOptions.None);

        foreach (string parameterContent in parameterArray)
        {
            string[] parameterNameAndValue = parameterContent.Split(new string[] { " : " }, System.StringSplitOptions.None);
            database.Add(DeEscapeNonSeperators(parameterNameAndValue[0]), DeEscapeNonSeperators(parameterNameAndValue[1]));
            if (parameterNameAndValue.Length > 2)
            {
                Debug.LogWarning("GameData::Deserialize() parameterContent has " + parameterNameAndValue.Length + " elements");
            }
        }
    }

    /// <summary>
    /// Puts a backslash before every ":" and ";", so " : " inside text becomes " \: " and cannot be
    /// taken for a separator. DeEscapeNonSeperators reverses this after splitting.
    /// </summary>
    private string EscapeNonSeperators(string inputToEscape)
    {
        inputToEscape = inputToEscape.Replace(":", "\\:");
        inputToEscape = inputToEscape.Replace(";", "\\;");
        return inputToEscape;
    }

    private string DeEscapeNonSeperators(string inputToDeEscape)
    {
        inputToDeEscape = inputToDeEscape.Replace("\\:", ":");
        inputToDeEscape = inputToDeEscape.Replace("\\;", ";");
        return inputToDeEscape;
    }

    /// <summary>
    /// The key is the UTF-8 bytes of the first 8 characters of encryptKey and the IV is Keys. Any
    /// exception, including a key shorter than 8 characters, returns the plain input instead of
    /// Base64.
    /// </summary>
    public static string EncryptDES(string encryptString, string encryptKey)
    {
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0,8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream,
                dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();

            return Convert.ToBase64String(mStream.ToArray());
        }
        catch
        {
            return encryptString;
        }
    }

    /// <summary>
    /// Reverses EncryptDES with the same key and IV. Null, non-Base64 or undecryptable input comes
    /// back unchanged, and Load relies on this when the file is empty.
    /// </summary>
    public static string DecryptDES(string decryptString, string decryptKey)
    {
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0,8));
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Convert.FromBase64String(decryptString);
            DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream,
                DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            cStream.FlushFinalBlock();

            return Encoding.UTF8.GetString(mStream.ToArray());
        }
        catch
        {
            return decryptString;
        }
    }
}
