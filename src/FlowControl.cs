/// <summary>
/// A switch shared between a star spew and its owner, which turns it off to let the stars go on.
/// </summary>
public class FlowControl
{
	public bool _enabled;
}
