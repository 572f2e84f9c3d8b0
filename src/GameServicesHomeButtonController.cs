/*
 * After a successful game services login, opens the game services home screen.
 */
using ZenteNix.GameServices;

public class GameServicesHomeButtonController : GameServicesNavButton {
    protected override void OnSuccessfulClick() {
        GameServices.Instance.ShowHome();
    }
}
