namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// A file an extension depends on
    /// </summary>
    public interface IFileDependency
    {
        /// <summary>
        /// Source and Target are paths; how they are resolved is decided by the code that consumes
        /// them.
        /// </summary>
        string Source { get; set; }

        string Target { get; set; }
    }
}
