/*
 * Defines a tree of exception types for device failures. DeviceException is the root, so every
 * type here can be caught through it. DeviceDriverException sits under the root and has two
 * subclasses of its own, while the invalid-operation and disconnected types derive straight from
 * the root. Most parameterless constructors fetch their default message from StringResources by a
 * numeric id. DeviceDriverException also turns driver status codes into negative result values.
 */
using System;
using System.Text;
using DRALAVEX.DeviceModel;

namespace DRALAVEX.DeviceModel
{
    public class DeviceException : Exception {
        #region Constructors

        /// <summary>
        /// Gets the default message from StringResources using id 8365; subclasses whose
        /// parameterless constructor chains here, rather than passing an id of their own, show this
        /// same text.
        /// </summary>
        public DeviceException() : base(StringResources.GetString(8365))
        {
        }

        public DeviceException(string message) : base(message)
        {
        }

        public DeviceException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }

    public class DeviceDriverException : DeviceException
    {
        /// <summary>
        /// Converts a driver status code into a negative value through a fixed table of ten
        /// entries. For example, 112 becomes -3 and 123 becomes -10.
        /// </summary>
        internal static int MapStatusCode(int statusCode) {
            switch (statusCode) {
                case 100:
                    return -2;
                case 105:
                    return -23;
                case 106:
                    return -12;
                case 109:
                    return -15;
                case 111:
                    return -11;
                case 112:
                    return -3;
                case 118:
                    return -5;
                case 119:
                    return -21;
                case 120:
                    return -16;
                case 123:
                    return -10;
                // Any code outside the table, such as 101 or 0, becomes -1, so a result of -1
                // cannot tell unlisted codes apart.
                default:
                    return -1;
            }
        }
        #region Constructors

        /// <summary>
        /// Uses resource id 8383, so a caught driver exception built without arguments carries
        /// different text from a bare DeviceException.
        /// </summary>
        public DeviceDriverException() : base(StringResources.GetString(8383))
        {
        }

        public DeviceDriverException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the lower-level exception in InnerException, so the original cause and its stack
        /// trace remain available to whoever catches this.
        /// </summary>
        public DeviceDriverException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// Derives from DeviceDriverException, so a handler for driver exceptions also catches this
    /// type unless a more specific catch comes first.
    /// </summary>
    public class DeviceDriverNotFoundException : DeviceDriverException
    {
        #region Constructors

        public DeviceDriverNotFoundException() : base(StringResources.GetString(8408))
        {
        }

        public DeviceDriverNotFoundException(string message) : base(message)
        {
        }

        public DeviceDriverNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// Also a DeviceDriverException; its parameterless form uses resource id 8417.
    /// </summary>
    public class DeviceDriverErrorException : DeviceDriverException
    {
        #region Constructors

        public DeviceDriverErrorException() : base(StringResources.GetString(8417))
        {
        }

        public DeviceDriverErrorException(string message) : base(message)
        {
        }

        public DeviceDriverErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// No resource id of its own is in the code, so the parameterless form keeps DeviceException's
    /// text.
    /// </summary>
    public class DeviceInvalidOperationException : DeviceException
    {
        #region Constructors

        public DeviceInvalidOperationException()
        {
        }

        public DeviceInvalidOperationException(string message) : base(message)
        {
        }

        public DeviceInvalidOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// No resource id of its own is in the code, so the parameterless form keeps DeviceException's
    /// text.
    /// </summary>
    public class DeviceDisconnectedException : DeviceException
    {
        #region Constructors

        public DeviceDisconnectedException()
        {
        }

        public DeviceDisconnectedException(string message) : base(message)
        {
        }

        public DeviceDisconnectedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }
}
