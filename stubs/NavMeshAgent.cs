// Stand-in for Unity's navigation agent (UnityEngine.AI) on a flat navmesh: it drives its object
// straight to the destination.
using System;

namespace UnityEngine.AI;

public class NavMeshAgent : Behaviour
{
    public float speed;
    public bool hasPath;
    public bool isStopped;
    public Vector3 velocity;
    Vector3 m_destination;

    public bool SetDestination(Vector3 target)
    {
        m_destination = target;
        return hasPath = true;
    }

    void FixedUpdate()
    {
        Vector3 toGo = m_destination - transform.position;
        float step = hasPath && !isStopped ? Math.Min(speed * Time.fixedDeltaTime, toGo.magnitude) : 0f;
        velocity = toGo.normalized * (step / Time.fixedDeltaTime);
        transform.position += velocity * Time.fixedDeltaTime;
        hasPath = step < toGo.magnitude;
    }
}
