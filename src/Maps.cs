/// <summary>
/// The map being played; GameManager.PlaySound turns on its music.
/// </summary>
public enum Maps
{
    Map1,
    Map2
}
