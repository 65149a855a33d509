/*
 * Holds a seat's surge position and speed, clamped to 0..1 on every read and write, so blends and
 * comparisons always use in-range values. FromTransforms turns the z-offset between two transforms
 * into a fraction of the device's amplitude.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage
{
	[System.Serializable]
	public class SurgeData
	{
		[SerializeField]
		[Range(0, 1)]
		private float _surge;
		[SerializeField]
		[Range(0, 1)]
		private float _speed;

		/// <summary>
		/// Clamping on read as well keeps results in range even when the serialized field holds an
		/// out-of-range value.
		/// </summary>
		public float Surge { get { return Mathf.Clamp01(_surge); } set { _surge = Mathf.Clamp01(value); } }
		public float Speed { get { return Mathf.Clamp01(_speed); } set { _speed = Mathf.Clamp01(value); } }

		public SurgeData(float surge, float speed)
		{
			Surge = surge;
			Speed = speed;
		}

		public SurgeData(SurgeData other)
		{
			Surge = other.Surge;
			Speed = other.Speed;
		}

		public static SurgeData Lerp(SurgeData a, SurgeData b, float t)
		{
			// Mathf.Lerp clamps t, so t = 2 yields b.
			return new SurgeData(Mathf.Lerp(a.Surge, b.Surge, t), Mathf.Lerp(a.Speed, b.Speed, t));
		}

		public static SurgeData FromTransforms(Transform localObject, Transform baseTransform, DynamicSurgeDevice_MotionVRPlus device, float speed = 1)
		{
			var data = new SurgeData(0, 0);
			// Example: z offset 0.3 with amplitude 0.6 gives 0.5; a negative offset clamps to 0.
			data.Surge = (localObject.position.z - baseTransform.position.z) / device.MaxSurgeAmplitude;
			data.Speed = speed;

			Debug.Log("SurgeFromTransform : " + data.Surge + "(" + localObject.position + baseTransform.position + ")");
			return data;
		}

		public override string ToString()
		{
			return "MotionVRPlusData { Surge : " + _surge + ", Speed : " + _speed + " }";
		}

		public override bool Equals(object obj)
		{
			var data = obj as SurgeData;
			// A null or non-SurgeData obj makes both comparisons false.
			return Surge == data?.Surge &&
				   Speed == data?.Speed;
		}

		public override int GetHashCode()
		{
			return System.Tuple.Create(Surge, Speed).GetHashCode();
		}

		public static bool operator ==(SurgeData data1, SurgeData data2)
		{
			// Checked first so a null left operand never calls Equals.
			if (ReferenceEquals(data1, null))
			{
				return ReferenceEquals(data2, null);
			}
			return data1.Equals(data2);
		}

		public static bool operator !=(SurgeData data1, SurgeData data2)
		{
			return !(data1 == data2);
		}
	}

}
