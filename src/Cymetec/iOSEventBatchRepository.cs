/*
 * Stores iOS event batches as files, exactly as its base class does.
 */
namespace Cymetec
{
    public class iOSEventBatchRepository : FileBasedEventBatchRepository
    {
    }
}
