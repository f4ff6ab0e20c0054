using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Only members marked JsonSerialize go into the JSON form, so art, audio and option fields stay
/// out of it.
/// </summary>
[JsonSerializationMode(JsonSerializationModes.OptIn)]
public class SlotMachineThemeConfig : MonoBehaviour
{
	[JsonSerialize]
	public string _name;
	
	[JsonSerialize]
	public string _id;
	
	[JsonSerialize]
	public SlotReelModel.ReelConfigId _reelConfigId;
	
	// The text that will display on the machine lock when the mahine is locked
	[Multiline]
	public string _unlockText;
	public ThemeSelectorTags.TagType _tagType;
	public GameObject _themeSpecificUIObjectPrefab;
	public GameObject _customMechanicsContainer;
	public Color _tournamentSideBarTextColor = new Color(0.6039216f, 0.3882353f, 0);
	
	[Header("Symbols")]
	public Symbol[] _symbols;
	
	[Header("Audio")]
	public FCMusicClip _music;
	public FCSoundClip _reelStart;
	public FCSoundClip _reelStop;
	public FCSoundClip _suspenseSound;
	public FCSoundClip _laughingHead;
	public FCSoundClip _chance;
	
	[Header("Art config")]
	public NewConfig _config;
	
	[Header("Bets")]
	[JsonSerialize]
	public float _bigWinWager = 4.0f;	// The bet, in USD, that must be placed to trigger a big win
		
	[Header("Min bet")]
	public bool _useMinBet;
	public int _minBet;
	
	[Header("Tuning")]	
	[JsonSerialize]
	public bool _useSlotDesignerTuning;	// True if this machine is tuned with the slot designer
	
	[JsonSerialize]
	public TextAsset _tuningConfig;
	
	[JsonSerialize]
	public bool _use1024Paylines;		// True if thie machine uses the 1024 payline slot engine
	
	[JsonSerialize]
	public bool _useTallSymbols = false;	// True if this machine uses tall reel symbols
	[JsonSerialize]
	public bool _variableHeightTallSymbols = false; // True if the tall symbols have a linear transition as they move off the reel
	
	[JsonSerialize]
	public int _tallSymbolHeight = 3;				// The number of symbols that a tall symbol covers
	
	[JsonSerialize]
	public int _scatterWinCount = 3;		// Number of simultaneous scatters that will trigger the respin mini game
	
	[JsonSerialize]
	public int _scatterWinCountFreeSpins = 3;	// Number of simultaneous scatters that will trigger the free spins mini game
	
	[JsonSerialize]
	public SymbolValue _extraSuspenseSymbol;	// A symbol that will trigger suspense if it's on at least 2 reels
	
	[JsonSerialize]
	public float _expectedWinPerFreeSpin;		// expected value won during a free spin
	
	[JsonSerialize]
	public float _expectedWinFromBonus;			// expected value gained from the main bonus game					
	
	[Header("Experience")]
	public bool _useCustomExperienceFromBet;	// True if this machine doesn't use the standard experience per wager
	public double _customExperienceFromBet = .8; // how much experience to grant for a single spin
	
	[Header("Tutorial")]
	
	public MachineSymbolTutorial _customTutorial;			// a tutorial screen for a custom symbol
	
	[JsonSerialize]
	public SymbolValue[] _helpScreenSymbols;					// Symbols displayed on the help screen for the Symbols tutorial		
	public int[] _helpScreenReels;							// The reels to start at in the help screean symbols tutorial
	/// <summary>
	/// -1 is the default when no start position is set.
	/// </summary>
	public int _helpScreenPositions = -1;					// The position to start the reels on
	
	public bool _showPaytableOnStart;						// True if the help menu paytable should automatically come up when the game is launched
	
	[Header("Pay table")]
	public Paytable.CustomPageInfo[] _paytablePages; 	// Custom paytable pages
	
	[Header("Bonus Game")]
	public SlotMachineBonusGameType _bonusGameType;
	// If using the mini game's built-in jackpot... there are a few different implementations of how the game announces the jackpot... some games don't have
	// an overlay spot that can be used for the jackpot message, in that case don't use Slot's jackpot, rather keep the jackpot internal to the mini game
	// if you use _scatterWinCountFreeSpins to trigger a mini game that uses the Slots 2 jackpot for the game, you need to make sure these two values match between the mini game and slots
	public GameObject _genericMiniGamePrefab;
	public bool _canOverrideJackpot = false;				// does the bonus game have to store a value for the Slots2 jackpot until it's won
															// NOTE: you should not set this to true if the mini game has multiple jackpot awarding events
	
