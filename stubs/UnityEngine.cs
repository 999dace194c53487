// Plain stand-in for the Unity engine: what src/ and a host call; real math, no rendering or physics.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class HeaderAttribute : Attribute { public HeaderAttribute(string text) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	/// <summary>
	/// Unity's AddComponent also adds the component a RequireComponent names, but this stub's
	/// AddComponent ignores the attribute.
	/// </summary>
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	public record struct Vector2Int(int x, int y);

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => new(0, 0, 0);
		public static Vector3 up => new(0, 1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
	}

	public record struct Quaternion(Vector3 eulerAngles)
	{
		public static Quaternion Euler(float x, float y, float z) => new Quaternion(new Vector3(x, y, z));
		/// <summary>
		/// Rotations here ignore the z angle, while Unity's Euler rotation also rolls about z.
		/// </summary>
		public static Vector3 operator *(Quaternion q, Vector3 v) => Yaw(Pitch(v, q.eulerAngles.x), q.eulerAngles.y);
		public Vector3 Unrotate(Vector3 v) => Pitch(Yaw(v, -eulerAngles.y), -eulerAngles.x);
		static Vector3 Pitch(Vector3 v, float deg) {
			float c = MathF.Cos(deg * Mathf.Deg2Rad), s = MathF.Sin(deg * Mathf.Deg2Rad);
			return new(v.x, v.y * c - v.z * s, v.y * s + v.z * c);
		}
		static Vector3 Yaw(Vector3 v, float deg) {
			float c = MathF.Cos(deg * Mathf.Deg2Rad), s = MathF.Sin(deg * Mathf.Deg2Rad);
			return new(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
		}
	}

	public static class Mathf
	{
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;
		public static int Max(int a, int b) => Math.Max(a, b);
		public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
	}

	public static class Random
	{
		static System.Random random = new();
		public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
	}

	public static class Time { public static float fixedDeltaTime = 0.02f; }

	public static class Input
	{
		public static Dictionary<string, float> axes = new();
		/// <summary>
		/// An unset axis gives 0 here, unlike Unity, which throws for an axis not defined in its
		/// input settings.
		/// </summary>
		public static float GetAxis(string name) => axes.GetValueOrDefault(name);
	}

	public class Object { public static implicit operator bool(Object o) => o != null; }

	public class ScriptableObject : Object { }
	public class Texture2D : Object { }

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		List<Component> components = new();

		/// <summary>
		/// The name is ignored, unlike Unity, which stores it as the object's name.
		/// </summary>
		public GameObject(string name) { transform = AddComponent<Transform>(); }

		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

		/// <summary>
		/// A message that no component handles passes silently, while Unity by default logs an
		/// error when there is no receiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null) {
			foreach (var component in components) {
				var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public bool CompareTag(string tag) => gameObject.tag == tag;
	}

	public class MonoBehaviour : Component { }
	public class Collider : Component { }

	public class Collision { public Collider collider; }

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * new Vector3(0, 0, 1);
		public Vector3 InverseTransformDirection(Vector3 direction) => rotation.Unrotate(direction);

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => (this.position, this.rotation) = (position, rotation);

		public void LookAt(Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 linearVelocity, angularVelocity;
		public RigidbodyConstraints constraints;
	}

	[Flags]
	public enum RigidbodyConstraints { FreezeRotationX = 16, FreezeRotationZ = 64 }
}
