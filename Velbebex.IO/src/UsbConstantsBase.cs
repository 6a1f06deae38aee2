/// <summary>
/// Abstract base with only a protected constructor and a private four-member enum numbered 0 to 3.
/// </summary>
internal abstract class UsbConstantsBase
{
    protected UsbConstantsBase()
    {
    }

    private enum ConstantKind : int
    {
        FirstValue = 0,
        SecondValue = 1,
        ThirdValue = 2,
        FourthValue = 3,
    }
}