	[Header("Options")]
	public bool _showRegularMessages = true;			// True if you want to show the various rollup messages
	public bool _playCoinHitSound = true;				// play the sound of coins hitting the coin cup after a spin
	public bool _playExperienceSound = true;			// play the sound of experience points added to the experience bar
	public bool _alwaysSpewCoinsOnWin = false;			// Show coins after every spin, even if the amount was small
	public float _paylineAnimationTime = 0.75f;			// How many seconds to display each payline for
	public int _paylineNumPulses = 2;					// The number of pulses to perform a payline display
	public bool _useCustomReelPadding;					// True if we want to override the reel padding value
	public float _customReelPadding = 11;				// The value of the reel padding (only set if _useCustomReelPadding is true)
	public bool _useCustomReelMaskSize;					// True if we want to override the reel mask size
	public Vector2 _customReelMaskSize;					// Reel mask size (only set if _useCustomReelMaskSize is true)
	public bool _useCustomIconsSize;					// True if we want to override the size of the icons
	public Vector2 _customIconSize;						// Size of the icons (only set if _useCustomIconsSize is true)
	public bool _useInnerShadow;						// True if we want to use the lower icon depth shader (adds a shadow)
	public bool _scaleSymbolsBasedOnDistance;			// true if we should scale the symbols lower on the reels
	public bool _useCustomPaylinesColor;				// True if we want to override the paylines Vectrosity color
	public Color _customPaylinesColor = Color.white;	// Vectrosity color for the paylines (only set if _useCustomPaylinesColor is true)
	public int _reelStripStart = 0;						// Where the reel strip textures should draw from
	
	[Header("Spin tuning")]
	public SlotMachineSpinConfigAsset _spinConfig;		// Spin config code is somewhat new and in-flux... over time all machines should migrate to using these properly
	public ReelSpinList _reelSpinList;					// Overrides for reel spins

	[Header("FX")]
	public GameObject _fxPaylinePrefab;					// Special effect to be spawned when a payline is shown
	public GameObject _fxExpandPrefab;					// Special effect to be spawned when an expanding symbol fills a reel
	// UI realted effect
	public GameObject _fxBonusSymbolPrefab;				// Special effect to be spawned when a bonus symbol lands and enables some UI elements
	
	// fly by symbol FX support
	public SymbolValue _cometSymbol = SymbolValue.Hi_Bonus;
	/// <summary>
	/// Defaults to the bonus and scatter symbols; clearing the list leaves only _cometSymbol as
	/// fly-by.
	/// </summary>
	public List<SymbolValue> _flyBySymbols = new List<SymbolValue>{ SymbolValue.Hi_Bonus, SymbolValue.Hi_Scatter };
	
	public FrameAnimation _fxSymbolFramePrefab;
	public FrameAnimation _fxTallSymbolFramePrefab;
	public bool _highlightScatterPaylines = true;
	
	[Header("Lights Vfx")]
	public Color _vfxColorNormalReels = new Color(103 / 255.0f, 195 / 255.0f, 205 / 255.0f, 110 / 255.0f);
	public Color _vfxColorNormalSymbols = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color _vfxColorSecondaryReels = new Color(11 / 255.0f, 108 / 255.0f, 27 / 255.0f, 110 / 255.0f);
	public Color _vfxColorSecondarySymbols = new Color(118 / 255.0f, 1.0f, 47 / 255.0f, 1.0f);
	
	public ForcedWinOverride[] _forcedWinOverrides;
	
		
	/// <summary>
	/// Parallel arrays: each serialized mechanic string at an index should pair with the type name
	/// at the same index.
	/// </summary>
	[HideInInspector]
	[JsonSerialize]
	public string[] _customMechanicsSerialized;
	
	[HideInInspector]
	[JsonSerialize]
	public string[] _customMechanicsTypes;
	
