/*
 * Saves and loads objects as XML through XmlSerializer, as bytes, as a string, or as a file whose
 * path is resolved per platform. Files ending in .xml hold plain XML, while any other file holds
 * the XML text with each byte bitwise inverted; Serialize(path) and Deserialize<T>(path) apply the
 * same inversion, so the pair round-trips. Every read and write gets its serializer from one
 * shared per-type cache. The loading methods catch exceptions, log them through Unity's Debug and
 * return default(T) rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public static class XmlHelper {
    /// <summary>
    /// Keyed by the serialized type alone, so the extra types passed on the first request for a
    /// type stay fixed in that serializer for all later calls.
    /// </summary>
    private static Dictionary<Type, XmlSerializer> xmlSerializerDic = new Dictionary<Type, XmlSerializer>();
    /// <summary>
    /// On Android, "save/a.xml" becomes persistentDataPath + "/save/a.xml"; on other platforms the
    /// path is returned unchanged, so a relative path resolves against the process working
    /// directory.
    /// </summary>
    public static string GetFullPath(string path) {
        switch (Application.platform) {
            case RuntimePlatform.Android:
                return Application.persistentDataPath + "/" + path;
            default:
                return path;
        }
    }
    public static void Delete(string path) {
        if (File.Exists(GetFullPath(path))) {
            File.Delete(GetFullPath(path));
        }
    }
    /// <summary>
    /// The recursive flag removes the directory together with everything inside it.
    /// </summary>
    public static void DeleteDirectory(string path) {
        if (Directory.Exists(GetFullPath(path))) {
            Directory.Delete(GetFullPath(path), true);
        }
    }
    public static void UseDirectory(string path) {
        if (!Directory.Exists(GetFullPath(path))) {
            Directory.CreateDirectory(GetFullPath(path));
        }
    }
    /// <summary>
    /// Writes the XML into memory and returns the finished byte array, leaving the filesystem
    /// untouched.
    /// </summary>
    public static byte[] Serialize(this object value, Type[] extraType = null) {
        using (MemoryStream ms = new MemoryStream()) {
            XmlSerializer serializer = GetXmlSerializer(value.GetType(), extraType);
            serializer.Serialize(ms, value);
            byte[] resultBytes = ms.ToArray();
            ms.Close();
            return resultBytes;
        }
    }
    public static string _Serialize(this object value, Type[] extraType = null) {
        using (StringWriter textWriter = new StringWriter()) {
            XmlSerializer serializer = GetXmlSerializer(value.GetType(), extraType);
            serializer.Serialize(textWriter, value);
            string resultStr = textWriter.ToString();
            textWriter.Close();
            return resultStr;
        }
    }
    /// <summary>
    /// FileMode.Create truncates any existing file, and the parent directory must already exist,
    /// which UseDirectory can ensure beforehand.
    /// </summary>
    public static void Serialize(this object value, string path, Type[] extraType = null) {
        using (Stream ms = new FileStream(GetFullPath(path), FileMode.Create, FileAccess.ReadWrite)) {
            if (ms == null) {
                Debug.LogErrorFormat("file:can not create file ({0}),dir exist?", GetFullPath(path));
                return;
            }
            // The extension check is case-sensitive, so ".XML" takes the inverted branch.
            if (path.EndsWith(".xml")) {
                XmlSerializer serializer = GetXmlSerializer(value.GetType(), extraType);
                serializer.Serialize(ms, value);
            }
            else {
                // Builds the XML text first, then encodes it with the platform default encoding;
                // Deserialize<T>(path) decodes with the same encoding.
                string serializerStr = _Serialize(value, null);
                byte[] bytes = Encoding.Default.GetBytes(serializerStr);
                // Inversion is its own inverse: a byte 0x3C becomes 0xC3, and inverting 0xC3
                // restores 0x3C.
                for (int i = 0; i < bytes.Length; i++) {
                    bytes[i] = (byte)~bytes[i];//取反
                }
                ms.Write(bytes, 0, bytes.Length);
            }
            ms.Close();
        }
    }
    /// <summary>
    /// Used for the decoded text of inverted files; parse failures are logged only as warnings
    /// here.
    /// </summary>
    public static T _Deserialize<T>(string stringValue, Type[] extraType = null) {
        try {
            using (StringReader textReader = new StringReader(stringValue)) {
                XmlSerializer serializer = GetXmlSerializer(typeof(T), extraType);
                object obj = serializer.Deserialize(textReader);
                textReader.Close();
                return (T)obj;
            }
        }
        catch (Exception e) {
            Debug.LogWarning(e);
            return default(T);
        }
    }
    /// <summary>
    /// A missing or zero-length file logs a warning and returns default(T) rather than an error.
    /// </summary>
    public static T Deserialize<T>(string path, Type[] extraType = null) {
        try {
            if (!File.Exists(GetFullPath(path))) {
                Debug.LogWarning(string.Format("file:file ({0}) does not exist", GetFullPath(path)));
                return default(T);
            }
            using (Stream ms = new FileStream(GetFullPath(path), FileMode.OpenOrCreate, FileAccess.Read)) {
                if (ms == null) {
                    Debug.LogErrorFormat("file:can not create file ({0}),dir exist?", GetFullPath(path));
                    return default(T);
                }
                if (ms.Length == 0) {
                    ms.Close();
                    Debug.LogWarning(string.Format("file:file ({0}) is blank", GetFullPath(path)));
                    return default(T);
                }
                // Plain XML is read straight from the stream; all other files fall through to the
                // inversion path below.
                if (path.EndsWith(".xml")) {
					XmlSerializer serializer = GetXmlSerializer(typeof(T), extraType);
					object obj = serializer.Deserialize(ms);
                    ms.Close();
                    return (T)obj;
                }
                // Reads the whole file at once, so the byte count is limited to int range by the
                // cast.
                byte[] bytes = new byte[ms.Length];
                ms.Read(bytes, 0, (int)ms.Length);
                ms.Close();
                for (int i = 0; i < bytes.Length; i++) {
                    bytes[i] = (byte)~bytes[i];//取反
                }
                // Any failure while parsing the restored text is caught inside _Deserialize, not
                // by this method's catch.
                return _Deserialize<T>(Encoding.Default.GetString(bytes), null);
            }
        }
        catch (Exception e) {
            Debug.LogError(e);
            return default(T);
        }
    }
    /// <summary>
    /// Expects raw, non-inverted XML bytes such as those returned by Serialize(value).
    /// </summary>
    public static T Deserialize<T>(byte[] bytes, Type[] extraType = null) {
        try {
            using (Stream ms = new MemoryStream(bytes)) {
                if (ms == null) {
                    return default(T);
                }
                XmlSerializer serializer = GetXmlSerializer(typeof(T), extraType);
                object obj = serializer.Deserialize(ms);
                ms.Close();
                return (T)obj;
            }
        }
        catch (Exception e) {
            Debug.LogError(e);
            return default(T);
        }
    }
    /// <summary>
    /// Builds a serializer on the first request for a type and returns the cached one afterwards.
    /// </summary>
    private static XmlSerializer GetXmlSerializer(Type type, Type[] extraType) {
        XmlSerializer xmlSerializer = null;
        xmlSerializerDic.TryGetValue(type, out xmlSerializer);
        if (xmlSerializer == null) {
            if (extraType != null) {
                xmlSerializer = new XmlSerializer(type, extraType);
            }
            else {
                xmlSerializer = new XmlSerializer(type);
            }
            xmlSerializerDic.Add(type, xmlSerializer);
        }
        return xmlSerializer;
    }
}
