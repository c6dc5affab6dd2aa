using UnityEngine;

/// <summary>
/// Item data on a pickup; PlayerDetector reads its type and hands it to the player's slot.
/// </summary>
public class Item : MonoBehaviour
{
    public ItemType itemType;
}
