using System;

namespace ProcessorLib
{
    /// <summary>
    /// What a model keeps from its measurement prompt (amp selections, similar profiles...);
    /// each family has its own, written to and read from the document by its Processor.
    /// </summary>
    public abstract class MeasurementContext : ICloneable
    {
        public abstract object Clone();
    }

    /// <summary>
    /// What the pre-measurement queries found out about the device; each family has its own.
    /// </summary>
    public class PreMeasurementInfo
    {
    }
}
