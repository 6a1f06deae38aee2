namespace MilliohmMeter
{
    /// <summary>
    /// Timing of the meter's polling.
    /// </summary>
    public static class QuarovelHvm
    {
        /// <summary>
        /// The pause in milliseconds between polls; with one reading of about 110 ms per poll a
        /// point arrives about every 500 ms, the interval the chart plots at.
        /// </summary>
        public const double BaseSamplingRateDivisor = 390D;
    }
}
