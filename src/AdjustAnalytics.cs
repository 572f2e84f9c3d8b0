/*
 * Sends Adjust events by looking up each string id in the serialized Events table to get its
 * token; economy events also carry revenue and a receipt.
 */
using System;
using System.Linq;
using com.adjust.sdk;
using UnityEngine;

public class AdjustAnalytics : MonoBehaviour
{
    public static AdjustAnalytics Instance { get; private set; }
    public EventMapping[] Events;

    public void SendEvent(string eventId)
    {
        Adjust.trackEvent(CreateEvent(eventId));
    }

    public void SendEconomyEvent(string eventId, double amount, string currency, string receipt, string transactionId)
    {
        var ev = CreateEvent(eventId);

        // An unmapped id goes on as a null event, as in SendEvent.
        if (ev != null)
        {
            ev.setRevenue(amount, currency);
            ev.setReceipt(receipt, transactionId);
        }

        Adjust.trackEvent(ev);
    }

    private AdjustEvent CreateEvent(string eventId)
    {
        // The first mapping with the id wins; no mapping or a null token gives null.
        var eventMapping = Events.FirstOrDefault(x => x.EventId == eventId);

        return eventMapping != null && eventMapping.Token != null ? new AdjustEvent(eventMapping.Token) : null;
    }

    private void Awake()
    {
        // The first instance to wake keeps Instance; later ones leave it alone.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    [Serializable]
    public class EventMapping
    {
        public string EventId;

        public string AndroidToken;

        public string IosToken;

        public string AmazonToken;

        public string Token
        {
            get
            {
                // Returns the Android token on every platform.
                return this.AndroidToken;
            }
        }
    }
}
