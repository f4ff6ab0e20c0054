/// <summary>
/// TrackingEvent.cat.
/// </summary>
public enum TrackingEventCategory
{
	ftue,
	play,
	tournament,
	debug,
	channel
}
