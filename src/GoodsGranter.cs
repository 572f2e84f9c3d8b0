using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A service object that retrieves goods that are waiting to be redeemed from various servers.
/// 
/// Presently, interacts with ClientStore to find goods that were purchased or restored from
/// an app store, and ZenteNix.Unity.SSAPI to find goods that were granted by the server (for example,
/// because the player completed a mission).
/// </summary>
public class GoodsGranter : MonoBehaviour
{
    /// <summary>
    /// Set of delegates that are called when goods are granted.
    /// </summary>
    public Action<List<GrantedGood>> GoodsGranted { get; set; }

    /// <summary>
    /// If set to false, ClientStore will not be queried for granted items.
    /// </summary>
    public bool QuerySoomla = true;

    /// <summary>
    /// If set to false, ZenteNix servers will not be queried for granted items.
    /// </summary>
    public bool QuerySSAPI = true;

    // Flag if the GrantGoods method has been called but not finished
    private bool grantInProgress = false;
    /// <summary>
    /// Each flag is true while its stage is outstanding. Only the matching callback clears it, and
    /// GrantFinished runs once both are false.
    /// </summary>
    private bool waitingForSoomla = false;
    private bool waitingForSSAPI = false;

    // Accumulated goods granted by calls to Soomla or SSAPI, but not yet announced
    private List<GrantedGood> grantedGoods = new List<GrantedGood>();

    /// <summary>
    /// Asynchronously gather a set of goods that have been granted. Call GoodsGranted delegates
    /// when this operation has completd.
    /// 
    /// Goods may be granted to the player for many reasons, for example,
    /// * An app store purchase Transaction results in the granting of the purchased goods to the user.
    /// * An app store restore Transaction results in the re-granting of the purchased goods.
    /// * Late transactions may complete on new sessions, requiring their goods to be granted.
    /// * A mission completion results in the granting of the rewards of that mission. This grant may
    /// be issued from the client or server.
    /// </summary>
    public void GrantGoods()
    {
        // Asynchronous granting allows us to aggregate pending goods from multiple servers.
        if (grantInProgress)
            return;
        // Set the flags before any request goes out, so a callback that completes synchronously
        // still sees the other stage as pending and does not finish early.
        grantInProgress = true;
        waitingForSoomla = QuerySoomla;
        waitingForSSAPI = QuerySSAPI;
        // No earlier grant can still be collecting here, because the guard above returned while
        // one was in progress. So this only drops goods that were already announced.
        grantedGoods.Clear();

        // This branch is reached only when both Query flags are false. It announces an empty list
        // at once.
        if (HasFinished())
        {
            GrantFinished();
        }
        else
        {
            // Request goods from servers for which we have not yet gathered them.
            if (QuerySoomla)
                RestoreSoomlaTransactions();
            if (QuerySSAPI)
                QueryGrantServer();
        }
    }

    /// <summary>
    /// Restores transactions from the client platform's app store.
    /// </summary>
    private void RestoreSoomlaTransactions()
    {
        // Subscribe before starting the restore, so a completion raised during RestoreTransactions
        // is not missed.
        GetComponent<ClientStore>().TransactionsRestored += OnTransactionsRestored;
        GetComponent<ClientStore>().RestoreTransactions();
    }

    /// <summary>
    /// Call back invoked when ClientStore restore all complete. Completes Soomla grant
    /// stage of GrantGoods.
    /// </summary>
    /// <param name="restoredItems">IDs of items that were restored</param>
    private void OnTransactionsRestored(List<string> restoredItems)
    {
        // Unsubscribe so that restores started elsewhere do not clear waitingForSoomla or finish a
        // later grant.
        GetComponent<ClientStore>().TransactionsRestored -= OnTransactionsRestored;
        grantedGoods.AddRange(restoredItems.Select(id => new GrantedGood(id, GrantedGood.TYPE_DECK, id)));
        waitingForSoomla = false;
        if (HasFinished())
            GrantFinished();
    }

    /// <summary>
    /// Check with the ZenteNix servers to find goods that have been granted for completion
    /// of mission objectives.
    /// </summary>
    private void QueryGrantServer()
    {
        ZenteNix.Unity.SSAPI.SSAPI.GetGrants(OnGrantServerResponse);
    }

    /// <summary>
    /// Call back invoked when goods are returned from the grant server. Accumulates
    /// goods, and triggers redemption of these goods. Completes SSAPI stage of GrantGoods.
    /// </summary>
    /// <param name="result">Result of the GrantServer request, with goods to be granted or an error message.</param>
    private void OnGrantServerResponse(ZenteNix.Unity.SSAPI.GetGrantsRequest.Result result)
    {
        if (result.Success)
        {
            // Goods are kept whether or not redemption succeeds. The announcement does not wait on
            // RedeemGrants.
            grantedGoods.AddRange(result.GrantedGoods);
            // Redeem grants
            if (result.GrantedGoods.Count > 0)
            {
                ZenteNix.Unity.SSAPI.SSAPI.RedeemGrants(
                    null,       // We aren't interested in waiting for a response.
                    result.GrantedGoods.Select((GrantedGood gg) => { return gg.ID; })
                );
            }
        }
        else
        {
            Debug.Log("SSAPI.GetGrants failure: " + result.Error);
        }
        // This is cleared on failure as well, so a failed request still lets GrantGoods finish
        // instead of blocking every later call.
        waitingForSSAPI = false;
        if (HasFinished())
            GrantFinished();
    }

    /// <summary>
    /// Check if both stages of GrantGoods are complete
    /// </summary>
    /// <returns>True if GrantGood operation has finished</returns>
    private bool HasFinished()
    {
        return !waitingForSoomla && !waitingForSSAPI;
    }

    /// <summary>
    /// Finish GrantGoods operation. Call into any delegates with the bundle of granted
    /// goods.
    /// </summary>
    private void GrantFinished()
    {
        // Clear this before calling the delegates, so a handler can start a new GrantGoods.
        grantInProgress = false;
        if (GoodsGranted != null)
        {
            // Handlers receive the internal list. The next GrantGoods clears it, so they should
            // copy anything they keep.
            GoodsGranted(grantedGoods);
        }
    }
}
