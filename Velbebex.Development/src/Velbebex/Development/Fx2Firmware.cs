/*
 * Numeric codes for talking to the device: command bytes, 16-bit extended register addresses,
 * byte-wide register addresses and FIFO I/O flags. In COMMAND, bit 7 marks the write or output
 * form of an operation number, so READ_REGISTER is 0x01 and WRITE_REGISTER is 0x81. Some operation
 * numbers have only one form. The register enums hold addresses, so the values matter rather than
 * the names or the member order.
 */
using System;

namespace Velbebex.Development;

public enum COMMAND : byte
{
    /// <summary>
    /// Literals with leading zeros such as 00, 07 and 08 are plain decimal in C#, not octal, so 08
    /// is 8.
    /// </summary>
    NOP = 00,
    /// <summary>
    /// RESERVED is NOP with bit 7 set: 0x00 | 0x80 = 0x80.
    /// </summary>
    RESERVED = 00 | (1 << 7),
    READ_REGISTER = 01,
    WRITE_REGISTER = 01 | (1 << 7),
    READ_XDATA = 02,
    WRITE_XDATA = 02 | (1 << 7),
    READ_I2C = 03,
    WRITE_I2C = 03 | (1 << 7),
    READ_EEPROM = 04,
    WRITE_EEPROM = 04 | (1 << 7),
    READ_FPGA_REGISTER = 05,
    WRITE_FPGA_REGISTER = 05 | (1 << 7),
    READ_FIFO = 07,
    WRITE_FIFO = 07 | (1 << 7),
    /// <summary>
    /// This operation has only the bit-7 form: 8 | 0x80 = 0x88, and no member uses the plain number
    /// 8.
    /// </summary>
    WAIT_FOR_EEPROM_WRITE = 08 | (1 << 7),
    /// <summary>
    /// These operations have no bit-7 counterpart; for example, ABORT_READ_FIFO is 10 (0x0A), while
    /// READ_WRITE_SPI and WRITE_SPI pair as 0x0E and 0x8E.
    /// </summary>
    ABORT_READ_FIFO = 10,
    SET_FIFO_PKT_SIZE = 11,
    DELAY_MS = 12,
    READ_I2C_WITH_STATUS = 13,
    READ_WRITE_SPI = 14,
    WRITE_SPI = 14 | (1 << 7),
    /// <summary>
    /// The FX3 GPIO commands use numbers 17 to 19. For example, FX3_USE_GPIO = 0x91 pairs with
    /// FX3_UNUSE_GPIO = 0x11, and FX3_WRITE_GPIO = 0x93 pairs with FX3_READ_GPIO = 0x13.
    /// </summary>
    FX3_CONFIG_GPIO = 18 | (1 << 7),
    FX3_UNUSE_GPIO = 17,
    FX3_USE_GPIO = 17 | (1 << 7),
    DELAY_US = 15,
    FX3_WRITE_GPIO = 19 | (1 << 7),
    FX3_READ_GPIO = 19,
    USB_IO_WRITE_GPIF_FREQ = 20 | (1 << 7),
    /// <summary>
    /// IS_GPIF_DONE shares number 20 with USB_IO_WRITE_GPIF_FREQ, and the two differ only in bit 7
    /// (0x14 and 0x94).
    /// </summary>
    IS_GPIF_DONE = 20,
    /// <summary>
    /// SELECT_CSN_SPI is 32 | 0x80 = 0xA0, the bit-7 form of the same number that CHECK_FLASH_AVAIL
    /// uses as 0x20.
    /// </summary>
    SELECT_CSN_SPI = 32 | (1 << 7),

    CHECK_FLASH_AVAIL = 32,
    CHECK_EMPTY_EEPROM = 33,
    READ_FLASH_PAGE = 48,
    WRITE_FLASH_PAGE = 48 | (1 << 7),
    ERASE_FLASH_PAGE = 49 | (1 << 7),
    PROTECT_FLASH = 50 | (1 << 7),

