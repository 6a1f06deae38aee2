using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Velbebex.IO.Usb
{
    /// <summary>
    /// Contains USB vendor and product ID constants for Velbebex Technology devices and for other commonly used hobbyist
    /// electronics hardware devices. Provides routines for converting from ID numbers to device description strings.
    /// </summary>
    public static class VelbebexUsbId
    {
        #region Velbebex Vendor IDs and Names

        /// <summary>USB Vendor ID for 'Velbebex Technology'</summary>
        [UsbName("Velbebex Technology")]
        public const int VENDOR_ID_VELBEBEX_TECHNOLOGY = 0x0CD9;

        #endregion

        #region Velbebex Product and Device IDs and Names

        /// <summary>USB Product ID for 'Velbebex Parallel Port'</summary>
        [UsbName("Velbebex Parallel Port")]
        public const int PRODUCT_ID_VELBEBEX_PARALLEL_PORT = 0x0100;

        /// <summary>USB Product ID for 'USB TC-08'</summary>
        [UsbName("USB TC-08")]
        public const int PRODUCT_ID_USB_TC08 = 0x1000;
        /// <summary>USB Device ID for 'USB TC-08 (Mk 1)'</summary>
        [UsbName("USB TC-08 (Mk 1)")]
        public const int DEVICE_ID_USB_TC08MK1_CLEAN = 0x0000;
        /// <summary>USB Device ID for 'USB TC-08 (Mk 2)'</summary>
        [UsbName("USB TC-08 (Mk 2)")]
        public const int DEVICE_ID_USB_TC08MK2_CLEAN = 0x0001;
        /// <summary>USB Device ID for 'USB TC-08 (Mk 1)'</summary>
        [UsbName("USB TC-08 (Mk 1)")]
        public const int DEVICE_ID_USB_TC08MK1_LOADED = 0x0100;
        /// <summary>USB Device ID for 'USB TC-08 (Mk 2)'</summary>
        [UsbName("USB TC-08 (Mk 2)")]
        public const int DEVICE_ID_USB_TC08MK2_LOADED = 0x0200;

        /// <summary>USB Product ID for 'USB ADC-11'</summary>
        [UsbName("USB ADC-11")]
        public const int PRODUCT_ID_USB_ADC11 = 0x1002;

        /// <summary>USB Product ID for 'High Res Datalogger'</summary>
        public const int PRODUCT_ID_HIGH_RES_DATALOGGER = 0x1003;

        /// <summary>USB Product ID for 'Blackbird'</summary>
        [UsbName("Blackbird")]
        public const int PRODUCT_ID_BLACKBIRD = 0x1004;

        /// <summary>USB Product ID for 'Phantom'</summary>
        [UsbName("Phantom")]
        public const int PRODUCT_ID_PHANTOM = 0x1005;

        /// <summary>USB Product ID for 'Humidiprobe'</summary>
        [UsbName("Humidiprobe")]
        public const int PRODUCT_ID_HUMIDIPROBE = 0x1006;
        /// <summary>USB Device ID for 'Humidiprobe (Mk 1)'</summary>
        [UsbName("Humidiprobe (Mk 1)")]
        public const int DEVICE_ID_HUMIDIPROBEMK1_CLEAN = 0x0000;
        /// <summary>USB Device ID for 'Humidiprobe (Mk 2)'</summary>
        [UsbName("Humidiprobe (Mk 2)")]
        public const int DEVICE_ID_HUMIDIPROBEMK2_CLEAN = 0x0001;
        /// <summary>USB Device ID for 'Humidiprobe (Mk 1)'</summary>
        [UsbName("Humidiprobe (Mk 1)")]
        public const int DEVICE_ID_HUMIDIPROBEMK1_LOADED = 0x0100;
        /// <summary>USB Device ID for 'Humidiprobe (Mk 2)'</summary>
        [UsbName("Humidiprobe (Mk 2)")]
        public const int DEVICE_ID_HUMIDIPROBEMK2_LOADED = 0x0200;

        /// <summary>USB Product ID for 'Epic'</summary>
        [UsbName("Epic")]
        public const int PRODUCT_ID_EPIC = 0x100A;

        /// <summary>USB Product ID for 'VelbebexScope 2000'</summary>
        [UsbName("VelbebexScope 2000")]
        public const int PRODUCT_ID_PS2000 = 0x1007;
        /// <summary>USB Device ID for 'VelbebexScope210X (PenScope)'</summary>
        [UsbName("VelbebexScope210X (PenScope)")]
        public const int DEVICE_ID_PS210X = 2;
        /// <summary>USB Device ID for ''</summary>
        [UsbName("")]
        public const int DEVICE_ID_PS2203_4_5 = 3;
        /// <summary>USB Device ID for 'VelbebexScope2203'</summary>
        [UsbName("VelbebexScope2203")]
        public const int DEVICE_ID_PS2203 = 4;
        /// <summary>USB Device ID for 'VelbebexScope2204/5A'</summary>
        [UsbName("VelbebexScope2204/5A")]
        public const int DEVICE_ID_PS2204_5A = 5;

        /// <summary>USB Product ID for 'VelbebexScope 2000A'</summary>
        [UsbName("VelbebexScope 2000A")]
        public const int PRODUCT_ID_PS2000A = 0x1016;
        /// <summary>USB Device ID for 'VelbebexScope 2206'</summary>
        [UsbName("VelbebexScope 2206")]
        public const int DEVICE_ID_PS2206 = 2;
        /// <summary>USB Device ID for 'VelbebexScope 2207'</summary>
        [UsbName("VelbebexScope 2207")]
        public const int DEVICE_ID_PS2207 = 3;
        /// <summary>USB Device ID for 'VelbebexScope 2208'</summary>
        [UsbName("VelbebexScope 2208")]
        public const int DEVICE_ID_PS2208 = 4;
        /// <summary>USB Device ID for 'VelbebexScope 2206A'</summary>
        [UsbName("VelbebexScope 2206A")]
        public const int DEVICE_ID_PS2206A = 5;
        /// <summary>USB Device ID for 'VelbebexScope 2207A'</summary>
        [UsbName("VelbebexScope 2207A")]
        public const int DEVICE_ID_PS2207A = 6;
        /// <summary>USB Device ID for 'VelbebexScope 2208A'</summary>
        [UsbName("VelbebexScope 2208A")]
        public const int DEVICE_ID_PS2208A = 7;

        /// <summary>USB Product ID for 'VelbebexScope 3000'</summary>
        [UsbName("VelbebexScope 3000")]
        public const int PRODUCT_ID_PS3000 = 0x1001;

        /// <summary>USB Product ID for 'VelbebexScope 3000A/B'</summary>
        [UsbName("VelbebexScope 3000A/B")]
        public const int PRODUCT_ID_PS3000AB = 0x1012;
        /// <summary>USB Device ID for 'VelbebexScope 3205-6A/B'</summary>
        [UsbName("VelbebexScope 3205-6A/B")]
        public const int DEVICE_ID_PS320XAB = 3;
        /// <summary>USB Device ID for 'VelbebexScope 3204A/B'</summary>
        [UsbName("VelbebexScope 3204A/B")]
        public const int DEVICE_ID_PS3204AB = 4;
        /// <summary>USB Device ID for 'VelbebexScope 340XA/B'</summary>
        [UsbName("VelbebexScope 340XA/B")]
        public const int DEVICE_ID_PS340XAB = 5;
        /// <summary>USB Device ID for 'VelbebexScope 340XA/B'</summary>
        [UsbName("VelbebexScope 340XA/B")]
        public const int DEVICE_ID_PS340XAB_1 = 6;
        /// <summary>USB Device ID for 'VelbebexScope ????????? MSO'</summary>
        [UsbName("VelbebexScope ????????? MSO")]
        public const int DEVICE_ID_PS32XX_MSO_1 = 7;
        /// <summary>USB Device ID for 'VelbebexScope ????????? MSO'</summary>
        [UsbName("VelbebexScope ????????? MSO")]
        public const int DEVICE_ID_PS32XX_MSO_2 = 8;

        /// <summary>USB Product ID for 'VelbebexScope 4000'</summary>
        [UsbName("VelbebexScope 4000")]
        public const int PRODUCT_ID_PS4000 = 0x1009;
        /// <summary>USB Device ID for 'VelbebexScope 442X (Green)'</summary>
        [UsbName("VelbebexScope 442X (Green)")]
        public const int DEVICE_ID_PS4000_4CH = 3;
        /// <summary>USB Device ID for 'VelbebexScope 422X (Green)'</summary>
        [UsbName("VelbebexScope 422X (Green)")]
        public const int DEVICE_ID_PS4000_2CH = 4;
        /// <summary>USB Device ID for 'VelbebexScope 432X (Green,SAM)'</summary>
        [UsbName("VelbebexScope 432X (Green,SAM)")]
        public const int DEVICE_ID_PS4000_SAM = 5;
        /// <summary>USB Device ID for 'VelbebexScope 422X (Lancer)'</summary>
        [UsbName("VelbebexScope 422X (Lancer)")]
        public const int DEVICE_ID_PS4000_LANCER = 8;
        /// <summary>USB Device ID for 'VelbebexScope 4262 (Raven)'</summary>
        [UsbName("VelbebexScope 4262 (Raven)")]
        public const int DEVICE_ID_PS4000_RAVEN = 9;

        /// <summary>USB Product ID for 'VelbebexScope 5000'</summary>
        [UsbName("VelbebexScope 5000")]
        public const int PRODUCT_ID_PS5000 = 0x1008;
        /// <summary>USB Device ID for 'VelbebexScope 5000 (Vega, no FW)'</summary>
        [UsbName("VelbebexScope 5000 (Vega, no FW)")]
        public const int DEVICE_ID_PS5000_VEGA_NO_FW = 1;
        /// <summary>USB Device ID for 'VelbebexScope 5000 (Vega)'</summary>
        [UsbName("VelbebexScope 5000 (Vega)")]
        public const int DEVICE_ID_PS5000_VEGA = 2;
        /// <summary>USB Device ID for 'VelbebexScope 5000 (Raptor)'</summary>
        [UsbName("VelbebexScope 5000 (Raptor)")]
        public const int DEVICE_ID_PS5000_RAPTOR = 3;

        /// <summary>USB Product ID for 'VelbebexScope 5000A'</summary>
        [UsbName("VelbebexScope 5000A")]
        public const int PRODUCT_ID_PS5000A = 0x1019;
        /// <summary>USB Device ID for 'VelbebexScope 5242A/B (Wildcat)'</summary>
        [UsbName("VelbebexScope 5242A/B (Wildcat)")]
        public const int DEVICE_ID_PS5000A_5242 = 1;
        /// <summary>USB Device ID for 'VelbebexScope 5243-5244A/B (Wildcat)'</summary>
        [UsbName("VelbebexScope 5243-5244A/B (Wildcat)")]
        public const int DEVICE_ID_PS5000A_5243_5244 = 2;
        /// <summary>USB Device ID for 'VelbebexScope PS5442A/B (Wildcat)'</summary>
        [UsbName("VelbebexScope PS5442A/B (Wildcat)")]
        public const int DEVICE_ID_PS5000A_5442 = 3;
        /// <summary>USB Device ID for 'VelbebexScope 5443-5444A/B (Wildcat)'</summary>
        [UsbName("VelbebexScope 5443-5444A/B (Wildcat)")]
        public const int DEVICE_ID_PS5000A_5443_5444 = 4;

        /// <summary>USB Product ID for 'VelbebexScope 6000'</summary>
        [UsbName("VelbebexScope 6000")]
        public const int PRODUCT_ID_PS6000 = 0x100E;
        /// <summary>USB Device ID for 'VelbebexScope 6000 (Raptor)'</summary>
        [UsbName("VelbebexScope 6000 (Raptor)")]
        public const int DEVICE_ID_PS6000_RAPTOR = 1;
        /// <summary>USB Device ID for 'VelbebexScope 6000 (Unknown)'</summary>
        [UsbName("VelbebexScope 6000 (Unknown)")]
        public const int DEVICE_ID_PS6000_UNKNOWN1 = 2;
        /// <summary>USB Device ID for 'VelbebexScope 6000 (Unknown)'</summary>
        [UsbName("VelbebexScope 6000 (Unknown)")]
        public const int DEVICE_ID_PS6000_UNKNOWN2 = 3;
        /// <summary>USB Device ID for 'VelbebexScope 6000 (Neptune)'</summary>
        [UsbName("VelbebexScope 6000 (Neptune)")]
        public const int DEVICE_ID_PS6000_NEPTUNE = 4;

        /// <summary>USB Product ID for 'VelbebexScope 9000'</summary>
        [UsbName("VelbebexScope 9000")]
        public const int PRODUCT_ID_PS9000 = 0x100B;

        /// <summary>USB Product ID for 'VelbebexScope 2000A/B USB 3.0'</summary>
        [UsbName("VelbebexScope 2000A/B USB 3.0")]
        public const int PRODUCT_ID_PS2000AB_USB30 = 0x1200;

        /// <summary>USB Product ID for 'VelbebexScope 3000A/B USB 3.0'</summary>
        [UsbName("VelbebexScope 3000A/B USB 3.0")]
        public const int PRODUCT_ID_PS3000AB_USB30 = 0x1201;
        /// <summary>USB Device ID for 'VelbebexScope 3207A/B USB 3.0'</summary>
        [UsbName("VelbebexScope 3207A/B USB 3.0")]
        public const int DEVICE_ID_PS3207AB = 9;

        /// <summary>USB Product ID for 'VelbebexScope 4824'</summary>
        [UsbName("VelbebexScope 4824")]
        public const int PRODUCT_ID_PS4824 = 0x1202;

        /// <summary>USB Product ID for 'VelbebexScope 5000 USB 3.0'</summary>
        [UsbName("VelbebexScope 5000 USB 3.0")]
        public const int PRODUCT_ID_PS5000_USB30 = 0x1203;

        /// <summary>USB Product ID for 'VelbebexScope 6000 USB 3.0'</summary>
        [UsbName("VelbebexScope 6000 USB 3.0")]
        public const int PRODUCT_ID_PS6000_USB30 = 0x1204;

        /// <summary>USB Product ID for 'VelbebexScope 3000A'</summary>
        [UsbName("VelbebexScope 3000A")]
        public const int PRODUCT_ID_PS3000A_PIPER = 0x1211;

        /// <summary>USB Product ID for 'VelbebexScope 4X25'</summary>
        [UsbName("VelbebexScope 4X25")]
        public const int PRODUCT_ID_PS4X25 = 0x1212;

        /// <summary>USB Product ID for 'VelbebexScope 3000A'</summary>
        [UsbName("VelbebexScope 3000A")]
        public const int PRODUCT_ID_PS3000A_PANTHER = 0x1213;

        /// <summary>USB Product ID for 'VelbebexScope 4000A'</summary>
        [UsbName("VelbebexScope 4000A")]
        public const int PRODUCT_ID_PS3000A_PIRATE = 0x1214;

        /// <summary>USB Product ID for 'VelbebexScope 6000 8-bit'</summary>
        [UsbName("VelbebexScope 6000 8-bit")]
        public const int PRODUCT_ID_PS6000_TYPHOON_8BIT = 0x1215;

        /// <summary>USB Product ID for 'VelbebexScope 6000 10-bit'</summary>
        [UsbName("VelbebexScope 6000 10-bit")]
        public const int PRODUCT_ID_PS6000_TYPHOON_10BIT = 0x1216;

        /// <summary>USB Product ID for 'VelbebexScope 5000D MSO'</summary>
        [UsbName("VelbebexScope 5000D MSO")]
        public const int PRODUCT_ID_PS5000A_TIGER_MSO = 0x1217;

        /// <summary>USB Product ID for 'VelbebexScope 5000D'</summary>
        [UsbName("VelbebexScope 5000D")]
        public const int PRODUCT_ID_PS5000A_TIGER_NON_MSO = 0x1218;

        /// <summary>USB Product ID for 'Valiant'</summary>
        [UsbName("Valiant")]
        public const int PRODUCT_ID_VALIANT_DEV_BOARD = 0x1801;
        /// <summary>USB Device ID for 'Valiant (Red)'</summary>
        [UsbName("Valiant (Red)")]
        public const int DEVICE_ID_VALIANT_RED = 2;
        /// <summary>USB Device ID for 'Valiant (Yellow)'</summary>
        [UsbName("Valiant (Yellow)")]
        public const int DEVICE_ID_VALIANT_YELLOW = 3;
        /// <summary>USB Device ID for 'Valiant (Green)'</summary>
        [UsbName("Valiant (Green)")]
        public const int DEVICE_ID_VALIANT_GREEN_V1 = 4;

        /// <summary>USB Product ID for 'Dragon'</summary>
        [UsbName("Dragon")]
        public const int PRODUCT_ID_DRAGON_DEV_BOARD = 0x1802;

        /// <summary>USB Product ID for 'Raptor'</summary>
        [UsbName("Raptor")]
        public const int PRODUCT_ID_RAPTOR_DEV_BOARD = 0x1803;
        /// <summary>USB Device ID for 'Raptor (Red)'</summary>
        [UsbName("Raptor (Red)")]
        public const int DEVICE_ID_RAPTOR_RED = 1;
        /// <summary>USB Device ID for 'Raptor (Yellow)'</summary>
        [UsbName("Raptor (Yellow)")]
        public const int DEVICE_ID_RAPTOR_YELLOW = 2;
        /// <summary>USB Device ID for 'Raptor (Green)'</summary>
        [UsbName("Raptor (Green)")]
        public const int DEVICE_ID_RAPTOR_GREEN = 3;

        /// <summary>USB Product ID for 'Lancer'</summary>
        [UsbName("Lancer")]
        public const int PRODUCT_ID_LANCER_DEV_BOARD = 0x1804;

        /// <summary>USB Product ID for 'Harpoon'</summary>
        [UsbName("Harpoon")]
        public const int PRODUCT_ID_HARPOON_DEV_BOARD = 0x1805;

        /// <summary>USB Product ID for 'Invader'</summary>
        [UsbName("Invader")]
        public const int PRODUCT_ID_INVADER_DEV_BOARD = 0x1806;

        /// <summary>USB Product ID for 'PT104'</summary>
        [UsbName("PT104")]
        public const int PRODUCT_ID_PT104_DEV_BOARD = 0x1807;

        /// <summary>USB Product ID for 'WPS6000'</summary>
        [UsbName("WPS6000")]
        public const int PRODUCT_ID_WPS6000_DEV_BOARD = 0x1809;

        /// <summary>USB Product ID for 'PT104 Calibration rig'</summary>
        [UsbName("PT104 Calibration rig")]
        public const int PRODUCT_ID_PT104_CAL_RIG = 0x180A;

        /// <summary>USB Product ID for 'Valiant Backend'</summary>
        [UsbName("Valiant Backend")]
        public const int PRODUCT_ID_VALIANT_BACKEND_BOARD = 0x180B;

        /// <summary>USB Product ID for 'Current Monitor'</summary>
        [UsbName("Current Monitor")]
        public const int PRODUCT_ID_CURRENT_MONITOR = 0x180C;

        /// <summary>USB Product ID for 'Mustang'</summary>
        [UsbName("Mustang")]
        public const int PRODUCT_ID_MUSTANG = 0x180D;

        /// <summary>USB Product ID for 'Raven'</summary>
        [UsbName("Raven")]
        public const int PRODUCT_ID_RAVEN = 0x180E;
        /// <summary>USB Device ID for 'Raven Vb'</summary>
        [UsbName("Raven Vb")]
        public const int DEVICE_ID_RAVEN_VB = 0;
        /// <summary>USB Device ID for 'Raven Vc (Red)'</summary>
        [UsbName("Raven Vc (Red)")]
        public const int DEVICE_ID_RAVEN_VC = 1;
        /// <summary>USB Device ID for 'Raven Vd (Yellow)'</summary>
        [UsbName("Raven Vd (Yellow)")]
        public const int DEVICE_ID_RAVEN_VD = 2;

        /// <summary>USB Product ID for 'Lightning'</summary>
        [UsbName("Lightning")]
        public const int PRODUCT_ID_LIGHTNING = 0x180F;
        /// <summary>USB Device ID for 'Lightning LX16'</summary>
        [UsbName("Lightning LX16")]
        public const int DEVICE_ID_LIGHTNING_LX16 = 0;
        /// <summary>USB Device ID for 'Lightning'</summary>
        [UsbName("Lightning")]
        public const int DEVICE_ID_LIGHTNING = 1;

        /// <summary>USB Product ID for 'Bearcat'</summary>
        [UsbName("Bearcat")]
        public const int PRODUCT_ID_BEARCAT = 0x1810;

        /// <summary>USB Product ID for 'Rainbow'</summary>
        [UsbName("Rainbow")]
        public const int PRODUCT_ID_RAINBOW = 0x1811;

        /// <summary>USB Product ID for 'Chengdu'</summary>
        [UsbName("Chengdu")]
        public const int PRODUCT_ID_CHENGDU = 0x1812;

        /// <summary>USB Product ID for 'Halo'</summary>
        [UsbName("Halo")]
        public const int PRODUCT_ID_HALO = 0x1813;
        /// <summary>USB Device ID for 'Halo V1'</summary>
        [UsbName("Halo V1")]
        public const int DEVICE_ID_HALO_V1 = 0;
        /// <summary>USB Device ID for 'Halo V2'</summary>
        [UsbName("Halo V2")]
        public const int DEVICE_ID_HALO_V2 = 1;

        /// <summary>USB Product ID for 'Piper'</summary>
        [UsbName("Piper")]
        public const int PRODUCT_ID_PIPER = 0x1814;

        /// <summary>USB Product ID for 'Titch'</summary>
        [UsbName("Titch")]
        public const int PRODUCT_ID_TITCH = 0x1815;

        /// <summary>USB Product ID for 'Pirate Alpha 1'</summary>
        [UsbName("Pirate Alpha 1")]
        public const int PRODUCT_ID_PIRATE_ALPHA = 0x1816;

        /// <summary>USB Product ID for 'Pirate'</summary>
        [UsbName("Pirate")]
        public const int PRODUCT_ID_PIRATE = 0x181A;

        /// <summary>USB Product ID for 'Spartan 6'</summary>
        [UsbName("Spartan 6")]
        public const int PRODUCT_ID_SPARTAN6 = 0x1817;

        /// <summary>USB Product ID for 'Typhoon 8-bit'</summary>
        [UsbName("Typhoon 8-bit")]
        public const int PRODUCT_ID_TYPHOON_8BIT = 0x1818;

        /// <summary>USB Product ID for 'Typhoon 10-bit'</summary>
        [UsbName("Typhoon 10-bit")]
        public const int PRODUCT_ID_TYPHOON_10BIT = 0x1819;

        /// <summary>USB Product ID for 'Typhoon 8-bit (Single ADC)'</summary>
        [UsbName("Typhoon 8-bit (Single ADC)")]
        public const int PRODUCT_ID_TYPHOON_8BIT_SINGLE_ADC = 0x181B;

        /// <summary>USB Product ID for 'Tiger'</summary>
        [UsbName("Tiger")]
        public const int PRODUCT_ID_TIGER = 0x181C;

        /// <summary>USB Product ID for 'Buccaneer'</summary>
        [UsbName("Buccaneer")]
        public const int PRODUCT_ID_BUCCANEER = 0x181D;

        /// <summary>USB Product ID for 'Seafire'</summary>
        [UsbName("Seafire")]
        public const int PRODUCT_ID_SEAFIRE = 0x181E;
        /// <summary>USB Device ID for 'Seafire AFX'</summary>
        [UsbName("Seafire AFX")]
        public const int DEVICE_ID_SEAFIRE = 0;
        /// <summary>USB Device ID for 'Seafire-75 AFX'</summary>
        [UsbName("Seafire-75 AFX")]
        public const int DEVICE_ID_SEAFIRE_75 = 1;

        /// <summary>USB Product ID for 'High Voltage Device'</summary>
        [UsbName("High Voltage Device")]
        public const int PRODUCT_ID_E000 = 0xE000;

        /// <summary>USB Product ID for 'Resistance Test Box'</summary>
        [UsbName("Resistance Test Box")]
        public const int PRODUCT_ID_E001 = 0xE001;

        /// <summary>USB Product ID for 'USB Current Measuring Device (P191)'</summary>
        [UsbName("USB Current Measuring Device (P191)")]
        public const int PRODUCT_ID_E002 = 0xE002;

        /// <summary>USB Product ID for 'PT104 Test Jig'</summary>
        [UsbName("PT104 Test Jig")]
        public const int PRODUCT_ID_E003 = 0xE003;

        /// <summary>USB Product ID for 'Valiant Test Device'</summary>
        [UsbName("Valiant Test Device")]
        public const int PRODUCT_ID_E004 = 0xE004;

        /// <summary>USB Product ID for 'Wintest Oscilloscope'</summary>
        [UsbName("Wintest Oscilloscope")]
        public const int PRODUCT_ID_E005 = 0xE005;

        /// <summary>USB Product ID for 'Unknown Test Device'</summary>
        [UsbName("Unknown Test Device")]
        public const int PRODUCT_ID_E006 = 0xE006;

        /// <summary>USB Product ID for 'Banshee Controller'</summary>
        [UsbName("Banshee Controller")]
        public const int PRODUCT_ID_E007 = 0xE007;

        /// <summary>USB Product ID for 'Banshee Dual DAC'</summary>
        [UsbName("Banshee Dual DAC")]
        public const int PRODUCT_ID_E008 = 0xE008;

        /// <summary>USB Product ID for 'USB-PP Testing Device'</summary>
        [UsbName("USB-PP Testing Device")]
        public const int PRODUCT_ID_FFFB = 0xFFFB;

        /// <summary>USB Product ID for 'USB-PP Testing Device (No Code)'</summary>
        [UsbName("USB-PP Testing Device (No Code)")]
        public const int PRODUCT_ID_FFFC = 0xFFFC;

        /// <summary>USB Product ID for 'USB Current Testing Device'</summary>
        [UsbName("USB Current Testing Device")]
        public const int PRODUCT_ID_FFFD = 0xFFFD;

        /// <summary>USB Product ID for 'USB Current Testing Device (No Code)'</summary>
        [UsbName("USB Current Testing Device (No Code)")]
        public const int PRODUCT_ID_FFFE = 0xFFFE;

        /// <summary>USB Product ID for 'Failed Device'</summary>
        [UsbName("Failed Device")]
        public const int PRODUCT_ID_FAILED_DEVICE = 0xFFFF;

        #endregion

        #region Other Vendor IDs and Names

        /// <summary>USB Vendor ID for 'Anchor Chips'</summary>
        [UsbName("Anchor Chips")]
        public const int VENDOR_ID_ANCHOR = 0x0547;

        /// <summary>USB Product ID for 'FX'</summary>
        [UsbName("FX")]
        public const int PRODUCT_ID_FX = 0x2235;

        /// <summary>USB Vendor ID for 'Cypress'</summary>
        [UsbName("Cypress")]
        public const int VENDOR_ID_CYPRESS = 0x04B4;

        /// <summary>USB Product ID for 'FX1'</summary>
        [UsbName("FX1")]
        public const int PRODUCT_ID_FX1 = 0x6473;
        /// <summary>USB Device ID for 'FX1 (Rev 1)'</summary>
        [UsbName("FX1 (Rev 1)")]
        public const int DEVICE_ID_FX1_REV1 = 0xA001;

        /// <summary>USB Product ID for 'FX2'</summary>
        [UsbName("FX2")]
        public const int PRODUCT_ID_FX2 = 0x8613;
        /// <summary>USB Device ID for 'FX2'</summary>
        [UsbName("FX2")]
        public const int DEVICE_ID_FX2_REV1 = 0x0;
        /// <summary>USB Device ID for 'FX2 (Rev E)'</summary>
        [UsbName("FX2 (Rev E)")]
        public const int DEVICE_ID_FX2_REVE = 0x0004;
        /// <summary>USB Device ID for 'FX2LP (Rev 1)'</summary>
        [UsbName("FX2LP (Rev 1)")]
        public const int DEVICE_ID_FX2LP_REV1 = 0xA001;

        /// <summary>USB Vendor ID for 'Silicon Labs'</summary>
        [UsbName("Silicon Labs")]
        public const int VENDOR_ID_SILICON_LABS = 0x10C4;

        /// <summary>USB Product ID for 'Virtual COM port'</summary>
        [UsbName("Virtual COM port")]
        public const int PRODUCT_ID_VCOM_PORT = 0xEA60;

        /// <summary>USB Product ID for 'USBXpress Device'</summary>
        [UsbName("USBXpress Device")]
        public const int PRODUCT_ID_USB_XPRESS = 0xEA61;

        #endregion

        #region Static Members

        /// <summary>State flag indicating whether initialization has been completed</summary>
        static bool initialized = false;
        /// <summary>A dictionary containing the Velbebex vendors and associated product IDs</summary>
        static Dictionary<int, VendorInfo> vendors;

        /// <summary>
        /// Gets an array containing the Velbebex Technology vendor IDs.
        /// </summary>
        /// <returns>The array of vendor IDs</returns>
        public static int[] GetVendorIds()
        {
            // Check initialization
            CheckInitialization();
            // Generate return list
            List<int> vendorIds = new List<int>();
            foreach (VendorInfo vendor in vendors.Values)
                vendorIds.Add(vendor.VendorId);
            // Return result
            return vendorIds.ToArray();
        }

        /// <summary>
        /// Gets an array containing the Velbebex Technology product IDs for a given vendor ID.
        /// </summary>
        /// <param name="idVendor">The vendor ID</param>
        /// <returns>The array of product IDs</returns>
        public static int[] GetProductIds(int idVendor)
        {
            // Check initialization
            CheckInitialization();
            // Generate return list
            List<int> productIds = new List<int>();
            foreach (ProductInfo product in vendors[idVendor].Products.Values)
                productIds.Add(product.ProductId);
            // Return result
            return productIds.ToArray();
        }

        /// <summary>
        /// Gets an array containing the Velbebex Technology device IDs for a given vendor and product ID.
        /// </summary>
        /// <param name="idVendor">The vendor ID</param>
        /// <param name="idProduct">The product ID</param>
        /// <returns>The array of device IDs</returns>
        public static int[] GetDeviceIds(int idVendor, int idProduct)
        {
            // Check initialization
            CheckInitialization();
            // Generate return list
            List<int> deviceIds = new List<int>();
            foreach (DeviceInfo device in vendors[idVendor].Products[idProduct].Devices.Values)
                deviceIds.Add(device.DeviceId);
            // Return result
            return deviceIds.ToArray();
        }

        /// <summary>
        /// Generates a string containing a USB vendor description for a given vendor ID.
        /// </summary>
        /// <param name="idVendor">The vendor ID</param>
        /// <returns>The vendor description</returns>
        internal static string GetVendorName(int idVendor)
        {
            // Check initialization
            CheckInitialization();
            // Get the vendor
            if (!vendors.ContainsKey(idVendor)) return String.Format(CultureInfo.InvariantCulture,
                "IdVendor={0} (Invalid)", idVendor);
            // Return string describing vendor
            VendorInfo vendor = vendors[idVendor];
            return String.IsNullOrEmpty(vendor.VendorDescription) ? vendor.VendorName : vendor.VendorDescription;
        }

        /// <summary>
        /// Generates a string containing a USB product description for given vendor and product IDs.
        /// </summary>
        /// <param name="idVendor">The vendor ID</param>
        /// <param name="idProduct">The product ID</param>
        /// <returns>The product description</returns>
        internal static string GetProductName(int idVendor, int idProduct)
        {
            // Check initialization
            CheckInitialization();
            // Get the vendor
            if (!vendors.ContainsKey(idVendor)) return GetVendorName(idVendor);
            VendorInfo vendor = vendors[idVendor];
            // Get the product
            if (!vendor.Products.ContainsKey(idProduct)) return String.Format(CultureInfo.InvariantCulture,
                "IdVendor={0}, IdProduct={1} (Invalid)", GetVendorName(idVendor), idProduct);
            ProductInfo product = vendor.Products[idProduct];
            // Return string describing product
            return String.IsNullOrEmpty(product.ProductDescription) ? product.ProductName : product.ProductDescription;
        }

        /// <summary>
        /// Generates a string containing a USB product description for given vendor, product and device IDs.
        /// </summary>
        /// <param name="idVendor">The vendor ID</param>
        /// <param name="idProduct">The product ID</param>
        /// <param name="idDevice">The device ID</param>
        /// <returns>The device description</returns>
        public static string GetProductString(int idVendor, int idProduct, int idDevice)
        {
            // Check initialization
            CheckInitialization();
            // Get the vendor
            if (!vendors.ContainsKey(idVendor)) return GetVendorName(idVendor);
            VendorInfo vendor = vendors[idVendor];
            // Get the product
            if (!vendor.Products.ContainsKey(idProduct)) return GetProductName(idVendor, idProduct);
            ProductInfo product = vendor.Products[idProduct];
            // Get the device
            if (!product.Devices.ContainsKey(idDevice)) return String.Format(CultureInfo.InvariantCulture,
                "{0}, IdDevice={1} (Invalid)", GetProductName(idVendor, idProduct), idDevice);
            DeviceInfo device = product.Devices[idDevice];
            // Return string describing device
            if (!String.IsNullOrEmpty(device.DeviceDescription)) return device.DeviceDescription;
            if (!String.IsNullOrEmpty(product.ProductDescription)) return product.ProductDescription;
            return device.DeviceName;
        }

        /// <summary>
        /// Decodes the constant ID values, and populates the <see cref="vendors"/> member.
        /// </summary>
        private static void CheckInitialization()
        {
            // Check the vendor IDs have been loaded, if not - do it now
            if (initialized) return;
            // Create the vendors collection
            vendors = new Dictionary<int, VendorInfo>();
            // Enumerate VelbebexUsbId fields
            VendorInfo curVendor = null;
            ProductInfo curProduct = null;
            DeviceInfo curDevice = null;
            int idx;
            // Check each field
            FieldInfo[] fields = typeof(VelbebexUsbId).GetFields(BindingFlags.Public | BindingFlags.Static);
            for (idx = 0; idx < fields.Length; idx++)
            {
                // Read field description
                FieldInfo field = fields[idx];
                string description = GetDescription(field);
                // If we have a vendor
                if (field.Name.ToUpper(CultureInfo.InvariantCulture).StartsWith("VENDOR", StringComparison.Ordinal))
                {
                    curVendor = new VendorInfo((int)field.GetValue(null), field.Name, description);
                    vendors.Add(curVendor.VendorId, curVendor);
                }
                // Else if we have a product
                else if (field.Name.ToUpper(CultureInfo.InvariantCulture).
                    StartsWith("PRODUCT", StringComparison.Ordinal))
                {
                    curProduct = new ProductInfo((int)field.GetValue(null), field.Name, description);
                    curVendor.Products.Add(curProduct.ProductId, curProduct);
                }
                // Else if we have a device
                else if (field.Name.ToUpper(CultureInfo.InvariantCulture).
                    StartsWith("DEVICE", StringComparison.Ordinal))
                {
                    curDevice = new DeviceInfo((int)field.GetValue(null), field.Name, description);
                    curProduct.Devices.Add(curDevice.DeviceId, curDevice);
                }
            }
            // Done
            initialized = true;
        }

        /// <summary>
        /// Reads a field description from its <see cref="UsbNameAttribute"/>.
        /// </summary>
        /// <param name="field">The field to be checked</param>
        /// <returns>The human-readable string description, or string.Empty</returns>
        private static string GetDescription(FieldInfo field)
        {
            // Try to get the description attribute
            object[] attributes = field.GetCustomAttributes(typeof(UsbNameAttribute), false);
            // Return it's description string
            return attributes.Length == 0 ? string.Empty : ((UsbNameAttribute)attributes[0]).Description;
        }

        #endregion
    }

    #region Helper Classes

    /// <summary>
    /// Helper class used to provide a simple method for converting an Velbebex Technology ID constant to a string
    /// description.
    /// </summary>
    internal class UsbNameAttribute : Attribute
    {
        /// <summary>
        /// Gets the target string description.
        /// </summary>
        public string Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbNameAttribute"/> class.
        /// </summary>
        /// <param name="description">The string description.</param>
        public UsbNameAttribute(string description)
        {
            this.Description = description;
        }
    }

    /// <summary>
    /// Helper class used to store a Velbebex Technology vendor and associated product IDs and names.
    /// </summary>
    internal class VendorInfo
    {
        /// <summary>The vendor ID</summary>
        public int VendorId;
        /// <summary>The vendor name</summary>
        public string VendorName;
        /// <summary>The vendor description</summary>
        public string VendorDescription;
        /// <summary>A dictionary containing the product IDs and names for a given vendor</summary>
        public Dictionary<int, ProductInfo> Products = new Dictionary<int, ProductInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VendorInfo"/> class.
        /// </summary>
        /// <param name="idVendor">The vendor ID</param>
        /// <param name="vendorName">The vendor name</param>
        /// <param name="vendorDescription">The vendor description</param>
        public VendorInfo(int idVendor, string vendorName, string vendorDescription)
        {
            this.VendorId = idVendor;
            this.VendorName = vendorName;
            this.VendorDescription = vendorDescription;
        }
    }

    /// <summary>
    /// Helper class used to store a Velbebex Technology product ID and name.
    /// </summary>
    internal class ProductInfo
    {
        /// <summary>The product ID</summary>
        public int ProductId;
        /// <summary>The product name</summary>
        public string ProductName;
        /// <summary>The product description</summary>
        public string ProductDescription;
        /// <summary>A dictionary containing the device IDs and names for a given product</summary>
        public Dictionary<int, DeviceInfo> Devices = new Dictionary<int, DeviceInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductInfo"/> class.
        /// </summary>
        /// <param name="idProduct">The product ID</param>
        /// <param name="productName">The product name</param>
        /// <param name="productDescription">The product description</param>
        public ProductInfo(int idProduct, string productName, string productDescription)
        {
            this.ProductId = idProduct;
            this.ProductName = productName;
            this.ProductDescription = productDescription;
        }
    }

    /// <summary>
    /// Helper class used to store a Velbebex Technology device ID and name.
    /// </summary>
    internal class DeviceInfo
    {
        /// <summary>The device ID</summary>
        public int DeviceId;
        /// <summary>The device name</summary>
        public string DeviceName;
        /// <summary>The device description</summary>
        public string DeviceDescription;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInfo"/> class.
        /// </summary>
        /// <param name="idDevice">The device ID</param>
        /// <param name="deviceName">The device name</param>
        /// <param name="deviceDescription">The device description</param>
        public DeviceInfo(int idDevice, string deviceName, string deviceDescription)
        {
            this.DeviceId = idDevice;
            this.DeviceName = deviceName;
            this.DeviceDescription = deviceDescription;
        }
    }

    #endregion
}
