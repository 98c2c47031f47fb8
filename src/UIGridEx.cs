using UnityEngine;

/// <summary>
/// The grid used by the story choice menu and the ranking list: lays its children out as UIGrid
/// does (Reposition, repositionNow).
/// </summary>
public class UIGridEx : UIGrid
{
}
