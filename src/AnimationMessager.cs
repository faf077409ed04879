/*
 * Hands the string given to trigger to every listener of a serializable UnityEvent, so listeners
 * can be wired in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AnimationMessager : MonoBehaviour
{
	[Serializable]
	public class MessageEvent : UnityEvent<string>
	{

	}

	public MessageEvent onTriggered;

	public void trigger (string message)
	{
		onTriggered.Invoke (message);
	}
	
}
