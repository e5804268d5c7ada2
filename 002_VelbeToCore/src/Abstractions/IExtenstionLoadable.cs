namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// Marks a type that an extension brings with it (a settings key, a settings category, a scheduled task).
    /// </summary>
    public interface IExtenstionLoadable
    {
    }
}
