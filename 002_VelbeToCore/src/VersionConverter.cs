using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace VelbeTo.Core
{
    /// <summary>
    /// For transport, we need to convert the Version class, as is it's not serializable (completely)
    /// </summary>
    public class VersionConverter: JavaScriptConverter
    {
        /// <summary>
        /// Gets the supported types.
        /// </summary>
        /// <value>The supported types.</value>
        public override IEnumerable<Type> SupportedTypes
        {
            get {
                // Only System.Version is handled, so the serializer uses this converter for
                // version values and nothing else.
                return new List<Type>(new Type[] { typeof(Version) });
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public VersionConverter()
            : base()
        {

        }

        #region "Methods"

        /// <summary>
        /// Serializes the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns></returns>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // The cast throws on any other type; the serializer only hands over objects of the
            // supported types.
            Version version = (Version)obj;
            Dictionary<string, object> serialized = new Dictionary<string, object>();

            // Build and Revision are -1 when a version was created with fewer parts, and they are
            // written as -1.
            serialized["Major"] = version.Major;
            serialized["Minor"] = version.Minor;
            serialized["Build"] = version.Build;
            serialized["Revision"] = version.Revision;

            return serialized;
        }

        /// <summary>
        /// Deserializes the specified dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="type">The type.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns></returns>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            string major = string.Empty;
            string minor = string.Empty;
            string build = string.Empty;
            string revision = string.Empty;

            try
            {
                // Keys are matched case-sensitively; unknown keys are ignored and a duplicate name
                // would overwrite the earlier value.
                foreach (string key in dictionary.Keys)
                {
                    if (key != null)
                    {
                        switch (key)
                        {
                            case "Major":
                                // A null value throws here, and the empty catch keeps whatever
                                // parts were read before it.
                                major = dictionary[key].ToString();
                                break;
                            case "Minor":
                                minor = dictionary[key].ToString();
                                break;
                            case "Build":
                                build = dictionary[key].ToString();
                                break;
                            case "Revision":
                                revision = dictionary[key].ToString();
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            { }

            // new Version() is 0.0, which serves as the fallback whenever the input is incomplete.
            Version returnValue = new Version();

            // As version cannot be null or empty, return the empty one
            if (string.IsNullOrEmpty(major) || string.IsNullOrEmpty(minor) || string.IsNullOrEmpty(build) || string.IsNullOrEmpty(revision)) {
                return returnValue;
            }

            // A -1 build or revision (a version created with fewer parts) is left out; any
            // non-numeric part fails TryParse, so the result falls back to 0.0.
            if (Version.TryParse(string.Join(".", Array.FindAll(new[] { major, minor, build, revision }, part => part != "-1")), out returnValue))
            {
                return returnValue;
            }

            // If anything went wrong, return the empty version
            return new Version();
        }
        #endregion
    }
}
