// Replaces SpriteManager 2's PackedSprite (used by EZ GUI): a small working replacement written for this project.
// A sprite whose frames come from a packed atlas; all its behaviour is SpriteBase's.
public class PackedSprite : SpriteBase
{
}
