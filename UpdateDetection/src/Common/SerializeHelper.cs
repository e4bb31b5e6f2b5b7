/*
 * Converts objects to and from JSON through DataContractJsonSerializer, with UTF-8 bytes in a
 * memory stream between the text and the serializer.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace UpdateDetection.Common
{
    /// <summary>
    /// JSON 序列化（DataContractJsonSerializer），出错时抛出异常
    /// </summary>
    internal static class SerializeHelper
    {
        public static string JsonSerialize<T>(T target)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(ms, target);
                // ToArray copies only the written bytes, not the stream's unused buffer capacity.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T JsonDeserialize<T>(string target)
        {
            // A null string makes GetBytes throw before any parsing.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(target)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
            }
        }
    }
}
