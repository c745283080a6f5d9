/*
 * Stores any serializable object in PlayerPrefs as a Base64 string of its BinaryFormatter bytes.
 * One static formatter is shared by every call.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class PlayerPrefsSerializer
{
    public static BinaryFormatter bf = new BinaryFormatter();

    public static void Save(string prefKey, object serializableObject)
    {
        MemoryStream memStream = new MemoryStream();
        bf.Serialize(memStream, serializableObject);

        string base64 = Convert.ToBase64String(memStream.ToArray());
        PlayerPrefs.SetString(prefKey, base64);
    }

    public static T Load<T>(string prefKey) {
        // A missing key yields default(T), which is null for reference types, instead of throwing.
        // A stored value of another type makes the cast throw.
        if (!PlayerPrefs.HasKey(prefKey))
        {
            return default(T);
        }

        string base64 = PlayerPrefs.GetString(prefKey);
        MemoryStream memStream = new MemoryStream(Convert.FromBase64String(base64));

        T serializableObject = (T)bf.Deserialize(memStream);

        return serializableObject;
    }

    public static void Clear(string prefKey)
    {
        PlayerPrefs.DeleteKey(prefKey);
    }
}
