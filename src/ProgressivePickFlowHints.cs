/*
 * Shows configurable hint texts for a progressive pick game on the same GameObject, driven by the
 * game's chest-pick and round-start events. Start finds the game, subscribes to both events and
 * immediately shows every entry tagged OnStart. Each event handler scans the serialized _params
 * list and selects the entries whose event, prize type, round or pick count match. It fills
 * placeholders such as %amount%, %round% and %COIN% into a copy of the text and hands it to
 * ShowHint. ShowHint routes the text to either the game's hint box or its middle text, while
 * per-type pick counters persist between picks.
 */
using System.Collections.Generic;
using ProgressivePick;
using UnityEngine;

public class ProgressivePickFlowHints : MonoBehaviour {
    private ProgressivePickGame _game = null;
    /// <summary>
    /// Pick counts per prize type. OnChestPick raises them before matching, and nothing in this
    /// class resets them, so they accumulate across all rounds.
    /// </summary>
    private int _coinsCount = 0;
    private int _skullCount = 0;
    private int _multiplierCount = 0;

    public enum GameEvent {
        OnStart,
        OnPick,
        OnRoundStart,
        OnPickForRound
    };

    public enum AnimatedTextBox {
        Hint,
        Middle
    };

    /// <summary>
    /// One designer-configured hint rule. For pick events, counter is a per-type pick count, with
    /// -1 as a wildcard. For OnRoundStart, counter is a round number. For OnPickForRound entries,
    /// arg1 is the round number they require.
    /// </summary>
    [System.Serializable]
    public class EventParams {
        public GameEvent gameEvent;
        public PrizeType prizeType;
        public int counter;
        public int arg1;
        public string text;
        public AnimatedTextBox animatedTextBox;

        /// <summary>
        /// Returns a copy carrying new text, so handlers can fill placeholders without overwriting
        /// the template stored in _params. This lets the same entry fire again later with fresh
        /// values.
        /// </summary>
        public EventParams CloneWithText(string text) {
            return new EventParams() {
                gameEvent = this.gameEvent,
                prizeType = this.prizeType,
                counter = this.counter,
                arg1 = this.arg1,
                text = text,
                animatedTextBox = this.animatedTextBox
            };
        }
    }

    /// <summary>
    /// Entries are checked in list order, and every matching entry shows its own hint, so one event
    /// can trigger several.
    /// </summary>
    public List<EventParams> _params = new List<EventParams>();

    void Start() {
        _game = GetComponent<ProgressivePickGame>();

        // Without the game component, the method returns before subscribing, so no hints are ever
        // shown.
        if (_game == null) {
            FC.Debug.LogError("Progressive pick not found.");
            return;
        }

        _game.OnChestPick += OnChestPick;
        _game.OnRoundStart += OnRoundStart;

        foreach (var param in _params) {
            if (param.gameEvent == GameEvent.OnStart) {
                // Unlike the event handlers, this writes the filled text back into the stored
                // entry instead of into a clone.
                string text = param.text.Replace("%COIN%", coinPrizeName);
                text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
                param.text = text;

                ShowHint(param);
            }
        }
    }

    /// <summary>
    /// Both properties return the same fixed literal, so %COIN% and %COIN_EMPTY% expand
    /// identically.
    /// </summary>
    string coinPrizeName {
        get {
            return "COIN";
        }
    }

    string coinPrizeNameOrEmpty {
        get {
            return "COIN";
        }
    }

