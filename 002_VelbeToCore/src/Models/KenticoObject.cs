using VelbeTo.Core.Abstractions;

namespace VelbeTo.Core.Models
{
    /// <summary>
    /// Simple holder for Kentico objects - code names and type
    /// </summary>
    public class KenticoObject : IKenticoObject
    {
        /// <summary>
        /// The code name.
        /// </summary>
        private string codeName;

        /// <summary>
        /// The type.
        /// </summary>
        private string type;

        /// <summary>
        /// Initializes a new instance of the <see cref="KenticoObject"/> class.
        /// </summary>
        public KenticoObject()
        {
        }

        /// <summary>
        /// Gets or sets the name of the code.
        /// </summary>
        /// <value>The name of the code.</value>
        public string CodeName
        {
            get
            {
                // Paired with Type, this identifies the object without using database IDs, which
                // differ between sites.
                return this.codeName;
            }

            set
            {
                this.codeName = value;
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type
        {
            get
            {
                // EnumsHelper.GetToolkitObjectType classifies this value.
                return this.type;
            }

            set
            {
                this.type = value;
            }
        }
    }
}
