/*
 * Extension methods that convert objects to and from UTF-8 JSON with DataContractJsonSerializer,
 * logging failures and returning null or default(T) instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;

namespace CommonHelper
{
    public static class SerializeHelper
    {
        public static string JsonSerialize<T>(this T target)
        {
            try
            {
                T serialisable = target;
                DataContractJsonSerializer serializer;
                // Uses the runtime type, not T, so a derived object serializes its own contract
                // members; a null target throws here and ends in the catch, which returns null.
                serializer = new DataContractJsonSerializer(serialisable.GetType());
                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, serialisable);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(SerializeHelper), "序列化JSON失败", ex);
                return null;
            }
        }

        public static T JsonDeserialize<T>(this string target)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(target)))
                {
                    // Here typeof(T) drives the reading, so the JSON must match T's data contract;
                    // malformed text returns default(T), e.g. 0 for int.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    return (T)serializer.ReadObject(ms);
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(SerializeHelper), "序列化JSON失败", ex);
                return default(T);
            }
        }
    }
}
