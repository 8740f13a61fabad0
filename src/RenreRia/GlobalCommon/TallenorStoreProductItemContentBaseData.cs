namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// One thing a store product gives: whether the player has it, and giving it.
	/// </summary>
	public abstract class TallenorStoreProductItemContentBaseData
	{
		public abstract bool IsObtained();

		// pIsPurchasedNew: bought now, not restored
		public abstract void Obtain(bool pIsPurchasedNew);
	}
}
