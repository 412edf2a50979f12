using System.Text;
using Newtonsoft.Json;

namespace Qualero.LineGene.Models.Serialization
{
    /// <summary>
    /// Turns the host service's payloads into UTF-8 JSON bytes and back.
    /// </summary>
    public static class SerializationHelper
    {
        public static byte[] Serialize<T>(T value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        public static T Deserialize<T>(byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }
    }
}
