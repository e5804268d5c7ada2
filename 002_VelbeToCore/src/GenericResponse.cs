namespace VelbeTo.Core
{
    /// <summary>
    /// Indicates a successful or unsuccessful result from all calls.
    /// </summary>
    public class GenericResponse
    {
        /// <summary>
        /// The error code corresponding to the error message.
        /// </summary>
        private string errorCode;

        /// <summary>
        /// The error message. With the error code, this should tell the error. Only valid when HasError is true.
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// The result corresponding to the result text.
        /// </summary>
        private int resultId;

        /// <summary>
        /// The generic name of the result. Indicates the type of success.
        /// </summary>
        private string resultText;

        /// <summary>
        /// The Kentico system version running this instance of the toolkit server. This is returned every response so that agents can determine which version of Kentico they need for imports.
        /// </summary>
        private string kenticoVersion;

        /// <summary>
        /// The version of the toolkit agent running this package.
        /// </summary>
        private string version;

        /// <summary>
        /// A single array of properties based on the type of request made. This could be returning information on current agents, current property keys available to the agent or packages available to the agent.
        /// </summary>
        private object properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericResponse"/> class.
        /// </summary>
        public GenericResponse()
        {
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>The error code corresponding to the error message.</value>
        public string ErrorCode
        {
            get
            {
                // The code is sent as a string, not as the ErrorCode enum, so the wire format
                // stays independent of that type.
                return this.errorCode;
            }

            set
            {
                this.errorCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message. With the error code, this should tell the error. Only valid when HasError is true.</value>
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                this.errorMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets the result identifier.
        /// </summary>
        /// <value>The result corresponding to the result text.</value>
        public int ResultID
        {
            // This is the numeric form of the result, alongside ResultText.
            get
            {
                return this.resultId;
            }

            set
            {
                this.resultId = value;
            }
        }

        /// <summary>
        /// Gets or sets the result text.
        /// </summary>
        /// <value>The generic name of the result. Indicates the type of success.</value>
        public string ResultText
        {
            get
            {
                return this.resultText;
            }

            set
            {
                this.resultText = value;
            }
        }

        /// <summary>
        /// Gets or sets the kentico version.
        /// </summary>
        /// <value>The Kentico system version running this instance of the toolkit server. This is returned every response so that agents can determine which version of Kentico they need for imports.</value>
        public string KenticoVersion
        {
            // This is sent on every response so that agents can pick the matching Kentico version
            // for imports.
            get
            {
                return this.kenticoVersion;
            }

            set
            {
                this.kenticoVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version of the toolkit agent running this package.</value>
        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>A single array of properties based on the type of request made. This could be returning information on current agents, current property keys available to the agent or packages available to the agent.</value>
        public dynamic Properties
        {
            get
            {
                // The payload type is not fixed and depends on the request type, so callers cast
                // it or re-serialize it.
                return this.properties;
            }

            set
            {
                this.properties = value;
            }
        }
    }
}
