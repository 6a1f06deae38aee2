/*
 * Declares pipe, configuration and interface handle types that wrap the value -1 without owning
 * it. IsInvalid is always false and ReleaseHandle does nothing, so disposing one never closes an
 * underlying resource.
 */
using System;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace System.IO.Usb
{
    public class USBD_PIPE_HANDLE : SafeHandle
    {
        public override bool IsInvalid => false;

        /// <summary>
        /// Passing false for ownsHandle means SafeHandle does not call ReleaseHandle when the
        /// handle is disposed or finalized.
        /// </summary>
        public USBD_PIPE_HANDLE() : base(new IntPtr(-1), false)
        {
        }

        protected override bool ReleaseHandle() => false;
    }

    public class USBD_CONFIGURATION_HANDLE : SafeHandle
    {
        public override bool IsInvalid => false;

        public USBD_CONFIGURATION_HANDLE() : base(new IntPtr(-1), false)
        {
        }

        protected override bool ReleaseHandle() => false;
    }

    public class USBD_INTERFACE_HANDLE : SafeHandle
    {
        public override bool IsInvalid => false;

        public USBD_INTERFACE_HANDLE() : base(new IntPtr(-1), false)
        {
        }

        protected override bool ReleaseHandle() => false;
    }
}
