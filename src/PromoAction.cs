/// <summary>
/// A promo's lasting effect kept in the save (PersistedData.passivePromoActions). Its contents are
/// the promos job's.
/// </summary>
[System.Serializable]
public class PromoAction
{
}
