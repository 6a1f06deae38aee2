/*
 * Small enums for pipe handling: a status in which zero means OK and negatives mean failures, the
 * endpoint direction bit, and transfer types matching USBD_PIPE_TYPE.
 */
using System.IO.Usb;
using System.Runtime.InteropServices;

namespace Velbebex.IO.Usb
{
    public enum PipeStatus : int
    {
        Stalled             = -3,
        ErrorGettingStatus  = -2,
        ErrorGettingInfo    = -1,
        StatusOK            = 0
    }


    public enum PipeDirection : byte
    {
        Out = 0x00,
        /// <summary>
        /// 0x80 is the direction bit of an endpoint address.
        /// </summary>
        In = 0x80
    }

    public enum PipeTransferTypes : int
    {
        Control            = 0x00,
        Isochronous        = 0x01,
        Bulk               = 0x02,
        Interrupt          = 0x03
    }
}
