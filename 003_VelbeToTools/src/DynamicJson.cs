/*
 * Wraps JavaScriptSerializer for both directions. Deserialize registers DynamicJsonConverter,
 * which turns each JSON object into an ExpandoObject through ToExpando. Nested dictionaries and
 * non-empty ArrayLists are converted recursively, and dictionary values that parse as dates become
 * DateTime. Serialize registers DynamicNullConverter, which handles ExpandoObject instances. It
 * copies their members into a plain dictionary, rewrites values that parse as dates into display
 * text, and then strips "Object {" from the output. Each converter supports only one direction and
 * throws NotSupportedException for the other, so each is registered only where it is used.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Provides methods to simplify conversion between JavaScript Serialization and DynamicJSON
    /// </summary>
    public static class DynamicJson
    {
        /// <summary>
        /// This converts an object into a standard JSON string
        /// </summary>
        /// <param name="obj">An object to be serialized into a JSON structured string</param>
        /// <returns>A standard JSON structured string</returns>
        public static string Serialize(Object obj)
        {
            var ser = new JavaScriptSerializer();
            ser.RegisterConverters(new List<JavaScriptConverter>() { new DynamicNullConverter() });
            var serialized = ser.Serialize(obj);

            // Every occurrence of "Object {" in the output is reduced to "{", including any inside
            // string values.
            if (serialized.Contains("Object {"))
            {
                serialized = serialized.Replace("Object {", "{");
            }
            return serialized;
        }

        /// <summary>
        /// Convert a standard json string into a Dynamic Object
        /// </summary>
        /// <returns>A dynamic .Net Object that can be parsed by property name</returns>
        public static dynamic Deserialize(string json)
        {
            var ser = new JavaScriptSerializer();
            ser.RegisterConverters(new List<JavaScriptConverter>() { new DynamicJsonConverter() });
            // The converter is registered for typeof(object), so a JSON object requested as object
            // comes back as an ExpandoObject that can be read by member name.
            return ser.Deserialize(json, typeof(object));
        }

        public static ExpandoObject ToExpando(IDictionary<string, object> dictionary)
        {
            var expando = new ExpandoObject();

            // Fills a fresh ExpandoObject, so the caller's dictionary is not modified.
            return ExpandoToExpando(dictionary, expando);
        }

        private static ExpandoObject ExpandoToExpando(IDictionary<string, object> dictionary, ExpandoObject newExpando)
        {
            // Viewing the ExpandoObject as a dictionary lets members be added by key. Source keys
            // come from an IDictionary and are unique, so Add does not collide.
            var d = newExpando as IDictionary<string, object>;
            foreach (var item in dictionary)
            {
                var expando = item.Value as IDictionary<string, object>;
                if (expando != null)
                {
                    d.Add(item.Key, ToExpando(expando));
                    continue;
                }

                var list = item.Value as ArrayList;
                // Empty lists are not converted. They fall through to the date test, fail it, and
                // are stored as the original ArrayList.
                if (list != null && list.Count > 0)
                {
                    d.Add(item.Key, ToExpando(list));
                    continue;
                }

                object convertedValue = item.Value;

                DateTime testDate = new DateTime();
                // The test runs on ToString, so any non-null value whose text parses as a date
                // under the current culture becomes a DateTime. Null values are stored as null.
                if (convertedValue != null && DateTime.TryParse(convertedValue.ToString(), out testDate))
                {
                    convertedValue = testDate;
                }

                d.Add(item.Key, convertedValue);
            }

            return newExpando;
        }

        //used when passing an arraylist in as the dictionary value
        public static ArrayList ToExpando(ArrayList obj)
        {
            // Builds a new list instead of changing the input. Unlike the dictionary path, list
            // items never go through date conversion.
            var arrayList = new ArrayList();

            foreach (var item in obj)
            {
                var expando = item as IDictionary<string, object>;
                if (expando != null)
                {
                    arrayList.Add(ToExpando(expando));
                    continue;
                }

                var list = item as ArrayList;
                if (list != null && list.Count > 0)
                {
                    arrayList.Add(ToExpando(list));
                    continue;
                }

                // Scalars and empty lists are copied into the new list unchanged.
                arrayList.Add(item);
            }
            return arrayList;
        }

        private sealed class DynamicJsonConverter : JavaScriptConverter
        {
            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                if (dictionary == null)
                    throw new ArgumentNullException("dictionary");

                var dynamicObject = DynamicJson.ToExpando(dictionary);

                // Any requested type other than object gets null, even though the dictionary was
                // already converted.
                if (type == typeof(object))
                {
                    return dynamicObject;
                }
                return null;
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                // This converter only deserializes. Serialization goes through
                // DynamicNullConverter.
                throw new NotSupportedException();
            }

            public override IEnumerable<Type> SupportedTypes
            {
                get { return new ReadOnlyCollection<Type>(new List<Type>(new Type[] { typeof(object) })); }
            }
        }

        private sealed class DynamicNullConverter : JavaScriptConverter
        {

            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                var jsonDictionary = new Dictionary<string, object>();

                // SupportedTypes lists only ExpandoObject, so the serializer hands this method
                // ExpandoObjects, which implement IDictionary<string, object>.
                foreach (var keyPair in obj as IDictionary<string, object>)
                {
                    var val = keyPair.Value;
                    // Null and empty-string values skip the date test and are copied as they are.
                    if (val != null && !String.IsNullOrEmpty(val.ToString()))
                    {
                        DateTime testDate = new DateTime();
                        if (DateTime.TryParse(val.ToString(), out testDate))
                        {
                            // A value that parses as a date becomes day, abbreviated month and
                            // four-digit year followed by " @ ". DateTime values are caught too,
                            // because their ToString text parses back.
                            val = testDate.ToString("d MMM yyyy") + " @ ";
                        }
                    }

                    jsonDictionary.Add(keyPair.Key, val);
                }

                return jsonDictionary;
            }

            public override IEnumerable<Type> SupportedTypes
            {
                get { return new ReadOnlyCollection<Type>(new Type[] { typeof(ExpandoObject) }); }
            }
        }
    }

}
