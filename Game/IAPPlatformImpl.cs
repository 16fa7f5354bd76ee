// The project's own IAPPlatformImpl<T>, absent from the first commit, written from its callers: the base of a store's billing platform.
/// <summary>
/// m_active_transaction is the purchase in progress, null while none is.
/// </summary>
public abstract class IAPPlatformImpl<T> where T : TransactionInfo
{
	protected T m_active_transaction = null;

	public abstract void init();

	public abstract void restore_transactions();

	protected abstract void make_purchase_internal(T info);
}
