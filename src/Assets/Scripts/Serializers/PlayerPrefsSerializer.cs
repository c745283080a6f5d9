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

        string binVec3List = Convert.ToBase64String(memStream.ToArray());
        PlayerPrefs.SetString(prefKey, binVec3List);
    }

    public static T Load<T>(string prefKey) {
        if (!PlayerPrefs.HasKey(prefKey))
        {
            return default(T);
        }

        string binVec3List = PlayerPrefs.GetString(prefKey);
        MemoryStream memStream = new MemoryStream(Convert.FromBase64String(binVec3List));

        T serializableObject = (T)bf.Deserialize(memStream);

        return serializableObject;
    }

    public static void Clear(string prefKey)
    {
        PlayerPrefs.DeleteKey(prefKey);
    }
}
