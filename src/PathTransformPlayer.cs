/*
 * Declares options for time source, particle effect system and transform space.
 */
using UnityEngine;

public enum AnimationTime
{
	GAME_TIME,
	REAL_TIME
}

public enum PARTICLE_EFFECT_TYPE
{
	SHURIKEN,
	LEGACY
}

public enum TRANSFORM_SPACE
{
	LOCAL,
	WORLD
}
