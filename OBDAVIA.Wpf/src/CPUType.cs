/*
 * Names processor architectures by fixed numeric codes, leaving some integers unused.
 */
namespace OBDAVIA.Wpf {
    internal enum CPUType
    {
        x86 = 0,
        MIPS = 1,
        Alpha = 2,
        PowerPC = 3,
        ARM = 5,
        ia64 = 6,
        x64 = 9,
        ARM64 = 12
    }
}
