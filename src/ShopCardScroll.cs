/*
 * Fills one shop tab's scroll view with pooled cards and returns them to the pool when the tab
 * hides. OnInitTab must run first, since it caches the ScrollRect and its content that the other
 * methods use. OnShowTab scrolls back to the left edge, builds either in-app currency pack cards
 * or cards for ItemsCategory's virtual items, then calls the OnItemsPopulated hook. The cards list
 * records every card taken from the pool so OnHideTab can recycle them.
 */
using System;
using System.Collections.Generic;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Utils;
using Soomla.Store;
using UnityEngine;

using UnityEngine.UI;

	public class ShopCardScroll : MonoBehaviour 
	{
		public string ItemsCategory = string.Empty;
		public GameObject moreContentArrow;
		private List<GameObject> cards = new List<GameObject>();

		ScrollRect scrollRect;
		RectTransform content;

		public bool IsInApp;

		List<PurchasableVirtualItem> purchasableItems = new List<PurchasableVirtualItem>();
		public void OnInitTab()
		{
			scrollRect = GetComponent<ScrollRect>();
			content = scrollRect.content;

			// The arrow shows at the left edge (normalized x 0 or less) and hides once the view is
			// scrolled right by any amount.
			scrollRect.onValueChanged.AddListener(delegate(Vector2 value) 
			{
				if(moreContentArrow == null)
					return;

				if(value.x > 0)
				{
					moreContentArrow.gameObject.SetActive(false);
				}
				else
				{
					moreContentArrow.gameObject.SetActive(true);
				}
			});
		}

        public void OnShowTab()
		{
			// Resets only the horizontal position, keeping the vertical one.
			scrollRect.normalizedPosition = new Vector2(0,scrollRect.normalizedPosition.y);

            if(IsInApp)
                PopulateInAppItems();
            else
                PopulateVirtualItems();

            OnItemsPopulated();
		}

        /// <summary>
        /// Hook for subclasses, called after either population path; empty here.
        /// </summary>
        public virtual void OnItemsPopulated()
        { }

		public void OnHideTab()
		{			 
			if(cards == null)
				return;

			RecycleItems();
			cards.Clear();
		}

		public void OnDestroyTab()
		{
			 scrollRect.onValueChanged.RemoveAllListeners();
			 purchasableItems.Clear();
		}

		//Generate all store items cards
		private void PopulateVirtualItems()
		{
			cards.Clear();

			List<EltaDex.Economy.VirtualItem> categoryItems = Store.GetItemsByCategory(ItemsCategory);

			for(int i = 0; i < categoryItems.Count; i++)
			{
				// The card pool ID is built from the category, e.g. "Gear" gives "ShopItem_Gear".
				PurchasableItem item = (PurchasableItem)categoryItems[i];

				GameObject card = AddCard("ShopItem_"+ItemsCategory);
				ShopVirtualItem shopCard = card.GetComponent<ShopVirtualItem>();
				
				shopCard.Init(item, ItemsCategory);
			}
		}

		/// <summary>
		/// Resets the pooled card's transform, activates it, parents it under content without
		/// keeping world position so layout places it, and records it for recycling.
		/// </summary>
		public GameObject AddCard(string assetPoolID)
		{
			GameObject card = AssetPool.Get(assetPoolID);

			card.transform.position = Vector3.zero;
			card.transform.rotation = Quaternion.identity;
			card.gameObject.SetActive(true);

			card.GetComponent<RectTransform>().SetParent(content, false);

			cards.Add(card);

			return card;
		}

		private void PopulateInAppItems()
		{
			content.DestroyChildren();

			purchasableItems.Clear();

			foreach (KeyValuePair<string,PurchasableVirtualItem> item in StoreInfo.PurchasableItems)
			{
				// Items whose id contains "offer" are left out of this tab.
				if(item.Value.ItemId.Contains("offer"))
					continue;

				purchasableItems.Add(item.Value);
			}

			// Sorts packs by currency amount ascending, e.g. a 100 pack before a 500 pack.
			purchasableItems.Sort((PurchasableVirtualItem itemA, PurchasableVirtualItem itemB) => 
			{
				VirtualCurrencyPack aa = itemA as VirtualCurrencyPack; 
				VirtualCurrencyPack bb = itemB as VirtualCurrencyPack; 
				return aa.CurrencyAmount.CompareTo(bb.CurrencyAmount);
			});

			cards.Clear();
			for(int i = 0; i < purchasableItems.Count; i++)
			{
				GameObject card = AssetPool.Get("ShopInAppItem");

				card.transform.position = Vector3.zero;
				card.transform.rotation = Quaternion.identity;
				card.gameObject.SetActive(true);

				card.GetComponent<RectTransform>().SetParent(content, false);

				cards.Add(card);

				ShopInAppItem shopCard = card.GetComponent<ShopInAppItem>();
				shopCard.Init(purchasableItems[i],ItemsCategory);
			}

		}

		//Return all store items cards to the pool
		private void RecycleItems()
		{
			// Returns each recorded card to the pool; OnHideTab clears the list afterwards.
			for(int i = 0; i < cards.Count; i++)
			{
				AssetPool.Recycle(cards[i]);
			}	
		}
	}
