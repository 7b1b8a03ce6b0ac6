// Stand-in for Unity's UnityEngine: only the members the mod calls, so its code runs without the engine.
namespace UnityEngine;
public record struct Rect(float x, float y, float width, float height)
{
	public readonly bool Contains(float px, float py) => px >= x && px < x + width && py >= y && py < y + height;
}

public record struct Color(float r, float g, float b)
{
	public static Color gray => new Color(.5f, .5f, .5f);
	public static Color white => new Color(1f, 1f, 1f);
}

public static class GUI
{
	public static Color color = Color.white;
}
