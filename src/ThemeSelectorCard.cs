/*
 * Switches a lobby card between its normal and progressive-jackpot displays. For a progressive
 * tournament or a key override, it also loads a jackpot counter asynchronously, parents the
 * counter to the card and registers it with JackpotCounterManager under that key. SetupCounter
 * requests a counter only while none is stored, and OnDestroy destroys the stored counter along
 * with the card. The component also runs in edit mode.
 */
using UnityEngine;
using Spine;

[ExecuteInEditMode]
public class ThemeSelectorCard : MonoBehaviour
{
    public FCSymbolMask _mask;
    public Transform _animationRoot;
    public Transform _border;
    public JackpotCounter _counterPrefab;
    public SkeletonAnimation _progressiveDisplay;
    public bool _useCustomTagPos;
    public float _counterSpawnY;
    public Transform _topSign;
    public float _topSignY;  //Position for top sign when not progressive
    public float _topSignProgressiveY;  //Position for top sign when progressive

    public GameObject _normalDisplay;

    private JackpotCounter _counter = null;

    private void OnDestroy()
    {
        if (_counter != null && _counter.gameObject != null)
        {
            Destroy(_counter.gameObject);
        }
    }

    public void SetProgressive(Tournament pt, bool showCounterOverride = false, System.Action<JackpotCounter> cb = null, string keyOverride = "", double amountOverride = -1)
    {
        // A non-empty key override counts as a tournament even when pt is null; otherwise pt must
        // report a progressive tournament.
        bool hasTournament = !string.IsNullOrEmpty(keyOverride) || (pt != null && pt.IsProgressiveTournament());
        // showCounterOverride can show the progressive display without creating any counter, since
        // only hasTournament leads to SetupCounter.
        bool showCounter = showCounterOverride || hasTournament;

        if (_progressiveDisplay != null)
        {
            if (_normalDisplay != null)
            {
                _normalDisplay.SetActive(!showCounter);
            }
            _progressiveDisplay.gameObject.SetActive(showCounter);
            _progressiveDisplay.enabled = showCounter;
        }

        if(_topSign != null)
        {
            var top = _topSign.localPosition;
            // The top sign moves to its progressive height whenever the counter display is shown,
            // and back to its normal height otherwise.
            top.y = showCounter ? _topSignProgressiveY : _topSignY;
            _topSign.localPosition = top;
        }

        if (hasTournament)
        {
            // The key override takes priority over the tournament's own key.
            SetupCounter(!string.IsNullOrEmpty(keyOverride) ? keyOverride : pt.key, cb, amountOverride);
        }
    }

    private void SetupCounter(string key, System.Action<JackpotCounter> cb = null, double amountOverride = -1)
    {
        // No load is requested when a counter already exists or when the footprint names no
        // counter asset.
        if (_counter == null && !string.IsNullOrEmpty(GameSettings.instance._footprint.lobbyProggressiveCounter))
        {
            AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.lobbyProggressiveCounter, true, (go) =>
            {
                if (go != null)
                {
                _counter = go.GetComponent<JackpotCounter>();
                if (_progressiveDisplay != null)
                {
                    _counter.transform.SetParent(_progressiveDisplay.transform, false);
                    _counter.transform.localPosition = new Vector3(0, _counterSpawnY, -10);
                }
                else
                {
                    _counter.transform.SetParent(this.transform, false);
                    // Without a progressive display, the counter sits on the card itself: at
                    // _counterSpawnY when a custom position is chosen, otherwise at the global tag
                    // position.
                    _counter.transform.localPosition = _useCustomTagPos ? new Vector2(0, _counterSpawnY) : GameSettings.instance._tagPos;
                }
                
                // A counter that ends up with no parent is destroyed instead of being registered.
                if (_counter.transform.parent == null)
                {
                    Destroy(_counter.gameObject);
                    return;
                }

                // The counter is registered before the callback runs, so the callback receives a
                // counter that is already bound to the key.
                JackpotCounterManager.instance.SetCounter(key, _counter, amountOverride);

                if (cb != null)
                {
                    cb(_counter);
                }
            }
        }, (asset =>
                                                                                    {
                                                                                        // The loaded object is accepted only while this card
                                                                                        // still exists; a destroyed card compares equal to
                                                                                        // null in Unity, so the check fails.
                                                                                        return this != null && this.transform != null && this.gameObject != null;
                                                                                    }), true);

        }
    }

}
