/*
 * Converts between JSON and objects with JavaScriptSerializer. GetObjectFromJson deserializes into
 * a class and, when the type has a RawJson property, keeps the raw text on it. ConvertToJson
 * writes a name-value collection as a flat JSON object of strings.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace VelbeTo.Core.Utilities
{
    public static class JsonUtility
    {
        public static T GetObjectFromJson<T>(string json) where T : class
        {
            try
            {
                // MaxJsonLength is raised to int.MaxValue so large payloads do not hit the
                // serializer's default length limit.
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
                T JsonObject = jsonSerializer.Deserialize<T>(json);

                // RawJson is found by reflection, so any target type with a property of that name
                // receives the input text. A JSON literal null leaves JsonObject null, GetType
                // then throws, and the catch below wraps that error.
                System.Reflection.PropertyInfo RawJsonProperty = JsonObject.GetType().GetProperty("RawJson");
                if (RawJsonProperty != null)
                {
                    RawJsonProperty.SetValue(JsonObject, json, null);
                }

                return JsonObject;
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as a plain Exception whose message includes the full
                // JSON text and the original message; the original exception is not attached as
                // the inner exception.
                throw new Exception(string.Format("Unable to parse JSON: {0}. Detail: {1}", json, ex.Message));
            }
        }

        /// <summary>
        /// Keys are written unescaped, values are escaped with JavaScriptStringEncode, and null or
        /// empty values become JSON null. For example, a=1 and an empty b give {"a" : "1","b" :
        /// null}.
        /// </summary>
        public static string ConvertToJson(NameValueCollection paramaters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('{');
            int count = 0;

            foreach (string key in paramaters)
            {
                if (count != 0)
                {
                    sb.Append(',');
                }

                string value = paramaters[key];
                if (string.IsNullOrEmpty(value))
                {
                    sb.AppendFormat(@"""{0}"" : null", key);
                }
                else
                {
                    sb.AppendFormat(@"""{0}"" : ""{1}""",
                                key,
                                HttpUtility.JavaScriptStringEncode(value));
                }

                count++;
            }

            sb.Append('}');
            // Every occurrence of ">[1]" is removed from the finished text, including any inside
            // values.
            return sb.ToString().Replace(">[1]", "");
        }        
    }
}
