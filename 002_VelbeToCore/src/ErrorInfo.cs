using System;
using System.Web.Script.Serialization;

namespace VelbeTo.Core
{
    /// <summary>
    /// Determines whether there is an error from one of our validations. Saves the versions of different components and errors along the way.
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// Determines whether error is true.
        /// </summary>
        private bool isError;

        /// <summary>
        /// Determines whether this is a critical error.
        /// </summary>
        private bool isCriticalError;

        /// <summary>
        /// Determines whether this is a warning.
        /// </summary>
        private bool isWarning;

        /// <summary>
        /// The estimated error description corresponding to the original error description.
        /// </summary>
        private ErrorCode errorCode;

        /// <summary>
        /// The error message corresponding to the original error description.
        /// </summary>
        private string errorMessage = string.Empty;

        /// <summary>
        /// The original error description.
        /// </summary>
        private string originalErrorText = string.Empty;

        /// <summary>
        /// The original exception, if there was one.
        /// </summary>
        private Exception originalException;

        /// <summary>
        /// The version of the component.
        /// </summary>
        private Version componentVersion = new Version(0, 0, 0, 0);

        /// <summary>
        /// The component.
        /// </summary>
        private VersionInfo.Component component;

        /// <summary>
        /// The Kentico version.
        /// </summary>
        private string kenticoVersion = string.Empty;

