using System;

namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// A kentico object an extension depends on
    /// </summary>
    public interface IKenticoObject
    {
        /// <summary>
        /// CodeName together with Type identifies the object; Type takes values such as those in
        /// KenticoObjectTypes.
        /// </summary>
        string CodeName { get; set; }

        string Type { get; set; }
    }
}
