namespace Cymetec
{
    using System.Collections.Generic;

    /// <summary>
    /// One analytics event as it goes to the collector inside an EventBatch.
    /// </summary>
    public class Event
    {
        public int EventType;
        public string Name;
        public Dictionary<string, object> Parameters;
        public int Priority;
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public long Time;
        /// <summary>
        /// Set by EventBatch.RemoveDuplicates: the position of this event among the batch's events
        /// with the same name and time.
        /// </summary>
        public int DupeIndex;
    }
}
