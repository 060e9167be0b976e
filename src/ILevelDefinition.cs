/*
 * Contract for a level: its number, block colours, scoring values and velocity multiplier, plus
 * hooks named for fade-in, start, pill placement, board changes and completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Only LevelNum can be set, and only the level-completion hook returns an IEnumerator.
/// </summary>
public interface ILevelDefinition
{
	int LevelNum
	{
		get;
		set;
	}

	MyEnums.BlockColor[] Colors
	{
		get;
	}

	int BaseScore
	{
		get;
	}
	
	int ComboBonusBaseScore
	{
		get;
	}
	
	float VelocityMultiplier
	{
		get;
	}

	void BeforeFadeIn();

	void AfterFadeIn();

	void AfterGo();

	void AfterPillAdded( Pill pill );

	void AfterGameboardChanged();
	
	void AfterGameboardCompletionSequence();
	
	IEnumerator AfterLevelCompletionSequence();
}
