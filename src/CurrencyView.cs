/*
 * Shows the coin and diamond balances in a modal overlay and keeps both labels in step with the
 * store. Each refresh parses the number currently shown, then either counts up with a tween or
 * writes the new value at once. A bool passed on show enables or disables the shop buttons. The
 * coin and diamond transforms captured at init can be fetched by type, and a static helper flies
 * pooled resource icons between two transforms.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using EltaDex;
using EltaDex.Economy;
using EltaDex.Statistics;
using EltaDex.Utils;
using EltaDex.Misc;
using DashLegends;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CurrencyView : ModalView {

	/// <summary>
	/// Assigned in OnViewInit, so they stay null until a CurrencyView has initialised.
	/// </summary>
	public static Transform coinsTransform;
	public static Transform diamondsTransform;

	public Image coinsImage;
	public Image diamondsImage;
	public TextMeshProUGUI coinsValue;
	public TextMeshProUGUI diamondsValue;

	public Image coinsPlus;
	public Image diamondsPlus;

	private Tweener coinsTween;
	private Tweener diamondsTween;

	private bool canOpenShop = true;

	public override void OnViewInit() {

		coinsTransform = coinsImage.transform;
		diamondsTransform = diamondsImage.transform;

		UpdateCurrencyBalance(false);
	}

    public static Transform GetResourcesTransform(string type)
    {
        if (type == "coins")
            return coinsTransform;
        if (type == "diamonds")
            return diamondsTransform;
        return coinsTransform;
    }

	public override void OnShow(System.Object data) {
		
		UpdateCurrencyBalance(false);

		// A null payload allows the shop; any other payload is unboxed as bool, so a non-bool
		// value throws.
		canOpenShop = data != null ? (bool)data : true;

		coinsPlus.gameObject.SetActive(canOpenShop);
		diamondsPlus.gameObject.SetActive(canOpenShop);
	}

	public override void OnHide() {
		// Complete jumps each running count to its end and runs OnComplete, so the labels show the
		// final balance even though updates were skipped while hidden.
		if (coinsTween != null)
			coinsTween.Complete();
		if (diamondsTween != null)
			diamondsTween.Complete();
	}

	public override void SubscribeEvents()
	{

        this.On<ShopEvent>("ITEM_BALANCE_UPDATED", (ShopEvent e) =>
		{
			if (e.item.GetType() == typeof(VirtualCurrency))
            {
                UpdateCurrencyBalance(true);
            }
        });
	}

	/// <summary>
	/// The start values come from int.Parse of the label text, so the labels must always hold plain
	/// integers or this throws.
	/// </summary>
	private void UpdateCurrencyBalance(bool animate = true) {

		int newCoinsBalance = Store.GetItemBalance("coins");
		int newDiamondsBalance = Store.GetItemBalance("diamonds");

		int currentCoinsBalance = int.Parse(coinsValue.text);
		int currentDiamondsBalance = int.Parse(diamondsValue.text);

		// Kill stops the old tween without its OnComplete, so the label keeps its intermediate
		// number and the new count starts from there.
		if (coinsTween != null)
			coinsTween.Kill();
		if (diamondsTween != null)
			diamondsTween.Kill();

		//Coin balance changed
		if (newCoinsBalance != currentCoinsBalance) {
			// Only increases are animated. Example: label 100, store 160, animate true: the
			// captured local counts from 100 to 160 over 2.5 seconds. A drop sets the text at
			// once.
			if (animate && newCoinsBalance > currentCoinsBalance) {
				coinsTween = DOTween.To(() => currentCoinsBalance, x => currentCoinsBalance = x, newCoinsBalance, 2.5f).OnUpdate(() => {
					if (!IsVisible)
						return;
					coinsValue.text = currentCoinsBalance.ToString();
				}).OnComplete(() => {
					coinsValue.text = newCoinsBalance.ToString();
				});
			} else {
				coinsValue.text = newCoinsBalance.ToString();
			}
		}

		//Diamond balance changed
		if (newDiamondsBalance != currentDiamondsBalance) {
			if (animate && newDiamondsBalance > currentDiamondsBalance) {
				diamondsTween = DOTween.To(() => currentDiamondsBalance, x => currentDiamondsBalance = x, newDiamondsBalance, 2.5f).OnUpdate(() => {
					if (!IsVisible)
						return;
					diamondsValue.text = currentDiamondsBalance.ToString();
				}).OnComplete(() => {
					diamondsValue.text = newDiamondsBalance.ToString();
				});
			} else {
				diamondsValue.text = newDiamondsBalance.ToString();
			}
		}
	}

	public void OnButton_Coins() {
        if (!ConnectionIntegrity.IsOnlineWithDialog() || !canOpenShop)
            return;

		EltaDex.Statistics.Analytics.SendActionEvent("ShopFromCoins");
		ShopView.ShopTab("Coins");
	}

	public void OnButton_Diamonds() {
		if (!ConnectionIntegrity.IsOnlineWithDialog() || !canOpenShop)
            return;

		EltaDex.Statistics.Analytics.SendActionEvent("ShopFromDiamonds");
		ShopView.ShopTab("Diamonds");
    }

	/// <summary>
	/// Spawns 20 pooled copies of resourceID around fromPosition and flies each one to toPosition.
	/// When a copy lands it is recycled and SPARK_PUFF is emitted on the target, once per copy.
	/// </summary>
	public static void AnimateResource(Transform fromPosition, Transform toPosition, string resourceID, Action OnComplete = null) {
		int count = 20;

		List<GameObject> coins = new List<GameObject>();
		for (int i = 0; i < count ;i ++) {
			GameObject coin = EltaDex.Pool.AssetPool.Get(resourceID);
			coin.transform.SetParent(toPosition, false);
			
			Vector3 pos = fromPosition.position;
			pos.x += UnityEngine.Random.Range(-1.1f, 1.0f);
			pos.y += UnityEngine.Random.Range(-1f, 1.0f);
			coin.transform.position = pos;

			coins.Add(coin);
		}

		for (int i = 0; i < coins.Count; i++) {
			// The closures capture this copy of i, so each one refers to its own object.
			int idx = i;

			Vector3 position = toPosition.position;
			position.x += UnityEngine.Random.Range(-0.1f, 0.1f);
			position.y += UnityEngine.Random.Range(-0.1f, 0.1f);

			float duration = 1.0f;
			float delay = UnityEngine.Random.Range(0.1f, 1f);

			var modifier = 0.5f;

			// A copy is activated only when its X move starts after its 0.1 to 1 second delay. X
			// and Y use different eases, which curves the path.
			coins[i].transform.DOMoveX(position.x + UnityEngine.Random.Range(-modifier, modifier), duration).SetEase(Ease.InQuad).SetDelay(delay).OnStart(() => {
				coins[idx].SetActive(true);
			});
			coins[i].transform.DOMoveY(position.y + UnityEngine.Random.Range(-modifier, modifier), duration).SetEase(Ease.InSine).OnComplete(() => {
				EltaDex.Pool.AssetPool.Recycle(coins[idx]);
				var name = resourceID;
				UIEvent.Emit("SPARK_PUFF", toPosition.gameObject, ErrorCode.NONE, string.Empty, name);
				
			}).SetDelay(delay);
			coins[i].transform.localScale = new Vector3(4, 4, 1);
			coins[i].transform.DOScale(Vector3.one, duration).SetEase(Ease.InCubic);

			// Rotation has no delay but lasts duration plus delay, so it ends when the move ends.
			coins[i].transform.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(-200, 350)), duration + (delay));

		}
	}
}
