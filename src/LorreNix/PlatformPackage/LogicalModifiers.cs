/*
 * Holds pitch, roll and heave, each kept in the range -1 to 1. They can be built from a
 * transform's tilt and height relative to a device's maximum amplitudes, copied, or interpolated.
 * They can also be read back as vectors or text.
 */
using System;
using UnityEngine;

namespace LorreNix.PlatformPackage {
	[Serializable]
	public class LogicalModifiers {
		/// <summary>
		/// Range only limits the inspector slider; the property setters and getters clamp again in
		/// code.
		/// </summary>
		[SerializeField, Range(-1, 1)]
		private float _pitch;

		[SerializeField, Range(-1, 1)]
		private float _roll;

		[SerializeField, Range(-1, 1)]
		private float _heave;

		public float Pitch {
			// The getter clamps as well, because a serialized field can hold a value set outside
			// the setter.
			get => Mathf.Clamp(_pitch, -1, 1);
			set => _pitch = Mathf.Clamp(value, -1, 1);
		}

		public float Roll {
			get => Mathf.Clamp(_roll, -1, 1);
			set => _roll = Mathf.Clamp(value, -1, 1);
		}

		public float Heave {
			get => Mathf.Clamp(_heave, -1, 1);
			set => _heave = Mathf.Clamp(value, -1, 1);
		}

		/// <summary>
		/// Assigning through the setters clamps the inputs: (2, -3, 0.5) is stored as (1, -1, 0.5).
		/// </summary>
		public LogicalModifiers(float pitch, float roll, float heave) {
			Pitch = pitch;
			Roll = roll;
			Heave = heave;
		}

		public LogicalModifiers(LogicalModifiers other) {
			Pitch = other.Pitch;
			Roll = other.Roll;
			Heave = other.Heave;
		}

		/// <summary>
		/// Angle signé de "from" vers "to" suite à l'articulation "axis"
		/// </summary>
		private static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis) {
			// Projection des vecteurs sur le plan définit par l'axe
			var projectedFrom = ProjectPointOnPlane(Vector3.zero, axis, from);
			var projectedTo = ProjectPointOnPlane(Vector3.zero, axis, to);

			var cross = Vector3.Cross(projectedFrom, projectedTo);
			// A zero cross product means the projected vectors are parallel, opposite, or one of
			// them is zero. All these cases return 0, including the opposite case.
			if (cross == Vector3.zero)
				return 0f;

			var unsignedAngle = Vector3.Angle(projectedFrom, projectedTo);
			// The cross product points away from the axis when the turn from "from" to "to" runs
			// the other way round it, so the angle is negated.
			if (Vector3.Angle(cross, axis) > 90f)
				return -unsignedAngle;

			return unsignedAngle;
		}

		private static Vector3 ProjectPointOnPlane(Vector3 plane_origin, Vector3 plane_normal, Vector3 point) {
			Vector3 v = plane_normal.normalized;

			// d is the point's distance along the unit normal. Subtracting d times the normal
			// removes that component: with normal (0,1,0) and point (3,2,1), d is 2 and the result
			// is (3,0,1).
			float d = Vector3.Dot(point - plane_origin, v);

			Vector3 projected = point - d * v;

			return projected;
		}

		/// <summary>
		/// Mathf.Lerp clamps t to 0..1 and both inputs are already clamped, so every component of
		/// the result stays within -1..1.
		/// </summary>
		public static LogicalModifiers Lerp(LogicalModifiers a, LogicalModifiers b, float t) {
			return new LogicalModifiers(Mathf.Lerp(a.Pitch, b.Pitch, t), Mathf.Lerp(a.Roll, b.Roll, t), Mathf.Lerp(a.Heave, b.Heave, t));
		}

		public Vector2 ToVector2() {
			// Uses the raw fields, not the clamping getters.
			return new Vector2(_pitch, _roll);
		}

		public Vector3 ToVector3() {
			return new Vector3(_pitch, _roll, _heave);
		}


		public static LogicalModifiers FromTransforms(Transform localObject, Transform baseTransform, DynamicPlatformDevice_Base device) {
			// Logical modifiers data
			LogicalModifiers result = new LogicalModifiers(0, 0, 0);

			// New vector on base plan
			Vector3 frontBase = new Vector3(localObject.forward.x, 0.0f, localObject.forward.z).normalized;
			Vector3 rightBase = new Vector3(localObject.right.x, 0.0f, localObject.right.z).normalized;

			// Back to logical modifiers
			result.Pitch = -SignedAngle(localObject.forward, frontBase, localObject.right) / (device.MaxPitchAmplitude / 2f);
			result.Roll = SignedAngle(localObject.right, rightBase, localObject.forward) / (device.MaxRollAmplitude / 2f);
			// The height above the base is scaled the same way: with MaxHeaveAmplitude 0.2, an
			// offset of 0.05 gives 0.5.
			result.Heave = (localObject.position.y - baseTransform.position.y) / (device.MaxHeaveAmplitude / 2f);

			// Return result
			return result;
		}

		public override string ToString() {
			// Prints the stored fields without clamping them.
			return "MotionVR_LogicalModifiers { Pitch : " + _pitch + ", Roll : " + _roll + ", Heave : " + _heave + " }";
		}
	}
}
