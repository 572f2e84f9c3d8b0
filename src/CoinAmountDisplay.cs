/*
 * Shows a coin total and animates the chest and text around it. The total follows coins reported
 * by an optional receiver, and every change to Amount rewrites the text. The pulse, loss and
 * receive clips play on this object's Animation component, and each is skipped when the component
 * or clip is missing.
 */
using System.Collections;

using ZenteNix.Unity.Animation;
using UnityEngine;

using ZenteNix.Unity;

public class CoinAmountDisplay: MonoBehaviour {
    #region Linked Values
    public CoinReceiver Receiver;
    public TextFormatter Text;
    public GameObject Chest;
    public AnimationClip PulseAnim;
    public AnimationClip LossAnim;
    public AnimationClip ReceiveAnim;
    public GameObject FxPrefab;
    #endregion
    #region Components
    private int __amount = 0;
    public int Amount {
        get { return __amount; }
        set {
            __amount = value;
            UpdateText(__amount);
        }
    }
    #endregion
    #region State
    bool pulsing = false;
    Vector3 originalTextScale;
    #endregion

    public void ResetDisplay() {
        Chest.transform.localScale = Vector3.one;
        Chest.transform.localRotation = Quaternion.identity;
        // The text scale is recorded in Start and is zero before then, so this leaves the text
        // alone until Start has run.
        if(originalTextScale.sqrMagnitude > 0f) {
            Text.transform.localScale = originalTextScale;
        }
    }

    public void StartPulse() {
        // The pulsing flag turns a repeated start or stop into a no-op.
        if(!pulsing) {
            pulsing = true;
            if(GetComponent<Animation>() != null && PulseAnim != null) {
                GetComponent<Animation>().PlayClip(PulseAnim);
                GetComponent<Animation>()[PulseAnim.name].wrapMode = WrapMode.Loop;
            }
        }
    }

    public void StopPulse(bool immediate) {
        if(pulsing) {
            pulsing = false;
            if(GetComponent<Animation>() != null && PulseAnim != null) {
                // Switching to Clamp lets the looping pulse end after its current pass, while
                // immediate ends it now.
                GetComponent<Animation>()[PulseAnim.name].wrapMode = WrapMode.Clamp;

                if(immediate) {
                    GetComponent<Animation>().FinishCurrent();
                }
            }
        }
    }

    public IEnumerator AnimateLoss() {
        if(GetComponent<Animation>() != null && LossAnim != null) {
            GetComponent<Animation>().PlayClip(LossAnim);

            int originalAmount = Amount;
            while(GetComponent<Animation>().IsPlaying(LossAnim.name)) {
                // The amount drains linearly with the clip's progress; for example, 200 coins at
                // normalized time 0.25 shows 150. After the clip ends, it is set to exactly 0.
                Amount = (int)(originalAmount * (1f - GetComponent<Animation>()[LossAnim.name].normalizedTime));
                yield return 0;
            }
            Amount = 0;
        }
    }

    void OnEnable() {
        transform.localScale = Vector3.one;
    }

    void Start() {
        originalTextScale = Text.transform.localScale;

        if(Receiver != null) {
            Receiver.ReceivedCoins += OnReceivedCoins;
        }

        UpdateText(Amount);
    }

    void OnReceivedCoins(int coins) {
        // Every report changes the total, including zero or negative ones, but only a gain plays
        // the receive clip and spawns the effect at this display's position.
        Amount += coins;
        if(coins > 0) {
            if(GetComponent<Animation>() != null && ReceiveAnim != null) {
                GetComponent<Animation>().PlayClip(ReceiveAnim);
            }
            if(FxPrefab != null) {
                var fx = FxPrefab.InstantiateChild(null);
                fx.transform.position = transform.position;
            }
        }
    }

    #region Implementation

    private void UpdateText(int amount) {
        if(Text != null) {
            Text.SetTextByParams(__amount);
        }
    }
    #endregion
}
