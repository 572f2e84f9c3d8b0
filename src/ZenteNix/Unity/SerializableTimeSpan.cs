using System;

namespace ZenteNix.Unity
{
	/// <summary>
	/// A TimeSpan that the inspector can edit, given as days, hours, minutes and seconds.
	/// </summary>
	[Serializable]
	public struct SerializableTimeSpan
	{
		public int Days;
		public int Hours;
		public int Minutes;
		public int Seconds;

		public static implicit operator TimeSpan(SerializableTimeSpan value)
		{
			return new TimeSpan(value.Days, value.Hours, value.Minutes, value.Seconds);
		}
	}
}
