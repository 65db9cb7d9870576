/*
 * Keeps a dictionary of named byte blobs and writes it to a file, or reads it back, with
 * BinaryFormatter. Every registered SaveDependencyBehaviour is notified before the file is
 * touched, so on load each one runs while saveData still holds the previous contents. Both
 * operations report failure by returning false instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveGameManager : MonoBehaviour
{
    private List<SaveDependencyBehaviour> saveGameDependencies = new List<SaveDependencyBehaviour>();
    private Dictionary<string, byte[]> saveData = new Dictionary<string, byte[]>();

    public bool WriteSave(string path)
    {
        foreach (SaveDependencyBehaviour toRun in saveGameDependencies)
        {
            toRun.OnSaveWrite();
        }

        try
        {
            BinaryWriter bw = new BinaryWriter(File.Open(path, FileMode.OpenOrCreate));
            bw.Write(ObjectToByteArray(saveData));
            bw.Close();
        }
        catch
        {
            return false;
        }

        return true;
    }

    public bool LoadSave(string path)
    {
        foreach (SaveDependencyBehaviour toRun in saveGameDependencies)
        {
            toRun.OnSaveLoad();
        }

        try
        {
            // The binder set in ByteArrayToObject rejects any type outside its list, so a file
            // holding anything else fails here and falls into the catch.
            saveData = (Dictionary<string, byte[]>)ByteArrayToObject(File.ReadAllBytes(path));
        }
        catch
        {
            // On any read or cast failure the old data is dropped and an empty dictionary replaces
            // it, so later lookups find nothing.
            saveData = new Dictionary<string, byte[]>();
            return false;
        }

        return true;
    }

    public void RegisterSaveable(SaveDependencyBehaviour toAdd)
    {
        saveGameDependencies.Add(toAdd);
    }

    public static byte[] ObjectToByteArray(System.Object obj)
    {
        // A null object yields null rather than an empty array.
        if (obj == null)
            return null;
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream ms = new MemoryStream();
        bf.Serialize(ms, obj);

        return ms.ToArray();
    }

    public static System.Object ByteArrayToObject(byte[] arrBytes)
    {
        MemoryStream memStream = new MemoryStream();
        BinaryFormatter binForm = new BinaryFormatter();
        binForm.Binder = new SaveDataBinder();
        memStream.Write(arrBytes, 0, arrBytes.Length);
        // Rewinds after writing, so Deserialize reads from the first byte.
        memStream.Seek(0, SeekOrigin.Begin);
        System.Object obj = (System.Object)binForm.Deserialize(memStream);

        return obj;
    }

    /// <summary>
    /// Only lets the types that make up the save data dictionary be deserialized.
    /// </summary>
    private sealed class SaveDataBinder : SerializationBinder
    {
        private static readonly Type[] allowedTypes =
        {
            typeof(Dictionary<string, byte[]>),
            typeof(KeyValuePair<string, byte[]>),
            typeof(KeyValuePair<string, byte[]>[]),
            typeof(string),
            typeof(byte[]),
            EqualityComparer<string>.Default.GetType(),
            // The type .NET writes a string dictionary's default comparer as (on Mono it is the default's own type).
            Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[System.String]")
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Rebuilds the assembly-qualified name and resolves it; a name that resolves to no
            // loaded type, or to one not in allowedTypes, is refused.
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == null || Array.IndexOf(allowedTypes, type) < 0)
            {
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }

            return type;
        }
    }
}
