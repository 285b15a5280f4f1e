using System.IO;

namespace LanroRen
{
    /// <summary>
    /// One clip of the tool: its properties, and where its Havok animation is found.
    /// </summary>
    public class hkAnimation
    {
        /// <summary>
        /// True when the clip is added on top of another instead of played alone.
        /// </summary>
        public bool IsAdditive { get; set; }

        /// <summary>
        /// The clip's length in seconds.
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// The number of animated tracks.
        /// </summary>
        public int TrackCount { get; set; }

        /// <summary>
        /// The clip's file, and its key in hkDataStore.AnimationContainers.
        /// </summary>
        public string FullFileName { get; set; }

        /// <summary>
        /// The index of the clip's binding in its container.
        /// </summary>
        public int AnimationBindingIdx { get; set; }

        /// <summary>
        /// The up axis, (x, y, z).
        /// </summary>
        public float[] Up { get; set; }

        /// <summary>
        /// The forward axis, (x, y, z).
        /// </summary>
        public float[] Forward { get; set; }

        /// <summary>
        /// Returns the clip's name: its file name without the folder.
        /// </summary>
        public override string ToString()
        {
            return Path.GetFileName(FullFileName);
        }
    }
}