	// When generating an id from the name we need to convert it into camel cases
	// Hold a dictionary of weird cases where a camel case conversion won't work
	// normal: SevenHoarders
	// weird: Tropical Island --> TropicalIsland... need to name the asset after the theme... but also keep TropicalIsland as the id
	private static Dictionary<string, string> _themeIdExceptions = new Dictionary<string, string>()
	{
		{"Tropical", "Tropical Island"},
		{"Underwater", "Underwater Corals"},
		{"Egypt", "Egyptian Pharaohs"},
		{"Shipwreck", "Shipwreck Cove"},
		{"Paris", "Paris Romance"},
		{"Fairy", "Fairy Forest"},
		{"Gorilla", "Gorilla Chieftain"},
		{"Jewel", "Jewel Madness"},
		{"Vegas", "Vegas Nights"},
		{"NorthPole", "North Pole Adventure"},
		{"Samurai", "Samurai Showdown"},
		{"China", "Chinese Celebration"},
		{"Totem", "Totem Village"},
		{"Jurassic", "Jurassic Safari"},
		{"Panda", "Panda Panda Panda"},
		{"Sugar", "Sugar Paradise"},
		{"Speedway", "Speedway Racers"},
		{"Dragon", "Dragon's Treasure"},
		{"Mayan", "Mayan Treasures"},
		{"Christmas", "North Pole Christmas"},
		{"TimesSquare", "Time Square Countdown"},
		{"Stonehenge", "Stonehenge Lore"},
		{"Venetian", "Venetian Ball"},
		{"Madagascar", "Madagascar Menagerie"},
		{"Atlantis", "Call of Atlantis"},
		{"Jaguar", "Jaguar Princess"},
		{"Halloween", "Halloween Haunt"},
		{"Rome", "Glory of Rome"},
		{"Camping", "Camp Adventure"},
		{"Thanksgiving", "Thanksgiving Bounty"},
		
	};
	
	[System.Serializable]
	public class NewConfig
	{
		public Sprite _reelBg; 	// The reel background... if null then the constant always on reel background should be used for this machine
	}
	
	
	/// <summary>
	/// Returns the component itself, so code written against a theme-config reference can use this
	/// object directly.
	/// </summary>
	public SlotMachineThemeConfig _themeConfig{ get{ return this; } }
	
	/// <summary>
	/// Always null; callers must handle the absence of a newer config.
	/// </summary>
	public SlotMachineThemeConfig _themeConfigNew{ get { return null; } }

	public static string GetThemeNameFromId(string id)
	{
		// Null or empty ids return an empty name, which also keeps id[0] below from throwing.
		if (string.IsNullOrEmpty(id))
		{
			return string.Empty;
		}

		// ToLower only feeds the second lookup, and every key is capitalised, so a lowercase id
		// such as "tropical" misses both lookups and falls through to the spacing below.
		string lowercaseId = id.ToLower();
		// An exact-case match in the exception table wins over the generated name.
		if (_themeIdExceptions.ContainsKey(id))
		{
			return _themeIdExceptions[id];
		}
		else if (_themeIdExceptions.ContainsKey(lowercaseId))
		{
			return _themeIdExceptions[lowercaseId];
		}

		// Capacity of twice the id length covers the worst case of a space before every character;
		// it is only a hint, so longer output still works.
		StringBuilder sb = new StringBuilder(id.Length * 2);

		// Have to special case the first index so we don't add a space before it
		// also not worrying about setting the right case of later words... lowercase words after a space stay lowercase
		sb.Append(id[0].ToString().ToUpper());

		// A space goes in before each capital that doesn't already follow a space, so runs of
		// capitals split per letter: "ABC" becomes "A B C".
		for (int i = 1; i < id.Length; i++)
		{
			// if we have an upper case character, and the last character wasn't a space lets add a space so we get nicely worded titles
			if (char.IsUpper(id[i]) && id[i - 1] != ' ')
			{
				sb.Append(' ');
			}

			sb.Append(id[i]);
		}

		return sb.ToString();
	}
	
	// NOT to be used for actual game logic, used mainly for debugging and effects
	public bool IsFlyBySymbol(SymbolValue sv)
	{
		// The comet symbol counts as fly-by even when it is not in _flyBySymbols.
		if (this._cometSymbol == sv)
		{
			return true;
		}

		// A null list is allowed and means only the comet symbol counts.
		if (this._flyBySymbols != null && this._flyBySymbols.Contains(sv))
		{
			return true;
		}
		return false;
	}

	// Used to just set a payline like "-1", ish, rather than formatting through paytable.getNumPaylineString and matching it up with language string formats
	internal int GetNumPaylines() {
		// The 1024-payline engine reports ways-to-win counts by reel layout: 3x5 gives 3^5 = 243
		// and 4x5 gives 4^5 = 1024; any other layout reports 0.
		if (_use1024Paylines) {
			// kept in sync with SlotMachine_32GameBase_2 call to GameResult's _spinResult.Initialize
			switch (_reelConfigId) {
			case SlotReelModel.ReelConfigId.Config3x5: // 32Flame + 32Frost old sizing
				return 243;
			case SlotReelModel.ReelConfigId.Config4x5: // 32Fire + 32Ice
				return 1024;
			default:
				return 0;
			}
		} else {
			// Needs SlotMachine.instance and its resolver to exist, so this only works while a
			// machine is running.
			return SlotMachine.instance._spinResolver._payLines.Count;
		}
	}
}
