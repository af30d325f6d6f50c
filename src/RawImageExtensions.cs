using UnityEngine;
using UnityEngine.UI;

namespace RPGCreationKit
{
    public static class RawImageExtensions
    {
        /// <summary>
        /// Scales the image, keeping its texture's aspect, to the largest size inside its parent's
        /// rect.
        /// </summary>
        public static void SizeToParent(this RawImage image)
        {
            Rect parent = ((RectTransform)image.transform.parent).rect;
            float aspect = (float)image.texture.width / image.texture.height;
            if (parent.width / parent.height > aspect)
            {
                image.rectTransform.sizeDelta = new Vector2(parent.height * aspect, parent.height);
            }
            else
            {
                image.rectTransform.sizeDelta = new Vector2(parent.width, parent.width / aspect);
            }
        }
    }
}
