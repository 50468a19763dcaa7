/*
 * Holds delayed messages between entities and hands each one to its receiver through
 * Entity.OnMessage once its due time has passed. DispatchMessage delivers a message at once when
 * the delay is zero or negative, and queues it otherwise. Update must be called each frame to
 * flush the queue. Receivers are looked up by ID through Root.Instance.EntityManager at delivery
 * time, so an entity that no longer resolves simply gets nothing. Times are DateTime ticks, so
 * delays are in 100-nanosecond units.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    /// <summary>
    /// A message is immutable: its five values are set once in the constructor and only exposed
    /// through getters.
    /// </summary>
    public class Message
    {
        protected int m_senderID;
        protected int m_receiverID;
        protected Handle m_messageHandle;
        /// <summary>
        /// Absolute delivery time in DateTime.Now ticks, computed by DispatchMessage as now plus
        /// the delay.
        /// </summary>
        protected long m_dueTime;
        protected object m_extraData;

        public int SenderID
        {
            get { return m_senderID; }
        }

        public int ReceiverID
        {
            get { return m_receiverID; }
        }

        public Handle MessageID
        {
            get { return m_messageHandle; }
        }

        public long DueTime
        {
            get { return m_dueTime; }
        }

        public object ExtraData
        {
            get { return m_extraData; }
        }

        public Message(int senderID, int receiverID, Handle messageHandle, long dueTime, object extraData)
        {
            m_senderID = senderID;
            m_receiverID = receiverID;
            m_messageHandle = messageHandle;
            m_dueTime = dueTime;
            m_extraData = extraData;
        }
    }

    public class DispatchManager
    {
        protected List<Message> m_Messages = new List<Message>();
        /// <summary>
        /// Holds the batch delivered in the last Update; it is rebuilt at the start of every
        /// Update.
        /// </summary>
        protected List<Message> m_SentMessages = new List<Message>();

        public DispatchManager()
        {
        }

        public void Update()
        {
            m_SentMessages.Clear();

            long now = DateTime.Now.Ticks;
            // Iterating a copy lets a receiver's OnMessage call DispatchMessage and add to
            // m_Messages without breaking the enumeration; such new messages wait until the next
            // Update.
            foreach (Message message in m_Messages.ToArray())
            {
                // Strictly earlier than now, so a message due exactly this tick waits one more
                // Update.
                if (message.DueTime < now)
                {
                    Entity receiver = Root.Instance.EntityManager.GetEntityByID(message.ReceiverID);
                    if (receiver != null)
                    {
                        receiver.OnMessage(message);
                    }

                    // The message counts as sent even when no receiver was found, so messages to
                    // missing entities are dropped rather than retried.
                    m_SentMessages.Add(message);
                }
            }

            foreach (Message sent in m_SentMessages)
            {
                m_Messages.Remove(sent);
            }
        }

        public void DispatchMessage(int senderID, int receiverID, Handle messageHandle, long delay, object extraData)
        {
            Message message = new Message(senderID, receiverID, messageHandle, DateTime.Now.Ticks + delay, extraData);

            // With delay 0 or less the message bypasses the queue and OnMessage runs synchronously
            // inside this call.
            if (delay > 0)
            {
                m_Messages.Add(message); 
            }
            else
            {
                Entity receiver = Root.Instance.EntityManager.GetEntityByID(receiverID);
                if (receiver != null)
                {
                    receiver.OnMessage(message);
                }
            }
        }
    }
}
