// Stand-in for the engine's UnityEngine.UI namespace: the raw image the gallery shows.
namespace UnityEngine.UI
{
    public class RawImage : Behaviour
    {
        public Texture texture;
        public RectTransform rectTransform => (RectTransform)transform;

        public void SetNativeSize()
        {
            rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }
}
