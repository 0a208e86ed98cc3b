/*
 * Defines three mode enums; each type's default value is its zero member.
 */
using UnityEngine;

public enum DFXMode
{
	None = 0,
	Ripple = 1,
	Disturb = 2
}

public enum TFXMode
{
	None = 0,
	Scroll = 1,
	Wave = 2
}

public enum AnimationMode 
{
	Once = 0,
	Loop = 1,
	PingPong = 2
}
