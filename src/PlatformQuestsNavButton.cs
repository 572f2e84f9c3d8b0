/*
 * Opens the platform's quest UI when clicked and turns claimed coin rewards into purse credit,
 * analytics counts and a queue of award dialogs shown one at a time. The button's pulse and
 * notification badge follow the quest-activity callback. They are refreshed after initialization,
 * on re-enable, and one frame after the quest UI opens or a reward arrives. When a dialog is
 * hidden it is destroyed and the next queued dialog is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenteNix.GameServices;
using UnityEngine;

public class PlatformQuestsNavButton : GameServicesNavButton
{
  [SerializeField] private CoinAwardDialog _coinAwardDialog;
  [SerializeField] private GameObject _dialogParent;
  [SerializeField] private DailyQuestsNavButtonState _buttonState;

  protected override void OnSuccessfulClick()
  {
    ZenteNix.GameServices.GameServices.Instance.ShowQuestsUI(OnRewardClaimed);
    StartCoroutine(DelayedRefreshState());
  }

  protected override void OnButtonInitialized()
  {
    base.OnButtonInitialized();
    // This flag lets OnEnable refresh only once the button has been set up; enables before
    // initialization do nothing.
    _initializedButton = true;
    RefreshState();
  }

  private void OnEnable()
  {
    if (_initializedButton && Button != null && _buttonState != null)
    {
      RefreshState();
    }
  }

  private void OnRewardClaimed(object rewardData)
  {
    var asDict = rewardData as Dictionary<string, object>;
    object coinReward;
    // Rewards without a "coins" entry are ignored. The unboxing cast throws unless the value is a
    // boxed int, and that exception is caught and logged below, so no coins are granted.
    if (asDict != null && asDict.TryGetValue("coins", out coinReward))
    {
      try
      {
        var coinValue = (int) coinReward;
        if (coinValue > 0)
        {
          PlayerSingleton.Instance.GetComponent<CoinPurse>().ModifyModelCoins(coinValue, false);
          Stats.Count(coinValue, CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_IN, "platform_quests");
          DralaNia.Count("currency_add", "0", "coins", coinValue.ToString(),
            DralaNia.StandardCardSelectFields.AddInl("currency_name", "coins").AddInl("quantity", coinValue)
                  .AddInl("source", "platform_quests"));

          // The dialog is created hidden and queued, so several rewards arriving together are
          // shown one after another.
          var dialog = _coinAwardDialog.InstantiateChild<CoinAwardDialog>(_dialogParent);
          dialog.SetCoinAmount(coinValue);
          dialog.gameObject.SetActive(false);
          _awardQueue.Enqueue(dialog);
          // The queue is only started when no dialog is showing; otherwise the current dialog's
          // hidden handler chains to the next one.
          if (_currentAwardDialog == null)
          {
            StartCoroutine(DelayedRefreshState());
            ShowNextAward();
          }
        }
      }
      catch (System.Exception e)
      {
        Debug.LogException(e);
      }
    }
  }

  private void RefreshState()
  {
    ZenteNix.GameServices.GameServices.Instance.HasQuestActivity(hasActivity =>
    {
      _buttonState.Pulsing = hasActivity;
      Button.NotificationActive = hasActivity;
    });
  }

  private IEnumerator DelayedRefreshState()
  {
    yield return 0; // wait until next frame to refresh
    RefreshState();
  }

  private void ShowNextAward()
  {
    if (_awardQueue.Any())
    {
      _currentAwardDialog = _awardQueue.Dequeue();
      if (_currentAwardDialog != null)
      {
        // The handler destroys the finished dialog and clears the current slot before
        // ShowNextAward, so the next dialog can take its place.
        _currentAwardDialog.DialogHidden += () =>
        {
          Destroy(_currentAwardDialog.gameObject);
          _currentAwardDialog = null;
          ShowNextAward();
        };
        _currentAwardDialog.Show(false);
      }
    }
  }

  private CoinAwardDialog _currentAwardDialog;
  private Queue<CoinAwardDialog> _awardQueue = new Queue<CoinAwardDialog>();
  private bool _initializedButton;
}
