namespace Cymetec
{
    using System.Collections.Generic;
    using Cymetec.Platform.MessagePack;

    /// <summary>
    /// The events of one post to the collector, with the device token, session and sequence
    /// number. It goes on the wire and to disk as msgpack.
    /// </summary>
    public class EventBatch
    {
        public List<Event> Events = new List<Event>();
        public int BuildType;
        public string Session;
        public string DeviceToken;
        public int Sequence;

        /// <summary>
        /// The copy has its own Events list, so clearing this batch's list leaves the copy intact.
        /// </summary>
        public EventBatch Clone()
        {
            EventBatch copy = (EventBatch)MemberwiseClone();
            copy.Events = new List<Event>(Events);
            return copy;
        }

        /// <summary>
        /// Drops each event that repeats an earlier one exactly (type, name, time, priority and
        /// parameters), and numbers the events left that share a name and time through DupeIndex
        /// (0, 1, 2...), so the collector can tell them apart.
        /// </summary>
        public void RemoveDuplicates()
        {
            List<Event> kept = new List<Event>(Events.Count);
            foreach (Event e in Events)
            {
                int dupeIndex = 0;
                bool isCopy = false;
                foreach (Event k in kept)
                {
                    if (k.Name != e.Name || k.Time != e.Time)
                    {
                        continue;
                    }
                    if (IsSame(k, e))
                    {
                        isCopy = true;
                        break;
                    }
                    dupeIndex++;
                }
                if (!isCopy)
                {
                    e.DupeIndex = dupeIndex;
                    kept.Add(e);
                }
            }
            Events = kept;
        }

        public byte[] Serialize()
        {
            return MsgPackSerializer.SerializeObject(this);
        }

        private static bool IsSame(Event a, Event b)
        {
            if (a.EventType != b.EventType || a.Priority != b.Priority)
            {
                return false;
            }
            if (a.Parameters == null || b.Parameters == null)
            {
                return a.Parameters == b.Parameters;
            }
            if (a.Parameters.Count != b.Parameters.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, object> p in a.Parameters)
            {
                object other;
                if (!b.Parameters.TryGetValue(p.Key, out other) || !object.Equals(p.Value, other))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
