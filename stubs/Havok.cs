/*
 * Stand-in for the managed types of the outside Havok animation SDK, which can't be had here. These
 * are plain data holders with only the members that the editor and hkaAnnotationTrackUtils read;
 * the host (or a test) fills them in code. Nothing here loads, decompresses or plays animation data.
 */
using System.Collections.Generic;

namespace Havok
{
    /// <summary>
    /// A loaded animation file: the bindings that tie its animations to a skeleton.
    /// </summary>
    public class hkaAnimationContainer
    {
        /// <summary>
        /// The file's bindings; a clip picks one by its AnimationBindingIdx.
        /// </summary>
        public List<hkaAnimationBinding> m_bindings = new List<hkaAnimationBinding>();
    }

    /// <summary>
    /// Ties one animation to a skeleton.
    /// </summary>
    public class hkaAnimationBinding
    {
        /// <summary>
        /// The bound animation, or null when the binding has none.
        /// </summary>
        public hkaAnimation m_animation;
    }

    /// <summary>
    /// One animation: its extracted root motion and its annotation tracks.
    /// </summary>
    public class hkaAnimation
    {
        /// <summary>
        /// The extracted root motion, or null when the animation has none.
        /// </summary>
        public hkaAnimatedReferenceFrame m_extractedMotion;

        /// <summary>
        /// One annotation track for each animated track, in track order.
        /// </summary>
        public List<hkaAnnotationTrack> m_annotationTracks = new List<hkaAnnotationTrack>();
    }

    /// <summary>
    /// Extracted motion of any kind. Kinds other than hkaDefaultAnimatedReferenceFrame hold no
    /// samples that the editor can count.
    /// </summary>
    public class hkaAnimatedReferenceFrame
    {
    }

    /// <summary>
    /// Extracted motion stored as one sample a frame.
    /// </summary>
    public class hkaDefaultAnimatedReferenceFrame : hkaAnimatedReferenceFrame
    {
        /// <summary>
        /// The motion samples, each (x, y, z, angle).
        /// </summary>
        public List<float[]> m_referenceFrameSamples = new List<float[]>();
    }

    /// <summary>
    /// The annotations of one track.
    /// </summary>
    public class hkaAnnotationTrack
    {
        /// <summary>
        /// A named event at a time in the animation.
        /// </summary>
        public class Annotation
        {
            /// <summary>
            /// The time of the event, in seconds from the start of the animation.
            /// </summary>
            public float m_time;

            /// <summary>
            /// The event's name.
            /// </summary>
            public string m_text;
        }

        /// <summary>
        /// The track's annotations, in the order they were stored.
        /// </summary>
        public List<Annotation> m_annotations = new List<Annotation>();
    }
}
