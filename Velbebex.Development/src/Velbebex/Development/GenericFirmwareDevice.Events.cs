/*
 * Declares five public events of GenericFirmwareDevice, each with explicit add and remove
 * accessors that update a private delegate field without taking a lock. Every accessor reads the
 * field, builds a new delegate with that subscriber added or removed, and publishes it with
 * Interlocked.CompareExchange. If another thread changed the field in the meantime, it retries
 * until its own update lands. Raising the events is left to other members of the class, which read
 * these same fields.
 */
using Velbebex.Development.Support;
using System;
using System.IO.I2C;
using System.Threading;
using DRALAVEX.DeviceModel;
#pragma warning disable CS1591  // Make compiler ignore /// documentation comments
namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice : IDisposable, IBusAccess
    {
        /// <summary>
        /// FirmwareVersionChanged keeps its subscribers in _firmwareVersionChangedHandler.
        /// </summary>
        public event EventHandler FirmwareVersionChanged
        {
            add
            {
                EventHandler handler, handlerOld;

                // Take a snapshot of the current list. Delegates are immutable, so the combined
                // delegate built from this snapshot is a new object and the field is untouched
                // until the exchange.
                handler = _firmwareVersionChangedHandler;
                do
                {
                    handlerOld = handler;
                    // CompareExchange writes only if the field still equals the snapshot, and it
                    // returns what it found. Example: the field holds A, and one thread adds B
                    // while another adds C. One thread writes A+B. The other sees A+B instead of
                    // A, loops, and writes A+B+C. Without the loop, one subscriber would be lost.
                    handler = Interlocked.CompareExchange(ref _firmwareVersionChangedHandler, handlerOld + value, handlerOld);
                }
                while (handler != handlerOld);
            }
            // Removal uses the same retry loop, so a concurrent add or remove is never
            // overwritten.
            remove
            {
                EventHandler handler, handlerOld;

                handler = _firmwareVersionChangedHandler;
                do
                {
                    handlerOld = handler;
                    // Subtracting a handler that is not subscribed yields the same delegate, so
                    // the exchange succeeds on the first pass and nothing changes. Removing the
                    // last subscriber leaves null.
                    handler = Interlocked.CompareExchange(ref _firmwareVersionChangedHandler, handlerOld - value, handlerOld);
                }
                while (handler != handlerOld);
            }
        }
        /// <summary>
        /// This event keeps its subscribers in _firmwareIdChangedHandler, which OnFirmwareIdChanged
        /// raises.
        /// </summary>
        public event EventHandler FirmwareIdChanged
        {
            add
            {
                EventHandler handler, handlerOld;

                handler = _firmwareIdChangedHandler;
                do
                {
                    handlerOld = handler;
                    // Adding null returns the existing delegate unchanged, so a null subscriber is
                    // a no-op.
                    handler = Interlocked.CompareExchange(ref _firmwareIdChangedHandler, handlerOld + value, handlerOld);
                }
                while (handler != handlerOld);
            }
            remove
            {
                EventHandler handler, handlerOld;

                handler = _firmwareIdChangedHandler;
                do
                {
                    handlerOld = handler;
                    handler = Interlocked.CompareExchange(ref _firmwareIdChangedHandler, handlerOld - value, handlerOld);
                }
                while (handler != handlerOld);
            }
        }
        /// <summary>
        /// Subscribers to this event are stored in _logChangedHandler, so raising it means invoking
        /// that field.
        /// </summary>
        public event EventHandler LogChanged
        {
            add
            {
                EventHandler handler, handlerOld;

                handler = _logChangedHandler;
                do
                {
                    handlerOld = handler;
                    // A raiser should copy this field to a local before invoking it. An accessor
                    // may swap in a new delegate or null at any moment.
                    handler = Interlocked.CompareExchange(ref _logChangedHandler, handlerOld + value, handlerOld);
                }
                while (handler != handlerOld);
            }
            remove
            {
                EventHandler handler, handlerOld;

                handler = _logChangedHandler;
                do
                {
                    handlerOld = handler;
                    handler = Interlocked.CompareExchange(ref _logChangedHandler, handlerOld - value, handlerOld);
                }
                while (handler != handlerOld);
            }
        }
        /// <summary>
        /// Subscribers to this event are stored in _ioCommandTransactionHandler, which
        /// OnIoCommandTransaction raises.
        /// </summary>
        public event EventHandler<IoCommandTransactionEventArgs> IoCommandTransaction
        {
            add
            {
                EventHandler<IoCommandTransactionEventArgs> handler, handlerOld;

                handler = _ioCommandTransactionHandler;
                do
                {
                    handlerOld = handler;
                    // The pattern is identical for the generic handler type, since + and - on
                    // EventHandler<T> combine and remove in the same way.
                    handler = Interlocked.CompareExchange(ref _ioCommandTransactionHandler, handlerOld + value, handlerOld);
                }
                while (handler != handlerOld);
            }
            remove
            {
                EventHandler<IoCommandTransactionEventArgs> handler, handlerOld;

                handler = _ioCommandTransactionHandler;
                do
                {
                    handlerOld = handler;
                    handler = Interlocked.CompareExchange(ref _ioCommandTransactionHandler, handlerOld - value, handlerOld);
                }
                while (handler != handlerOld);
            }
        }
        /// <summary>
        /// I2CTransaction keeps its subscribers in _i2cTransactionHandler, using the same lock-free
        /// add and remove.
        /// </summary>
        public event EventHandler<TransactionEventArgs> I2CTransaction
        {
            add
            {
                EventHandler<TransactionEventArgs> handler, handlerOld;

                handler = _i2cTransactionHandler;
                do
                {
                    handlerOld = handler;
                    handler = Interlocked.CompareExchange(ref _i2cTransactionHandler, handlerOld + value, handlerOld);
                }
                while (handler != handlerOld);
            }
            remove
            {
                EventHandler<TransactionEventArgs> handler, handlerOld;

                handler = _i2cTransactionHandler;
                do
                {
                    handlerOld = handler;
                    // The loop exits only when the returned value matches the snapshot, which
                    // proves the write of handlerOld - value took effect.
                    handler = Interlocked.CompareExchange(ref _i2cTransactionHandler, handlerOld - value, handlerOld);
                }
                while (handler != handlerOld);
            }
        }
    }
}
#pragma warning restore CS1591  // Make compiler ignore /// documentation comments
