/*
 * Loads the sprite named by the icon number from Resources "UI/Alliance/" once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NetworkAsync.Alliance
{
    public class IconButton : MonoBehaviour
    {
        [SerializeField]
        private Image img;
        [SerializeField]
        private int icon;

        public void Start()
        {
            img.sprite = Resources.Load<Sprite>("UI/Alliance/" + icon);
        }
    }
}
