// Stand-in for the EasyJoystick on-screen stick: a component whose axis the host sets.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public Vector2 JoystickAxis;
}
