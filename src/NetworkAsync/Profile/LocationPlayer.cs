/*
 * Exposes the last awakened instance through a static field and holds nothing else.
 */
using UnityEngine;

namespace NetworkAsync.Profile
{
    public class LocationPlayer : MonoBehaviour
    {
        public static LocationPlayer instance;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
        }
    }
}
