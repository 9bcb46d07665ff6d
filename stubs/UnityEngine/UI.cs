// Stands in for the game engine's interface parts; nothing is drawn.
namespace UnityEngine.UI;

public class Image : Component
{
    public Sprite sprite;
    public Color color;
}

public class Text : Component
{
    public string text;
}
