// Stand-in for the Facebook SDK: Init completes at once and calls back; calls are logged.
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public static class FB
	{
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
			Debug.Log("Facebook stand-in: " + call);
		}
	}
}
