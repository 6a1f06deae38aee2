using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Velbebex.Development.Devices
{
    /// <summary>
    /// Contains logic for verifying and signing data exchanged with the device.
    /// </summary>
    public sealed partial class Quarovel : GenericFirmwareDevice, IQuarovel, IDisposable
    {
        #region Singletons

        /// <summary>
        /// Singleton EEPROM object for consumer use.
        /// </summary>
        public partial struct QuarovelEeprom
        {
            #region Constructors

            /// <summary>
            /// Reads the image: the serial number (16 bytes, ASCII, zero-ended), the calibration
            /// date (8 bytes of ticks), the configuration flags (8 bytes) and the checksum over
            /// those.
            /// </summary>
            public QuarovelEeprom(byte[] data)
            {
                SerialNumber = ReadAsciiString(data.Take(16).ToArray());
                CalibrationDate = new DateTime(BitConverter.ToInt64(data, 16));
                Flags = (ConfigFlags)data.Skip(24).Take(8).ToArray();
                CheckSum = data.Skip(32).Take(checkSumAlgorithm.Length).ToArray();
            }

            #endregion

            public string SerialNumber;
            public DateTime CalibrationDate;
            public ConfigFlags Flags;
            public byte[] CheckSum;

            #region Default

            public static readonly QuarovelEeprom Default = CreateDefault();

            private static QuarovelEeprom CreateDefault()
            {
                var flags = new ConfigFlags(new byte[8]);
                flags.UnitVariant = UnitVariants.UV_QUAROVEL;
                return new QuarovelEeprom { SerialNumber = string.Empty, Flags = flags, CheckSum = new byte[0] };
            }

            #endregion

            /// <summary>
            /// Whether the checksum, keyed with the device's address, matches the contents.
            /// </summary>
            public bool IsValid(byte deviceAddress)
            {
                return checkSumAlgorithm.VerifyCheckSum(CheckSum, new[] { deviceAddress }, Encoding.ASCII.GetBytes(SerialNumber),
                    BitConverter.GetBytes(CalibrationDate.Ticks), (byte[])Flags);
            }

            #region Helpers

            private static string ReadAsciiString(byte[] bytes)
            {
                StringBuilder builder = new StringBuilder(capacity: bytes.Length);
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (bytes[i] != 0)
                    {
                        builder.Append((char)bytes[i]);
                    }
                    else
                    {
                        break;
                    }
                }
                return builder.ToString();
            }

            #endregion

            private static readonly ICheckSumAlgorithm checkSumAlgorithm = new CheckSumHMACSHA256();
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 8)]
        public struct ConfigFlags
        {
            #region Constructors

            public ConfigFlags(params byte[] data)
            {
                UnitVariant = (UnitVariants)data[0];
                Byte1 = data[1];
                Byte2 = data[2];
                Byte3 = data[3];
                Byte4 = data[4];
                Byte5 = data[5];
                Byte6 = data[6];
                Byte7 = data[7];
            }
            #endregion

            #region Operators

            public static bool operator ==(ConfigFlags config0, ConfigFlags config1)
            {
                return config0.Equals(config1);
            }

            public static bool operator !=(ConfigFlags config0, ConfigFlags config1)
            {
                return !config0.Equals(config1);
            }

            public static explicit operator byte[](ConfigFlags flags)
            {
                var type = flags.GetType();
                var length = Marshal.SizeOf(flags);
                var bytes = new byte[length];
                var buffer = Marshal.AllocHGlobal(length);
                try
                {
                    Marshal.StructureToPtr(flags, buffer, false);
                    Marshal.Copy(buffer, bytes, 0, bytes.Length);
                    return bytes;
                }
                finally
                {
                    Marshal.DestroyStructure(buffer, type);
                    Marshal.FreeHGlobal(buffer);
                }
            }

            public static explicit operator ConfigFlags(byte[] flagsData)
            {
                var type = typeof(ConfigFlags);
                var length = Marshal.SizeOf(type);
                var buffer = Marshal.AllocHGlobal(length);
                try
                {
                    Marshal.Copy(flagsData, 0, buffer, length);
                    return (ConfigFlags)Marshal.PtrToStructure(buffer, type);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            #endregion
            #region Methods

            public override int GetHashCode()
            {
                int result = 0;
                var bytes = (byte[])this;
                for (int i = 0; i < bytes.Length; i++)
                {
                    result += bytes[i];
                }
                return result;
            }
            #endregion
            #region Members
            public UnitVariants UnitVariant;
            public byte Byte1;
            public byte Byte2;
            public byte Byte3;
            public byte Byte4;
            public byte Byte5;
            public byte Byte6;
            public byte Byte7;
            #endregion

            #region Fields

            #endregion
        }

        #endregion
        #region Check Sum

        /// <summary>
        /// CheckSumCrc16 computes a 16-bit CRC digest over one or more blocks of bytes.
        /// </summary>
        public class CheckSumCrc16 : ICheckSumAlgorithm
        {
            #region Constructors
            #endregion

            #region Properties

            /// <summary>
            /// Gets the checksum length in bytes.
            /// </summary>
            public int Length { get { return 2; } }

            #endregion
            #region Methods

            /// <summary>
            /// Generates the cycle-redundancy signature for the given data.
            /// </summary>
            /// <param name="data">The arrays to obtain the signature of.</param>
            /// <returns>A 16-bit signature of the data.</returns>
            public byte[] CalculateCheckSum(params byte[][] data)
            {
                byte[] bytes;
                byte[][] arrays;
                int i, block;

                uint result = 0;
                if (data.Length > 0)
                {
                    for (arrays = data, block = 0; block < arrays.Length; block++)
                    {
                        for (bytes = arrays[block], i = 0; i < bytes.Length; i++)
                        {
                            var index = (result >> 8) ^ bytes[i];
                            index ^= index >> 4;
                            result = 0xFFFF & ((result << 8) ^ (index << 12) ^ (index << 5) ^ index);
                        }
                    }
                }
                return BitConverter.GetBytes((ushort)result);
            }

            /// <summary>
            /// Returns a value indicating whether the data passed remains unchanged.
            /// </summary>
            /// <param name="checksum">The checksum to compare against.</param>
            /// <param name="data">The data the checksum was computed over.</param>
            /// <returns><see langword="true"/> if no manipulation was made; otherwise, <see langword="false"/>.</returns>
            public bool VerifyCheckSum(byte[] checksum, params byte[][] data)
            {
                var buffer = (this as ICheckSumAlgorithm).CalculateCheckSum(data);
                System.Array.Resize(ref checksum, this.Length);
                return checksum.SequenceEqual(buffer);
            }
            #endregion
            #region Callbacks

            #endregion
        }

        public partial class CheckSumHMACSHA256 : ICheckSumAlgorithm
        {
            #region Constructors

            #endregion

            #region Properties

            public int Length { get { return 0x1D; } }

            #endregion

            #region Methods

            /// <summary>
            /// The HMAC-SHA256 of the later blocks keyed with the first, cut to Length bytes.
            /// </summary>
            public byte[] CalculateCheckSum(params byte[][] data)
            {
                using var hmac = new HMACSHA256(data[0]);
                var buffer = hmac.ComputeHash(data.Skip(1).SelectMany(block => block).ToArray());
                System.Array.Resize(ref buffer, Length);
                return buffer;
            }

            public bool VerifyCheckSum(byte[] checksum, params byte[][] data)
            {
                var buffer = CalculateCheckSum(data);
                System.Array.Resize(ref checksum, Length);
                return checksum.SequenceEqual(buffer);
            }
            #endregion
        }

        /// <summary>
        /// CheckSumRSA compare and verify data bytes using RSA algorithm in checksum process.
        /// </summary>
        public class CheckSumRSA : ICheckSumAlgorithm
        {
            private static string privateKey;

            #region Constructors

            /// <summary>
            /// Generates a new RSA key pair and writes its public and private parts to the given folder.
            /// </summary>
            /// <param name="folderPath">The folder to write the key files to.</param>
            public static void GenerateNewKeys(string folderPath)
            {
                RSACryptoServiceProvider provider;

                provider = new RSACryptoServiceProvider(1024);

                File.WriteAllText(Path.Combine(folderPath, "public_key.xml"),
                    provider.ToXmlString(includePrivateParameters: false));

                File.WriteAllText(Path.Combine(folderPath, "private_key.xml"),
                    provider.ToXmlString(includePrivateParameters: true));
            }
            #endregion

            #region Properties

            /// <summary>
            /// Gets the checksum length in bytes: the signature length of the 1024-bit keys.
            /// </summary>
            public int Length { get { return 0x80; } }

            #endregion
            #region Methods

            /// <summary>
            /// Gets the checksum of the array using RSA parameters formatting.
            /// </summary>
            /// <param name="data">The source array of data to generate its signature.</param>
            /// <returns>The RSA signature of the data.</returns>
            public byte[] CalculateCheckSum(params byte[][] data)
            {
                var provider = new System.Security.Cryptography.RSACryptoServiceProvider();
                var array = data.SelectMany(buffer => buffer).ToArray();
                if (string.IsNullOrEmpty(privateKey))
                {
                    privateKey = "RSA_PRIVATE_KEY_PLACEHOLDER".Decode();
                }

                provider.FromXmlString(privateKey);

                return provider.SignData(array, new SHA256CryptoServiceProvider());
            }


            /// <summary>
            /// Returns a value indicating whether the data passed remains unchanged.
            /// </summary>
            /// <param name="checksum">The signature to verify.</param>
            /// <param name="data">The data the signature was computed over.</param>
            /// <returns><see langword="true"/> if no manipulation was made; otherwise, <see langword="false"/>.</returns>
            public bool VerifyCheckSum(byte[] checksum, params byte[][] data)
            {
                var publicKey = "cHVibGljLmtleQ==";
                var array = data.SelectMany(buffer => buffer).ToArray();
                var provider = new System.Security.Cryptography.RSACryptoServiceProvider();
                provider.FromXmlString(publicKey);
                System.Array.Resize(ref checksum, Length);
                return provider.VerifyData(array, new SHA256CryptoServiceProvider(), checksum);
            }

            #endregion
        }
        #endregion
    }
}
