/*
 * Card selector panel with no behaviour added to its base.
 */
using UnityEngine;

public class FreeCoinsPanelController : CardSelectorPanel {
}
