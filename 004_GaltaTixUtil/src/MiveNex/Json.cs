/*
 * Serializes objects to JSON and back with the default Json.NET settings. TreeJson and WeChatApi
 * use ToJson to build their output.
 */
using Newtonsoft.Json;

namespace MiveNex.Util
{
    /// <summary>
    /// JSON转换扩展方法
    /// </summary>
    public static partial class Extensions
    {
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T ToObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
