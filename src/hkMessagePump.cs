using System.Collections.Generic;

namespace LanroRen
{
    /// <summary>
    /// Carries the tool's messages between its panes and the host. Every receiver gets every
    /// message and decides for itself what to do with it.
    /// </summary>
    public static class hkMessagePump
    {
        /// <summary>
        /// Handles one message; the pump does not read what it returns.
        /// </summary>
        public delegate object MessageReceiver(object sender, string message, object parm1, object parm2, object parm3);

        /// <summary>
        /// The receivers, in the order they were added. They are kept for the program's life.
        /// </summary>
        private static List<MessageReceiver> m_receivers = new List<MessageReceiver>();

        /// <summary>
        /// Adds a receiver that gets every message sent from now on.
        /// </summary>
        public static void AddReceiver(MessageReceiver receiver)
        {
            m_receivers.Add(receiver);
        }

        /// <summary>
        /// Hands the message to every receiver, in the order they were added.
        /// </summary>
        public static void Send(object sender, string message, object parm1, object parm2, object parm3)
        {
            foreach (MessageReceiver receiver in m_receivers.ToArray())
            {
                receiver(sender, message, parm1, parm2, parm3);
            }
        }
    }
}
