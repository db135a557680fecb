/*
 * Holds a delay in seconds before the looping sprite sheet starts stepping.
 */
using UnityEngine;
using System;

[Serializable]
public class DelayStart : MonoBehaviour
{
	public float delay_time;
}
