/*
 * Lobby panel of three face-down skill cards the local player taps to roll weapon skills. Each
 * slot has one free roll per show, then a paid "cards_roll". Buying the booster pack or a currency
 * change refreshes the buy button, which shows only when affordable. A failed roll shows a timed
 * "no cards" notice, and a pack purchase punches the cards one by one.
 */
using System.Collections.Generic;
using DashLegends;
using DG.Tweening;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class UI_SkillRoll : View, IGameEvent
{
	private const string lobbyOffer_PackID = "booster_pack_3";

	private PurchasableItem rollPurchase;

	private Transform grid;

	private List<SmallCardView> cards = new List<SmallCardView>();

	private List<int> numRolls = new List<int>();

	private CanvasGroup nocardsCanvasGroup;

	private Tweener nocardsTween;

	protected override void OnViewAwake()
	{
		SetLabel("Text_NoCards", L.T("lobby_no_cards"));
		SetLabel("Text_DrawCard", L.T("draw_cards_from_deck"));
		SetLabel("Message", L.T("buy_3_card_pack"));
		nocardsCanvasGroup = transform.Find("NoCards").GetComponent<CanvasGroup>();

		PurchasableItem itemByID = Store.GetItemByID<PurchasableItem>(lobbyOffer_PackID);
		// The buy button shows the pack's currency icon and price from the store item.
		GetButton("Button_BuyCards").transform.Find("CurrencyIcon").GetComponent<Image>().sprite = UISprites.Get("Icons", string.Format("icon_currency_{0}", itemByID.CurrencyID));
		GetButton("Button_BuyCards").transform.Find("Price").GetComponent<TMPro.TextMeshProUGUI>().text = itemByID.Price.ToString();

		rollPurchase = Store.GetItemByID<PurchasableItem>("cards_roll");

		grid = base.transform.Find("Grid");
		InitCardSlots();
	}

	public override void OnViewShow()
	{
		nocardsCanvasGroup.alpha = 0f;
		numRolls.Clear();
		for (int i = 0; i < 3; i++)
		{
			// One free roll per slot.
			numRolls.Add(1);
			HideSkill(i);
		}

		this.On<ShopEvent>("ITEM_PURCHASE_SUCCESS", delegate(ShopEvent e)
		{
			if (e.item.ItemID == lobbyOffer_PackID)
			{
				UserEconomy.OnBuyNewCardPack(e.item);
				ShowBuyButton();

				ShopEvent.Emit("PURCHASE_CARDPACK");
				UIEvent.Emit("SPARKLE_TAP", GetButton("Button_BuyCards").gameObject);
				LobbyEvent.Emit("CARD_OFFER_BUY");
			}
			else if (e.item.GetType() == typeof(CurrencyPackPI))
			{
				ShowBuyButton();
			}
		});

		this.On<ShopEvent>("ITEM_BALANCE_UPDATED", delegate(ShopEvent e)
		{
			if (e.item != null && e.item.GetType() == typeof(VirtualCurrency))
				ShowBuyButton();
		});

		this.On<LobbyEvent>("CARDS_PUNCH_SCALE", delegate
		{
			PunchScaleCards();
		});

		ShowBuyButton();
	}

	public override void OnViewHide()
	{
		this.UnsubscribeAll();
	}

	public void InitCardSlots()
	{
		cards.Clear();
		for (int i = 0; i < 3; i++)
		{
			var newObj = AssetPool.Get("SkillCard");
			var cardView = newObj.GetComponent<SmallCardView>();
			cardView.ShowBack();

			int idx = i;
			// Copying idx gives each closure its own slot, not the shared loop variable.
			cardView.overwriteClickAction = () => { RollSkill(idx); };

			newObj.transform.SetParent(grid, false);
			newObj.gameObject.SetActive(true);
			cards.Add(cardView);
		}
	}

	public void RollSkill(int idx)
	{
		if (RaceWorld.LocalPlayer == null || rollPurchase == null)
			return;

		Character character = RaceWorld.LocalPlayer.CharacterController();

		// A roll proceeds if a free roll remains or the paid roll is affordable.
		if (!rollPurchase.CanAfford() && numRolls[idx] <= 0)
		{
			ShopEvent.Emit("PURCHASE_CAN_NOT_AFFORD");
			return;
		}

		var skillCard = character.Weapon.RollSkill(idx);
		if (skillCard == null)
		{ 
			ShowNoCards(); 
			return; 
		}

		ShowSkill(idx, skillCard);

		UIEvent.Emit("LOBBY_CARD_DRAW");

		// The free roll is used first. Example: the first tap takes numRolls from 1 to 0, and the
		// second buys "cards_roll" after showing the card.
		if (numRolls[idx] > 0)
			numRolls[idx]--;
		else
			Store.Buy("cards_roll");
	}

	public void ShowSkill(int idx, SkillCard card)
	{
		cards[idx].PopulateInfo(card.CardID, showQty: false);
		cards[idx].ShowFront();
	}

	public void HideSkill(int idx)
	{
		if (idx < 0 || idx >= cards.Count)
			return;

		cards[idx].ShowBack();
	}

	public void PunchScaleCards()
	{
		// The previous sequence is killed by id so rapid calls don't overlap, and each card's
		// tweens complete before its scale resets.
		DOTween.Kill("punch_cards");
		var sequence = DOTween.Sequence();
		sequence.id = "punch_cards";

		for (int i = 0; i < cards.Count; i++)
		{ 
			cards[i].transform.transform.localScale = Vector3.one;
			cards[i].transform.DOKill(true);

			// Appending makes the cards punch one after another, 0.3 s each.
			sequence.Append(cards[i].transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f, 5, 0.2f));
		}
		
		sequence.Play();
	}

	public void ShowNoCards()
	{
		nocardsCanvasGroup.alpha = 1f;
		if (nocardsTween == null)
		{
			// Created once with auto-kill off so it can be restarted: full alpha holds 1 s, then
			// fades over 0.5 s.
			nocardsTween = nocardsCanvasGroup.DOFade(0f, 0.5f)
				.SetDelay(1f)
				.SetAutoKill(false);
		}
		else
		{
			nocardsTween.Restart();
		}

		ShowBuyButton();

		UIEvent.Emit("LOBBY_NO_CARDS");
	}

	public void ShowBuyButton()
	{
		PurchasableItem offerItem = Store.GetItemByID<PurchasableItem>(lobbyOffer_PackID);
		GetButton("Button_BuyCards").gameObject.SetActive(offerItem.CanAfford());
	}

	public void OnButton_BuyCards()
	{
		Analytics.SendActionEvent("BuyCardsFromLobby");

		Store.Buy(lobbyOffer_PackID);

		PunchScaleCards();
	}
}
