using UnityEngine;

/// <summary>The "CardSelector" scene: the lobby.</summary>
public static partial class World
{
    private static void BuildLobby()
    {
        GameObject root = ScreenRoot(LobbyScene);
        root.SetActive(true);
    }
}
