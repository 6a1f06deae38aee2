/*
 * Exposes the general-purpose port pins of a USB chip as IPin objects whose direction and level
 * are read and written through firmware register commands. The constructor checks the package pin
 * count and creates one PortPin per available pin, keyed by name. A pin commits a change by
 * sending a single-bit masked write to its port's OE or IO register, and refreshes by sending a
 * read. Transactions reported to OnIoCommandTransaction are merged into a per-register byte cache.
 * When a cached byte changes, UpdatePinState XORs the old and new values and has each affected pin
 * re-read its own bit from that cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pin;

namespace Velbebex.Development
{
    /// <summary>
    /// Owns the pin objects and the register cache they read from. The nested PortPin reaches back
    /// into this instance for both register commands and cache lookups.
    /// </summary>
    public class FX2_Io : UsbChipIo
    {
        #region Port Pin Name Enumeration

        /// <summary>
        /// Names every pin of ports A to E. The PortPin constructor decodes the port letter and the
        /// bit digit from the name text, so every name has to stay in the form 'P', letter, digit.
        /// </summary>
        private enum PinNames
        {
            PA0, PA1, PA2, PA3, PA4, PA5, PA6, PA7,
            PB0, PB1, PB2, PB3, PB4, PB5, PB6, PB7,
            PC0, PC1, PC2, PC3, PC4, PC5, PC6, PC7,
            PD0, PD1, PD2, PD3, PD4, PD5, PD6, PD7,
            PE0, PE1, PE2, PE3, PE4, PE5, PE6, PE7
        }

        #endregion

        #region Port Pin Nested Class

        /// <summary>
        /// One pin of one port, identified by a port index (A is 0) and a bit position within that
        /// port's 8-bit registers. It takes its direction and level from the owning instance's
        /// cache and writes them as single-bit masked register writes.
        /// </summary>
        private class PortPin : System.IO.Pin.PinBase
        {
            /// <summary>
            /// The owning instance, used both for register commands and for the shared register
            /// cache.
            /// </summary>
            private readonly FX2_Io Io;
            /// <summary>
            /// Port index from 0 for A to 4 for E. It selects the pin's OE and IO registers, and
            /// any other value makes those property getters throw.
            /// </summary>
            private readonly int PortIndex;
            /// <summary>
            /// Bit within the port registers, 0 to 7. It is used both to build the write mask and
            /// to test the cached byte.
            /// </summary>
            private readonly int PortPinIndex;

            #region Static methods

            /// <summary>
            /// Maps a port index to that port's output-enable register, from 0 for OEA to 4 for
            /// OEE, so index 2 gives OEC. An index outside 0..4 throws ArgumentOutOfRangeException,
            /// and that exception surfaces whenever OeRegister is read.
            /// </summary>
            private static FX2LP_REGISTERS GetOeRegister(int registerIndex)
            {
                // We can probably "direct cast" this, but just to be safe...

                switch (registerIndex)
                {
                    case 0:
                        return FX2LP_REGISTERS.OEA;
                    case 1:
                        return FX2LP_REGISTERS.OEB;
                    case 2:
                        return FX2LP_REGISTERS.OEC;
                    case 3:
                        return FX2LP_REGISTERS.OED;
                    case 4:
                        return FX2LP_REGISTERS.OEE;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(registerIndex));
                }
            }

            /// <summary>
            /// Same mapping as GetOeRegister, but to the port's data register, IOA through IOE.
            /// </summary>
            private static FX2LP_REGISTERS GetIoRegister(int registerIndex)
            {
                // We can probably "direct cast" this, but just to be safe...

                switch (registerIndex)
                {
                    case 0:
                        return FX2LP_REGISTERS.IOA;
                    case 1:
                        return FX2LP_REGISTERS.IOB;
                    case 2:
                        return FX2LP_REGISTERS.IOC;
                    case 3:
                        return FX2LP_REGISTERS.IOD;
                    case 4:
                        return FX2LP_REGISTERS.IOE;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(registerIndex));
                }
            }

            #endregion

            #region Constructors

            /// <summary>
            /// Builds a pin from raw indexes without checking them. A bad port index only fails
            /// later, when a register property is read.
            /// </summary>
            public PortPin(FX2_Io io, int portIndex, int portPinIndex)
            {
                Io = io;
                PortIndex = portIndex;
                PortPinIndex = portPinIndex;
            }

            /// <summary>
            /// Derives both indexes from the text of the enum name.
            /// </summary>
            public PortPin(FX2_Io io, FX2_Io.PinNames pin)
            {
                Io = io;

                string pinName = pin.ToString();

                // Guards the character arithmetic below, which needs exactly a 'P', a port letter
                // and one digit.
                if (pinName.Length != 3 || pinName[0] != 'P')
                    throw new ArgumentException("Unsupported pin name", nameof(pin));

                // For PD3 the letter gives 'D' - 'A' = 3 and the digit gives '3' - '0' = 3, so the
                // pin uses OED, IOD and bit 3.
                PortIndex = pinName[1] - 'A';
                PortPinIndex = pinName[2] - '0';
            }

            #endregion

            #region Properties

            /// <summary>
            /// Resolved from PortIndex on each read rather than stored.
            /// </summary>
            public FX2LP_REGISTERS OeRegister
            {
                get { return GetOeRegister(PortIndex); }
            }

            public FX2LP_REGISTERS IoRegister
            {
                get { return GetIoRegister(PortIndex); }
            }

            /// <summary>
            /// Also serves as the pin's number within its port in ToString.
            /// </summary>
            public int BitPosition
            {
                get { return PortPinIndex; }
            }

            #endregion

            #region Event Dispatch/Delegates

            /// <summary>
            /// Sends a read of the OE register and discards the returned byte. The cached direction
            /// changes through OnIoCommandTransaction, which merges the read into the cache and
            /// calls FetchOeState for each bit that differs.
            /// </summary>
            protected override void UpdateDirection()
            {
                Io.FetchRegister(OeRegister);
            }

            /// <summary>
            /// Writes only this pin's bit of the OE register. The value is all ones for Output and
            /// all zeros for Input, and the mask leaves the port's other seven pins untouched. For
            /// example, bit 5 set to Output sends value 0xFF with mask 0x20.
            /// </summary>
            protected override void CommitDirection()
            {
                Io.CommitRegister
                (
                    OeRegister,
                    (byte)((Direction == System.IO.Pin.PinDirection.Output) ? 0xFF : 0x00),
                    (byte)(1 << BitPosition)
                );
            }

            /// <summary>
            /// Same pattern as UpdateDirection, applied to the port's IO register.
            /// </summary>
            protected override void UpdateState()
            {
                Io.FetchRegister(IoRegister);
            }

            /// <summary>
            /// Writes this pin's bit of the IO register: all ones for High, all zeros for Low,
            /// masked to the one bit as in CommitDirection.
            /// </summary>
            protected override void CommitState()
            {
                Io.CommitRegister
                (
                    IoRegister,
                    (byte)((State == PinState.High) ? 0xFF : 0x00),
                    (byte)(1 << BitPosition)
                );
            }

            #endregion

            #region Event Invocators

            /// <summary>
            /// Logs the new direction to the debug output before the base class handles the change.
            /// </summary>
            protected override void OnDirectionChanged()
            {
                Debug.WriteLine("{0}.OnDirectionChanged({1})", ToString(), Direction);
                base.OnDirectionChanged();
            }

            /// <summary>
            /// Same logging for level changes.
            /// </summary>
            protected override void OnStateChanged()
            {
                Debug.WriteLine("{0}.OnStateChanged({1})", ToString(), State);
                base.OnStateChanged();
            }

            #endregion

            #region Register Fetch/Commit Delegates

            public void FetchOeState()
            {
                // Reads only this pin's bit from the cache into the cached direction, without writing
                // it back. A set bit means Output and a clear bit means Input.
                CachedDirection = ((Io.RegisterCache[OeRegister] & (1 << BitPosition)) != 0) ? PinDirection.Output : PinDirection.Input;
            }

            /// <summary>
            /// Sets the cached level from this pin's bit of the cached IO register: a set bit is
            /// High and a clear bit is Low. The register must already be in the cache, because the
            /// dictionary indexer throws otherwise; UpdatePinState calls this only after the entry
            /// has been written.
            /// </summary>
            public void FetchIoState()
            {
                CachedState = ((Io.RegisterCache[IoRegister] & (1 << BitPosition)) != 0) ? PinState.High : PinState.Low;
            }

            #endregion

            /// <summary>
            /// Formats the name as IO.P followed by the port letter and the bit, so port index 1
            /// with bit 4 gives IO.PB4.
            /// </summary>
            public override string ToString()
            {
                return string.Format("IO.P{0}{1}", (char)('A' + PortIndex), this.BitPosition);
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Package pin count: 56, 100 or 128. It decides which pins exist and whether
        /// UpdatePinState touches PE2..PE7.
        /// </summary>
        private readonly int PinCount;
        /// <summary>
        /// Every pin created for this package, keyed by name. Pins not created for the pin count
        /// are absent, and looking one of them up throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<PinNames, PortPin> PortPins;
        /// <summary>
        /// Last known byte of each register, built only from the writes and reads seen in
        /// OnIoCommandTransaction. A register enters the cache at 0x00 the first time it is seen.
        /// </summary>
        private readonly Dictionary<FX2LP_REGISTERS, byte> RegisterCache;

        #endregion

        #region Static Supplementary Methods

        /// <summary>
        /// Casts to PortPin, so passing any other IPin implementation throws InvalidCastException.
        /// The same holds for the two helpers below.
        /// </summary>
        public static FX2LP_REGISTERS GetOeRegisterFromPin(IPin pin)
        {
            return ((PortPin)pin).OeRegister;
        }

        public static FX2LP_REGISTERS GetIoRegisterFromPin(IPin pin)
        {
            return ((PortPin)pin).IoRegister;
        }

        public static int GetPortPinIndexFromPin(IPin pin)
        {
            return ((PortPin)pin).BitPosition;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Rejects an unsupported pin count before creating any pins. It then creates the pins one
        /// by one, and each is announced through OnPinAdded in the order shown.
        /// </summary>
        public FX2_Io(GenericFirmwareDevice device, int pinCount)
            : base(device)
        {
            PinCount = pinCount;

            // 100 and 128 produce the same set of pins; only 56 gives the smaller set.
            switch (pinCount)
            {
                case 128:
                case 100:
                case 56:
                    break;
                default:
                    throw new ArgumentException("Unsupported pin count value", nameof(pinCount));
            }

            // Both dictionaries must exist before CreatePort runs, because each call adds to
            // PortPins.
            PortPins = new Dictionary<PinNames, PortPin>();
            RegisterCache = new Dictionary<FX2LP_REGISTERS, byte>();

            // Pins present on every package: all of ports A, B and D plus PE0 and PE1, 26 in all.
            CreatePort(PinNames.PA0);                          // 56-pin
            CreatePort(PinNames.PA1);                          // 56-pin
            CreatePort(PinNames.PA2);                          // 56-pin
            CreatePort(PinNames.PA3);                          // 56-pin
            CreatePort(PinNames.PA4);                          // 56-pin
            CreatePort(PinNames.PA5);                          // 56-pin
            CreatePort(PinNames.PA6);                          // 56-pin
            CreatePort(PinNames.PA7);                          // 56-pin
            CreatePort(PinNames.PB0);                          // 56-pin
            CreatePort(PinNames.PB1);                          // 56-pin
            CreatePort(PinNames.PB2);                          // 56-pin
            CreatePort(PinNames.PB3);                          // 56-pin
            CreatePort(PinNames.PB4);                          // 56-pin
            CreatePort(PinNames.PB5);                          // 56-pin
            CreatePort(PinNames.PB6);                          // 56-pin
            CreatePort(PinNames.PB7);                          // 56-pin
            CreatePort(PinNames.PD0);                          // 56-pin
            CreatePort(PinNames.PD1);                          // 56-pin
            CreatePort(PinNames.PD2);                          // 56-pin
            CreatePort(PinNames.PD3);                          // 56-pin
            CreatePort(PinNames.PD4);                          // 56-pin
            CreatePort(PinNames.PD5);                          // 56-pin
            CreatePort(PinNames.PD6);                          // 56-pin
            CreatePort(PinNames.PD7);                          // 56-pin
            CreatePort(PinNames.PE0);                          // 56-pin
            CreatePort(PinNames.PE1);                          // 56-pin

            // A 56-pin package stops here. 100 and 128 also add port C and PE2..PE7, for 40 pins.
            if (pinCount < 100)
                return;

            CreatePort(PinNames.PC0);   // 100-pin
            CreatePort(PinNames.PC1);   // 100-pin
            CreatePort(PinNames.PC2);   // 100-pin
            CreatePort(PinNames.PC3);   // 100-pin
            CreatePort(PinNames.PC4);   // 100-pin
            CreatePort(PinNames.PC5);   // 100-pin
            CreatePort(PinNames.PC6);   // 100-pin
            CreatePort(PinNames.PC7);   // 100-pin
            CreatePort(PinNames.PE2);   // 100-pin
            CreatePort(PinNames.PE3);   // 100-pin
            CreatePort(PinNames.PE4);   // 100-pin
            CreatePort(PinNames.PE5);   // 100-pin
            CreatePort(PinNames.PE6);   // 100-pin
            CreatePort(PinNames.PE7);   // 100-pin
        }
        #endregion

        #region Initialization Methods

        /// <summary>
        /// Sends one batch that writes 0x00 under a full 0xFF mask to every OE and IO register of
        /// ports A to E, so every bit reads back as Input and Low. The batch includes OEC and IOC
        /// even for a 56-pin package, which has no port C pins.
        /// </summary>
        public override void Initialize()
        {
            Firmware.IssueIoCommands
            (
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OEA, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OEB, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OEC, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OED, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OEE, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.IOA, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.IOB, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.IOC, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.IOD, 0x00, 0xFF),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.IOE, 0x00, 0xFF)
            );
        }

        #endregion

        #region Friendly Port Pins

        /// <summary>
        /// Named accessors for the pins every package has. Each one indexes PortPins directly, and
        /// the constructor always creates these 26 pins.
        /// </summary>
        public IPin PA0 { get { return PortPins[PinNames.PA0]; } }
        public IPin PA1 { get { return PortPins[PinNames.PA1]; } }
        public IPin PA2 { get { return PortPins[PinNames.PA2]; } }
        public IPin PA3 { get { return PortPins[PinNames.PA3]; } }
        public IPin PA4 { get { return PortPins[PinNames.PA4]; } }
        public IPin PA5 { get { return PortPins[PinNames.PA5]; } }
        public IPin PA6 { get { return PortPins[PinNames.PA6]; } }
        public IPin PA7 { get { return PortPins[PinNames.PA7]; } }
        public IPin PB0 { get { return PortPins[PinNames.PB0]; } }
        public IPin PB1 { get { return PortPins[PinNames.PB1]; } }
        public IPin PB2 { get { return PortPins[PinNames.PB2]; } }
        public IPin PB3 { get { return PortPins[PinNames.PB3]; } }
        public IPin PB4 { get { return PortPins[PinNames.PB4]; } }
        public IPin PB5 { get { return PortPins[PinNames.PB5]; } }
        public IPin PB6 { get { return PortPins[PinNames.PB6]; } }
        public IPin PB7 { get { return PortPins[PinNames.PB7]; } }
        public IPin PD0 { get { return PortPins[PinNames.PD0]; } }
        public IPin PD1 { get { return PortPins[PinNames.PD1]; } }
        public IPin PD2 { get { return PortPins[PinNames.PD2]; } }
        public IPin PD3 { get { return PortPins[PinNames.PD3]; } }
        public IPin PD4 { get { return PortPins[PinNames.PD4]; } }
        public IPin PD5 { get { return PortPins[PinNames.PD5]; } }
        public IPin PD6 { get { return PortPins[PinNames.PD6]; } }
        public IPin PD7 { get { return PortPins[PinNames.PD7]; } }
        public IPin PE0 { get { return PortPins[PinNames.PE0]; } }
        public IPin PE1 { get { return PortPins[PinNames.PE1]; } }

        /// <summary>
        /// The SPI chip-select lines, on PD0..PD3.
        /// </summary>
        public IPin CL_0 { get { return PortPins[PinNames.PD0]; } }
        /// <summary>
        /// CL_1 to CL_3 are further aliases for PD1..PD3. They return the same objects as those
        /// pins, not copies.
        /// </summary>
        public IPin CL_1 { get { return PortPins[PinNames.PD1]; } }
        public IPin CL_2 { get { return PortPins[PinNames.PD2]; } }
        public IPin CL_3 { get { return PortPins[PinNames.PD3]; } }

        #endregion

        /// <summary>
        /// Registers a new pin and announces it. Dictionary.Add throws ArgumentException if the
        /// same name is created twice.
        /// </summary>
        private void CreatePort(PinNames pin)
        {
            PortPins.Add(pin, new PortPin(this, pin));
            // Called after Add, so the pin is already in PortPins when OnPinAdded sees it.
            OnPinAdded(PortPins[pin]);
        }


        /// <summary>
        /// Sends a single masked write. The cache is not changed here; it changes when the write is
        /// reported to OnIoCommandTransaction.
        /// </summary>
        private void CommitRegister(FX2LP_REGISTERS register, byte value, byte mask)
        {
            Firmware.IssueIoCommands
            (
                new IO_COMMAND_WRITE_REGISTER(register, value, mask)
            );
        }

        /// <summary>
        /// Sends a single register read and returns the first byte of the response.
        /// </summary>
        private byte FetchRegister(FX2LP_REGISTERS register)
        {
            var response = Firmware.IssueIoCommands
            (
                new IO_COMMAND_READ_REGISTER(register)
            );

            // Needs the response to hold at least one byte.
            return response[0];
        }

        /// <summary>
        /// Merges a masked write into the cached byte: bits inside the mask take the new value and
        /// bits outside keep the cached one. For example, a cached 0x03 with value 0xFF and mask
        /// 0x20 becomes (0x03 &amp; 0xDF) | 0x20 = 0x23.
        /// </summary>
        private void UpdateCachedRegister(FX2LP_REGISTERS register, byte value, byte mask)
        {
            // A register seen for the first time starts at 0x00, so a first write of 0x00 raises
            // no change notifications.
            if (!RegisterCache.ContainsKey(register))
                RegisterCache.Add(register, 0x00);

            byte oldValue = RegisterCache[register];

            RegisterCache[register] = (byte)((RegisterCache[register] & ~mask) | (value & mask));

            byte newValue = RegisterCache[register];

            // Notifies pins only when the byte really changed, so repeating an identical write is
            // silent.
            if (oldValue != newValue)
                UpdatePinState(register, oldValue, newValue);
        }

        /// <summary>
        /// Replaces the cached byte completely with the value read from the device, because a read
        /// returns all eight bits.
        /// </summary>
        private void FetchCachedRegister(FX2LP_REGISTERS register, byte value)
        {
            if (!RegisterCache.ContainsKey(register))
                RegisterCache.Add(register, 0x00);

            byte oldValue = RegisterCache[register];

            RegisterCache[register] = value;

            // Same change check as in UpdateCachedRegister.
            if (oldValue != value)
                UpdatePinState(register, oldValue, value);
        }

        /// <summary>
        /// Maps a changed register byte back to the pins it covers, with bit 0 going to pin 0
        /// through bit 7 to pin 7. OE registers call FetchOeState and IO registers call
        /// FetchIoState. Registers other than OEA..OEE and IOA..IOE are ignored.
        /// </summary>
        private void UpdatePinState(FX2LP_REGISTERS register, byte oldValue, byte newValue)
        {
            // XOR leaves a 1 at each bit that differs. With old 0x03 and new 0x23 it yields 0x20,
            // so only pin 5 of the port is refreshed.
            byte changedBits = (byte)(oldValue ^ newValue);

            switch (register)
            {
                case FX2LP_REGISTERS.OEA:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PA0].FetchOeState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PA1].FetchOeState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PA2].FetchOeState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PA3].FetchOeState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PA4].FetchOeState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PA5].FetchOeState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PA6].FetchOeState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PA7].FetchOeState();
                    break;
                case FX2LP_REGISTERS.OEB:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PB0].FetchOeState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PB1].FetchOeState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PB2].FetchOeState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PB3].FetchOeState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PB4].FetchOeState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PB5].FetchOeState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PB6].FetchOeState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PB7].FetchOeState();
                    break;
                case FX2LP_REGISTERS.OEC:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PC0].FetchOeState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PC1].FetchOeState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PC2].FetchOeState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PC3].FetchOeState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PC4].FetchOeState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PC5].FetchOeState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PC6].FetchOeState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PC7].FetchOeState();
                    break;
                case FX2LP_REGISTERS.OED:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PD0].FetchOeState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PD1].FetchOeState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PD2].FetchOeState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PD3].FetchOeState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PD4].FetchOeState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PD5].FetchOeState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PD6].FetchOeState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PD7].FetchOeState();
                    break;
                case FX2LP_REGISTERS.OEE:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PE0].FetchOeState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PE1].FetchOeState();
                    // PE2..PE7 are looked up only for packages above 56 pins, because the
                    // constructor creates them only there.
                    if (PinCount > 56)
                    {
                        if ((changedBits & 0x04) != 0) PortPins[PinNames.PE2].FetchOeState();
                        if ((changedBits & 0x08) != 0) PortPins[PinNames.PE3].FetchOeState();
                        if ((changedBits & 0x10) != 0) PortPins[PinNames.PE4].FetchOeState();
                        if ((changedBits & 0x20) != 0) PortPins[PinNames.PE5].FetchOeState();
                        if ((changedBits & 0x40) != 0) PortPins[PinNames.PE6].FetchOeState();
                        if ((changedBits & 0x80) != 0) PortPins[PinNames.PE7].FetchOeState();
                    }
                    break;

                case FX2LP_REGISTERS.IOA:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PA0].FetchIoState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PA1].FetchIoState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PA2].FetchIoState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PA3].FetchIoState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PA4].FetchIoState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PA5].FetchIoState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PA6].FetchIoState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PA7].FetchIoState();
                    break;
                case FX2LP_REGISTERS.IOB:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PB0].FetchIoState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PB1].FetchIoState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PB2].FetchIoState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PB3].FetchIoState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PB4].FetchIoState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PB5].FetchIoState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PB6].FetchIoState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PB7].FetchIoState();
                    break;
                case FX2LP_REGISTERS.IOC:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PC0].FetchIoState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PC1].FetchIoState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PC2].FetchIoState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PC3].FetchIoState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PC4].FetchIoState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PC5].FetchIoState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PC6].FetchIoState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PC7].FetchIoState();
                    break;
                case FX2LP_REGISTERS.IOD:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PD0].FetchIoState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PD1].FetchIoState();
                    if ((changedBits & 0x04) != 0) PortPins[PinNames.PD2].FetchIoState();
                    if ((changedBits & 0x08) != 0) PortPins[PinNames.PD3].FetchIoState();
                    if ((changedBits & 0x10) != 0) PortPins[PinNames.PD4].FetchIoState();
                    if ((changedBits & 0x20) != 0) PortPins[PinNames.PD5].FetchIoState();
                    if ((changedBits & 0x40) != 0) PortPins[PinNames.PD6].FetchIoState();
                    if ((changedBits & 0x80) != 0) PortPins[PinNames.PD7].FetchIoState();
                    break;
                case FX2LP_REGISTERS.IOE:
                    if ((changedBits & 0x01) != 0) PortPins[PinNames.PE0].FetchIoState();
                    if ((changedBits & 0x02) != 0) PortPins[PinNames.PE1].FetchIoState();
                    if (PinCount > 56)
                    {
                        if ((changedBits & 0x04) != 0) PortPins[PinNames.PE2].FetchIoState();
                        if ((changedBits & 0x08) != 0) PortPins[PinNames.PE3].FetchIoState();
                        if ((changedBits & 0x10) != 0) PortPins[PinNames.PE4].FetchIoState();
                        if ((changedBits & 0x20) != 0) PortPins[PinNames.PE5].FetchIoState();
                        if ((changedBits & 0x40) != 0) PortPins[PinNames.PE6].FetchIoState();
                        if ((changedBits & 0x80) != 0) PortPins[PinNames.PE7].FetchIoState();
                    }
                    break;
            }
        }

        #region Private/Protected Methods

        /// <summary>
        /// Keeps the register cache in step with the register commands that are reported: writes
        /// are merged under their mask and reads replace the whole byte. Commands of any other type
        /// are ignored.
        /// </summary>
        protected override void OnIoCommandTransaction(object sender, IoCommandTransactionEventArgs args)
        {
            try
            {
                var transaction = args.Transaction;

                switch (transaction.Command)
                {
                    case IO_COMMAND_WRITE_REGISTER write:
                        UpdateCachedRegister(write.Register, write.RegisterData, write.RegisterDataMask);
                        break;
                    // The value read comes from the transaction's response, not from
                    // FetchRegister's return value.
                    case IO_COMMAND_READ_REGISTER read:
                        FetchCachedRegister(read.Register, transaction.Response[0]);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the cache or pin updates, such as a pin lookup that throws,
                // is written to the debug output and swallowed, so it does not propagate out of
                // this handler.
                Debug.WriteLine
                (
                    "{0}.OnIoCommandTransaction() Exception: {1}{1}{2}", GetType().Name, ex.GetType().Name, ex.Message
                );
            }
        }

        #endregion
    }
}
