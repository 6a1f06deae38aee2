using System.IO;

namespace Velbebex.IO
{
    /// <summary>
    /// Converts a firmware file of another format into Intel Hex records; loaders are looked up
    /// by file extension when a firmware file is downloaded.
    /// </summary>
    internal abstract class FirmwareLoader
    {
        /// <summary>Tells whether this loader reads files with the given extension.</summary>
        internal abstract bool Supports(string ext);

        /// <summary>Reads the whole file and returns its records.</summary>
        internal abstract IntelHexRecord[] Convert(string filename, Stream stream);
    }
}
