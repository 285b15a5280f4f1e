using System;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// The base of the tool's scratch pads: a pad shows one object of its type, picked by
    /// "SelectionChanged" messages.
    /// </summary>
    public class hkScratchPadBase : UserControl
    {
        /// <summary>
        /// The shown object; it refers to nothing until an object of the pad's type is selected.
        /// </summary>
        protected hkNodeRef m_nodeRef = new hkNodeRef(null);

        /// <summary>
        /// The type of object the pad shows.
        /// </summary>
        private Type m_nodeType;

        /// <summary>
        /// The pad's bar, which shows the object's name.
        /// </summary>
        private hkScratchPadBar m_bar;

        /// <summary>
        /// Rebuilds the pad for a newly shown object.
        /// </summary>
        private Action m_populate;

        /// <summary>
        /// Updates the pad when the shown object is selected again.
        /// </summary>
        private Action m_refresh;

        /// <summary>
        /// Sets the type of object the pad shows, its bar, and what rebuilds and refreshes it.
        /// </summary>
        protected void Init(Type nodeType, hkScratchPadBar bar, Action populate, Action refresh)
        {
            m_nodeType = nodeType;
            m_bar = bar;
            m_populate = populate;
            m_refresh = refresh;
        }

        /// <summary>
        /// Points the pad at the object of a "SelectionChanged" message when it is of the pad's
        /// type, shows its name and populates the pad, or refreshes it when it is already shown.
        /// Other messages and objects leave the pad as it is.
        /// </summary>
        public virtual object OnMessage(object sender, string message, object parm1, object parm2, object parm3)
        {
            if (message == "SelectionChanged" && m_nodeType.IsInstanceOfType(parm1))
            {
                bool alreadyShown = m_nodeRef.QuickDeref(0) == parm1;
                m_nodeRef = new hkNodeRef(parm1);
                m_bar.NameTextBox.Text = parm1.ToString();
                if (alreadyShown)
                {
                    m_refresh();
                }
                else
                {
                    m_populate();
                }
            }
            return null;
        }
    }
}
