/*
 * Fills a promo's text fields from one purchase combo. Start looks up the combo for _comboId on
 * the promo's info and passes each amount, the SKU's USD price and a strike-through price to
 * UpdateText. UpdateText skips unassigned fields and hides any field whose value is zero.
 */
using System.Globalization;
using UnityEngine;

public class DynamicPromoText : MonoBehaviour
{
	public Promo			_promo;
	public int				_comboId;
	
	public CustomFont		_coinAmount;
	public CustomFont		_expAmount;
	public CustomFont		_keysAmount;
	public CustomFont		_vipAmount;
	public CustomFont		_price;
	public CustomFont		_strikeThrough;
	public CustomFont		_bonusPercent;
	
	void Start()
	{
		PromoInfo.ComboInfo comboToUse = _promo._info.GetCombo(_comboId);

		UpdateText(_coinAmount, comboToUse._coinAmount);
		UpdateText(_expAmount, comboToUse._expAmount);
		UpdateText(_keysAmount, comboToUse._keyAmount);
		UpdateText(_vipAmount, comboToUse._vipPoints);
		UpdateText(_price, IAPManager.instance.GetUsdPriceForSku(comboToUse._sku));

		double strikeThroughPrice = 0;
		// A numeric string such as "1,999.99" is used as the price itself. Any other string is
		// treated as a SKU, and its USD price is used instead.
		if (!double.TryParse(comboToUse._strikeThrough, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out strikeThroughPrice))
		{
			strikeThroughPrice = IAPManager.instance.GetUsdPriceForSku(comboToUse._strikeThrough);
		}

		UpdateText(_strikeThrough, strikeThroughPrice);
		UpdateText(_bonusPercent, comboToUse._bonusPercent);
	}

	// update textbox if value is nonzero
	private void UpdateText(CustomFont textbox, double value)
	{
		if (textbox != null)
		{
			// A zero value hides the field but still sets its text.
			textbox.gameObject.SetActive(value != 0);
			textbox.SetTextSpecial(value);
		}
	}
}
