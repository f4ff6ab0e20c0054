/// <summary>
/// Names sent as TrackingEvent.sub5 (a string) through ToString().
/// </summary>
public enum TrackingEventSub5
{
	admin,
	tournament,
	progressive
}
