namespace Cymetec
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Cymetec.Platform.MessagePack;

    /// <summary>
    /// Keeps each batch as one file of its msgpack bytes, named by its id, in a folder under
    /// persistentDataPath, so unsent batches survive a restart.
    /// </summary>
    public class FileBasedEventBatchRepository : IEventBatchRepository
    {
        private const string batchFileExtension = ".batch";
        private readonly string folder;

        public FileBasedEventBatchRepository()
        {
            // The path is read here, on the main thread; the worker thread uses the repository later.
            folder = Path.Combine(UnityEngine.Application.persistentDataPath, "Cymetec.Analytics.Batches");
            Directory.CreateDirectory(folder);
        }

        public string Persist(EventBatch batch)
        {
            string id = Guid.NewGuid().ToString("N");
            File.WriteAllBytes(PathOf(id), batch.Serialize());
            return id;
        }

        public void Delete(string id)
        {
            string path = PathOf(id);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// A snapshot of the ids, oldest first, so batches stored or deleted while the caller loops
        /// do not disturb it.
        /// </summary>
        public IEnumerable<string> PersistedBatches
        {
            get
            {
                FileInfo[] files = new DirectoryInfo(folder).GetFiles("*" + batchFileExtension);
                Array.Sort(files, (a, b) => a.LastWriteTimeUtc.CompareTo(b.LastWriteTimeUtc));
                List<string> ids = new List<string>(files.Length);
                foreach (FileInfo file in files)
                {
                    ids.Add(Path.GetFileNameWithoutExtension(file.Name));
                }
                return ids;
            }
        }

        /// <summary>
        /// Null when the file is missing, unreadable or not a msgpack event batch.
        /// </summary>
        public byte[] Get(string id)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(PathOf(id));
                MsgPackSerializer.Deserialize<EventBatch>(bytes);
                return bytes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string PathOf(string id)
        {
            return Path.Combine(folder, id + batchFileExtension);
        }
    }
}
