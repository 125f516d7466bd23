// Stand-in for the touch Joystick script: the stick's position and its tap count, set by the host.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public static Vector2 position;
    public static int tapCount;
}
