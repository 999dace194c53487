/*
 * Builds a one-agent scene in code on the stub engine and checks the maze agent's setup, episode
 * reset, observations, driving by hand, stalling, goal, wall and follow camera. Scene returns a
 * fresh agent after one decision, and the expected rewards count that decision; the tests then
 * call RequestDecision or send messages directly, never FixedUpdate.
 */
using UnityEngine;
using Unity.MLAgents;
using Xunit;

public class MazeTests
{
	// After the first decision: the agent at the origin facing +x, the goal at (0, 0, 6).
	static MazeAgentFixed Scene(int? period = 10) {
		// Input.axes is static and shared by all tests, so it is cleared here to keep an earlier
		// test's values out.
		Input.axes.Clear();
		var dummy = new GameObject("Agent");
		dummy.AddComponent<Rigidbody>();
		if (period != null)
			dummy.AddComponent<DecisionRequester>().DecisionPeriod = period.Value;
		var agent = dummy.AddComponent<MazeAgentFixed>();
		agent.startPoint = new GameObject("Start").transform;
		agent.startPoint.rotation = Quaternion.Euler(0, 90, 0);
		agent.goal = new GameObject("Goal").transform;
		agent.goal.position = new(0, 0, 6);
		agent.NumContinuousActions = 2;
		agent.RequestDecision();
		return agent;
	}

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, actual.ToString());
	static Collider Tagged(string tag) => new GameObject(tag) { tag = tag }.AddComponent<Collider>();

	[Fact]
	public void SetUp() {
		var agent = Scene();
		Assert.Equal(30000, agent.MaxStep);
		Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, agent.GetComponent<Rigidbody>().constraints);
		Assert.Equal(30000, Scene(null).MaxStep);
		Assert.Equal(30000, Scene(0).MaxStep);
	}

	[Fact]
	public void EpisodeStart() {
		var agent = Scene();
		var rb = agent.GetComponent<Rigidbody>();
		agent.startPoint.position = new(1, 0.5f, 2);
		rb.linearVelocity = Vector3.up;
		agent.EndEpisode();
		Near(new(1, 0.5f, 2), agent.transform.position);
		Near(Vector3.zero, rb.linearVelocity);
		agent.randomizeStart = true;
		agent.startGridMinMax = new Vector2Int(2, 3);
		agent.cellSize = 2;
		// The stub's Random.Range(2, 3) can only return 2, so the randomized start is exact.
		agent.EndEpisode();
		Near(new(4, 0.5f, 6), agent.transform.position);
	}

	[Fact]
	public void Observations() {
		var agent = Scene();
		agent.GetComponent<Rigidbody>().linearVelocity = new(0, 0, 2);
		agent.RequestDecision();
		// Yawed 90°, the agent sees the goal direction (0, 0, 1) as local (-1, 0, 0) and the
		// velocity (0, 0, 2) as (-2, 0, 0), which match the expected -1, 0 and -2, 0.
		Assert.Equal(new[] { -1f, 0, 0.5f, -2, 0 }, agent.LastObservations, (a, b) => System.Math.Abs(a - b) < 1e-4f);
		agent.goal.position = new(0, 0, 24);
		agent.RequestDecision();
		Assert.Equal(1f, agent.LastObservations[2]);
	}

	[Fact]
	public void DrivingByHand() {
		var agent = Scene();
		var rb = agent.GetComponent<Rigidbody>();
		Input.axes["Vertical"] = 2;
		Input.axes["Horizontal"] = -0.5f;
		rb.linearVelocity = new(0, -1, 0);
		agent.transform.position = new(0, 0, 1);
		agent.RequestDecision();
		// With the agent facing +x, the forward speed is expected along x, and the y velocity of
		// -1 set beforehand is expected to stay.
		Near(new(3.5f, -1, 0), rb.linearVelocity);
		Assert.Equal(-System.MathF.PI / 2, rb.angularVelocity.y, 5);
		Assert.Equal(-2f / 30000 + 0.02f * 0.5f, agent.GetCumulativeReward(), 5);
	}

	[Fact]
	public void Stall() {
		var agent = Scene();
		agent.noProgressTimeLimit = 0.05f;
		// No episode may end through the fourth decision; the fifth ends one, whose expected
		// reward holds -1/30000 for each of six decisions, Scene's included.
		foreach (float z in new[] { 0.1f, 0.2f, 0.21f, 0.22f, 0.23f }) {
			Assert.Empty(agent.EpisodeRewards);
			agent.transform.position = new(0, 0, z);
			agent.RequestDecision();
		}
		Assert.Equal(-6f / 30000 + 0.02f * 0.23f - 0.2f, Assert.Single(agent.EpisodeRewards), 5);
	}

	[Fact]
	public void Goal() {
		var agent = Scene();
		// Only a Goal-tagged trigger may end the episode.
		agent.gameObject.SendMessage("OnTriggerEnter", Tagged("Wall"));
		Assert.Empty(agent.EpisodeRewards);
		agent.gameObject.SendMessage("OnTriggerEnter", Tagged("Goal"));
		Assert.Equal(2f - 1f / 30000, Assert.Single(agent.EpisodeRewards), 5);
	}

	[Fact]
	public void Wall() {
		var agent = Scene();
		agent.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = Tagged("Goal") });
		Assert.Equal(-1f / 30000, agent.GetCumulativeReward());
		agent.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = Tagged("Wall") });
		Assert.Equal(-1f / 30000 - 0.02f, agent.GetCumulativeReward(), 5);
	}

	[Fact]
	public void Camera() {
		var camera = new GameObject("Camera").AddComponent<ThirdPersonCamera>();
		camera.gameObject.SendMessage("LateUpdate");
		Near(Vector3.zero, camera.transform.position);
		camera.target = new GameObject("Dummy").transform;
		camera.target.rotation = Quaternion.Euler(0, 90, 0);
		camera.gameObject.SendMessage("LateUpdate");
		// The target faces +x at the origin, so the camera is expected 1 behind it and 0.625 up.
		Near(new(-1, 0.625f, 0), camera.transform.position);
		Near(new Vector3(1, 0.375f, 0).normalized, camera.transform.forward);
	}
}
