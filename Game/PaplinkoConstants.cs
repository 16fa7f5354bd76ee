/// <summary>
/// Shared layer numbers for interface objects and 2D-world objects; holds only constants.
/// </summary>
public abstract class PaplinkoConstants
{
	public const int LAYER_INTERFACE = 8;
	public const int LAYER_2D_WORLD = 9;
}
