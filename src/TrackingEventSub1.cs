/// <summary>
/// TrackingEvent.sub1. none is the value of events that set no sub1, so they never read as start.
/// </summary>
public enum TrackingEventSub1
{
	none,
	start,
	fb_connect,
	app_crash,
	startup_time,
	memory_warning,
	memory_warning_startup,
	rate,
	cloud_sync,
	download_time
}
