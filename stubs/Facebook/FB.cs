// Stand-in for the Facebook SDK: Init completes at once and calls back; calls are recorded in FB.Calls and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
		/// <summary>Test-readable record of the calls made ("Init", "ActivateApp").</summary>
		public static readonly List<string> Calls = new List<string>();

		public static void Init(InitDelegate onInitComplete)
		{
			Record("Init");
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			Record("ActivateApp");
		}

		private static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("Facebook stand-in: " + call);
		}
	}
}
