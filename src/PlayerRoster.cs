/// <summary>
/// Who a fighter or stat entry belongs to; Null is the Winner while no one has won.
/// </summary>
public enum PlayerRoster
{
    Null,
    P1,
    P2
}
