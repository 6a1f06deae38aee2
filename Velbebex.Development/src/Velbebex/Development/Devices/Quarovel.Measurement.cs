using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRALAVEX.DeviceModel;

namespace Velbebex.Development.Devices
{
    public sealed partial class Quarovel : GenericFirmwareDevice, IQuarovel, IDisposable
    {
        public void UserConfigRegisters(ADCWriteContents osrSet, ADCWriteContents gcDelay)
        {
            // Each parameter is sent as a single command byte, so any bit in 0xFF00 is refused;
            // for example 0x0140 throws, while 0x40 passes.
            if ((((int) osrSet) & 0xFF00) != 0 || ((int) gcDelay & 0xFF00) != 0)
            {
                throw new Exception("Command word parameters must fit into a 1-byte range");
            }

            // Values and register selectors alternate in this layout: 0x83 is followed by the OSR
            // setting, and 0x84 is followed by 0x0, 0 and then the gain-calibration delay.
            int[] command = { 0x83, (int)osrSet, 0x84, 0x0, 0, (int)gcDelay };
            var configCommand = new CHENGDU_WRITE_ADC_SPI(command.Select(value => (byte)value).ToArray());
            IssueIoCommands(configCommand);
        }
        /// <summary>
        /// Pulls back <paramref name="numberOfReadings"/> reading from the ADC channel on the Quarovel
        /// </summary>
        /// <remarks>
        /// The readings are returned to the client as raw 4-byte readings converted to <see cref="int"/>s<br/>
        /// The readings as well as the ADC itself should be calibrated prior to usage<br/>
        /// The frequency timer is <b>calibrated to near zero</b> in <paramref name="inductancePassCount"/> 
        /// number of readings within <paramref name="inductanceTolerance"/> window <br/>
        /// The process of reading and signaling that data is ready <b>cannot be interrupted</b>.<br/>
        /// The data collection process <b>can be interrupted</b>, throwing a <see cref="TaskCanceledException"/>
        /// </remarks>
        /// <param name="inductancePassCount">
        /// Number of readings to stabilize the frequency generator's inductor with
        /// </param>
        /// <param name="inductanceTolerance">
        /// Percentage of mean reading that must occur in order for the <br/>
        /// <paramref name="inductancePassCount"/> of readings to pass
        /// </param>
        /// <param name="inductanceTimeout">
        /// Amount of time in which to repetitively read ADC until <br/>
        /// <paramref name="inductancePassCount"/> of readings within <paramref name="inductanceTolerance"/>
        /// have not elapsed
        /// </param>
        /// <returns>
        /// An array of <c>Ints</c>, where 
        /// <c>retVal[thisPass][thisReading]</c> = result of the ADC
        /// </returns>
        public int[][] GetAdcReadings(
            int numberOfReadings,
            int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout) =>
            this.GetAdcReadings(
                numberOfReadings, inductancePassCount, inductanceTolerance, inductanceTimeout, default);
        /// <summary>
        /// Pulls back <paramref name="numberOfReadings"/> reading from the ADC channel on the Quarovel
        /// </summary>
        /// <remarks>
        /// The readings are returned to the client as raw 4-byte readings converted to <see cref="int"/>s<br/>
        /// The readings as well as the ADC itself should be calibrated prior to usage<br/>
        /// The frequency timer is <b>calibrated to near zero</b> in <paramref name="inductancePassCount"/> 
        /// number of readings within <paramref name="inductanceTolerance"/> window <br/>
        /// The process of reading and signaling that data is ready <b>cannot be interrupted</b>.<br/>
        /// The data collection process <b>can be interrupted</b>, throwing a <see cref="TaskCanceledException"/>
        /// </remarks>
        /// <param name="inductancePassCount">
        /// Number of readings to stabilize the frequency generator's inductor with
        /// </param>
        /// <param name="inductanceTolerance">
        /// Percentage of mean reading that must occur in order for the <br/>
        /// <paramref name="inductancePassCount"/> of readings to pass
        /// </param>
        /// <param name="inductanceTimeout">
        /// Amount of time in which to repetitively read ADC until <br/>
        /// <paramref name="inductancePassCount"/> of readings within <paramref name="inductanceTolerance"/>
        /// have not elapsed
        /// </param>
        /// <returns>
        /// An array of <c>Ints</c>, where 
        /// <c>retVal[thisPass][thisReading]</c> = result of the ADC
        /// </returns>
        public int[][] GetAdcReadings(
            int numberOfReadings, 
            int inductancePassCount, double inductanceTolerance, 
            TimeSpan inductanceTimeout, CancellationToken token)
        {
            if (numberOfReadings <= 0)
            {
                 throw new ArgumentOutOfRangeException(nameof(numberOfReadings), 
                     "Number of readings must be a positive integer");
            }
            //need to speed up the ADC to calibrate it

            this.SetLed((LedState)5, 10);
            // Built up front so that both the timeout path and the normal path send the identical
            // release command; it puts the five low GPCR bits back as they were, since SetRelays
            // keeps relay bits there.
            byte heldGpcr = IssueIoCommands(new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.GPCR))[0];
            var releaseFreq = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, heldGpcr, 0b0001_1111);
            
