/*
 * Tests whether a character can walk from the teleport to the control console. CheckPath adds a
 * temporary NavMeshAgent of character size to the teleport object. It asks CalculateNewPath for a
 * route to the console's path point, then removes the agent.
 */
using UnityEngine;
using UnityEngine.AI;

public class PathToTarget : MonoBehaviour
{
    NavMeshAgent agent;
    LineRenderer line;
    Vector3 posPoint;
    public static PathToTarget instance;

    private void Awake()
    {
        instance = this;
    }

    public bool CheckPath()
    {
        // The agent has to exist before CalculateNewPath runs, because that method plans with it.
        agent = ControlGame.instance.teleport.gameObject.AddComponent<NavMeshAgent>();

        agent.radius = 0.35f;
        agent.height = 1.81f;

        NavMeshPath path = new NavMeshPath();

        bool calculateFull = false;
        if (ControlGame.instance.controlConsole != null)
        {
            calculateFull = CalculateNewPath(ControlGame.instance.controlConsole.pointPath.position, path);

            if (ControlGame.instance.teleport.gameObject.GetComponent<NavMeshAgent>())
                Destroy(ControlGame.instance.teleport.gameObject.GetComponent<NavMeshAgent>());
        }
        else
            calculateFull = false;

        MyDebug.Log("Path complite: " + calculateFull);

        return calculateFull;
    }

    public bool CalculateNewPath(Vector3 pos, NavMeshPath _path)
    {
        bool _full = false, _nearMesh = false;

        // Only a complete path counts; partial or invalid paths fail.
        agent.CalculatePath(pos, _path);
        if (_path.status != NavMeshPathStatus.PathComplete)
        {
            _full = false;
        }
        else
        {
            _full = true;
        }
        // Even a complete path fails unless the target lies within 0.25 units of the nav mesh. The
        // sampled point is kept in posPoint.
        if (NavMesh.SamplePosition(pos, out NavMeshHit hit, 0.25f, NavMesh.AllAreas))
        {
            _nearMesh = true;
        }
        else
        {
            _nearMesh = false;
        }

        posPoint = hit.position;

        if (!_full || !_nearMesh)
            return false;
        return true;
    }
}
