using System.Collections;

namespace LanroRen
{
    /// <summary>
    /// The data the tool shares between its panes.
    /// </summary>
    public static class hkDataStore
    {
        /// <summary>
        /// The tool's settings.
        /// </summary>
        public static hkConfig Config { get; } = new hkConfig();

        /// <summary>
        /// The loaded Havok.hkaAnimationContainer objects keyed by file name. A name that is not
        /// loaded gives null.
        /// </summary>
        public static Hashtable AnimationContainers { get; } = new Hashtable();
    }
}