    /// <summary>
    /// In hex, 0x73 is 115, and setting bit 7 gives 0xF3 for the write form.
    /// </summary>
    READ_I2C_VIA_SPI = 0x73,
    WRITE_I2C_VIA_SPI = 0x73 | (1 << 7),

    CHENGDU_READ_WRITE_ADC_SPI = 0x74,
    CHENGDU_WRITE_ADC_SPI = 0x74 | (1 << 7),

    /// <summary>
    /// This member is listed last but is 6 | 0x80 = 0x86 in value, which puts it between the FPGA
    /// register commands (0x05 and 0x85) and the FIFO commands (0x07 and 0x87).
    /// </summary>
    READ_WRITE_FPGA_REGISTER = 6 | (1 << 7)
}

/// <summary>
/// Addresses of 16-bit registers from 0xE400 upward. Members are not in address order, so find a
/// register by its value rather than by where it is listed.
/// </summary>
public enum FX2LP_EXTENDED_REGISTERS : ushort
{
    GPIF_WAVE_DATA = 0xE400,
    RES_WAVEDATA_END = 0xE480,
    CPUCS = 0xE600,
    IFCONFIG = 0xE601,
    PINFLAGSAB = 0xE602,
    PINFLAGSCD = 0xE603,
    FIFORESET = 0xE604,
    BREAKPT = 0xE605,
    BPADDRH = 0xE606,
    BPADDRL = 0xE607,
    UART230 = 0xE608,
    FIFOPINPOLAR = 0xE609,
    REVID = 0xE60A,
    REVCTL = 0xE60B,
    EP1OUTCFG = 0xE610,
    EP1INCFG = 0xE611,
    EP2CFG = 0xE612,
    EP4CFG = 0xE613,
    EP6CFG = 0xE614,
    EP8CFG = 0xE615,
    EP2FIFOCFG = 0xE618,
    EP4FIFOCFG = 0xE619,
    EP6FIFOCFG = 0xE61A,
    EP8FIFOCFG = 0xE61B,
    EP2AUTOINLENH = 0xE620,
    EP2AUTOINLENL = 0xE621,
    EP4AUTOINLENH = 0xE622,
    EP4AUTOINLENL = 0xE623,
    EP6AUTOINLENH = 0xE624,
    EP6AUTOINLENL = 0xE625,
    EP8AUTOINLENH = 0xE626,
    EP8AUTOINLENL = 0xE627,
    EP2FIFOPFH = 0xE630,
    EP2FIFOPFL = 0xE631,
    EP4FIFOPFH = 0xE632,
    EP4FIFOPFL = 0xE633,
    EP6FIFOPFH = 0xE634,
    EP6FIFOPFL = 0xE635,
    EP8FIFOPFH = 0xE636,
    EP8FIFOPFL = 0xE637,
    EP2ISOINPKTS = 0xE640,
    EP4ISOINPKTS = 0xE641,
    EP6ISOINPKTS = 0xE642,
    EP8ISOINPKTS = 0xE643,
    INPKTEND = 0xE648,
    OUTPKTEND = 0xE649,
    EP2FIFOIE = 0xE650,
    EP2FIFOIRQ = 0xE651,
    EP4FIFOIE = 0xE652,
    EP4FIFOIRQ = 0xE653,
    EP6FIFOIE = 0xE654,
    EP6FIFOIRQ = 0xE655,
    EP8FIFOIE = 0xE656,
    EP8FIFOIRQ = 0xE657,
    IBNIE = 0xE658,
    IBNIRQ = 0xE659,
    NAKIE = 0xE65A,
    NAKIRQ = 0xE65B,
    USBIE = 0xE65C,
    USBIRQ = 0xE65D,
    EPIE = 0xE65E,
    EPIRQ = 0xE65F,
    GPIFIE = 0xE660,
    GPIFIRQ = 0xE661,
    USBERRIE = 0xE662,
    USBERRIRQ = 0xE663,
    ERRCNTLIM = 0xE664,
    CLRERRCNT = 0xE665,
    INT2IVEC = 0xE666,
    INT4IVEC = 0xE667,
    INTSETUP = 0xE668,
    PORTACFG = 0xE670,
    PORTCCFG = 0xE671,
    PORTECFG = 0xE672,
    I2CS = 0xE678,
    I2DAT = 0xE679,
    I2CTL = 0xE67A,
    XAUTODAT1 = 0xE67B,
    XAUTODAT2 = 0xE67C,
    USBCS = 0xE680,
    SUSPEND = 0xE681,
    WAKEUPCS = 0xE682,
    TOGCTL = 0xE683,
    USBFRAMEH = 0xE684,
    USBFRAMEL = 0xE685,
    MICROFRAME = 0xE686,
    FNADDR = 0xE687,
    EP0BCH = 0xE68A,
    EP0BCL = 0xE68B,
    EP1OUTBC = 0xE68D,
    EP1INBC = 0xE68F,
    EP2BCH = 0xE690,
    EP2BCL = 0xE691,
    EP4BCH = 0xE694,
    EP4BCL = 0xE695,
    EP6BCH = 0xE698,
    EP6BCL = 0xE699,
    EP8BCH = 0xE69C,
    EP8BCL = 0xE69D,
    EP0CS = 0xE6A0,
    EP1OUTCS = 0xE6A1,
    EP1INCS = 0xE6A2,
    EP2CS = 0xE6A3,
    EP4CS = 0xE6A4,
    EP6CS = 0xE6A5,
    EP8CS = 0xE6A6,
    EP2FIFOFLGS = 0xE6A7,
    EP4FIFOFLGS = 0xE6A8,
    EP6FIFOFLGS = 0xE6A9,
    EP8FIFOFLGS = 0xE6AA,
    EP2FIFOBCH = 0xE6AB,
    EP2FIFOBCL = 0xE6AC,
    EP4FIFOBCH = 0xE6AD,
    EP4FIFOBCL = 0xE6AE,
    EP6FIFOBCH = 0xE6AF,
    EP6FIFOBCL = 0xE6B0,
    EP8FIFOBCH = 0xE6B1,
    EP8FIFOBCL = 0xE6B2,
    SUDPTRH = 0xE6B3,
    SUDPTRL = 0xE6B4,
    SUDPTRCTL = 0xE6B5,
    SETUPDAT = 0xE6B8,
    /// <summary>
    /// SETUPDAT and SETUPDAT0 share 0xE6B8, so turning that value back into a name can give either
    /// one. SETUPDAT0 to SETUPDAT7 cover the eight bytes from 0xE6B8 to 0xE6BF.
    /// </summary>
    SETUPDAT0 = 0xE6B8,
    SETUPDAT1 = 0xE6B9,
    SETUPDAT2 = 0xE6BA,
    SETUPDAT3 = 0xE6BB,
    SETUPDAT4 = 0xE6BC,
    SETUPDAT5 = 0xE6BD,
    SETUPDAT6 = 0xE6BE,
    SETUPDAT7 = 0xE6BF,
    GPIFWFSELECT = 0xE6C0,
    GPIFIDLECS = 0xE6C1,
    GPIFIDLECTL = 0xE6C2,
    GPIFCTLCFG = 0xE6C3,
    GPIFADRH = 0xE6C4,
    GPIFADRL = 0xE6C5,
    GPIFTCB3 = 0xE6CE,
    GPIFTCB2 = 0xE6CF,
    GPIFTCB1 = 0xE6D0,
    GPIFTCB0 = 0xE6D1,
    EP2GPIFFLGSEL = 0xE6D2,
    EP2GPIFPFSTOP = 0xE6D3,
    EP2GPIFTRIG = 0xE6D4,
    EP4GPIFFLGSEL = 0xE6DA,
    EP4GPIFPFSTOP = 0xE6DB,
    EP4GPIFTRIG = 0xE6DC,
    EP6GPIFFLGSEL = 0xE6E2,
    EP6GPIFPFSTOP = 0xE6E3,
    EP6GPIFTRIG = 0xE6E4,
    EP8GPIFFLGSEL = 0xE6EA,
    EP8GPIFPFSTOP = 0xE6EB,
    EP8GPIFTRIG = 0xE6EC,
    XGPIFSGLDATH = 0xE6F0,
    XGPIFSGLDATLX = 0xE6F1,
    XGPIFSGLDATLNOX = 0xE6F2,
    GPIFREADYCFG = 0xE6F3,
    GPIFREADYSTAT = 0xE6F4,
    GPIFABORT = 0xE6F5,
    /// <summary>
    /// Address order breaks here: FLOWSTATE at 0xE6C6 falls between GPIFADRL (0xE6C5) and GPIFTCB3
    /// (0xE6CE), and the entries after it also jump back.
    /// </summary>
    FLOWSTATE = 0xE6C6,
    FLOWLOGIC = 0xE6C7,
    FLOWEQ0CTL = 0xE6C8,
    FLOWEQ1CTL = 0xE6C9,
    FLOWHOLDOFF = 0xE6CA,
    FLOWSTB = 0xE6CB,
    FLOWSTBEDGE = 0xE6CC,
    FLOWSTBHPERIOD = 0xE6CD,
    GPIFHOLDAMOUNT = 0xE60C,
    UDMACRCH = 0xE67D,
    UDMACRCL = 0xE67E,
    UDMACRCQUAL = 0xE67F,
    DBUG = 0xE6F8,
    TESTCFG = 0xE6F9,
    USBTEST = 0xE6FA,
    CT1 = 0xE6FB,
    CT2 = 0xE6FC,
    CT3 = 0xE6FD,
    CT4 = 0xE6FE,
    ECCCFG = 0xE628,
    ECCRESET = 0xE629,
    ECC1B0 = 0xE62A,
    ECC1B1 = 0xE62B,
    ECC1B2 = 0xE62C,
    ECC2B0 = 0xE62D,
    ECC2B1 = 0xE62E,
    ECC2B2 = 0xE62F,
    GPCR2 = 0xE50D,
    /// <summary>
    /// The six bytes of the board ID the firmware keeps below GPCR2.
    /// </summary>
    ID1_EEPROM_0 = 0xE507,
    ID2_EEPROM_0 = 0xE508,
    ID3_EEPROM_0 = 0xE509,
    ID4_EEPROM_0 = 0xE50A,
    ID5_EEPROM_0 = 0xE50B,
    ID6_EEPROM_0 = 0xE50C
}

