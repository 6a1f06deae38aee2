using System;
using DRALAVEX.DeviceModel;

namespace Velbebex.Development
{
    /// <summary>
    /// A USB transfer to or from the firmware failed. The parameterless form keeps
    /// DeviceException's text.
    /// </summary>
    public class UsbCommunicationsException : DeviceException
    {
        #region Constructors

        public UsbCommunicationsException()
        {
        }

        public UsbCommunicationsException(string message) : base(message)
        {
        }

        public UsbCommunicationsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The host side could not take the data (a buffer too small). The parameterless form keeps
    /// DeviceException's text.
    /// </summary>
    public class IOSystemException : DeviceException
    {
        #region Constructors

        public IOSystemException()
        {
        }

        public IOSystemException(string message) : base(message)
        {
        }

        public IOSystemException(string message, Exception innerException) : base(message, innerException)
        {
        }

        #endregion
    }
}
