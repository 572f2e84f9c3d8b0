/*
 * Sets up the Swrve SDK and handles its messages. SwrveInitializer copies platform keys and user
 * details into a SwrveComponent, initialises it and hands it to SwrveManager. SwrveManager
 * registers itself as the SDK's button and message listener, sends named events with current user
 * fields and a timestamp, reports market purchases raised through Stats.TrackedEconomy, and runs
 * deep-link actions from message buttons as a queue of commands. A veil object covers the screen
 * while a message is shown or a game-services login is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Swrve.Messaging;
using ZenteNix.GameServices;
using Soomla.Store;

public class SwrveInitializer : MonoBehaviour
{
	[Serializable]
	public class Settings
	{
		[Serializable]
		public class Platform
		{
			public int GameId;
			public string ApiKey;

			public Platform(Platform other)
			{
				GameId = other.GameId;
				ApiKey = other.ApiKey;
			}
		}

		public Platform IosPlatform;
		public Platform AndroidPlatform;
		public Platform AmazonPlatform;

		public Settings(Settings other)
		{
			IosPlatform = other.IosPlatform;
			AndroidPlatform = other.AndroidPlatform;
			AmazonPlatform = other.AmazonPlatform;
		}

		/// <summary>
		/// Always returns AndroidPlatform; the iOS and Amazon entries are not read here.
		/// </summary>
		public Platform CurrentPlatform
		{
			get
			{
				return AndroidPlatform;
			}
		}
	}

	public bool VerboseIfDebug;
	public Settings PlatformSettings;
	public SwrveComponent Swrve;
	public SwrveManager Manager;
	
	public void Initialize()
	{
		// Does nothing unless the component, settings and manager are all assigned.
		if (Swrve != null && PlatformSettings != null && Manager != null)
		{
			// SDK logging is verbose only in debug builds with VerboseIfDebug set.
			SwrveLog.Verbose = VerboseIfDebug && Debug.isDebugBuild;

			Settings.Platform platform = PlatformSettings.CurrentPlatform;
			Swrve.GameId = platform.GameId;
			Swrve.ApiKey = platform.ApiKey;
			// The install id serves as the Swrve user id.
			Swrve.Config.UserId = PlayerSingleton.Get<Identity>().InstallId;
			Swrve.Config.AppVersion = CurrentBundleVersion.version;
			Swrve.Config.PushNotificationEnabled = true;
			
            Swrve.Config.AppStore = "google";
			Swrve.Init(Swrve.GameId, Swrve.ApiKey);
			// The manager gets the component only after Init, since it registers listeners on the
			// SDK.
			Manager.Initialize(Swrve);
		}
	}
}

public class SwrveManager : MonoBehaviour, ISwrveCustomButtonListener, ISwrveMessageListener
{
	public GameObject Veil;
	public bool DebugLog;

	/// <summary>
	/// Unix epoch used for the event timestamp.
	/// </summary>
	static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	SwrveComponent swrve;
	/// <summary>
	/// Two separate reasons to show the veil, kept apart so one ending does not hide the veil while
	/// the other still needs it.
	/// </summary>
	bool messageVeilActive, gameServicesVeilActive;

	/// <summary>
	/// Gets or sets the current instance.
	/// </summary>
	public static SwrveManager Instance { get; private set; }

	/// <summary>
	/// Built fresh on each read, so values reflect the current deck at call time.
	/// </summary>
	public static IDictionary<string, object> StandardLevelFields
	{
		get
		{
			return new Dictionary<string, object>
			{
				{ "deck", CommonTaxonomy.CurrentDeckIndex },
				{ "ringo", CommonTaxonomy.CurrentDeckStarIndex }
			};
		}
	}

	public static IDictionary<string, object> StandardUserFields
	{
		get
		{
			return new Dictionary<string, object>
			{
				{ "uid", PlayerSingleton.Get<Identity>().InstallId },
				{ "coins", PlayerSingleton.Get<CoinPurse>().Coins },
				{ "completed_levels", PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() },
				{ "version", CurrentBundleVersion.version }
			};
		}
	}

	/// <summary>
	/// The veil is active while either flag is set.
	/// </summary>
	public bool MessageVeilActive
	{
		set
		{
			messageVeilActive = value;

			if (Veil != null)
			{
				Veil.SetActive(messageVeilActive || gameServicesVeilActive);
			}
		}
	}

	public bool GameServicesVeilActive
	{
		set
		{
			gameServicesVeilActive = value;

			if (Veil != null)
			{
				Veil.SetActive(messageVeilActive || gameServicesVeilActive);
			}
		}
	}

	/// <summary>
	/// Tracks a custom event.
	/// The fields are expected to be dictionaries of key-value pairs;
	/// if you want a "flat" parameterized list of key-value pairs, use Count(eventName, key, value) 
	/// or Count(eventName, key1, value1, key2, value2, ...).
	/// </summary>
	/// <param name="eventName">The custom event's name.</param>
	/// <param name="fields">Additional fields for the event.</param>
	public static void Count(string eventName, IDictionary<string, object> fields = null)
	{
		// Needs Instance, set in Awake; without an initialised SDK only the debug log runs.
		if (Instance.swrve != null)
		{
			// Whole seconds since the Unix epoch, sent as the ts field alongside the caller's
			// fields, which are turned to strings.
			int ts = (int)(DateTime.UtcNow - EPOCH).TotalSeconds;

			// User properties are refreshed before each event.
			UpdateSwrveUser();

			var payload = new Dictionary<string, string>();
			payload.Add(ObjKVPToStringKVP(fields));
			payload.Add("ts", ts.ToString());
			Instance.swrve.SDK.NamedEvent(eventName, payload);
		}

		if (Instance.DebugLog)
		{
			Debug.Log("Swrve: " + eventName + "; fields: " + logFields(fields));
		}
	}

	public void Initialize(SwrveComponent swrve)
	{
		this.swrve = swrve;

		// Registers this object for button actions and message show and dismiss callbacks, and for
		// market purchases raised by Stats.
		swrve.SDK.GlobalCustomButtonListener = this;
		swrve.SDK.GlobalMessageListener = this;

		Stats.TrackedEconomy += OnTrackedEconomy;
	}

	public void OnAction(string customAction)
	{
		try
		{
			// Commands are separated by semicolons with empty pieces dropped, e.g.
			// "adblock=7;requestpushnotifs" becomes two commands.
			ProcessCommands(new Queue<string>(customAction.Split(new [] { ';' },
				StringSplitOptions.RemoveEmptyEntries)));
		}
		catch (Exception e)
		{
			// An exception thrown during processing is logged rather than rethrown.
			Debug.LogError("Caught exception when processing deep link: " + e.Message + "\n" + e.StackTrace);
		}
	}

	public void OnShow(SwrveMessageFormat format)
	{
		MessageVeilActive = true;
	}

	public void OnShowing(SwrveMessageFormat format)
	{
		// nop
	}

	public void OnDismiss(SwrveMessageFormat format)
	{
		MessageVeilActive = false;
	}

	/// <summary>
	/// Runs one command, then recurses on the rest. Matching uses the lower-cased text but values
	/// are read from the original, so SKUs keep their case. Purchases resume the queue only from
	/// their success event, so a failed purchase ends the chain; an unrecognised command also ends
	/// it.
	/// </summary>
	void ProcessCommands(Queue<string> commands)
	{
		if (!commands.Any())
		{
			return;
		}

		string entry = commands.Dequeue();
		string lower = entry.ToLowerInvariant();

		if (lower.StartsWith("purchaseiap", StringComparison.Ordinal))
		{
			// "purchaseIAP=sku" buys that SKU; with no value nothing is bought and the rest of the
			// queue is dropped.
			string[] pieces = entry.Split(new [] { '=' }, StringSplitOptions.RemoveEmptyEntries);

			if (pieces.Length > 1)
			{
				IapRequest purchaseIap = new IapRequest(pieces[1].Trim());
				purchaseIap.PurchaseSucceeded += new EventHandler(delegate(object _, EventArgs __) { ProcessCommands(commands); });
				purchaseIap.Run();
			}
		}
		else if (lower == "achievements")
		{
			// Clears the login-suppression flag so the login goes ahead; it is set again if login
			// fails.
			PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY, false);

			GameServicesVeilActive = true;
			var initializer = new GameServicesInitializer();
			initializer.LoginFinished += OnAchievementsLoginFinished;
			initializer.Start();

			// The queue continues at once, without waiting for the login to finish.
			ProcessCommands(commands);
		}
		else if (lower == "leaderboards")
		{
			PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY, false);

			GameServicesVeilActive = true;
			var initializer = new GameServicesInitializer();
			initializer.LoginFinished += OnLeaderboardsLoginFinished;
			initializer.Start();

			ProcessCommands(commands);
		}
		else if (lower == "deckpackunlock")
		{
			PlayerSingleton.Get<PlayerProgression>().ForceUnlockNextDeckPack();

			ProcessCommands(commands);
		}
		else if (lower.StartsWith("deckpurchase", StringComparison.Ordinal))
		{
			// "deckpurchase=pack,3" splits into deckpurchase, pack and 3: buy SKU pack, then
			// unlock three deck packs.
			string[] pieces = entry.Split(new [] { '=', ',' }, StringSplitOptions.RemoveEmptyEntries);

			if (pieces.Length > 2)
			{
				string sku = pieces[1].Trim();
				int quantity;

                if (int.TryParse(pieces[2].Trim(), out quantity))
				{
					DeckPackPurchaseRequest deckPackPurchase = new DeckPackPurchaseRequest(sku, quantity);
					deckPackPurchase.PurchaseSucceeded += new EventHandler(delegate (object _, EventArgs __) { ProcessCommands(commands); });
					deckPackPurchase.Run();
				}
			}
        }
		else if (lower.StartsWith("adblock", StringComparison.Ordinal))
		{
			string[] pieces = entry.Split(new [] { '=' }, StringSplitOptions.RemoveEmptyEntries);

			if (pieces.Length > 1)
			{
				string value = pieces[1].Trim();
				int days;

				if (value.ToLowerInvariant() == "permanent")
				{
					// "permanent" is treated as 9999 days; an unparsed value becomes 0, and zero
					// or negative days change nothing.
					days = 9999;
				}
				else if (!int.TryParse(value, out days))
				{
					days = 0;
				}

				if (days > 0)
				{
					// Stores AdAvailabilityDate with a time that many days ahead, then destroys
					// the ad banner.
					PlayerSingleton.Get<SeenFlags>().MarkSeen("AdAvailabilityDate", 1, DateTime.UtcNow + TimeSpan.FromDays(days));

					AdMobController.Instance.DestroyBanner();
				}
			}

			// Unlike purchases, the queue continues whatever the value was.
			ProcessCommands(commands);
		}
		else if (lower.StartsWith("requestpushnotifs", StringComparison.Ordinal))
		{
			NotificationSingleton.Get<NotificationManager>().ShowPushNotificationsPrompt();

			ProcessCommands(commands);
		}
    }

    /// <summary>
    /// One store purchase: Run listens for the store's next response and starts the purchase; the
    /// listener removes itself on the first response, success or not.
    /// </summary>
    private class IapRequest
	{
		public event EventHandler PurchaseSucceeded = delegate { };

		private string _sku;
		private ClientStore _store;

		public IapRequest(string sku)
		{
			_sku = sku;
			_store = ClientStoreSingleton.Instance.GetComponent<ClientStore>();
		}

		public void Run()
		{
			_store.OnPurchase += new Action<PaymentResponse>(OnStoreResponse);
			_store.PurchaseItem(_sku);
		}

		protected virtual void OnSuccessfulPurchase(PaymentResponse response)
		{
			// By default, an item the store lists as a consumable unlocks the next deck pack.
			if (_store.Assets.GetConsumableByItemId(response.purchasedItem.ItemId) != null)
			{
				PlayerSingleton.Get<PlayerProgression>().ForceUnlockNextDeckPack();
			}
		}

		private void OnStoreResponse(PaymentResponse response)
		{
			_store.OnPurchase -= new Action<PaymentResponse>(OnStoreResponse);

			if (response.success)
			{
				OnSuccessfulPurchase(response);

				// Logged as buy:swrve_msg:itemId before PurchaseSucceeded lets the command queue
				// continue.
				Stats.Count("buy", "swrve_msg", response.purchasedItem.ItemId);

				PurchaseSucceeded(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// On success unlocks the given number of deck packs instead of doing the consumable check;
	/// zero or a negative quantity unlocks none.
	/// </summary>
	private class DeckPackPurchaseRequest : IapRequest
	{
		private int _quantity;

		public DeckPackPurchaseRequest(string sku, int quantity) : base(sku)
		{
			_quantity = quantity;
		}

		protected override void OnSuccessfulPurchase(PaymentResponse response)
		{
			PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();
			for (int i = 0; i < _quantity; i++)
			{
				progression.ForceUnlockNextDeckPack();
			}
		}
	}

	void OnIAP(PaymentResponse response)
	{
		if (response.success)
        {
            ClientStore clientStore = ClientStoreSingleton.Instance.GetComponent<ClientStore>();

            if (clientStore.Assets.GetConsumableByItemId(response.purchasedItem.ItemId) != null)
			{
				PlayerSingleton.Get<PlayerProgression>().ForceUnlockNextDeckPack();
			}

            Stats.Count("buy", "swrve_msg", response.purchasedItem.ItemId);
        }
	}

	/// <summary>
	/// Unsubscribes itself from that initializer, then shows achievements only if login succeeded.
	/// </summary>
	void OnAchievementsLoginFinished(object sender, EventArgs e)
	{
		(sender as GameServicesInitializer).LoginFinished -= OnAchievementsLoginFinished;

		bool succeeded = (e as GameServicesInitializer.LoginFinishedEventArgs).Succeeded;
		OnAnyLoginFinished(succeeded);

		if (succeeded)
		{
			GameServices.Instance.ShowAchievements();
		}
	}

	void OnLeaderboardsLoginFinished(object sender, EventArgs e)
	{
		(sender as GameServicesInitializer).LoginFinished -= OnLeaderboardsLoginFinished;

		bool succeeded = (e as GameServicesInitializer.LoginFinishedEventArgs).Succeeded;
		OnAnyLoginFinished(succeeded);

		if (succeeded)
		{
			GameServices.Instance.ShowLeaderboards();
		}
	}

	void OnAnyLoginFinished(bool succeeded)
	{
		// Lowers the game-services veil; a failed login sets the suppression flag again.
		GameServicesVeilActive = false;

		if (!succeeded)
		{
			PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY, true);
		}
	}

	/// <summary>
	/// Sends the standard user fields, as strings, as the Swrve user's properties; skipped before
	/// initialisation.
	/// </summary>
	static void UpdateSwrveUser()
	{
		if (Instance.swrve != null)
		{
			Dictionary<string, string> user = new Dictionary<string, string>();
			user.Add(ObjKVPToStringKVP(StandardUserFields));

			Instance.swrve.SDK.UserUpdate(user);
		}
	}

	static IEnumerable<KeyValuePair<string, string>> ObjKVPToStringKVP(IEnumerable<KeyValuePair<string, object>> collection)
	{
		if (collection != null)
		{
			// Values are turned to text with ToString; a null collection gives null.
			return collection.Select(x => new KeyValuePair<string, string>(x.Key, x.Value.ToString()));
		}

		return null;
	}

	static string logFields(IDictionary<string, object> fields)
	{
		// Null fields log as "null", as do null values.
		return fields != null ? string.Join("; ", fields.Select(kvp => kvp.Key + ":" + (kvp.Value != null ? kvp.Value.ToString() : "null")).ToArray()) : "null";
	}

	void Awake()
	{
		// The most recently awoken manager becomes the one the static methods use.
		Instance = this;
	}

	void OnTrackedEconomy(object a, EventArgs e)
	{
		Stats.TrackedEconomyEventArgs args = e as Stats.TrackedEconomyEventArgs;

		if (swrve != null && args != null)
		{
			UpdateSwrveUser();

			MarketItem mi = args.Purchase.MarketItem;
			// Reports the purchase as a Google Play IAP in USD, with the receipt taken from the
			// originalJson and signature extras.
			swrve.SDK.IapGooglePlay(mi.ProductId, mi.Price, "USD", args.Extras["originalJson"], args.Extras["signature"]);
		}
	}
}
