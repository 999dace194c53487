// The start: plays the engine's part in a maze scene, on the stand-ins in stubs/ (see README.md).
#:project ../src/Maze.csproj
using UnityEngine;
using Unity.MLAgents;

var goal = new GameObject("Goal") { tag = "Goal" }.AddComponent<Collider>();
goal.transform.position = new(0, 0, 6);
var wall = new GameObject("Wall") { tag = "Wall" }.AddComponent<Collider>();
wall.transform.position = new(2, 0, 0);
var dummy = new GameObject("Agent");
var rb = dummy.AddComponent<Rigidbody>();
var requester = dummy.AddComponent<DecisionRequester>();
// With a period of 10, each input line runs 10 fixed steps: the first requests a decision and the
// other nine repeat its action, so StepCount rises by 10 per line.
requester.DecisionPeriod = 10;
var agent = dummy.AddComponent<MazeAgentFixed>();
agent.startPoint = new GameObject("Start").transform;
agent.goal = goal.transform;
agent.NumContinuousActions = 2;
var camera = new GameObject("Camera");
camera.AddComponent<ThirdPersonCamera>().target = dummy.transform;

Transform t = dummy.transform;
bool touching = false, inGoal = false;
while (Console.ReadLine() is string line) {
	var axes = line.Split();
	if (axes.Length != 2 || !float.TryParse(axes[0], out float vertical) || !float.TryParse(axes[1], out float horizontal)) {
		Console.WriteLine("Type the Vertical and Horizontal axes, -1 to 1, e.g. 1 0");
		continue;
	}
	Input.axes["Vertical"] = vertical;
	Input.axes["Horizontal"] = horizontal;
	for (int i = 0; i < requester.DecisionPeriod; i++) {
		dummy.SendMessage("FixedUpdate");
		// The stub Rigidbody moves nothing, so each step integrates here: the position advances by
		// velocity times 0.02 s, and the yaw by angular velocity in radians per second converted
		// to degrees.
		Vector3 p = t.position + rb.linearVelocity * Time.fixedDeltaTime;
		// Clamping x at 1.5 holds the agent back from the wall at x = 2.
		t.SetPositionAndRotation(new Vector3(Math.Min(p.x, 1.5f), p.y, p.z),
			Quaternion.Euler(0, t.eulerAngles.y + rb.angularVelocity.y * Time.fixedDeltaTime * Mathf.Rad2Deg, 0));
		// touching holds the previous step's contact, so OnCollisionEnter goes out once on
		// reaching 1.5, not on every step spent there; inGoal does the same for the goal within
		// 0.5.
		if (p.x >= 1.5f && !touching)
			dummy.SendMessage("OnCollisionEnter", new Collision { collider = wall });
		touching = p.x >= 1.5f;
		bool near = Vector3.Distance(t.position, goal.transform.position) <= 0.5f;
		if (near && !inGoal)
			dummy.SendMessage("OnTriggerEnter", goal);
		inGoal = near;
		camera.SendMessage("LateUpdate");
	}
	Console.WriteLine($"step {agent.StepCount} at {t.position} observed {string.Join(" ", agent.LastObservations.Select(o => o.ToString("F2")))}"
		+ $" reward {agent.GetCumulativeReward():F3} episodes {string.Join(" ", agent.EpisodeRewards.Select(r => r.ToString("F3")))} camera {camera.transform.position}");
}