/// <summary>
/// IFCONFIG appears here as 0xF0 and in FX2LP_EXTENDED_REGISTERS as 0xE601, so always qualify it
/// with the enum name.
/// </summary>
public enum FX2LP_REGISTERS : byte
{
    /// <summary>
    /// The OE registers are consecutive from 0xB2 to 0xB6, while IOA to IOD step by 0x10 from 0x80,
    /// and IOE at 0xB1 follows IOD.
    /// </summary>
    OEA = 0xB2,
    OEB = 0xB3,
    OEC = 0xB4,
    OED = 0xB5,
    OEE = 0xB6,
    IOA = 0x80,
    IOB = 0x90,
    IOC = 0xA0,
    IOD = 0xB0,
    IOE = 0xB1,
    IFCONFIG = 0xF0,
    /// <summary>
    /// Registers of the board firmware rather than of the chip: the firmware ID, the LED port
    /// (bit 1 red, bit 2 green) and the relay/ADC control registers.
    /// </summary>
    REG_FIRMWARE_ID = 0x00,
    /// <summary>
    /// For the LED bits described above, LedState encodes Red = 2 (bit 1), Green = 4 (bit 2) and
    /// Both = 6.
    /// </summary>
    GPIOA = 0x0A,
    REG_0B = 0x0B,
    GPCR = 0x0C,
    REG_33 = 0x33,
    REG_35 = 0x35
}

/// <summary>
/// The flags combine by OR, so Blocking | ReturnStatus = 0x03. NonBlocking is 0, which means
/// neither bit is set, and HasFlag(NonBlocking) is true for every value.
/// </summary>
[Flags]
public enum IO_COMMAND_FIFO_FLAGS : byte
{
    NonBlocking = 0x00,
    Blocking = 0x01,
    ReturnStatus = 0x02
}
