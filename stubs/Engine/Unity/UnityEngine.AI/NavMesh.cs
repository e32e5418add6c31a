// Stand-in for Unity's UnityEngine.AI: NavMeshAgent and NavMeshObstacle hold what is set; nothing moves.
using UnityEngine;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0
    }

    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public ObstacleAvoidanceType obstacleAvoidanceType;
        public bool hasPath => false;
        public bool pathPending => false;
        public float remainingDistance => 0f;
        public Vector3 velocity => Vector3.zero;

        /// <summary>
        /// Always returns true and moves nothing here, unlike Unity, which moves the agent onto the
        /// NavMesh.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            return true;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
