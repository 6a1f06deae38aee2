/*
 * Byte codes for an EZ-USB boot image: the image type, a control byte that packs type, I2C size
 * and I2C speed fields, the bootload data formats and the configuration flags.
 */
using System;

namespace Cypress.EzUsb;

public enum ImageTypeByte : byte
{
    Firmware = 0xB0,
    Security = 0xB1,
    VidPid = 0xB2,
    Invalid = 0xFF
}

[Flags]
public enum ImageControlByte : byte
{
    Type_ExeBinFile = 0,
    Type_DataFile = 1,
    Type_Mask = Type_ExeBinFile | Type_DataFile,

    I2CSize_Res0 = 0,
    /// <summary>
    /// Size codes start at bit 1, so each is code * 2; for example, I2CSize_8KB = 3 * 2 = 6,
    /// recovered with value &amp; I2CSize_Mask (0x0E).
    /// </summary>
    I2CSize_Res1 = 1 * 2,
    I2CSize_4KB = 2 * 2,
    I2CSize_8KB = 3 * 2,
    I2CSize_16KB = 4 * 2,
    I2CSize_32KB = 5 * 2,
    I2CSize_64KB = 6 * 2,
    I2CSize_128KB = 7 * 2,
    I2CSize_Mask = 0x0E,

    I2CSpeed_100KHz = 0,
    I2CSpeed_400KHz = 1 * 16,
    I2CSpeed_1000KHz = 2 * 16,
    I2CSpeed_Res = 3 * 16,
    I2CSpeed_Mask = 0x30,

    Reserved6 = 0x40,
    Reserved7 = 0x80,

    Invalid = 0xFF
}

public enum EepromBootloadDataFormats : byte
{
    Descriptor = 0xC0,
    Firmware = 0xC2,
    Invalid = 0xFF
}

[Flags]
public enum EepromConfigurationByte : byte
{
    I2C_100kHz = 0,
    I2C_400kHz = 1,
    Discon = 0x40,
    DisableHighSpeedUsb = 0x80
}
