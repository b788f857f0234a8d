/*
 * Shows one store row and forwards its purchase request to the owning ShopControl.
 * InitiateShopItem fills in and lays out the row once, then sets Active, which gates
 * TriggerShopItemPurchaseAction. ActivateNonConsumable marks the row as bought and clears Active,
 * so later requests are ignored.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemControl : MonoBehaviour
{
	public Image ShopItemMarkImage;
	public Text ShopItemName;
	public Text ShopItemPrice;
	public Text ShopItemMarkText;
	public HorizontalLayoutGroup ShopItemMarkLayoutGroup;

	public ShopControl ShopControlHolder
	{
		get;
		set;
	}

	string ShopItemIDHolder;
	bool Active;
	public void InitiateShopItem(ShopControl ShopControlInput, string ShopItemIDInput, Sprite ShopItemSpriteInput, string ItemForPurchasePricing, string ShopItemMarkTextsInput, bool InPossession)
	{
		ShopItemMarkImage.sprite = ShopItemSpriteInput;
		ShopItemPrice.text = ItemForPurchasePricing;
		ShopItemIDHolder = ShopItemIDInput;
		ShopItemName.text = "Buy";
		if(ShopItemMarkTextsInput == null)
		{
			ShopItemMarkText.gameObject.SetActive(false);
			// Without a mark text, the label is hidden and the image grows to 170 × 80 to fill its
			// place.
			ShopItemMarkImage.rectTransform.sizeDelta = new Vector2(170, 80);
		}
		else
		{
			ShopItemMarkText.text = ShopItemMarkTextsInput;
			ShopItemMarkText.rectTransform.sizeDelta = new Vector2(ShopItemMarkText.preferredWidth, 72);
		}
		ShopControlHolder = ShopControlInput;
		// Layout is computed once and the group then turned off, so the sizes set above keep their
		// positions.
		LayoutRebuilder.ForceRebuildLayoutImmediate(ShopItemMarkImage.transform.parent.GetComponent<RectTransform>());
		ShopItemMarkLayoutGroup.enabled = false;
		Active = true;
		if (InPossession)
		{
			ActivateNonConsumable();
		}
	}
	public void TriggerShopItemPurchaseAction()
	{
		if(Active)
			ShopControlHolder.StartShopItemPurchaseAction(ShopItemIDHolder);
	}
	public void ActivateNonConsumable()
	{
		ShopItemName.text = "Bought";
		ShopItemPrice.text = "Active";
		Active = false;
	}


}
