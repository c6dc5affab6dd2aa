using UnityEngine;

/// <summary>
/// Launch state of a fighter: while isLaunching, FixedPlayer1/2 allow jumping but not walking.
/// </summary>
public class PlayerLauncher : MonoBehaviour
{
    public bool isLaunching;
}
