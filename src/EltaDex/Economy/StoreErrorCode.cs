namespace EltaDex.Economy
{
	/// <summary>
	/// Outcome of a store operation: a purchase, a balance change or a receipt check.
	/// </summary>
	public enum StoreErrorCode
	{
		NONE,
		SUCCESS,
		UNDEFINED,
		CAN_NOT_AFFORD,
		COUNT_LIMIT,
		NO_SUCH_ITEM,
		INVALID_RECEIPT,
		UNEXPECTED_ERROR,
		DEFFERED
	}
}
