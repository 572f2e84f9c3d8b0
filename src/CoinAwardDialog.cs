/*
 * Shows an awarded coin amount: one call pushes the same count into the text localizer as its
 * replacement value and into the success effect.
 */
using System;
using ZenteNix.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CoinAwardDialog : Dialog
{
    
    #region Inspector values
    
    public TextLocalizer CoinAmountLocalizer;
    public PaymentSuccessEffect SuccessEffect;
    
    #endregion // Inspector values

    
    #region Public methods

    /// <summary>
    /// Both receivers get the identical integer, so the text and the effect always show the same
    /// amount.
    /// </summary>
    public void SetCoinAmount(int coinAmount)
    {
        CoinAmountLocalizer.SetReplacements(coinAmount);
        SuccessEffect.SetCoinAmount(coinAmount);
    }
    
    #endregion // Public methods
    
}    
