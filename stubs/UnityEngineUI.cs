// Stand-in for Unity's UI package (UnityEngine.UI): the elements' state as plain data.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Color color;
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}
