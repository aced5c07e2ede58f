/*
 * Defines shop and purchase event type strings and a payload naming the inventory item, category,
 * view, amount, the economy and Soomla store items involved, and a store error code. Emit builds
 * the event and passes it to GameEvent.Emit, using the ShopEvent Type as the sender when none is
 * given.
 */
using EltaDex.Utils;
using EltaDex.Economy;
using Soomla.Store;
using VirtualItem = EltaDex.Economy.VirtualItem;

public class ShopEvent : GameEvent
{
	public const string ITEM_SELECTED = "ITEM_SELECTED";
	public const string ITEM_BALANCE_UPDATED = "ITEM_BALANCE_UPDATED";
	public const string ITEM_PURCHASE_SUCCESS = "ITEM_PURCHASE_SUCCESS";
	public const string ITEM_PURCHASE_FAILED = "ITEM_PURCHASE_FAILED";
	public const string INAPP_PURCHASE_STARTED = "INAPP_PURCHASE_STARTED";
	public const string INAPP_PURCHASE_FAILED = "INAPP_PURCHASE_FAILED";
	public const string INAPP_RECEIPT_SUCCESS = "INAPP_RECEIPT_SUCCESS";
	public const string CARDPACK_OPENED = "CARDPACK_OPENED";
	public const string INAPP_ITEMS_REFRESHED = "INAPP_ITEMS_REFRESHED";
	public const string PURCHASE_CARDPACK = "PURCHASE_CARDPACK";

	public const string PURCHASE_COINS = "PURCHASE_COINS";
	public const string PURCHASE_DIAMONDS = "PURCHASE_DIAMONDS";

	public const string PURCHASE_CHARACTER = "PURCHASE_CHARACTER";
	public const string PURCHASE_PET = "PURCHASE_CHARACTER";

	public const string PURCHASE_CAN_NOT_AFFORD = "PURCHASE_CAN_NOT_AFFORD";

	public string inventoryID;
	public string inventoryCategory;
	public string view;
	public int amount;
	public PurchasableVirtualItem itemInApp;
	public VirtualItem item;
	/// <summary>
	/// Emit leaves errorCode at StoreErrorCode.NONE unless a store error code is supplied.
	/// </summary>
	public StoreErrorCode errorCode;

	public static void Emit(string type, object sender = null, string id = null, string tag = null, string inventoryID = null, string inventoryCategory = null, string view = "", VirtualItem item = null, PurchasableVirtualItem itemInApp = null, int amount = 0, StoreErrorCode errorCode = StoreErrorCode.NONE) 
	{
		GameEvent.Emit<ShopEvent>(new ShopEvent() { type = type, sender = sender != null ? sender : typeof(ShopEvent) , inventoryID = inventoryID, inventoryCategory = inventoryCategory, amount = amount, item = item, itemInApp = itemInApp, errorCode = errorCode, view = view });  
  	}
}
