// The project's own IAPOfferActionConsumable, absent from the first commit, written from its callers: what a bought consumable offer grants.
/// <summary>
/// initialize takes the offer's setting text and returns false when it is unusable;
/// unlock_from_purchase grants the goods once the purchase has gone through.
/// </summary>
public abstract class IAPOfferActionConsumable
{
	public abstract bool initialize(string val);

	public abstract void unlock_from_purchase();

	public abstract int get_num_consumables();
}
