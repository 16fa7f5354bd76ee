// Replaces SpriteManager 2's UVAnimation (used by EZ GUI): a small working replacement written for this project.
// An animation here has a name and its end behaviour; there are no frames to show.
using System;

[Serializable]
public class UVAnimation
{
	public enum ANIM_END_ACTION
	{
		Do_Nothing,
		Revert_To_Static,
		Play_Default_Anim,
		Hide,
		Deactivate,
		Destroy
	}

	public string name = "";

	// How many times the animation repeats after its first play (-1: forever). Kept as data only.
	public int loopCycles;

	public ANIM_END_ACTION onAnimEnd = ANIM_END_ACTION.Do_Nothing;
}
