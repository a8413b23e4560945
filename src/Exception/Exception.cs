using System.Collections.Generic;

namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// The application's exception: a system error wrapped with a message, or the errors that a
    /// business rule collected, which it carries for the caller in ErrorCollection.
    /// </summary>
    public class Exception : System.Exception
    {
        private readonly ErrorCollection errorCollection = new ErrorCollection();

        public Exception(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public Exception(ErrorCollection errorCollection)
            : base(string.Join("\n", errorCollection.ConvertAll(error => error.ErrorMessage)))
        {
            this.errorCollection = errorCollection;
        }

        /// <summary>
        /// The errors this exception was raised with; empty for a wrapped system error.
        /// </summary>
        public ErrorCollection ErrorCollection
        {
            get { return this.errorCollection; }
        }
    }

    /// <summary>
    /// The errors raised together by one check.
    /// </summary>
    public class ErrorCollection : List<Error>
    {
    }

    /// <summary>
    /// One error: its kind, how severe it is, the field or value it concerns and its text.
    /// </summary>
    public class Error
    {
        public Error()
        {
        }

        public Error(ErrorTypes errorType, SeverityTypes errorSeverity, int errorNumber, string errorSource, string errorMessage)
        {
            this.ErrorType = errorType;
            this.ErrorSeverity = errorSeverity;
            this.ErrorNumber = errorNumber;
            this.ErrorSource = errorSource;
            this.ErrorMessage = errorMessage;
        }

        public ErrorTypes ErrorType { get; set; }

        public SeverityTypes ErrorSeverity { get; set; }

        public int ErrorNumber { get; set; }

        public string ErrorSource { get; set; }

        public string ErrorMessage { get; set; }
    }

    public enum ErrorTypes
    {
        ValidationError,
        Warning
    }

    public enum SeverityTypes
    {
        Medium
    }
}
