// Small replacement for ML-Agents: an agent with no trainer or model, acting by its Heuristic.
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;

namespace Unity.MLAgents
{
	public class Agent : MonoBehaviour
	{
		public int MaxStep;
		public int StepCount { get; private set; }
		public int NumContinuousActions; // set by the scene
		public List<float> LastObservations, EpisodeRewards = new(); // what a trainer gets
		float reward;
		ActionBuffers actions;

		public virtual void Initialize() { }
		public virtual void OnEpisodeBegin() { }
		public virtual void CollectObservations(VectorSensor sensor) { }
		public virtual void OnActionReceived(ActionBuffers actions) { }
		public virtual void Heuristic(in ActionBuffers actionsOut) { }
		public void AddReward(float increment) => reward += increment;
		public float GetCumulativeReward() => reward;

		public void EndEpisode() {
			EpisodeRewards.Add(reward);
			reward = 0f;
			StepCount = 0;
			OnEpisodeBegin();
		}

		/// <summary>
		/// Runs a whole decision at once and calls Initialize and OnEpisodeBegin on the first call,
		/// while real ML-Agents initializes an agent when it is enabled and acts on a requested
		/// decision at the Academy's next step.
		/// </summary>
		public void RequestDecision() {
			if (LastObservations == null) {
				Initialize();
				OnEpisodeBegin();
			}
			var sensor = new VectorSensor();
			CollectObservations(sensor);
			LastObservations = sensor.observations;
			actions = new ActionBuffers { ContinuousActions = new ActionSegment<float> { Array = new float[NumContinuousActions] } };
			Heuristic(in actions);
			RequestAction();
		}

		public void RequestAction() {
			StepCount++; // first: an episode the actions end starts from 0
			OnActionReceived(actions);
			if (MaxStep > 0 && StepCount >= MaxStep)
				EndEpisode();
		}
	}

	public class DecisionRequester : MonoBehaviour
	{
		public int DecisionPeriod = 5;
		int fixedStep;

		void FixedUpdate() {
			if (fixedStep++ % Mathf.Max(1, DecisionPeriod) == 0)
				GetComponent<Agent>().RequestDecision();
			else
				GetComponent<Agent>().RequestAction();
		}
	}
}

namespace Unity.MLAgents.Sensors
{
	public class VectorSensor
	{
		public List<float> observations = new();
		public void AddObservation(float observation) { observations.Add(observation); }
	}
}

namespace Unity.MLAgents.Actuators
{
	public struct ActionSegment<T>
	{
		public T[] Array;
		public T this[int index] { get => Array[index]; set => Array[index] = value; }
	}

	public struct ActionBuffers
	{
		public ActionSegment<float> ContinuousActions;
	}
}
