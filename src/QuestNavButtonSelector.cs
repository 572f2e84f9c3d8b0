/*
 * Each time this object is enabled, it chooses which quest nav button to show from runtime config
 * and the player's completed-level count, then spaces the neighboring transforms. Platform quests
 * win when game services support quests and both their flag and level threshold pass. Otherwise
 * daily quests are checked the same way.
 */
using UnityEngine;
using ZenteNix.GameServices;


public class QuestNavButtonSelector : MonoBehaviour
{
  [SerializeField]
  private GameObject _dailyQuestsNavButton;
  
  [SerializeField]
  private GameObject _platformQuestsNavButton;
  
  [SerializeField]
  private Transform _leftNeighbor;
  
  [SerializeField]
  private Transform _rightNeighbor;
  
  [SerializeField]
  private float _activeNeighborDistance = 3.5f;
  
  [SerializeField]
  private float _inactiveNeighborDistance = 2.5f;
  
  private void OnEnable()
  {
    var rc = PlayerSingleton.Get<RuntimeConfiguration>();
    var completedLevels = PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels();
    
    if (ZenteNix.GameServices.GameServices.Instance.SupportsQuests &&
        rc.GetBoolValue("PlatformQuests.Enabled", false) &&
        completedLevels >= rc.GetIntValue("PlatformQuests.MinCompletedLevels", 0))
    {
      _dailyQuestsNavButton.SetActive(false);
      _platformQuestsNavButton.SetActive(true);
      _leftNeighbor.SetX(-1f * _activeNeighborDistance);
      _rightNeighbor.SetX(_activeNeighborDistance);
    }
    else if (rc.GetBoolValue("DailyQuests.Enabled", false) &&
             completedLevels >= rc.GetIntValue("DailyQuests.MinCompletedLevels", 0))
    {
      _dailyQuestsNavButton.SetActive(true);
      _platformQuestsNavButton.SetActive(false);
      _leftNeighbor.SetX(-1f * _activeNeighborDistance);
      _rightNeighbor.SetX(_activeNeighborDistance);
    }
    else
    {
      // Neither qualifies, which is the case when both flags are missing, since they default to
      // false. Both buttons hide, and the neighbors move in to ±2.5 from ±3.5 by default.
      _dailyQuestsNavButton.SetActive(false);
      _platformQuestsNavButton.SetActive(false);
      _leftNeighbor.SetX(-1f * _inactiveNeighborDistance);
      _rightNeighbor.SetX(_inactiveNeighborDistance);
    }
  }
}
