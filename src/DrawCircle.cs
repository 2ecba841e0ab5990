/*
 * Places `segments` points around a circle on the attached LineRenderer. `Set` fetches the
 * renderer, sizes it and then fills the positions through `CreatePoints`.
 */
using UnityEngine;

public class DrawCircle : MonoBehaviour{
    public int segments;
    float xradius;
    float yradius;
    LineRenderer line;

    public void Set(float _radius){
        line = GetComponent<LineRenderer>();
        xradius = yradius = _radius;
        line.positionCount = segments;
        CreatePoints();
    }

    void CreatePoints(){
        float x;
        float y;
        float z = 0f;
        float angle = 20f;

        for (int i = 0; i < (segments); i++){
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * xradius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius;

            line.SetPosition(i, new Vector3(x, y, z));

            // Steps are even, so 36 segments advance 10 degrees each, starting at 20.
            angle += (360f / segments);
        }
    }
}
