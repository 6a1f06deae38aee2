using System;

namespace ElectricMotorTest
{
    public static class TestProvider
    {
        /// <summary>
        /// The connectors a failed connection check flags; several combine as bits.
        /// </summary>
        [Flags]
        public enum ErrorChannel
        {
            None = 0,
            UV_Connector = 1,
            VW_Connector = 2,
            WU_Connector = 4
        }
    }
}
