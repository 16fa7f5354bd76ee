/*
 * Platform for iOS purchases: a restore request waits, checking once per frame through a
 * coroutine, until no transaction is active, then starts the restore.
 */
using UnityEngine;
using System.Collections;


public class IAPPlatformIOS : IAPPlatformImpl<TransactionInfoIOS>
{
	public IAPPlatformIOS()
	{

	}
	
	public override void init()
	{
	}

	public override void restore_transactions()
	{
		// Restore starts at once only when no transaction is in progress.
		if(m_active_transaction == null)
			begin_restore_transactions();
		else
			CoroutineManager.Instance.start_coroutine(this, "wait_for_transaction_to_finish", wait_for_transaction_to_finish());
	}

	IEnumerator wait_for_transaction_to_finish()
	{
		while(true)
		{
			if(m_active_transaction == null)
			{
				begin_restore_transactions();
				yield break;
			}
			
			// Checking again at the end of each frame starts the restore within one frame of the
			// active transaction clearing.
			yield return new WaitForEndOfFrame();
		}
	}

	void begin_restore_transactions()
	{
	}
	
	protected override void make_purchase_internal(TransactionInfoIOS info)
	{		
	}
}
