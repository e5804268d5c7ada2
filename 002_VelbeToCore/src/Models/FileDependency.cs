using VelbeTo.Core.Abstractions;

namespace VelbeTo.Core.Models
{
    /// <summary>
    /// Describes a file dependency for an extension
    /// </summary>
    public class FileDependency : IFileDependency
    {
        /// <summary>
        /// The source.
        /// </summary>
        private string source;

        /// <summary>
        /// The target.
        /// </summary>
        private string target;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDependency"/> class.
        /// </summary>
        public FileDependency()
        {
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source
        {
            // This is the path inside the package.
            get
            {
                return this.source;
            }

            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public string Target
        {
            get
            {
                // This is the destination path on the website.
                return this.target;
            }

            set
            {
                this.target = value;
            }
        }
    }
}
