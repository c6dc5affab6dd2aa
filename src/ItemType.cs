/// <summary>
/// What a pickup does in PlayerDetector: poison costs HP, mask adds score.
/// </summary>
public enum ItemType
{
    poison,
    mask
}
