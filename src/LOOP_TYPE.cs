/*
 * Declares two looping modes, LOOP and LOOP_REVERSE.
 */
using UnityEngine;

public enum LOOP_TYPE
{
	LOOP,
	LOOP_REVERSE
}
