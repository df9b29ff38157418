// Stand-in for the touch input add-on (TouchController, TouchZone): a zone reports whether it is pressed
// and the drag since the last frame. HostPress, HostMove and HostRelease are host-only: they play a finger.
using UnityEngine;

public enum TouchCoordSys { Frame }

public class TouchZone
{
	bool pressed;
	Vector2 position, drag;
	public bool UniPressed(bool a, bool b) => pressed;
	public Vector2 GetUniDragDelta(TouchCoordSys coords, bool b)
	{
		Vector2 d = drag;
		drag = Vector2.zero;
		return d;
	}
	public void HostPress(Vector2 at) { pressed = true; position = at; }
	public void HostMove(Vector2 to) { drag = drag + (to - position); position = to; }
	public void HostRelease() => pressed = false;
}

public class TouchController : MonoBehaviour
{
	public TouchZone[] zones = { new TouchZone() };
	public TouchZone GetZone(int id) => zones[id];
}