            // Writing the same 0b0001_1111 as both value and second field drives the five low GPCR
            // bits high; releaseFreq above restores them under the same 0b0001_1111 field, so the
            // two commands must keep matching bit patterns.
            int[] driveFreqFields = { (int)FX2LP_REGISTERS.GPCR, 0b0001_1111, 0b0001_1111 };
            var driveFreq = new IO_COMMAND_WRITE_REGISTER(
                (FX2LP_REGISTERS)driveFreqFields[0], (byte)driveFreqFields[1], (byte)driveFreqFields[2]);
            
            IssueIoCommands(new[] { driveFreq });

            //service the ADC from the VELBEBEX

            int[][] retVal;
            try
            {
                // Calibration runs before ReadSampleTable inside the same try, so a TimeoutException from
                // either one still releases the frequency drive before it propagates.
                this.WaitForDataReady(inductancePassCount, ScaleToInt(inductanceTolerance), inductanceTimeout, token);

                retVal = this.ReadSampleTable(numberOfReadings, token);
            }
            catch (TimeoutException)
            {
                // Without this write a timeout would leave the GPCR bits driven high, because the
                // normal release further down is skipped when the exception propagates.
                IssueIoCommands(new[] { releaseFreq });
                throw;
            }
            
            //release to make it run slowly again

            IssueIoCommands(new[] { releaseFreq });

            this.SetLed(LedState.Off, 0); //stop D1

