// Stand-in for Prime31 Etcetera's Android manager (EtceteraAndroidManager): the events the native
// plug-in raises when the player answers an alert or the review prompt. There is no native alert
// or review prompt here, so nothing raises them.
using System;

#pragma warning disable CS0067 // raised by the native side, which this stand-in does not have
public static class EtceteraAndroidManager
{
	public static event Action askForReviewWillOpenMarketEvent;
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;
}
