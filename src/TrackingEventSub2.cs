/// <summary>
/// TrackingEvent.sub2. none is the value of events that set no sub2, so they never read as level_up.
/// </summary>
public enum TrackingEventSub2
{
	none,
	level_up,
	gift
}
