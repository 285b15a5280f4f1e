using System.Collections.Generic;
using System.Linq;

using Havok;

namespace LanroRen
{
    /// <summary>
    /// Finds the annotations of a clip's Havok animation.
    /// </summary>
    public static class hkaAnnotationTrackUtils
    {
        /// <summary>
        /// Returns every annotation of the clip's animation, track by track in order. Gives an
        /// empty array when the clip is null or its container, binding or animation is missing.
        /// </summary>
        public static hkaAnnotationTrack.Annotation[] FindAllAnnotations(hkAnimation anim)
        {
            hkaAnimationContainer container = anim == null ? null : hkDataStore.AnimationContainers[anim.FullFileName] as hkaAnimationContainer;
            if (container == null || anim.AnimationBindingIdx >= container.m_bindings.Count
                || container.m_bindings[anim.AnimationBindingIdx] == null
                || container.m_bindings[anim.AnimationBindingIdx].m_animation == null)
            {
                return new hkaAnnotationTrack.Annotation[0];
            }
            List<hkaAnnotationTrack> tracks = container.m_bindings[anim.AnimationBindingIdx].m_animation.m_annotationTracks;
            return tracks.SelectMany(track => track.m_annotations).ToArray();
        }

        /// <summary>
        /// Returns the clip's annotations whose text equals name exactly.
        /// </summary>
        public static hkaAnnotationTrack.Annotation[] FindAnnotationsByName(hkAnimation anim, string name)
        {
            return FindAllAnnotations(anim).Where(annotation => annotation.m_text == name).ToArray();
        }
    }
}
