/// <summary>
/// Names sent as TrackingEvent.sub6 (a string) through ToString().
/// </summary>
public enum TrackingEventSub6
{
	success,
	fail,
	yes,
	claim
}
