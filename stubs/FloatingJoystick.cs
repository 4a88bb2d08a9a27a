// Stand-in for the Joystick Pack's FloatingJoystick, the on-screen joystick: Direction is the drag's
// offset from where the pointer went down over the handle's range, at most 1 long.
using UnityEngine;

public class FloatingJoystick : MonoBehaviour
{
    public float handleRange = 1f;
    Vector2 m_start;

    public Vector2 Direction { get; private set; }

    public void OnPointerDown(Vector2 position) => m_start = position;

    public void OnDrag(Vector2 position)
    {
        Vector3 offset = new Vector3(position.x - m_start.x, position.y - m_start.y, 0) / handleRange;
        offset = offset.magnitude > 1f ? offset.normalized : offset;
        Direction = new Vector2(offset.x, offset.y);
    }

    public void OnPointerUp() => Direction = new Vector2(0, 0);
}
