/*
 * Adds nothing to SpinnerFeedback; it behaves the same under its own type.
 */
using UnityEngine;

public class NoCoinsFeedback : SpinnerFeedback {
}
