/*
 * Creates the coin-store dialog lazily and uses a JSON runtime setting to decide which dialog
 * prefab to use and which slot list to pass it. On the first Show it parses the "StoreConfig"
 * value into a dictionary, or uses an empty one when the value is missing or unparsable. The
 * "layout" entry then picks a mapped prefab, or DefaultDialog otherwise, and the instance's four
 * lifecycle callbacks are forwarded to this controller's own. Every Show re-selects the slot list
 * and re-initializes the dialog before showing it, and Active and DidPurchase read false until the
 * dialog exists.
 */
using AmplitudeNS.MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuyCoinsDialogController : MonoBehaviour
{
    public BuyCoinsDialogController.DialogMapping[] Dialogs;
    public BuyCoinsDialog DefaultDialog;
    private BuyCoinsDialog _dialog;
    /// <summary>
    /// Parsed once on the first Show; later Shows reuse it without reading the runtime setting
    /// again.
    /// </summary>
    private Dictionary<string, object> _storeConfig;

    public Action DialogOpened { get; set; }

    public Action DialogShown { get; set; }

    public Action DialogClosed { get; set; }

    public Action DialogHidden { get; set; }

    public bool Active
    {
        get
        {
            if ((UnityEngine.Object) this._dialog != (UnityEngine.Object) null)
                return this._dialog.Active;
            return false;
        }
    }

    public bool DidPurchase
    {
        get
        {
            if ((UnityEngine.Object) this._dialog != (UnityEngine.Object) null)
                return this._dialog.DidPurchase;
            return false;
        }
    }

    public void Show(bool immediate = false)
    {
        // The prefab choice and event wiring happen once; after that the same instance is reused
        // and only its slots change.
        if ((UnityEngine.Object) this._dialog == (UnityEngine.Object) null)
        {
            string str = PlayerSingleton.Get<RuntimeConfiguration>().GetValue("StoreConfig", (string) null);
            if (str != null)
            {
                try
                {
                    this._storeConfig = Json.Deserialize(str) as Dictionary<string, object>;
                }
                catch (Exception ex)
                {
                    // A parse failure is logged and then handled like a missing setting, ending in
                    // an empty dictionary.
                    Debug.LogException(ex);
                }
            }
            if (this._storeConfig == null)
                this._storeConfig = new Dictionary<string, object>();
            string selectedLayoutKey = this._storeConfig.ContainsKey("layout") ? this._storeConfig["layout"] as string : (string) null;
            // When no mapping's Id equals the layout key, DefaultDialog is instantiated instead.
            BuyCoinsDialogController.DialogMapping dialogMapping = ((IEnumerable<BuyCoinsDialogController.DialogMapping>) this.Dialogs).FirstOrDefault<BuyCoinsDialogController.DialogMapping>((Func<BuyCoinsDialogController.DialogMapping, bool>) (x => x.Id == selectedLayoutKey));
            BuyCoinsDialog prefab = dialogMapping == null ? this.DefaultDialog : dialogMapping.Dialog;
            this._dialog = GameObjectUtils.InstantiateChild<BuyCoinsDialog>(prefab, this.gameObject);
            this._dialog.DialogOpened += new Action(this.OnDialogOpened);
            this._dialog.DialogShown += new Action(this.OnDialogShown);
            this._dialog.DialogClosed += new Action(this.OnDialogClosed);
            this._dialog.DialogHidden += new Action(this.OnDialogHidden);
        }
        List<object> slotsConfig = (List<object>) null;
        // A player who is not Monetized gets the "first-time-buyer" list when it exists. Everyone
        // else, and first-time buyers with no such list, get "default". With neither list the
        // dialog gets an empty one, so every slot uses its mapping defaults.
        if (!PlayerSingleton.Get<PlayerStatistics>().Monetized && this._storeConfig.ContainsKey("first-time-buyer"))
            slotsConfig = this._storeConfig["first-time-buyer"] as List<object>;
        if (slotsConfig == null && this._storeConfig.ContainsKey("default"))
            slotsConfig = this._storeConfig["default"] as List<object>;
        if (slotsConfig == null)
            slotsConfig = new List<object>();
        // Runs on every Show, so a change in the Monetized flag between openings changes the slots
        // offered.
        this._dialog.Initialize(slotsConfig);
        this._dialog.Show(immediate);
    }

    public void Hide()
    {
        if (!((UnityEngine.Object) this._dialog != (UnityEngine.Object) null))
            return;
        this._dialog.Hide();
    }

    private void OnDialogOpened()
    {
        if (this.DialogOpened == null)
            return;
        this.DialogOpened();
    }

    private void OnDialogShown()
    {
        if (this.DialogShown == null)
            return;
        this.DialogShown();
    }

    private void OnDialogClosed()
    {
        if (this.DialogClosed == null)
            return;
        this.DialogClosed();
    }

    private void OnDialogHidden()
    {
        if (this.DialogHidden == null)
            return;
        this.DialogHidden();
    }

    [Serializable]
    public class DialogMapping
    {
        public string Id;
        public BuyCoinsDialog Dialog;
    }
}
