using UnityEngine;

/// <summary>
/// Marks the item spawner in the scene; PlayerDetector looks it up.
/// </summary>
public class SpawnItem : MonoBehaviour
{
}
