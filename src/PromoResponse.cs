/// <summary>
/// The server's answer about a promo purchase, held by Brain until billing is ready
/// (Brain.RunSetPromoWaitForBilling). Its contents are the promos job's.
/// </summary>
public class PromoResponse
{
}
