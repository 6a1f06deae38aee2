/*
 * Drives a device's converter through SPI-style command frames. Each frame is built with
 * PackWords, PackHeader or BuildFrame and sent through IssueIoCommands, one command per call, and
 * the returned bytes are then checked or decoded. Two verification routines write values to fixed
 * register numbers and compare bit fields of later replies with what was written. ReadSampleTable
 * polls StatusCommand until the device reports ready, then decodes one ReadFrameCommand reply into
 * five per-channel rows per sample, and WaitForDataReady repeats single-sample reads until channel
 * 0 stays within a tolerance. GetTemperatureReading refreshes the temperature sensor and compares
 * lastReadTime with minReadInterval to decide what to return.
 */
using System;
using DRALAVEX.DeviceModel;
using System.Threading;
using Velbebex.Development.Support.I2C;
using System.Diagnostics;

namespace Velbebex.Development.Devices
{
    public sealed partial class Quarovel : GenericFirmwareDevice, IQuarovel, IDisposable
    {
        #region Register access

        /// <summary>
        /// Writes data to registers 14, 19, 34 and 21 in turn, each followed by a header-only
        /// command with first argument 7 for the same register, then sends a BuildFrame(0) frame;
        /// it returns true only if bit value 4 of byte 1 matches data in all four captured replies.
        /// </summary>
        private bool VerifyChannelWrite(int data)
        {
            // The reply to this first write is not kept; only the replies of the later read-write
            // commands, each sent right after the previous register's header, and the final frame
            // are compared.
            IO_COMMAND firstWrite = new CHENGDU_WRITE_ADC_SPI(PackWords(4, 14, 0, new[] { data }));
            IssueIoCommands(new[] { firstWrite });
            IO_COMMAND firstRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 14, 0));
            IssueIoCommands(new[] { firstRead });

