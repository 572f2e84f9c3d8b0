/*
 * After a successful game services login, opens the leaderboards screen.
 */
using ZenteNix.GameServices;

public class LeaderboardsButtonController : GameServicesNavButton {
    protected override void OnSuccessfulClick() {
        GameServices.Instance.ShowLeaderboards();
    }
}
