/*
 * Registers as a BUBBLE special peggle on Start and destroys itself when turned off.
 */
using UnityEngine;


public class PeggleSpecialBubble : PeggleSpecialBase
{
	private void Start()
	{
		init(PeggleManager.SpecialPeggleTypes.BUBBLE, false);
	}
	
	protected override void turn_off_peggle()
	{
        destroy();
	}
}
