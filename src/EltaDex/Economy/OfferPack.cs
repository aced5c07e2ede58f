using System.Collections.Generic;

namespace EltaDex.Economy
{
	/// <summary>
	/// A limited-time bundle of gifts sold through the market product ProductID. A
	/// HoursUntilExpire of 0 means the offer does not expire.
	/// </summary>
	public class OfferPack : PurchasableItem
	{
		public string ProductID { get; set; }
		public int HoursUntilExpire { get; set; }
		public List<RewardGift> gifts { get; set; }
		public string CustomImage = string.Empty;
	}
}
