/*
 * Stores a card's used flag. When asked, it recolours the object to the current deck palette's
 * colour for UsedColorType, or to white when unused.
 */
using UnityEngine;

public class CardViewController : MonoBehaviour {
	public bool Used {
		get;
		private set;
	}

	public ColorPalette.ColorType UsedColorType;

	public virtual Color UnusedColor {
		get {
			return Color.white;
		}
	}

	public virtual Color UsedColor {
		get {
			return PlayerSingleton.Get<PlayerProgression>().currentDeck.ColorPalette.GetColor(UsedColorType);
		}
	}

	public virtual void SetCardType(CardRank rank, CardSuit suit) {

	}

	public virtual void SetUsedState(bool used, bool resetStart) {
		Used = used;
		// Without resetStart, only the flag changes and the colour is left as it is.
		if (resetStart) {
			ColorUtil.SetColor(gameObject, used ? UsedColor : UnusedColor, false);
		}
	}
}
