/*
 * Serializable holder for an AppLovin SDK key, editable in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class AppLovinInfo
{
	public string SdkKey;
}
