namespace LanroRen
{
    /// <summary>
    /// A reference to the object that a scratch pad shows, or to nothing.
    /// </summary>
    public class hkNodeRef
    {
        /// <summary>
        /// The referenced object, or null.
        /// </summary>
        private object m_target;

        /// <summary>
        /// Makes a reference to target, which may be null.
        /// </summary>
        public hkNodeRef(object target)
        {
            m_target = target;
        }

        /// <summary>
        /// Returns the referenced object, or null when it refers to nothing. A reference holds one
        /// object, at index 0.
        /// </summary>
        public object QuickDeref(int index)
        {
            return m_target;
        }
    }
}
