using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// The tool's settings by name. It ships the playback settings that the panes read.
    /// </summary>
    public class hkConfig
    {
        /// <summary>
        /// The stored values by setting name.
        /// </summary>
        private Dictionary<string, object> m_values = new Dictionary<string, object>
        {
            { "Playback.TimeDisplayUnits", "Seconds" },
            { "Playback.SamplesPerSecond", 30 },
        };

        /// <summary>
        /// Returns the stored value of the setting.
        /// </summary>
        public object GetValue(string name)
        {
            return m_values[name];
        }

        /// <summary>
        /// Stores a value for the setting. The host then sends "ConfigEdited" so the panes re-read it.
        /// </summary>
        public void SetValue(string name, object value)
        {
            m_values[name] = value;
        }
    }
}
