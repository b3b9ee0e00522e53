// Small working replacement for the NavMeshAgent2D asset: no navmesh, the agent goes straight to its destination.
using UnityEngine;

public class NavMeshAgent2D : MonoBehaviour
{
    public float speed = 3.5f;
    public Vector2 destination;
    public bool isStuck;

    bool hasDestination;
    bool stopped;

    public bool SetDestination(Vector2 target)
    {
        destination = target;
        hasDestination = true;
        return true;
    }

    public void Stop() { stopped = true; }

    public void Resume() { stopped = false; }

    public bool Warp(Vector2 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        hasDestination = false;
        isStuck = false;
        return true;
    }

    void Update()
    {
        if (stopped || !hasDestination) return;
        Vector3 from = transform.position;
        float dx = destination.x - from.x, dy = destination.y - from.y;
        float left = (float)System.Math.Sqrt(dx * dx + dy * dy);
        float step = System.Math.Min(speed * Time.deltaTime, left);
        isStuck = left > 0 && step <= 0;
        if (left > 0 && step > 0)
            transform.position = new Vector3(from.x + dx / left * step, from.y + dy / left * step, from.z);
    }
}
