namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// A service contract for modifying program
    /// </summary>
    public interface IExportXmlModifier
    {
        string ExportPath { get; set; }

        /// <summary>
        /// Applies the modifications to the export found at ExportPath.
        /// </summary>
        void Apply();
    }
}
