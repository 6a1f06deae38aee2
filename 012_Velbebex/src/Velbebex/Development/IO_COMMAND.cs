using System;

namespace Velbebex.Development
{
    public abstract class IO_COMMAND
    {
        /// <summary>
        /// Defaults to building the whole packet just to measure it; override where that is costly.
        /// </summary>
        public virtual int Length => ToArray().Length;
        public abstract int ResponseLength { get; }

        /// <summary>
        /// Commands that return false here throw from Split, so check CanSplit first.
        /// </summary>
        public virtual bool CanSplit => false;

        public abstract byte[] ToArray();

        public virtual IO_COMMAND[] Split(int maxLength)
        {
            throw new NotSupportedException();
        }
    }
}
