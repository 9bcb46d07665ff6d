using UnityEngine;

/// <summary>
/// The help table: it plays by HitUp's rules on a fixed board, but never saves, never ends the game
/// and never becomes HitUp.instance.
/// </summary>
public class HitUpDemo : HitUp
{
    // Bottom row first.
    static readonly int[] demoBoard =
    {
        1, 1, 2, 3, 3,
        2, 1, 2, 1, 3,
        3, 3, 2, 1, 2,
        1, 2, 3, 3, 1,
        2, 2, 1, 2, 1,
    };

    // Stands in for HitUp's Awake, so the help table is never the instance.
    void Awake()
    {
    }

    public override void ReNew(bool restore = false)
    {
        Deal(demoBoard, 0);
    }

    protected override void EndMove()
    {
        canClick = true;
    }
}