            // Cancellation is checked only after the frequency is released and the LED is stopped,
            // so a cancelled call still leaves the hardware in its slow state before throwing.
            token.ThrowIfCancellationRequested();
            return retVal;
        }
        public int[][] GetAdcReadings(int numberOfReadings)
        {
            return this.GetAdcReadings(numberOfReadings, CancellationToken.None);
        }
        
        public int[][] GetAdcReadings(int numberOfReadings, CancellationToken ct)
        {
            //need to speed up the ADC to calibrate it
            if (numberOfReadings <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfReadings), 
                    "Number of readings must be a positive integer");
            }

            this.SetLed((LedState)5, 10);
            byte heldGpcr = IssueIoCommands(new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.GPCR))[0];
            var releaseFreq = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, heldGpcr, 0b0001_1111);

            int[][] retVal;

            int[] driveFreqFields = { (int)FX2LP_REGISTERS.GPCR, 0b0001_1111, 0b0001_1111 };
            var driveFreq = new IO_COMMAND_WRITE_REGISTER(
                (FX2LP_REGISTERS)driveFreqFields[0], (byte)driveFreqFields[1], (byte)driveFreqFields[2]);
            
            IssueIoCommands(new[] { driveFreq });

            // Unlike the overload that takes calibration arguments, this path performs no zero
            // calibration and sends this command before reading instead.
            var settleDelay = new IO_COMMAND_DELAY_MS(10, false);
            IssueIoCommands(new[] { settleDelay });

            //service the ADC from the VELBEBEX

            try
            {
                // Only a TimeoutException is caught here; any other exception from ReadSampleTable skips
                // the release write and leaves the GPCR bits driven high.
                retVal = this.ReadSampleTable(numberOfReadings, ct);
            }
            catch (TimeoutException)
            {
                
                IssueIoCommands(new[] { releaseFreq });
                throw;
            }
            
            //release to make it run slowly again

            IssueIoCommands(new[] { releaseFreq });

            //stop D1
            this.SetLed(LedState.Off, 0);

            // As in the overload that calibrates, cancellation is raised only after the release
            // write and the LED stop have been sent.
            ct.ThrowIfCancellationRequested();
            return retVal;
        }


        public Task PollAdcReadings(
            int readingsPerPoll, int delay,
            DataReady callback, int inductancePassCount, 
            double inductanceTolerance, TimeSpan inductanceTimeout, CancellationToken ct)
        {
            var pollArguments = new PollArguments
            {
                ReadingsPerPoll = readingsPerPoll,
                Device = this,
                Tolerance = inductanceTolerance,
                ReadyHandler = callback,
                PassCount = inductancePassCount,
                Delay = delay,
                Timeout = inductanceTimeout,
                CancelToken = ct

            };
            
            // A new polling configuration is refused while isPolling is set (the polling
            // loop sets it while it runs); the check happens before the readings-per-poll value is
            // validated.
            if (this.isPolling)
            {
                throw new InvalidOperationException("Wait for the device to stop polling before attempting to configure a new polling properties");
            }

            if (pollArguments.ReadingsPerPoll <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(readingsPerPoll), "Bad value supplied for readings per poll");
            }

            // The token reaches Task.Run and is also stored in the arguments; a token cancelled
            // before start prevents the task from running at all.
            return Task.Run(new Action(pollArguments.Poll), pollArguments.CancelToken);
        }

        public IEnumerable<CalibrationResult> ADCCalibration()
        {
            this.VerifyChannelWrite((int)ADCWriteContents.CHx_ADCInputs);

            // Gain calibration is checked with 0x40 before the span step and with 0x80 afterwards,
            // so the order of these checks matters.
            if (!this.CheckDeviceResponse(0x40))
            {
                throw new Exception("Critical hardware failure, the ADC should not be calibrated already.");
            }

            if (!this.VerifyChannelWrite((int)ADCWriteContents.CHx_NegTestSig))
            {
                throw new Exception("Failed to calibrate span of the ADC");
            }

            this.ExecuteCommand();
            // Each reading batch requests 69 readings, but only the first five rows of each batch
            // feed the calibration results, so the request must stay at five or more to avoid an
            // index error.
            var before = this.GetAdcReadings(69);

            if (!this.VerifyChannelWrite((int)ADCWriteContents.CHx_PosTestSig))
            {
                throw new Exception("Failed to calibrate gain of the ADC");
            }

            this.ExecuteCommand();
            var after = this.GetAdcReadings(69);

            // The five results pair the same index from the after and before batches, which come
            // from calibration modes 2 and 3 respectively.
            var result = new CalibrationResult[5];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new CalibrationResult(i, after[i], before[i]);
            }

            // The tolerance check depends on each CalibrationResult's explicit conversion to int;
            // the array returned to the caller holds the unconverted results.
            var gainCodes = result.Select(calibration => (int) calibration).ToArray();
            if (!this.VerifyBlockTransfer(gainCodes))
            {
                throw new Exception("Calibration of the ADC failed; ");
            }

            // This branch is empty because only the negative case matters: the method fails unless
            // the 0x80 calibration state is reported.
            if (this.CheckDeviceResponse(0x80))
            {

            }
            else
            {
                throw new Exception("Critical hardware failure, the ADC should be calibrated for span");
            }

            // VerifyChannelWrite(CHx_ADCInputs) must succeed as the last step; the results are returned only
            // after it does.
            if (this.VerifyChannelWrite((int)ADCWriteContents.CHx_ADCInputs))
            {

            }
            else
            {
                throw new Exception("Critical hardware failure, the ADC should not be calibrated for span.");
            }
            return result;
        }
        public void SetRelays(RelaySetting channel)
        {
            var readGpcr = new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.GPCR);
            // Only the low five GPCR bits are kept, so an all-ones reading of 0b11111 is treated
            // as an invalid relay state before any relay is switched.
            var relayBits = IssueIoCommands(new[] { readGpcr })[0] & 0b11111;

            if (relayBits == 0b11111)
            {
                throw new Exception("Relay controller reports an invalid state");
            }

            switch (channel)
            {
                // Every case starts with zeroRelays so that no relay from an earlier channel is
                // still closed when the new pair is driven.
                // The reference resistor is always in circuit, so it alone means every phase relay
                // open, as IDLE; disconnecting one phase drives the winding between the other two
                // (U: VW, V: UW, W: UV) as their pair setting does.
                case RelaySetting.IDLE:
                case RelaySetting.ReferenceResistor:
                {
                    zeroRelays();
                    break;
                }
                // Each reversed pair applies the same two writes as its partner in the opposite
                // order: AB and AC mirror each other with 0xB, CA and BA both use 0x37, and BC and
                // AC share 0b1101.
                case RelaySetting.CH_AB:
                case RelaySetting.DisconnectPhaseW:
                {
                    zeroRelays();
                    //SEG 1
                    var setGpcr = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, 0xB, 0xB);
                    IssueIoCommands(new[] { setGpcr });

                    //SEG 2
                    var setReg0B = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_0B, 1, 1);
                    IssueIoCommands(new[] { setReg0B });

                    break;
                }
                // BA sets GPCR to 0x37 and then register 0xB to 2, while AB uses 0xB and 1, so the
                // direction is chosen by the bit value written in the second step.
                case RelaySetting.CH_BA:
                {
                    zeroRelays();
                    //SEG 1
                    var setGpcr = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, 0x37, 0x37);
                    IssueIoCommands(new[] { setGpcr });

                    //SEG 2
                    var setReg0B = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_0B, 2, 2);
                    IssueIoCommands(new[] { setReg0B });

                    break;
                }
                case RelaySetting.CH_BC:
                case RelaySetting.DisconnectPhaseU:
                {
                    zeroRelays();
                    //SEG 1
                    var setReg0B = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_0B, 2, 2);
                    IssueIoCommands(new[] { setReg0B });

                    //SEG 2
                    var setReg35 = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_35, 0b1101, 0b1101);
                    IssueIoCommands(new[] { setReg35 });

                    break;
                }
                case RelaySetting.CH_CB:
                {
                    zeroRelays();
                    //SEG 1
                    var setReg0B = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_0B, 1, 1);
                    IssueIoCommands(new[] { setReg0B });

                    //SEG 2
                    var setReg35 = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_35, 0b11111, 0b11111);
                    IssueIoCommands(new[] { setReg35 });
                    break;
                }
                case RelaySetting.CH_CA:
                {
                    zeroRelays();
                    //SEG 1
                    var setReg35 = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_35, 0b11111, 0b11111);
                    IssueIoCommands(new[] { setReg35 });

                    //SEG 2
                    var setGpcr = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, 0x37, 0x37);
                    IssueIoCommands(new[] { setGpcr });
                    break;
                }
                case RelaySetting.CH_AC:
                case RelaySetting.DisconnectPhaseV:
                {
                    zeroRelays();
                    //SEG 1
                    var setReg35 = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_35, 0b1101, 0b1101);
                    IssueIoCommands(new[] { setReg35 });

                    //SEG 2
                    var setGpcr = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, 0xB, 0xB);
                    IssueIoCommands(new[] { setGpcr });
                    break;
                }
                // An unknown value still clears every relay before throwing, so the device ends
                // idle rather than partly switched.
                default:
                {
                    zeroRelays();
                    throw new Exception("Invalid parameter supplied for enumeration");
                }
            }

            // This is reached only after one of the named cases completes, so the recorded channel
            // always matches the relay writes just sent.
            this.CurrentRelay = channel;
        }
    }
}
