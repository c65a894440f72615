// Stand-in for Unity Standard Assets' 2D camera follow script: the camera keeps the target in its centre.
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class Camera2DFollow : MonoBehaviour
    {
        public Transform target;

        void LateUpdate()
        {
            if (target) transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
