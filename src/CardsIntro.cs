/*
 * Deals the board's cards in from a start point as a screen intro, holding the screen transition
 * open until it is done. When the transition comes in, each card's resting transform is recorded,
 * the card is sorted into a pattern or non-pattern list by the board pattern, and it is moved to
 * the start point. When blocking begins, the pattern cards are dealt first, then the pattern name
 * is shown and those cards are highlighted, then the rest are dealt. Both steps do nothing when
 * the first-matches tutorial step is incomplete or the board is won, so the lists and the blocking
 * flag stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using ZenteNix.Localization;
using ZenteNix.Unity.Animation;
using ZenteNix.Haptics;

public class CardsIntro: MonoBehaviour, ITransitionBlocker {
    #region ITransitionBlocker implementation
    public bool FinishedBlocking { get; private set; }
    /// <summary>
    /// Uses the same check as OnScreenTransitionIn. When it skips, FinishedBlocking is true at once
    /// so the transition isn't held; otherwise the flag stays false until the last line of
    /// PerformIntro.
    /// </summary>
    public void BeginBlocking() {
        if(!PlayerSingleton.Get<FTUE>().StepIsComplete(FTUEStep.FirstMatches) ||
            Board.stateManager.State.Won) {
            FinishedBlocking = true;
        } else {
            FinishedBlocking = false;
            StartCoroutine(PerformIntro());
        }
    }
    #endregion
    #region Scene Objects
    public ScreenTransition ScreenTransition;
    public BoardManager Board;
    #endregion
    #region Tweakables
    public Transform    CardStartLocation;
    public float        DealInterval = 0.05f; // How long after the previous card do we wait to deal the next one?
    public float        DealDuration = 0.5f; // How long does the deal animation play?
    public AnimationCurve PositionInterpolation;
    public AnimationCurve RotationInterpolation;
    public AnimationCurve ScaleInterpolation;

    public AnimationClip PatternNameAnim;
    public TextFormatter[] PatternNameTexts;
    public bool BreakIntoLines;
    public int CharactersPerLineBreak; // If breaking into lines, what's the maximum number of characters we'll put on a line?
    public string BaseLocalizationKey;
    public string PatternNameOverride {
        get; set;
    }
    private static readonly int RENDER_ORDER_OFFSET = 30; // This needs to accommodate the multiple SpriteRenderers on a card, and distinguish reliably between card layers
    public float DanceDelay = 0.2f;
    #endregion
    #region SFX overrides
    public string PatternDealSfxName;
    public string NonPatternDealSfxName;
    #endregion
    #region Card structures
    /// <summary>
    /// Pairs a card with the transform it had on the board before being moved to the start point,
    /// which is where its deal animation ends.
    /// </summary>
    public class CardEntry {
        public GameObject CardObject { get; set; }
        public TransformSet OriginalLocation { get; set; }
    }
    private IList<CardEntry> patternCards = new List<CardEntry>();
    private IList<CardEntry> nonPatternCards = new List<CardEntry>();
    #endregion

    void Awake() {
        if(ScreenTransition != null) {
            // Registers for the Post and In phases as one flag set; OnDestroy must pass the same
            // flags to undo it.
            ScreenTransition.RegisterTransitionBlocker(this, ScreenTransition.BlockerPhase.Post | ScreenTransition.BlockerPhase.In);
        }
    }
    void OnDestroy() {
        if(ScreenTransition != null) {
            ScreenTransition.UnregisterTransitionBlocker(this, ScreenTransition.BlockerPhase.Post | ScreenTransition.BlockerPhase.In);
        }
    }

    void OnScreenTransitionIn() {
        // If the first matches tutorial hasn't been completed or we just won this board, bail out
        if(!PlayerSingleton.Get<FTUE>().StepIsComplete(FTUEStep.FirstMatches) ||
            Board.stateManager.State.Won) {
            return;
        }

        // Build our card organization
        patternCards.Clear();
        // Clearing first keeps cards from an earlier transition from being dealt twice.
        nonPatternCards.Clear();
        // Without a start point or a board, the lists stay empty, so the intro deals nothing but
        // still finishes.
        if(CardStartLocation != null && Board != null) {
            var cardStartSet = new TransformSet(CardStartLocation);
            foreach(var coords in Board.AllCoords()) {
                var card = Board.GetCardObjectAt(coords);
                // A true value in the board pattern at this row and column puts the card in the
                // pattern list, which is dealt first.
                IList<CardEntry> list = Board.CurrentBoardPattern.GetValue(coords.Row, coords.Column) ? patternCards : nonPatternCards;
                list.Add(new CardEntry {
                    CardObject = card,
                    OriginalLocation = new TransformSet(card.transform, true),
                });

                // The resting transform is captured above before this moves the card, since that
                // record is the target of the deal.
                cardStartSet.ApplyTo(card.transform);
            }
        }
    }

    /// <summary>
    /// Each DealCards returns one DealInterval after its last card starts, not when that card
    /// lands, so the last cards are still moving during DanceDelay and when FinishedBlocking is
    /// set. For example, with 4 cards at 0.05s intervals, DealCards returns at 0.2s while the
    /// fourth card, started at 0.15s, lands at 0.65s.
    /// </summary>
    IEnumerator PerformIntro() {
        GetComponent<SFXList>().PlaySFX(PatternDealSfxName);
        yield return StartCoroutine(DealCards(patternCards));

        yield return new WaitForSeconds(DanceDelay);
        yield return StartCoroutine(PlayPatternNameAnim());
        
        HighlightCards(patternCards);
        // This sound plays only when there are non-pattern cards, unlike the pattern deal sound,
        // which always plays.
        if(nonPatternCards.Count > 0) {
            GetComponent<SFXList>().PlaySFX(NonPatternDealSfxName);
        }
        yield return StartCoroutine(DealCards(nonPatternCards));

        FinishedBlocking = true;
    }

    IEnumerator DealCards(IEnumerable<CardEntry> cards) {
        int index = 0;
        foreach(var card in cards) {
            StartCoroutine(DealSingleCard(card, index++));
            yield return new WaitForSeconds(DealInterval);
        }
    }

    /// <summary>
    /// Runs once per frame for DealDuration, with t as the elapsed fraction, which each curve
    /// reshapes for its own channel; for example, with DealDuration 0.5, at 0.25s in t is 0.5. The
    /// loop stops before t reaches 1, so the final ApplyTo snaps the card exactly to its resting
    /// transform.
    /// </summary>
    IEnumerator DealSingleCard(CardEntry card, int index) {
        var startTime = Time.time;
        var endTime = startTime + DealDuration;

        var startLocation = new TransformSet(card.CardObject.transform, true);
        // Raising the sorting order by index times the offset draws later cards above earlier ones
        // while they overlap in flight; for example, index 3 adds 90 to every sprite, and the same
        // amount is subtracted after landing.
        OffsetLayerOrder(card.CardObject, RENDER_ORDER_OFFSET * index);
        while(Time.time < endTime) {
            float t          = (Time.time - startTime) / (endTime - startTime);
            float positionT  = PositionInterpolation.Evaluate(t);
            float rotationT  = RotationInterpolation.Evaluate(t);
            float scaleT     = ScaleInterpolation.Evaluate(t);

            card.CardObject.transform.localPosition = Vector3.Lerp(startLocation.position, card.OriginalLocation.position, positionT);
            card.CardObject.transform.localRotation = Quaternion.Lerp(startLocation.rotation, card.OriginalLocation.rotation, rotationT);
            card.CardObject.transform.localScale    = Vector3.Lerp(startLocation.scale, card.OriginalLocation.scale, scaleT);

            yield return 0;
        }
        OffsetLayerOrder(card.CardObject, -1 * RENDER_ORDER_OFFSET * index);
        card.OriginalLocation.ApplyTo(card.CardObject.transform, true);
        HapticsManager.Instance.PlayEffect("reel-stop");
    }

    void HighlightCards(IEnumerable<CardEntry> cards) {
        foreach(var card in cards) {
            card.CardObject.GetComponent<BoardCardManager>().OnHighlight();
        }
    }

    /// <summary>
    /// The localization key is BaseLocalizationKey followed by the pattern's name, and a non-empty
    /// PatternNameOverride replaces the looked-up text. The text is uppercased before splitting, so
    /// line lengths count the characters that are displayed.
    /// </summary>
    IEnumerator PlayPatternNameAnim() {
        // Update the pattern name text
        var localizedPatternName = LocalizationManager.Instance.GetString(BaseLocalizationKey + Board.CurrentBoardPattern.name);
        var patternName = string.IsNullOrEmpty(PatternNameOverride) ? localizedPatternName : PatternNameOverride;
        if(BreakIntoLines) {
            patternName = SplitIntoLines(patternName.ToUpper());
        } else {
            patternName = patternName.ToUpper();
        }
        foreach(var formatter in PatternNameTexts) {
            formatter.SetTextByParams(patternName);
        }

        // Without an Animation component or clip, the coroutine ends at once and the intro moves
        // straight on.
        if(GetComponent<Animation>() != null && PatternNameAnim != null) {
            GetComponent<Animation>().PlayClip(PatternNameAnim);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), PatternNameAnim.name));
        }
    }

    void OffsetLayerOrder(GameObject rootObj, int offset) {
        foreach(var renderer in rootObj.GetComponentsInChildren<SpriteRenderer>()) {
            renderer.sortingOrder += offset;
        }
    }


    // A (clearly too much for a video's sake) way of dynamically generating line breaks for very long headers
    string SplitIntoLines(string text) {
        // Split lines of sentences into a list of lines consisting of no more than the desired number of characters
        string[] words = text.Split(new char[] { ' ' });
        var lines = new List<List<string>>();
        // Packs words greedily. The do-while always takes at least one word, so a word longer than
        // CharactersPerLineBreak gets a line to itself. More words join while the line length plus
        // a space and the next word stays within the limit. For example, with a limit of 10, "BIG
        // FOUR CORNERS" gives BIG (3), then 3+1+4=8 fits so FOUR joins, then 8+1+7=16 does not,
        // which yields "BIG FOUR" and "CORNERS".
        for(int wordIndex = 0; wordIndex < words.Length; ) {
            int wordLength = 0;
            var line = new List<string>();
            do {
                string word = words[wordIndex++];
                wordLength += word.Length + (line.Count == 0 ? 0 : 1); // Don't count the first character, it doesn't get a space
                line.Add(word);
            } while(wordIndex < words.Length && wordLength + 1 + words[wordIndex].Length <= CharactersPerLineBreak);

            lines.Add(line);
        }

        // Join the lines of words up
        return string.Join("\n", lines.Select(line => string.Join(" ", line.ToArray())).ToArray());
    }
}
