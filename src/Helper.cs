using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Text form of the save data: XmlSerializer writes and reads it, and Encrypt/Decrypt turn that
/// text (or a remote config's JSON) into the encoded string stored in PlayerPrefs or remote
/// settings and back. The encoding is UTF-8 bytes XORed with a fixed key, then Base64.
/// </summary>
public static class Helper
{
    private static readonly byte[] key = Encoding.UTF8.GetBytes("SnakeArenaSave");

    public static string Serialize<T>(T toSerialize)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, toSerialize);
            return writer.ToString();
        }
    }

    public static T Deserialize<T>(string toDeserialize)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringReader reader = new StringReader(toDeserialize))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    public static string Encrypt(string toEncrypt)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(toEncrypt)));
    }

    public static string Decrypt(string toDecrypt)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(toDecrypt)));
    }

    private static byte[] Xor(byte[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            data[i] ^= key[i % key.Length];
        }
        return data;
    }
}
