using UnityEngine;


/// <summary>
/// iOS transaction type for IAPPlatformIOS; adds nothing beyond the base info.
/// </summary>
public class TransactionInfoIOS : TransactionInfo
{
	public TransactionInfoIOS() : base() //constructs standard transaction info
	{		
	}
}
