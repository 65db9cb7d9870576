/*
 * A named bag of JSON values. Each entry is stored as a Json.NET token, so any serializable type
 * can be put in and read back as a compatible type. Only the opt-in id and entries fields are
 * serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelleLio.Engine.Saves
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SaveContainer
    {
        [JsonProperty("id")]
        private string id;

        [JsonProperty("entries")]
        private Dictionary<string, JToken> entries = new Dictionary<string, JToken>();

        public string Id => id;

        public SaveContainer(string id)
        {
            this.id = id;
        }

        public void SetEntry<T>(string key, T value)
        {
            // Null is stored as an explicit JSON null rather than a missing key, so the key is
            // still written out.
            entries[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        public T GetEntry<T>(string key)
        {
            // A missing key and a stored null both give default(T): null for references, 0 for
            // numbers.
            if (!entries.TryGetValue(key, out JToken token) || token.Type == JTokenType.Null)
            {
                return default(T);
            }
            // ToObject throws when the token cannot convert to T, for example an object token read
            // as an int.
            return token.ToObject<T>();
        }
    }
}
