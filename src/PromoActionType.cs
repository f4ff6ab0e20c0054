/// <summary>
/// What a promo does while it is active.
/// </summary>
public enum PromoActionType
{
	BonusXp,
	ThemeUnlock,
	ChangeSlotTuning,
	NewCoinStore,
	LobbyPromo,
}
