using CGraph;

namespace ProcessorLib
{
    /// <summary>
    /// This class extends the pre-measurement info class with UniFi-specific settings.
    /// </summary>
    class UniFiBasePreMeasurementInfo : PreMeasurementInfo
    {
        #region primitive accessors
        /// <summary>
        /// Use this property to get and set setting.
        /// </summary>
        public bool hasSubConnected
        {
            get { return m_hasSubConnected; }
            set { m_hasSubConnected = value; }
        }
        bool m_hasSubConnected;

        /// <summary>
        /// Use this property to get and set setting.
        /// </summary>
        public bool left
        {
            get { return m_left; }
            set { m_left = value; }
        }
        bool m_left;

        /// <summary>
        /// Use this property to get and set setting.
        /// </summary>
        public bool right
        {
            get { return m_right; }
            set { m_right = value; }
        }
        bool m_right;
        #endregion

        /// <summary>
        /// All three flags start false until a device query sets them.
        /// </summary>
        public UniFiBasePreMeasurementInfo()
        {
            hasSubConnected = false;
            left = false;
            right = false;
        }
    }
}
