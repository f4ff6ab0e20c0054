namespace Cymetec
{
    using UnityEngine;

    /// <summary>
    /// Start-up benchmark: each milestone is logged with the real time since start and since the
    /// previous milestone.
    /// </summary>
    public class SPBenchmarker
    {
        private static SPBenchmarker instance;
        private float lastMilestoneTime;

        public static SPBenchmarker Instance
        {
            get { return instance ?? (instance = new SPBenchmarker()); }
        }

        public void MarkMilestone(string milestone)
        {
            float now = Time.realtimeSinceStartup;
            FC.Debug.Log(string.Format("Benchmark: {0} at {1:F3}s (+{2:F3}s)", milestone, now, now - lastMilestoneTime));
            lastMilestoneTime = now;
        }
    }
}