    private void OnChestPick(ProgressivePickGame game, ProgressivePickChest chest, PickChestPrize prize, double prizeAmount) {
        // Counting happens before the scan. The first coin pick therefore sees _coinsCount as 1
        // and matches an entry with counter 1, and the third matches counter 3. An entry with
        // counter -1 matches every coin pick.
        if (prize._type == PrizeType.Coins) {
            ++_coinsCount;
        } else if (prize._type == PrizeType.Skull) {
            ++_skullCount;
        } else if (prize._type == PrizeType.Multiplier) {
            ++_multiplierCount;
        }

        foreach (var param in _params) {
            if (param.gameEvent == GameEvent.OnPick) {
                if (prize._type == param.prizeType) {
                    // The enclosing check already requires the prize type to equal the entry's, so
                    // only the branch for that type can apply, and each branch tests its own
                    // counter.
                    if ((prize._type == PrizeType.Coins) && ((param.counter == _coinsCount) || (param.counter == -1))) {
                        // N0 formats with no decimals and with the culture's group separator; for
                        // example, 12500.7 becomes "12,501" under an English culture.
                        string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                        text = text.Replace("%COIN%", coinPrizeName);
                        text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                        ShowHint(param.CloneWithText(text));
                    } else if ((prize._type == PrizeType.Skull) && ((param.counter == _skullCount) || (param.counter == -1))) {
                        // Skull hints are shown exactly as stored, with no placeholder filling.
                        ShowHint(param);
                    } else if ((prize._type == PrizeType.Multiplier) && ((param.counter == _multiplierCount) || (param.counter == -1))) {
                        string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                        text = text.Replace("%COIN%", coinPrizeName);
                        text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
                        // %MULTIPLIER% is filled only for multiplier prizes, using the prize's own
                        // multiplier value.
                        text = text.Replace("%MULTIPLIER%", prize._multiplier.ToString("N0"));

                        ShowHint(param.CloneWithText(text));
                    } else if ((prize._type == default(PrizeType)) && (param.counter == -1)) {
                        string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                        text = text.Replace("%COIN%", coinPrizeName);
                        text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                        ShowHint(param.CloneWithText(text));
                    } else if ((prize._type == PrizeType.RevealAll) && (param.counter == -1)) {
                        string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                        text = text.Replace("%COIN%", coinPrizeName);
                        text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                        ShowHint(param.CloneWithText(text));
                    }
                }
            } else if ((param.gameEvent == GameEvent.OnPickForRound) && (param.arg1 == game.currentRound) && (prize._type == param.prizeType)) {
                if ((prize._type == PrizeType.Coins) && ((param.counter == _coinsCount) || (param.counter == -1))) {
                    string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                    text = text.Replace("%COIN%", coinPrizeName);
                    text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                    ShowHint(param.CloneWithText(text));
                } else if ((prize._type == PrizeType.Skull) && ((param.counter == _skullCount) || (param.counter == -1))) {
                    ShowHint(param);
                } else if ((prize._type == PrizeType.Multiplier) && ((param.counter == _multiplierCount) || (param.counter == -1))) {
                    string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                    text = text.Replace("%COIN%", coinPrizeName);
                    text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
                    text = text.Replace("%MULTIPLIER%", prize._multiplier.ToString("N0"));

                    ShowHint(param.CloneWithText(text));
                } else if ((prize._type == default(PrizeType)) && (param.counter == -1)) {
                    string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                    text = text.Replace("%COIN%", coinPrizeName);
                    text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                    ShowHint(param.CloneWithText(text));
                } else if ((prize._type == PrizeType.RevealAll) && (param.counter == -1)) {
                    string text = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
                    text = text.Replace("%COIN%", coinPrizeName);
                    text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                    ShowHint(param.CloneWithText(text));
                }
            }
        }
    }

    private void OnRoundStart(ProgressivePickGame game) {
        foreach (var param in _params) {
            // Here counter holds the round number, so an entry with counter 2 shows only when
            // round 2 starts, with %round% replaced by "2".
            if ((param.gameEvent == GameEvent.OnRoundStart) && (param.counter == game.currentRound)) {
                string text = param.text.Replace("%round%", game.currentRound.ToString());
                text = text.Replace("%COIN%", coinPrizeName);
                text = text.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);

                ShowHint(param.CloneWithText(text));
            }
        }
    }

    /// <summary>
    /// Relies on _game being set by Start. An animatedTextBox value other than Hint or Middle shows
    /// nothing.
    /// </summary>
    private void ShowHint(EventParams param) {
        string text = param.text;

        if (param.animatedTextBox == AnimatedTextBox.Hint) {
            _game.SetHintText(text);
        } else if (param.animatedTextBox == AnimatedTextBox.Middle) {
            _game.ShowMiddleText(text);
        }
    }
}
