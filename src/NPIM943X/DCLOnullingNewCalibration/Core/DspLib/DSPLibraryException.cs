namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Core.DspLib
{
    using System;

    /// <summary>
    /// Represent errors that occurs during DSP library calculations.
    /// </summary>
    public class DspLibraryException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DspLibraryException"/> class.
        /// </summary>
        public DspLibraryException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DspLibraryException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public DspLibraryException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DspLibraryException"/> class.
        /// </summary>
        /// <param name="format">
        /// Format of the message that describes the error.
        /// </param>
        /// <param name="args">
        /// Arguments for format substitution.
        /// </param>
        public DspLibraryException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DspLibraryException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception.
        /// </param>
        public DspLibraryException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DspLibraryException"/> class.
        /// </summary>
        /// <param name="format">
        /// Format of the message that describes the error.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception.
        /// </param>
        /// <param name="args">
        /// Arguments for format substitution.
        /// </param>
        public DspLibraryException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }
    }
}
