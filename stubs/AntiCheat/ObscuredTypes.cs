// Stand-in for the anti-cheat plug-in's ObscuredInt and ObscuredFloat: the value is kept as it is (no obscuring).
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>
	{
		/// <summary>
		/// The field holds the plain number, so saved scenes show it as it is, whereas the plug-in
		/// serializes only an encrypted value and its key.
		/// </summary>
		[SerializeField] private int value;

		private ObscuredInt(int value) { this.value = value; }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }

		public static implicit operator int(ObscuredInt value) { return value.value; }

		public static ObscuredInt operator ++(ObscuredInt a) { return new ObscuredInt(a.value + 1); }

		public static ObscuredInt operator --(ObscuredInt a) { return new ObscuredInt(a.value - 1); }

		public bool Equals(ObscuredInt other) { return value == other.value; }

		public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }

		public override int GetHashCode() { return value.GetHashCode(); }

		public override string ToString() { return value.ToString(); }

		public string ToString(string format) { return value.ToString(format); }
	}

	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>
	{
		[SerializeField] private float value;

		private ObscuredFloat(float value) { this.value = value; }

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }

		public static implicit operator float(ObscuredFloat value) { return value.value; }

		public bool Equals(ObscuredFloat other) { return value.Equals(other.value); }

		public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }

		public override int GetHashCode() { return value.GetHashCode(); }

		public override string ToString() { return value.ToString(); }

		public string ToString(string format) { return value.ToString(format); }
	}
}
