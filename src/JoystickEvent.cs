using UnityEngine;

/// <summary>
/// The on-screen joystick, which Civilian1 looks up.
/// </summary>
public class JoystickEvent : MonoBehaviour {
}
