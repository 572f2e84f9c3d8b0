/// <summary>
/// Kinds of ad video zone: none, an interstitial, or V4VC.
/// </summary>
public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC
}