        /// <summary>
        /// Determines whether the properties have been initialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorInfo"/> class.
        /// </summary>
        public ErrorInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorInfo"/> class.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="errorCode">The error code.</param>
        public ErrorInfo(Exception ex, ErrorCode errorCode)
        {
            // The exception is set before UpdateProperties runs, so its message can fill in the
            // original text and drive classification.
            this.OriginalException = ex;
            this.ErrorCode = errorCode;
            this.UpdateProperties();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorInfo"/> class.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public ErrorInfo(Exception ex)
        {
            this.OriginalException = ex;
            this.UpdateProperties();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorInfo"/> class.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="componentVersion">The component version.</param>
        /// <param name="kenticoVersion">The kentico version.</param>
        /// <param name="errorCode">The error code.</param>
        public ErrorInfo(VersionInfo.Component component, Version componentVersion, string kenticoVersion, ErrorCode errorCode)
        {
            // No exception is given here, so classification relies only on the supplied code. A
            // default code becomes Unspecified.
            this.Component = component;
            this.ComponentVersion = componentVersion;
            this.KenticoVersion = kenticoVersion;
            this.ErrorCode = errorCode;
            this.UpdateProperties();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is error.
        /// </summary>
        /// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
        public bool IsError
        {
            get
            {
                return this.isError;
            }

            set
            {
                this.isError = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a critical error.
        /// </summary>
        /// <value><c>true</c> if this instance is a critical error; otherwise, <c>false</c>.</value>
        public bool IsCriticalError
        {
            get
            {
                return this.isCriticalError;
            }

            set
            {
                this.isCriticalError = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a warning.
        /// </summary>
        /// <value><c>true</c> if this instance is a warning; otherwise, <c>false</c>.</value>
        public bool IsWarning
        {
            get
            {
                return this.isWarning;
            }

            set
            {
                this.isWarning = value;
            }
        }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>The error code.</value>
        public ErrorCode ErrorCode
        {
            get
            {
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
        /// <value>The error message.</value>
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
        /// Gets or sets the original error text.
        /// </summary>
        /// <value>The original error text.</value>
        public string OriginalErrorText
        {
            get
            {
                return this.originalErrorText;
            }

            set
            {
                this.originalErrorText = value;
            }
        }

        /// <summary>
        /// Gets or sets the original exception.
        /// </summary>
        /// <value>The original exception.</value>
        public Exception OriginalException
        {
            get
            {
                return this.originalException;
            }

            set
            {
                this.originalException = value;
            }
        }

        /// <summary>
        /// Gets or sets the component version.
        /// </summary>
        /// <value>The version of the component.</value>
        public Version ComponentVersion
        {
            get
            {
                return this.componentVersion;
            }

            set
            {
                this.componentVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets the component.
        /// </summary>
        /// <value>The component.</value>
        public VersionInfo.Component Component
        {
            get
            {
                return this.component;
            }

            set
            {
                this.component = value;
            }
        }

        /// <summary>
        /// Gets or sets the kentico version.
        /// </summary>
        /// <value>The kentico version.</value>
        public string KenticoVersion
        {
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
        /// Gets or sets a value indicating whether this <see cref="ErrorInfo"/> is initialized.
        /// </summary>
        /// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
        public bool Initialized
        {
            get
            {
                return this.initialized;
            }

            set
            {
                this.initialized = value;
            }
        }

        /// <summary>
        /// Loads the possible json.
        /// </summary>
        /// <param name="errorText">The error text.</param>
        public void LoadPossibleJson(string errorText)
        {
            // First check to see it might be JSON
            if (Utils.IsJson(errorText) && errorText.Contains("\"Component\"") && errorText.Contains("\"ErrorCode\"") && errorText.Contains("\"IsCriticalError\""))
            {
                try
                {
                    // Attempt to parse the response
                    var serializer = new JavaScriptSerializer();
                    // The custom converter is needed because the serializer cannot read
                    // System.Version on its own.
                    serializer.RegisterConverters(new[] { new VersionConverter() });

                    var loadedErrorInfo = serializer.Deserialize<ErrorInfo>(errorText);

                    if (loadedErrorInfo != null)
                    {
                        // An initialized payload was already classified by its sender, so its
                        // flags are copied as they are, not recomputed.
                        if (loadedErrorInfo.Initialized)
                        {
                            this.IsError = loadedErrorInfo.IsError;
                            this.IsCriticalError = loadedErrorInfo.IsCriticalError;
                            this.IsWarning = loadedErrorInfo.IsWarning;
                            this.ErrorCode = loadedErrorInfo.ErrorCode;
                            this.ErrorMessage = loadedErrorInfo.ErrorMessage;
                            this.OriginalErrorText = loadedErrorInfo.OriginalErrorText;
                            this.OriginalException = loadedErrorInfo.OriginalException;
                            this.ComponentVersion = loadedErrorInfo.ComponentVersion;
                            this.Component = loadedErrorInfo.Component;
                            this.KenticoVersion = loadedErrorInfo.KenticoVersion;
                            this.Initialized = loadedErrorInfo.Initialized;
                        }
                        else
                        {
                            // An uninitialized payload carries only the raw inputs, so
                            // classification is rerun locally.
                            this.OriginalException = loadedErrorInfo.OriginalException;
                            this.OriginalErrorText = loadedErrorInfo.OriginalErrorText;
                            this.ErrorCode = loadedErrorInfo.ErrorCode;
                            this.UpdateProperties();

                            // If the original error info was deserialized, then it is the version that thrown the error and should override
                            if (string.IsNullOrEmpty(this.OriginalErrorText))
                            {
                                // The raw JSON is kept as the text only when the payload supplied
                                // none.
                                this.OriginalErrorText = errorText;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // The error content could not be read as JSON
                }
            }
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        public void UpdateProperties()
        {
            // An explicitly set text takes priority over the exception message.
            if (this.OriginalException != null && string.IsNullOrEmpty(this.OriginalErrorText))
            {
                this.OriginalErrorText = this.OriginalException.Message;
            }

            // Let's determine if this is an error that could have been triggered from a different agent version
            if (this.ErrorCode == default(ErrorCode))
            {
                if (!string.IsNullOrEmpty(this.OriginalErrorText))
                {
                    // The text checks run in sequence, so when both match, AgentMustBeUpdated wins
                    // because it is assigned last.
                    if (this.OriginalErrorText.Contains("The operation has timed out"))
                    {
                        this.ErrorCode = ErrorCode.OperationHasTimedOut;
                    }

                    if (this.OriginalErrorText.Contains("Cannot deserialize JSON") && this.OriginalErrorText.Contains("because the type requires a JSON") && this.OriginalErrorText.Contains("array"))
                    {
                        this.ErrorCode = ErrorCode.AgentMustBeUpdated;
                    }
                }

                // After this point ErrorCode is never the default value.
                if (this.ErrorCode == default(ErrorCode))
                {
                    this.ErrorCode = ErrorCode.Unspecified;
                }
            }

            // Check to see if this error is critical
            switch (this.ErrorCode)
            {
                // A warning is not counted as an error, see the IsWarning check below.
                case ErrorCode.AgentShouldBeUpdated:
                    this.IsWarning = true;
                    break;
                case ErrorCode.Error404:
                case ErrorCode.EncryptionKeyEmpty:
                case ErrorCode.EncryptionKeyWrong:
                case ErrorCode.ConnectionFailure:
                case ErrorCode.NameResolutionFailure:
                case ErrorCode.AgentMustBeUpdated:
                    this.IsCriticalError = true;
                    break;
            }

            // Every code other than AgentShouldBeUpdated marks this as an error, even Unspecified.
            // IsError and IsCriticalError are only ever set, never cleared.
            if (!this.IsWarning)
            {
                this.IsError = true;
            }


            // Marks the flags as final, so that LoadPossibleJson on the receiving side copies them
            // instead of reclassifying.
            this.Initialized = true;
        }
    }
}
