/*
 * On start, rebuilds submesh 0 of this object's mesh from its existing indices as triangles. It
 * logs the parent names of both objects whenever a collision starts or ends.
 */
using UnityEngine;

namespace Scenes.Garden
{
    public class GardenCollisoin : MonoBehaviour
    {
        const MeshTopology meshType = MeshTopology.Triangles;
        void Start()
        {
            var mesh    = GetComponent<MeshFilter>();
            // Reads the indices of submesh 0 and writes them back with the triangle topology.
            mesh.mesh.SetIndices(mesh.mesh.GetIndices(0), meshType, 0);
        }

        void OnTriggerEnter(Collider c)
        {
        }

        void OnTriggerExit(Collider c)
        {
        }

        void OnCollisionEnter(Collision c)
        {
            Debug.Log("OnCollisionEnter:" + transform.parent.name
                    + " c:" + c.transform.parent.name);
        }

        void OnCollisionExit(Collision c)
        {
            Debug.Log("OnCollisionExit:" + transform.parent.name
                    + " c:"+ c.transform.parent.name);
        }
    }
}
