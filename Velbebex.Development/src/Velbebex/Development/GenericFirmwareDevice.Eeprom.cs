using System;
using System.IO.Pin;

namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice
    {
        public bool ReadEEPROM_I2C_Scrambled(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            var blockSize = Math.Min(ConstantDecoder.byd(11), _maxPacketSize - ConstantDecoder.byd(5));

            while (count > 0)
            {
                var data = IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_READ_EEPROM(eepromAddress, (short)address, (byte)blockSize) });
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

            if (DeviceType != DeviceTypes.FX3 || eepromAddress != ConstantDecoder.byd(56))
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

                data = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_WRITE_I2C(eepromAddress, new byte[] { (byte)address })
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

                data = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_WRITE_I2C(eepromAddress,
                        new byte[] { (byte)(address >> ConstantDecoder.byd(13)), (byte)address })
                });
            }

            if (data[0] == 0)
            {
                return false;
            }

            while (count > 0)
            {
                data = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_READ_I2C(eepromAddress, (byte)ConstantDecoder.byd(29))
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
            if (DeviceType == DeviceTypes.FX3 && eepromAddress == ConstantDecoder.byd(56))
            {
                return WriteEEPROM_I2C_Encrypted(eepromAddress, address, count, buffer, offset);
            }

            return WritePagedEeprom(eepromAddress, address, count, buffer, offset);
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
                if (!WriteEEPROM_I2C_Encrypted(eepromAddress, address, chunk, buffer, offset))
                {
                    return false;
                }

                offset += chunk;
                count -= chunk;
                address += chunk;
            }

            if (count > 0)
            {
                return WriteEepromBytewise(eepromAddress, address, count, buffer, offset);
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
                var result = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_WAIT_FOR_EEPROM_WRITE(eepromAddress, 1)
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

                result = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_WRITE_EEPROM(eepromAddress, (short)address, data)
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

        private bool WriteEepromBytewise(byte eepromAddress, int address, int count, byte[] buffer, int offset)
        {
            for (var i = 0; i < count; i++)
            {
                if (!WriteEepromByte(eepromAddress, address + i, buffer[offset + i]))
                {
                    return false;
                }
            }

            return CheckWriteStatus(eepromAddress);
        }

        private bool WriteEepromByte(byte eepromAddress, int address, byte value)
        {
            byte[] data;
            var singleByteAddress = false;

            if (DeviceType != DeviceTypes.FX3 || eepromAddress != ConstantDecoder.byd(56))
            {
                if (eepromAddress == ConstantDecoder.byd(56) || eepromAddress == ConstantDecoder.byd(96))
                {
                    singleByteAddress = true;
                }
            }

            if (singleByteAddress)
            {
                var payload = new byte[] { (byte)address, value };
                data = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_WRITE_I2C(eepromAddress, payload)
                });
                if (data[0] == 0)
                {
                    if (!CheckWriteStatus(eepromAddress))
                    {
                        return false;
                    }

                    data = IssueIoCommands(new IO_COMMAND[]
                    {
                        new IO_COMMAND_WRITE_I2C(eepromAddress, payload)
                    });
                }
            }
            else
            {
                var payload = new byte[ConstantDecoder.byd(4)];
                payload[0] = (byte)(address >> ConstantDecoder.byd(13));
                payload[1] = (byte)address;
                payload[2] = value;

                data = IssueIoCommands(new IO_COMMAND[]
                {
                    new IO_COMMAND_WRITE_I2C(eepromAddress, payload)
                });
                if (data[0] == 0)
                {
                    if (!CheckWriteStatus(eepromAddress))
                    {
                        return false;
                    }

                    data = IssueIoCommands(new IO_COMMAND[]
                    {
                        new IO_COMMAND_WRITE_I2C(eepromAddress, payload)
                    });
                }
            }

            return data[0] == 1;
        }

        private bool CheckWriteStatus(byte eepromAddress)
        {
            if (DeviceType == DeviceTypes.FX2)
            {
                IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_WAIT_FOR_EEPROM_WRITE(eepromAddress, 0) });
                return true;
            }

            return IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_WAIT_FOR_EEPROM_WRITE(eepromAddress, 1) })[0] > 0;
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
            if (DeviceType == DeviceTypes.FX2)
            {
                if (!(ChipIo as FX2_Io).Contains(pin))
                {
                    throw new ArgumentException($"Pin {pin} is not valid for EnableSofStrobe");
                }

                EnableSofStrobe(FX2_Io.GetIoRegisterFromPin(pin), (byte)FX2_Io.GetPortPinIndexFromPin(pin));
            }
            else if (DeviceType == DeviceTypes.FX3)
            {
                if (!(ChipIo as FX3_Io).Contains(pin))
                {
                    throw new ArgumentException($"Pin {pin} is not valid for EnableSofStrobe");
                }
            }
            else
            {
                throw new NotSupportedException(
                    $"EnableSofStrobe cannot be called on device type {DeviceType}");
            }
        }
    }
}
