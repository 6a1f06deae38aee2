namespace System.IO.Pin
{
    /// <summary>
    /// The exception that is thrown when an orphaned (dangling) link is encountered.
    /// </summary>
    public class OrphanedLinkException : IOException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrphanedLinkException"/> class with a default error message.
        /// </summary>
        public OrphanedLinkException() : base(Localization.OrphanedLinkException_MessageDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrphanedLinkException"/> class with a specified error message.
        /// </summary>
        /// <param name="message"><inheritdoc cref="IOException.IOException(string)" path="/param[@name='message']" /></param>
        public OrphanedLinkException(string? message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrphanedLinkException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message"><inheritdoc
        /// cref="IOException.IOException(string?, Exception?)" path="/param[@name='message']" /></param>
        /// <param name="innerException"><inheritdoc
        /// cref="IOException.IOException(string?, Exception?)" path="/param[@name='innerException']" /></param>
        public OrphanedLinkException(string? message, Exception? innerException) : base(message, innerException)
        {
        }
    }
}
