// A plain stand-in for the Unity engine: the UI components the scripts use.
namespace UnityEngine.UI;

public class Slider : Component
{
    public float value;
}

public class Text : Component
{
    public string text;
}
