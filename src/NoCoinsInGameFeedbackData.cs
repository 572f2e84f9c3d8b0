/*
 * A spinner feedback type with no data of its own beyond the base class.
 */
using UnityEngine;

public class NoCoinsInGameFeedbackData : SpinnerInGameFeedbackData
{
}
