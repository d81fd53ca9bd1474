/// <summary>
/// One cell of the board: the tile in it, its type and the frame behind it.
/// </summary>
public class GridCell
{
	public SpriteBun Bun;
	public TypeSet Type;
	public SpriteBunFrame Frame;
}
