/*
 * Reads values from SimpleJson object trees by a dotted route such as "a.b.c" and converts them to
 * a requested type, and wraps Newtonsoft.Json serialization. GetValue asks GetObj for the raw
 * value. GetObj uses GetPrefixAndKey to split the route into a parent path and a last key, uses
 * JsonValue to walk the parent path through nested objects, and then looks up the last key.
 * Failures are logged or swallowed and reported as false, an empty string or default(T) instead of
 * being thrown. DeserializeObject(object) turns a SimpleJson object back into text so that
 * Newtonsoft can bind it to a type.
 */
using System;
using SimpleJson;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using System.Globalization;

namespace Assets.Casino.Scripts.Common
{
    public class JsonHelper
    {
        /// <summary>
        /// Example: "a.b.c" gives prefix "a.b" and key "c"; "c" gives an empty prefix and key "c".
        /// </summary>
        private static void GetPrefixAndKey(string route, out string prefix, out string key)
        {
            prefix = string.Empty;
            key = string.Empty;

            string[] names = route.Split('.');
            int count = names.Count();

            for (int i = 0; i < count - 1; ++i)
            {
                if (i == 0)
                {
                    prefix += names[i];
                }
                else
                {
                    prefix += "." + names[i];
                }
            }

            // Split always returns at least one element, so this index is never below zero.
            key = names[count - 1];
        }

        /// <summary>
        /// Returns the raw value at the route, which may be a nested object, an array or a scalar,
        /// or null when any step is missing.
        /// </summary>
        private static object GetObj(JsonObject jsonObj, string route)
        {
            if (jsonObj == null || string.IsNullOrEmpty(route))
            {
                return null;
            }

            string parentKey = string.Empty;
            string childKey = string.Empty;

            GetPrefixAndKey(route, out parentKey, out childKey);

            //get pre
            JsonObject jsonObjPre = null;

            // With no dot in the route the key is looked up directly in the root object.
            if (string.IsNullOrEmpty(parentKey))
            {
                jsonObjPre = jsonObj;
            }
            else
            {
                JsonValue(jsonObj, parentKey, out jsonObjPre);
            }

            if (jsonObjPre == null)
            {
                return null;
            }

            object obj;
            // A missing key leaves obj null, which GetValue treats as not found.
            jsonObjPre.TryGetValue(childKey, out obj);

            return obj;
        }

        /// <summary>
        /// Follows every segment of the route as a nested object: "a.b" yields jsonObj["a"]["b"]
        /// and returns false as soon as a key is missing.
        /// </summary>
        private static bool JsonValue(JsonObject jsonObj, string route, out JsonObject value)
        {
            value = null;

            if (jsonObj == null || string.IsNullOrEmpty(route))
            {
                return false;
            }

            string[] names = route.Split('.');
            int count = names.Count();

            try
            {
                JsonObject temp = jsonObj;
                for (int i = 0; i < count; ++i)
                {
                    object data;
                    if (!temp.TryGetValue(names[i], out data))
                    {
                        return false;
                    }

                    // A segment that is not an object makes this cast throw, and a JSON null makes
                    // the next lookup throw; both end in the catch below and return false.
                    temp = (JsonObject)data;
                }

                value = temp;
                return true;
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                return false;
            }
        }


        /// <summary>
        /// The literal T and Z are required. AssumeUniversal yields a local-kind time, and
        /// ToUniversalTime converts it back to UTC. On a failed parse TryParseExact sets its out
        /// value to DateTime.MinValue, which replaces the UtcNow start value.
        /// </summary>
        public static DateTime ConvertJsonStringToDateTime(string dateTimeString)
        {
            DateTime kiteDate = DateTime.UtcNow;
            DateTime.TryParseExact(dateTimeString, "yyyy-MM-dd\\THH:mm:ss.FFF\\Z",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal,
                    out kiteDate);


            return kiteDate.ToUniversalTime();
        }

