using System;
using System.IO.Pin;

namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice
    {
        public bool ReadEEPROM_I2C_Scrambled(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            var blockSize = Math.Min(ConstantDecoder.byd(11), _commandTimeout - ConstantDecoder.byd(5));

            while (count > 0)
            {
                var data = CommandExecutor.cvb(this,
                    new IO_COMMAND[] { IoCommandBuilder.dbb(eepromAddress, (short)address, (byte)blockSize) });
                if (data.Length >= count)
                {
                    Array.Copy(data, 0, buffer, offset, count);
                    count = 0;
                    continue;
                }

                Array.Copy(data, 0, buffer, offset, data.Length);

                offset += data.Length;
                address += data.Length;
                count -= data.Length;
            }

            return true;
        }

        public bool ReadEEPROM_I2C_Direct(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            var singleByteAddress = false;

            if (DeviceTypeResolver.cor(this) != DeviceTypes.FX3 || eepromAddress != ConstantDecoder.byd(56))
            {
                if (eepromAddress == ConstantDecoder.byd(56) || eepromAddress == ConstantDecoder.byd(96))
                {
                    singleByteAddress = true;
                }
            }

            byte[] data;
            if (singleByteAddress)
            {
                if (address > ConstantDecoder.byd(46))
                {
                    throw new ArgumentOutOfRangeException("address");
                }

                if (address + count > ConstantDecoder.byd(83))
                {
                    throw new ArgumentOutOfRangeException("count");
                }

                data = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    BufferCommandFactory.cyd(eepromAddress, new byte[] { (byte)address })
                });
            }
            else
            {
                if (address > ConstantDecoder.byd(97))
                {
                    throw new ArgumentOutOfRangeException("address");
                }

                if (address + count > ConstantDecoder.byd(87))
                {
                    throw new ArgumentOutOfRangeException("count");
                }

                data = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    BufferCommandFactory.cyd(eepromAddress,
                        new byte[] { (byte)(address >> ConstantDecoder.byd(13)), (byte)address })
                });
            }

            if (data[0] == 0)
            {
                return false;
            }

            while (count > 0)
            {
                data = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    ReadCommandFactory.cyh(eepromAddress, (byte)ConstantDecoder.byd(29))
                });

                if (data.Length > count)
                {
                    Array.Copy(data, 0, buffer, offset, count);
                    count = 0;
                }
                else
                {
                    Array.Copy(data, 0, buffer, offset, data.Length);
                    offset += data.Length;
                    count -= data.Length;
                }
            }

            return true;
        }

        public bool WriteEEPROM(int address, int count, byte[] buffer, int offset)
        {
            return WriteEEPROM(_eepromAddress, address, count, buffer, offset);
        }

        public bool WriteEEPROM(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            if (DeviceTypeResolver.cor(this) == DeviceTypes.FX3 && eepromAddress == ConstantDecoder.byd(56))
            {
                return DirectWriter.dbf(this, eepromAddress, address, count, buffer, offset);
            }

            return PageWriter.dbh(this, eepromAddress, address, count, buffer, offset);
        }

        private bool WritePagedEeprom(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            if (address % ConstantDecoder.byd(5) != 0)
            {
                throw new ArgumentException("Start must align to _flashOffset!");
            }

            if (count % ConstantDecoder.byd(5) != 0)
            {
                throw new ArgumentException("Count must align to _flashOffset!");
            }

            var limit = ConstantDecoder.byd(55);
            if (SpiState)
            {
                limit = 0;
            }

            if (address < limit)
            {
                var chunk = Math.Min(count, limit - address);
                if (!PageWriter.dbh(this, eepromAddress, address, chunk, buffer, offset))
                {
                    return false;
                }

                offset += chunk;
                count -= chunk;
                address += chunk;
            }

            if (count > 0)
            {
                return BlockVerifier.dbj(this, eepromAddress, address, count, buffer, offset);
            }

            return true;
        }

        public bool WriteEEPROM_I2C_Encrypted(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            byte[] data;

            if (address % ConstantDecoder.byd(5) != 0)
            {
                throw new ArgumentException("Address must align to _flashOffset!");
            }

            if (count % ConstantDecoder.byd(5) != 0)
            {
                throw new ArgumentException("Count must align to _flashOffset!");
            }

            while (count > 0)
            {
                var result = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    SetupCommandFactory.dbl(eepromAddress, 1)
                })[0];

                if (result == 0)
                {
                    return false;
                }

                var pageSize = ConstantDecoder.byd(5);
                if (SpiState && count >= ConstantDecoder.byd(29))
                {
                    pageSize = ConstantDecoder.byd(29);
                }

                data = new byte[pageSize];
                Array.Copy(buffer, offset, data, 0, pageSize);

                result = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    WriteCommandFactory.dbn(eepromAddress, (short)address, data)
                })[0];

                if (result != 0)
                {
                    offset += pageSize;
                    count -= pageSize;
                    address += pageSize;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private bool VerifyBytesAndAck(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            for (var i = 0; i < count; i++)
            {
                if (!ByteVerifier.dbp(this, eepromAddress, address + i, buffer[offset + i]))
                {
                    return false;
                }
            }

            return AckChecker.dbr(this, eepromAddress);
        }

        private bool SendI2cWrite(byte eepromAddress, int address, byte value)
        {
            byte[] data;
            var flag = false;

            if (DeviceTypeResolver.cor(this) != DeviceTypes.FX3 || eepromAddress != ConstantDecoder.byd(56))
            {
                if (eepromAddress == ConstantDecoder.byd(56) || eepromAddress == ConstantDecoder.byd(96))
                {
                    flag = true;
                }
            }

            if (flag)
            {
                var payload = new byte[] { (byte)address, value };
                data = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    BufferCommandFactory.cyd(eepromAddress, payload)
                });
                if (data[0] == 0)
                {
                    if (!AckChecker.dbr(this, eepromAddress))
                    {
                        return false;
                    }

                    data = CommandExecutor.cvb(this, new IO_COMMAND[]
                    {
                        BufferCommandFactory.cyd(eepromAddress, payload)
                    });
                }
            }
            else
            {
                var payload = new byte[ConstantDecoder.byd(4)];
                payload[0] = (byte)(address >> ConstantDecoder.byd(13));
                payload[1] = (byte)address;
                payload[2] = value;

                data = CommandExecutor.cvb(this, new IO_COMMAND[]
                {
                    BufferCommandFactory.cyd(eepromAddress, payload)
                });
                if (data[0] == 0)
                {
                    if (!AckChecker.dbr(this, eepromAddress))
                    {
                        return false;
                    }

                    data = CommandExecutor.cvb(this, new IO_COMMAND[]
                    {
                        BufferCommandFactory.cyd(eepromAddress, payload)
                    });
                }
            }

            return data[0] == 1;
        }

        private bool CheckWriteStatus(byte eepromAddress)
        {
            if (DeviceTypeResolver.cor(this) == DeviceTypes.FX2_LP)
            {
                CommandExecutor.cvb(this, new IO_COMMAND[] { SetupCommandFactory.dbl(eepromAddress, 0) });
                return true;
            }

            return CommandExecutor.cvb(this, new IO_COMMAND[] { SetupCommandFactory.dbl(eepromAddress, 1) })[0] > 0;
        }

        private static FX2LP_REGISTERS MapRegisterAddress(FX2LP_REGISTERS register)
        {
            var value = (byte)register;

            if (value > ConstantDecoder.byd(51))
            {
                if (value == ConstantDecoder.byd(52))
                {
                    return (FX2LP_REGISTERS)ConstantDecoder.byd(48);
                }

                if (value == ConstantDecoder.byd(53))
                {
                    return (FX2LP_REGISTERS)ConstantDecoder.byd(49);
                }

                if (value == ConstantDecoder.byd(54))
                {
                    return (FX2LP_REGISTERS)ConstantDecoder.byd(50);
                }
            }
            else
            {
                if (value == ConstantDecoder.byd(11))
                {
                    return (FX2LP_REGISTERS)ConstantDecoder.byd(45);
                }

                if (value == ConstantDecoder.byd(51))
                {
                    return (FX2LP_REGISTERS)ConstantDecoder.byd(47);
                }
            }

            throw new ArgumentOutOfRangeException(StringResources.GetString(14401));
        }

        public void EnableSofStrobe(IPin pin)
        {
            if (DeviceTypeResolver.cor(this) == DeviceTypes.FX2_LP)
            {
                if (!PinMatcher.dbv(DeviceHandleProvider.dbt(this) as FX2_Io, pin))
                {
                    throw new ArgumentException($"Pin {pin} is not valid for EnableSofStrobe");
                }

                PinConfigurator.dcb(this, PinNumberResolver.dbx(pin), (byte)PinPortResolver.dbz(pin));
            }
            else if (DeviceTypeResolver.cor(this) == DeviceTypes.FX3)
            {
                if (!PinMatcher.dbv(DeviceHandleProvider.dbt(this) as FX3_Io, pin))
                {
                    throw new ArgumentException($"Pin {pin} is not valid for EnableSofStrobe");
                }
            }
            else
            {
                throw new NotSupportedException(
                    $"EnableSofStrobe cannot be called on device type {DeviceTypeResolver.cor(this)}");
            }
        }
    }
}
