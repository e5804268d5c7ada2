namespace VelbeTo.Tools.Extensions.UI
{
    /// <summary>
    /// Texts of the extensions screens.
    /// </summary>
    public static partial class Constants
    {
        /// <summary>The product's name in the subscription messages.</summary>
        public const string ProductShortName = "Toolkit for Kentico";
    }
}