        /// <summary>
        /// The value starts as defaultValue and the result is true only when the chosen conversion
        /// succeeds. An int is read from 42 or "42" through ToString, a bool only from a real JSON
        /// boolean and not from "true", and a string from any value. An unsupported T returns false
        /// with the default.
        /// </summary>
        public static bool GetValue<T>(JsonObject jsonObj, string route, out T value, T defaultValue)
        {
            value = defaultValue;

            try
            {
                bool success = false;

                object obj = GetObj(jsonObj, route);
                if (obj == null)
                {
                    return success;
                }

                if (typeof(T) == typeof(DateTime))
                {
                    DateTime kiteDate = DateTime.UtcNow;
                    success = DateTime.TryParseExact(obj.ToString(), "yyyy-MM-dd\\THH:mm:ss.FFF\\Z",
                               CultureInfo.InvariantCulture,
                               DateTimeStyles.AssumeUniversal,
                               out kiteDate);
                    kiteDate = kiteDate.ToUniversalTime();

                    // The value is set whether or not parsing succeeded, so on false the caller
                    // gets the failed parse's result and not defaultValue.
                    value = (T)((object)kiteDate);

                    return success;
                }

                if (typeof(T) == typeof(int))
                {
                    int temp = -1;
                    // A failed TryParse sets temp to 0, so a value such as 2.5 or "abc" gives
                    // false with value 0, not the default.
                    success = int.TryParse(obj.ToString(), out temp);

                    value = (T)((object)temp);

                    return success;
                }

                if (typeof(T) == typeof(long))
                {
                    long temp = -1;
                    success = long.TryParse(obj.ToString(), out temp);

                    value = (T)((object)temp);

                    return success;
                }

                if (typeof(T) == typeof(bool))
                {
                    if (obj is bool)
                    {
                        success = true;
                        // A JSON number or the string "true" is not a bool here, so it returns
                        // false.
                        value = (T)obj;
                        return success;
                    }
                    else
                    {
                        return success;
                    }

                }

                if (typeof(T) == typeof(string))
                {
                    success = true;
                    // Every value converts, so a nested object or array becomes its ToString text.
                    value = (T)((object)obj.ToString());

                    return success;
                }

                if (typeof(T) == typeof(JsonObject))
                {
                    if (obj is JsonObject)
                    {
                        success = true;
                        value = (T)obj;
                        return success;
                    }
                    else
                    {
                        return success;
                    }
                }

                if (typeof(T) == typeof(JsonArray))
                {
                    if (obj is JsonArray)
                    {
                        success = true;
                        value = (T)obj;
                        return success;
                    }
                    else
                    {
                        return success;
                    }

                }

                // Any other T returns false and leaves the default.
                return success;
            }
            catch (Exception ex)
            {
                // The explicit (T) casts above and the lookup in GetObj can throw, and this catch
                // turns that into false.
                Debug.Log("Failed to parse json value:" + ex);
                return false;
            }
        }

        public static string SerializeObject(System.Object obj)
        {
            try
            {
                // Returns an empty string instead of throwing when Newtonsoft fails.
                return JsonConvert.SerializeObject(obj);
            }
            catch (Exception ex)
            {
                Debug.Log("Failed to serialize object:" + ex);
                return string.Empty;
            }
        }

        public static T DeserializeObject<T>(string serialized)
        {
            try
            {
                T t = JsonConvert.DeserializeObject<T>(serialized);
                return t;
            }
            catch (Exception)
            {
                // Malformed text gives default(T), which is null for class types, with nothing
                // logged.
                return default(T);
            }
        }

        public static T DeserializeObject<T>(System.Object obj)
        {
            try
            {
                // Anything that is not a JsonObject makes this cast throw, and the result is then
                // default(T).
                JsonObject jsonObject = (JsonObject)obj;
                // Re-serializing turns the SimpleJson tree into text that Newtonsoft can bind to
                // T, so the JSON property names must match T's members.
                string str = SimpleJson.SimpleJson.SerializeObject(jsonObject);
                Debug.Log(str);


                return DeserializeObject<T>(str);
            }
            catch (Exception ex)
            {
                Debug.Log("Failed to deserialize object:" + ex);
                return default(T);
            }
        }
    }
}
