/// <summary>
/// TrackingEvent.evt. none is the value of events that set no type.
/// </summary>
public enum TrackingEventType
{
	none,
	change_bet,
	win_freq,
	spin
}
