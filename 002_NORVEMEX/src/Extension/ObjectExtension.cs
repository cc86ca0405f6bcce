/*
 * Turns any object into text. Null becomes the string "null", primitives, enums and strings use
 * ToString, and everything else is serialized to indented JSON with Newtonsoft, skipping reference
 * loops.
 */
using Newtonsoft.Json;
using System.Reflection;

namespace SYVIRO.Calculate.Extension
{
    public static class ObjectExtension
    {
        public static string GetStringValue(this object obj)
        {
            if (obj == null)
            {
                return "null";
            }

            if (obj.GetType().GetTypeInfo().IsPrimitive || obj.GetType().GetTypeInfo().IsEnum || obj is string)
            {
                return obj.ToString();
            }
            // Any exception thrown during serialization falls back to the object's ToString.
            try
            {
                return JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            }
            catch
            {
                return obj.ToString();
            }
        }
    }
}
