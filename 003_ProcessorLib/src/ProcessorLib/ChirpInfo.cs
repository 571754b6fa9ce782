namespace ProcessorLib
{
    /// <summary>
    /// Describes the parameters of a chirp signal.
    /// </summary>
    public struct ChirpInfo
    {
        /// <summary>
        /// Describes one chirp signal: its sample count, its sample rate, and f1 and f2 as the
        /// frequencies it spans.
        /// </summary>
        public uint numberOfSamples;
        public uint samplingFrequency;
        public double f1;
        public double f2;
    }
}
