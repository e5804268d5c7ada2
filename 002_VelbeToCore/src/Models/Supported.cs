/*
 * Pairs a support flag with a message that explains it.
 */
namespace VelbeTo.Core.Models
{
    public class Supported
    {
        public bool IsSupported { get; set; }
        public string Message { get; set; }
    }
}
