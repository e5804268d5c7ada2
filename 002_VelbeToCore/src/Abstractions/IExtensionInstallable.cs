namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// An abstraction to create an installable program element
    /// </summary>
    public interface IExtensionInstallable : IExtenstionLoadable
    {
        /// <summary>
        /// Whether or not the program element is installed
        /// </summary>
        bool IsInstalled { get; set; }        

        /// <summary>
        /// Installs the program element
        /// </summary>
        void Install();
    }
}