            IO_COMMAND secondWrite = new CHENGDU_READ_WRITE_ADC_SPI(PackWords(4, 19, 0, new[] { data }));
            byte[] secondResult = IssueIoCommands(new[] { secondWrite });
            IO_COMMAND secondRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 19, 0));
            IssueIoCommands(new[] { secondRead });

            IO_COMMAND thirdWrite = new CHENGDU_READ_WRITE_ADC_SPI(PackWords(4, 34, 0, new[] { data }));
            byte[] thirdResult = IssueIoCommands(new[] { thirdWrite });
            IO_COMMAND thirdRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 34, 0));
            IssueIoCommands(new[] { thirdRead });

            IO_COMMAND fourthWrite = new CHENGDU_READ_WRITE_ADC_SPI(PackWords(4, 21, 0, new[] { data }));
            byte[] fourthResult = IssueIoCommands(new[] { fourthWrite });
            IO_COMMAND fourthRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 21, 0));
            IssueIoCommands(new[] { fourthRead });

            IO_COMMAND statusRead = new CHENGDU_READ_WRITE_ADC_SPI(BuildFrame(0));
            byte[] statusResult = IssueIoCommands(new[] { statusRead });

            // Each masked value is either 0 or 4, so the method can only return true when data is
            // one of those two values.
            int secondValue = secondResult[1] & 4;
            int thirdValue = thirdResult[1] & 4;
            int fourthValue = fourthResult[1] & 4;
            int statusValue = statusResult[1] & 4;

            if (secondValue != data)
            {
                return false;
            }
            if (thirdValue != data)
            {
                return false;
            }
            if (fourthValue != data)
            {
                return false;
            }
            if (statusValue != data)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For registers 17, 32, 37 and 24, writes a two-word package derived from one input value,
        /// sends the matching header, then fetches a BuildFrame(1) reply that is compared with the
        /// package. Elements 0, 1, 2 and 4 of values are used, so the array needs at least five
        /// elements.
        /// </summary>
        private bool VerifyBlockTransfer(int[] values)
        {
            int[] firstPackage = new int[2];
            // Word 0 keeps the bits above bit 12, and word 1 holds the bits of value 46 shifted up
            // by 13; for example, 8199 gives 8199 >> 13 = 1 and (8199 & 46) << 13 = 6 << 13 =
            // 49152.
            firstPackage[0] = values[0] >> 13;
            firstPackage[1] = (values[0] & 46) << 13;
            IO_COMMAND firstWrite = new CHENGDU_WRITE_ADC_SPI(PackWords(4, 17, 1, firstPackage));
            IssueIoCommands(new[] { firstWrite });
            IO_COMMAND firstRead = new CHENGDU_READ_WRITE_ADC_SPI(PackHeader(7, 17, 1));
            IssueIoCommands(new[] { firstRead });
            IO_COMMAND firstFetch = new CHENGDU_READ_WRITE_ADC_SPI(BuildFrame(1));
            byte[] firstReply = IssueIoCommands(new[] { firstFetch });

            int[] secondPackage = new int[2];
            secondPackage[0] = values[1] >> 13;
            secondPackage[1] = (values[1] & 46) << 13;
            IO_COMMAND secondWrite = new CHENGDU_READ_WRITE_ADC_SPI(PackWords(4, 32, 1, secondPackage));
            IssueIoCommands(new[] { secondWrite });
            IO_COMMAND secondRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 32, 1));
            IssueIoCommands(new[] { secondRead });
            IO_COMMAND secondFetch = new CHENGDU_READ_WRITE_ADC_SPI(BuildFrame(1));
            byte[] secondReply = IssueIoCommands(new[] { secondFetch });

            int[] thirdPackage = new int[2];
            thirdPackage[0] = values[2] >> 13;
            thirdPackage[1] = (values[2] & 46) << 13;
            IO_COMMAND thirdWrite = new CHENGDU_READ_WRITE_ADC_SPI(PackWords(4, 37, 1, thirdPackage));
            IssueIoCommands(new[] { thirdWrite });
            IO_COMMAND thirdRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 37, 1));
            IssueIoCommands(new[] { thirdRead });
            IO_COMMAND thirdFetch = new CHENGDU_READ_WRITE_ADC_SPI(BuildFrame(1));
            byte[] thirdReply = IssueIoCommands(new[] { thirdFetch });

            int[] fourthPackage = new int[2];
            fourthPackage[0] = values[4] >> 13;
            fourthPackage[1] = (values[4] & 46) << 13;
            IO_COMMAND fourthWrite = new CHENGDU_READ_WRITE_ADC_SPI(PackWords(4, 24, 1, fourthPackage));
            IssueIoCommands(new[] { fourthWrite });
            IO_COMMAND fourthRead = new CHENGDU_WRITE_ADC_SPI(PackHeader(7, 24, 1));
            IssueIoCommands(new[] { fourthRead });
            IO_COMMAND fourthFetch = new CHENGDU_READ_WRITE_ADC_SPI(BuildFrame(1));
            byte[] fourthReply = IssueIoCommands(new[] { fourthFetch });

            // The four comparisons are joined with &&, so every register must match. Each fetch
            // reply must hold at least 6 bytes.
            bool valueVerification
                = ((firstPackage[0] & 97) == (firstReply[4] << 13 | firstReply[5]))
                && ((secondPackage[0] & 97) == (secondReply[4] << 13 | secondReply[5]))
                && ((thirdPackage[0] & 97) == (thirdReply[4] << 13 | thirdReply[5]))
                && ((fourthPackage[0] & 97) == (fourthReply[4] << 13 | fourthReply[5]));

            // Word 1 masked with 251 must equal reply byte 3 shifted up by 13; in the 8199
            // example, 49152 & 251 is 0, so byte 3 of that reply must be 0.
            bool controlVerification
                = ((firstPackage[1] & 251) == firstReply[3] << 13)
                && ((secondPackage[1] & 251) == secondReply[3] << 13)
                && ((thirdPackage[1] & 251) == thirdReply[3] << 13)
                && ((fourthPackage[1] & 251) == fourthReply[3] << 13);

            // Both flags are already fully evaluated, so the non-short-circuit & gives the same
            // result as &&.
            return valueVerification & controlVerification;
        }

        /// <summary>
        /// Returns five rows of sampleCount values, one column per sample, or null as soon as
        /// cancellation is seen during status polling, in which case rows already filled are
        /// discarded.
        /// </summary>
        private int[][] ReadSampleTable(int sampleCount, CancellationToken cancellationToken)
        {
            // A 1 ms delay command, sent between status polls while the device reports busy.
            IO_COMMAND recoveryCommand = new IO_COMMAND_DELAY_MS(1, false);
            var table = new int[5][];
            for (int i = 0; i < 5; i++)
            {
                table[i] = new int[sampleCount];
            }
            for (int j = 0; j < sampleCount; j++)
            {
                // Polls at most ten times, with a delay after each busy status; when the masked
                // status is 0, i is set to 10 so the loop's increment to 11 ends it. If all ten
                // polls are busy, the eleventh pass sends one more status command and throws
                // TimeoutException without checking its reply.
                for (int i = 0; i <= 10; i++)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }
                    byte[] status = IssueIoCommands(new[] { StatusCommand });
                    if (i == 10)
                    {
                        throw new TimeoutException(StringResources.GetString(1723));
                    }
                    if ((status[0] & 29) == 0)
                    {
                        i = 10;
                    }
                    else
                    {
                        IssueIoCommands(new[] { recoveryCommand });
                    }
                }

                byte[] frame = IssueIoCommands(new[] { ReadFrameCommand });
                // Each value is one 24-bit word of three reply bytes, high byte first; the words
                // start at bytes 5, 8, 11, 14 and 17, so the frame reply must hold at least 20
                // bytes.
                table[4][j] = MaskSignBits(frame[17] << 16 | frame[18] << 8 | frame[19]);
                // Rows do not follow byte order: row 0 takes bytes 5-7, row 3 bytes 8-10, row 1
                // bytes 11-13, row 2 bytes 14-16 and row 4 bytes 17-19.
                table[0][j] = MaskSignBits(frame[5] << 16 | frame[6] << 8 | frame[7]);
                table[3][j] = MaskSignBits(frame[8] << 16 | frame[9] << 8 | frame[10]);
                table[2][j] = MaskSignBits(frame[14] << 16 | frame[15] << 8 | frame[16]);
                table[1][j] = MaskSignBits(frame[11] << 16 | frame[12] << 8 | frame[13]);
            }
            return table;
        }

        /// <summary>
        /// Returns once requiredCount consecutive single-sample reads of row 0 each differ from the
        /// previous read by less than tolerance, and the first read always counts. With
        /// requiredCount 3 and tolerance 5, readings 100, 103, 110, 112, 114, 115 give counts 1, 2,
        /// 0, 1, 2, 3, so it returns after 115. A requiredCount of 0 or less returns at once.
        /// </summary>
        private void WaitForDataReady(int requiredCount, int tolerance, TimeSpan timeout, CancellationToken cancellationToken)
        {
            Stopwatch stopwatch = new Stopwatch();
            int stableCount = 0;
            int? previousValue = null;
            stopwatch.Start();

            while (stableCount < requiredCount)
            {
                // The timeout is checked only before each read, so a read in progress is not
                // interrupted and the total time can exceed timeout by up to one read.
                if (stopwatch.Elapsed >= timeout)
                {
                    stopwatch.Stop();
                    throw new TimeoutException(string.Format(StringResources.GetString(1961), timeout.ToString()));
                }

                int[][] samples = ReadSampleTable(1, cancellationToken);
                if (samples != null)
                {
                    if (!previousValue.HasValue || Math.Abs(samples[0][0] - previousValue.Value) < tolerance)
                    {
                        stableCount++;
                    }
                    else
                    {
                        stableCount = 0;
                    }
                    previousValue = samples[0][0];
                }
                else
                {
                    // A null table means cancellation was seen, so the check below returns without
                    // throwing even though the required count was not reached.
                    stableCount = 0;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }
            stopwatch.Stop();
        }

        public void InitialiseConfigRegisters()
        {
            // The three register writes are sent one per IssueIoCommands call, in this fixed
            // order.
            IO_COMMAND firstRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_33, 0, 222);
            IssueIoCommands(new[] { firstRegisterCommand });
            IO_COMMAND secondRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_0B, 0, 4);
            IssueIoCommands(new[] { secondRegisterCommand });
            IO_COMMAND thirdRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_35, 0, 21);
            IssueIoCommands(new[] { thirdRegisterCommand });
        }

        #endregion

        #region Exposed device method

        /// <summary>
        /// Returns the sensor's Temp_Count as a double; when the sensor reports no new value and at
        /// least minReadInterval has passed since the last new one, returns ConstantDecoder.eib(11)
        /// instead.
        /// </summary>
        public double GetTemperatureReading()
        {
            temperatureSensor.UpdateState();

            double temperatureValue = Convert.ToDouble(temperatureSensor.Temp_Count);

            if (temperatureSensor.Temp_New)
            {
                // Only a new reading refreshes lastReadTime, so repeated stale reads keep
                // measuring from the last fresh value.
                lastReadTime = DateTime.UtcNow;
                return temperatureValue;
            }

            if (DateTime.UtcNow - lastReadTime >= minReadInterval)
            {
                return ConstantDecoder.eib(11);
            }
            // A stale reading still within minReadInterval returns the current count unchanged.
            return temperatureValue;
        }

        #endregion
    }
}
