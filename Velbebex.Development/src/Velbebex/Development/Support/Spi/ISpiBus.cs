/*
 * SPI transfer contract for a single byte buffer or a batch of buffers, reporting success as a
 * bool.
 */
namespace Velbebex.Development.Support.Spi;

public interface ISpiBus
{
    bool Transaction(byte[] data);

    bool Transactions(byte[][] data);
}
