// Stand-in for the third-party DigitalRuby LightningBolt asset (DigitalRuby.LightningBolt.LightningBoltScript),
// written from its callers (DroneGun, Pillar): a component with the bolt's end point, switched with
// `enabled`. While enabled it draws the bolt as a straight line from its own position to EndPosition
// on a LineRenderer of the same GameObject, if there is one; the plugin's jagged animated bolt is not
// reproduced.
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        /// <summary>World position where the bolt ends.</summary>
        public Vector3 EndPosition;

        private LineRenderer line;

        private void Awake()
        {
            line = GetComponent<LineRenderer>();
        }

        private void Update()
        {
            if (line == null)
                return;
            line.positionCount = 2;
            line.SetPosition(0, transform.position);
            line.SetPosition(1, EndPosition);
        }
    }
}
