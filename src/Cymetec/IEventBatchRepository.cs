namespace Cymetec
{
    using System.Collections.Generic;

    /// <summary>
    /// Where event batches wait until the collector has them. Used from the background worker.
    /// </summary>
    public interface IEventBatchRepository
    {
        /// <summary>
        /// Stores the batch and returns its id.
        /// </summary>
        string Persist(EventBatch batch);

        void Delete(string id);

        /// <summary>
        /// The ids of the stored batches.
        /// </summary>
        IEnumerable<string> PersistedBatches { get; }

        /// <summary>
        /// The stored batch's msgpack bytes, or null when it is missing or corrupt.
        /// </summary>
        byte[] Get(string id);
    }
}
