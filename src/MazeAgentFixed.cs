/*
 * Trains an ML-Agents agent to reach a goal through a maze by setting Rigidbody velocities from
 * two continuous actions. Initialize turns the episode time limit into MaxStep. Each action call
 * adds a small time penalty and a reward for getting closer to the goal. lastDist and
 * timeSinceProgress carry the distance state between calls. An episode ends on touching the goal
 * trigger, after a long stall, or when MaxStep is reached.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;

[RequireComponent(typeof(Rigidbody))]
public class MazeAgentFixed : Agent
{
    [Header("Referencias")]
    public Transform startPoint;
    public Transform goal;

    [Header("Movimiento")]
    public float moveSpeed = 3.5f;
    public float turnSpeed = 180f;

    [Header("Límites de episodio")]
    [Tooltip("Tiempo máximo por episodio en segundos (10 min = 600).")]
    public float episodeTimeLimit = 600f;

    // Anti‑estancamiento
    [Header("Anti‑estancamiento")]
    public float noProgressTimeLimit = 30f;  // reinicia si llevas tantos segundos sin acercarte
    /// <summary>
    /// Smallest drop in distance per action call that counts as progress; smaller gains still
    /// advance the stall timer.
    /// </summary>
    public float progressEpsilon     = 0.03f;

    // Aleatorización de inicio
    [Header("Aleatorización (opcional)")]
    public bool  randomizeStart  = false;
    /// <summary>
    /// Offsets are in cells, and integer Random.Range excludes its upper bound, so min (0,0) with
    /// size (1,1) always gives offset 0.
    /// </summary>
    public Vector2Int startGridMinMax = new Vector2Int(0, 0);
    public Vector2Int startGridSize   = new Vector2Int(1, 1); // (x,z) en celdas
    public float cellSize             = 1.0f;

    private Rigidbody rb;
    /// <summary>
    /// Distance to the goal at the previous action call, used for both the shaping reward and the
    /// stall check.
    /// </summary>
    private float  lastDist;
    private float  timeSinceProgress;
    private DecisionRequester requester;

    public override void Initialize() {
        rb = GetComponent<Rigidbody>();
        // Only yaw stays free, so the agent turns in the plane and cannot tip over.
        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        requester = GetComponent<DecisionRequester>();

        // --- Calcula el límite de pasos en MaxSteps ---
        float fixedHz    = 1f / Time.fixedDeltaTime;      // 50 Hz por defecto
        // If there is no DecisionRequester, a period of 1 is used so MaxStep equals the decision
        // count.
        int   decPeriod  = requester ? Mathf.Max(1, requester.DecisionPeriod) : 1;
        float decisionHz = fixedHz / decPeriod;           // 5 Hz si Period = 10
        // In physics steps: 600 s at 5 Hz gives 3000 decisions of 10 steps.
        MaxStep = Mathf.CeilToInt(episodeTimeLimit * decisionHz) * decPeriod;
    }

    public override void OnEpisodeBegin() {
        // 1) Posición inicial (fija o aleatoria)
        Vector3 startPos = startPoint.position;

        if (randomizeStart) {
            int offX = Random.Range(startGridMinMax.x, startGridMinMax.x + startGridSize.x);
            int offZ = Random.Range(startGridMinMax.y, startGridMinMax.y + startGridSize.y);
            // The position is in absolute world coordinates, not relative to startPoint; e.g.
            // cellSize 1 with offsets 2,3 gives (2, y, 3). Only height and yaw come from
            // startPoint.
            startPos = new Vector3(offX * cellSize, startPoint.position.y, offZ * cellSize);
        }

        transform.SetPositionAndRotation(
            new Vector3(startPos.x, startPoint.position.y, startPos.z),
            Quaternion.Euler(0, startPoint.eulerAngles.y, 0));

        // Clears leftover motion from the previous episode so the agent starts at rest.
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        lastDist = Vector3.Distance(transform.position, goal.position);
        timeSinceProgress = 0f;
    }

    /// <summary>
    /// 5 observaciones:
    ///   x,z direccion normalizada al objetivo (local)
    ///   distancia normalizada
    ///   vx,vz velocidad local
    /// </summary>
    public override void CollectObservations(VectorSensor sensor) {
        Vector3 toGoal = goal.position - transform.position;
        Vector3 local  = transform.InverseTransformDirection(toGoal.normalized);
        sensor.AddObservation(local.x);                 // -1..1
        sensor.AddObservation(local.z);                 // -1..1
        // Distances beyond 12 units all read as 1; at the goal itself the normalized direction is
        // zero.
        sensor.AddObservation(Mathf.Clamp01(toGoal.magnitude / 12f));

        Vector3 lv = transform.InverseTransformDirection(rb.linearVelocity);
        sensor.AddObservation(lv.x);
        sensor.AddObservation(lv.z);
    }

    /// <summary>
    /// Dos acciones continuas: forward y spin.
    /// </summary>
    public override void OnActionReceived(ActionBuffers actions) {
        float forward = Mathf.Clamp(actions.ContinuousActions[0], -1f, 1f);
        float spin    = Mathf.Clamp(actions.ContinuousActions[1], -1f, 1f);

        Vector3 desired = transform.forward * (forward * moveSpeed);
        // Horizontal velocity is overwritten on each call while y is kept, so gravity still acts.
        // turnSpeed is in degrees per second and is converted to radians.
        rb.linearVelocity = new Vector3(desired.x, rb.linearVelocity.y, desired.z);
        rb.angularVelocity = Vector3.up * (spin * turnSpeed * Mathf.Deg2Rad);

        // Penaliza el tiempo transcurrido en función de los pasos máximos
        AddReward(-1f / Mathf.Max(1, MaxStep));

        // Progress is compared with the previous call only; with calls every 0.02 s, resetting the
        // timer needs a closing speed above 1.5 units/s.
        float dist = Vector3.Distance(transform.position, goal.position);
        float delta = Mathf.Clamp(lastDist - dist, -0.5f, 0.5f);
        // The clamp caps this term at ±0.01 per call; moving away gives a negative reward.
        AddReward(0.02f * delta);           // recompensa por acercarse

        // anti‑quedarse quieto
        if (dist < lastDist - progressEpsilon)
            timeSinceProgress = 0f;
        else
            timeSinceProgress += Time.fixedDeltaTime;

        // Actions repeat at each physics step between decisions, so this counts real time.
        if (timeSinceProgress > noProgressTimeLimit) {
            AddReward(-0.2f);
            EndEpisode();
            // Skips the lastDist update; OnEpisodeBegin sets it again.
            return;
        }

        lastDist = dist;
    }

    public override void Heuristic(in ActionBuffers actionsOut) {
        var cont = actionsOut.ContinuousActions;
        cont[0] = Input.GetAxis("Vertical");
        cont[1] = Input.GetAxis("Horizontal");
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Goal")) {
            AddReward(2f);
            EndEpisode();
        }
    }

    private void OnCollisionEnter(Collision col) {
        if (col.collider.CompareTag("Wall")) {
            // Charged once per contact start, so sliding along a wall is penalized only once.
            AddReward(-0.02f);
        }
    }
}
