// Stand-in for Unity's UI: what the game's screens read and write; the host prints them.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        float alpha = 1;

        public void SetAlpha(float alpha) => this.alpha = alpha;
    }
}
