using UnityEngine;

/// <summary>The "BoardScene" scene: a round.</summary>
public static partial class World
{
    private static void BuildBoard()
    {
        GameObject root = ScreenRoot(BoardScene);
        root.SetActive(true);
    }
}
