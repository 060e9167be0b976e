/*
 * Base for levels capped by a pill count or a clock. SetConstraint picks the type and budget, and
 * AfterGo starts a once-a-second clock for timed levels. AfterGameboardChanged checks win,
 * overflow and pill exhaustion in that order before charging one pill. After a win,
 * AfterLevelCompletionCo turns the unused budget into bonus points with a stepped count-up. The
 * counters are held in anti-cheat obscured types.
 */
using UnityEngine;
using System.Collections;
using MyEnums;
using DarkTonic.MasterAudio;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract class Limited : LevelAbstract
{	
	#region Constraint Variables 
	public enum ConstraintType { None = 0, PillLimit = 1, TimeLimit = 2 };

	/// <summary>
	/// Points per leftover second and per leftover pill; the chapter classes reuse these values in
	/// their star targets.
	/// </summary>
	public static int EXTRA_SECONDS_BONUS = 25;
	public static int EXTRA_PILL_BONUS = 50;
	// scoring bonus data
	private ObscuredInt piecesRemaining;

	// time limit data
	private ObscuredFloat endTime;

	// for TimeLimit, updated every second
	protected ObscuredInt secondsRemaining;

	private ConstraintType type;
	#endregion

	public override void AfterGo()
	{
		base.AfterGo();

		if (type == ConstraintType.TimeLimit)
		{
			// The deadline is fixed once, and each tick recomputes the remaining time from
			// Time.time rather than counting ticks; the first tick comes one second after Go.
			endTime = (ObscuredFloat) (Time.time + (int) secondsRemaining);
			InvokeRepeating("UpdateClock", 1.0f, 1.0f);
		}
	}

	#region LevelAbstract Action Overrides
	public override void AfterGameboardChanged()
	{
		int bugs = VirusManager.instance.GetBugCount();
		
		// WIN
		if (bugs == 0)
		{
			// Win is checked first, so clearing the last virus still completes the level even when
			// no pills remain. The win and overflow paths both stop the clock.
			GameSceneDirector.instance.TriggerLevelCompleted();

			CancelInvoke("UpdateClock");

			return;
		}
		
		if (Gameboard.instance.CheckOverflow())
		{
			GameSceneDirector.instance.TriggerGameOver("Gameboard Overflowed");

			CancelInvoke("UpdateClock");

			return;
		}
		
		// No clock runs on pill levels, so this path has nothing to cancel. A change with no pills
		// left ends the game; otherwise each passing call charges one pill.
		if (type == ConstraintType.PillLimit && piecesRemaining <= 0)
		{
			GameSceneDirector.instance.TriggerGameOver("You ran out of pills");

			return;
		}

		if (type == ConstraintType.PillLimit)
		{
			DecrementPills();
		}
		
		base.AfterGameboardChanged();
	}

	public override IEnumerator AfterLevelCompletionCo()
	{
		int constraintRemaining = 0;
		int constraintBonusValue = 0;

		if (type == ConstraintType.PillLimit)
		{
			constraintRemaining = (int) piecesRemaining;
			constraintBonusValue = EXTRA_PILL_BONUS;
		}
		else if (type == ConstraintType.TimeLimit)
		{
			constraintRemaining = (int) secondsRemaining;
			constraintBonusValue = EXTRA_SECONDS_BONUS;
		}

		// With nothing left, or under ConstraintType.None, the coroutine ends at once and pays no
		// bonus.
		if (constraintRemaining > 0)
		{
			MasterAudio.PlaySoundAndForget("Bonus");

			yield return new WaitForSeconds(0.4f);

			ScoreManager.instance.StartScoreSequence();

			int originalRemaining = constraintRemaining;

			float scoredRatio = 1.0f;
			int bonusPoints = 0;

			string text = null;

			while (constraintRemaining > 0)
			{

				if (constraintRemaining == originalRemaining)
				{
					if (type == ConstraintType.TimeLimit)
					{
						ScoreManager.instance.ShowBonusPoints(originalRemaining + " Extra Seconds\nBonus");
					}
					else
					{
						ScoreManager.instance.ShowBonusPoints(originalRemaining + " Extra Pill\nBonus");
					}

					yield return new WaitForSeconds(1.9f);
				}

				int diff = 1;

				// From 20 up, each step pays a tenth of what remains; below 20 it pays one unit at
				// a time. For example, 45 pills go 41, 37, 34 and on down to 20, then by ones to
				// 0, always totalling 45 × 50 = 2250 points.
				if (constraintRemaining >= 20)
				{
					diff = constraintRemaining / 10;
				}

				int newPoints = diff * constraintBonusValue;
				bonusPoints += newPoints;
				constraintRemaining -= diff;
				scoredRatio = (1.0f * constraintRemaining) / originalRemaining;

				if (type == ConstraintType.TimeLimit)
				{
					text = originalRemaining + " Extra Seconds\nBonus +" + bonusPoints;
				}
				else
				{
					text = originalRemaining + " Extra Pill\nBonus +" + bonusPoints;
				}
				ScoreManager.instance.AddBonusPoints(text, newPoints, 1.0f - scoredRatio);

				// The pause shrinks with the unpaid share, from just under 0.3 s down to the 0.1 s
				// floor.
				float wait = scoredRatio * 0.3f;

				if (wait < 0.1f)
				{
					yield return new WaitForSeconds(0.1f);
				}
				else
				{
					yield return new WaitForSeconds(wait);
				}
			}

			StartCoroutine(ScoreManager.instance.FinishScoreSequence());
			
			yield return new WaitForSeconds(3.25f);
		}
	}
	#endregion

	#region Constraint Visualization
	protected void SetConstraint(ConstraintType type, int limit)
	{
		this.type = type;

		if (type == ConstraintType.PillLimit)
		{
			piecesRemaining = limit;
		}
		else if (type == ConstraintType.TimeLimit)
		{
			secondsRemaining = limit;
		}

		UpdateConstraintUI(false);
	}

	private void UpdateConstraintUI(bool showWarning)
	{
		if (type == ConstraintType.PillLimit)
		{
			GameSceneDirector.instance.SetLevelConstraint("Pills: " + piecesRemaining, 
			                                              showWarning && piecesRemaining <= 5);
		}
		else if (type == ConstraintType.TimeLimit)
		{
			// For example, 125 seconds reads "Time 02:05". The warning shows only from 15 seconds
			// down, and never on the initial draw from SetConstraint.
			int mins = (int) secondsRemaining / 60;
			int secs = (int) secondsRemaining % 60;
			
			string text = string.Format("Time {0:00}:{1:00}", mins, secs);
			
			GameSceneDirector.instance.SetLevelConstraint(text,
			                                     showWarning && secondsRemaining <= 15);
		}


	}
	#endregion

	#region TimeLimit
	private void UpdateClock()
	{
		// The value passes below zero only after a 00:00 reading, so the game ends one tick after
		// the display reaches zero.
		secondsRemaining = (ObscuredInt)Mathf.RoundToInt((float)endTime - Time.time);

		if (secondsRemaining < 0)
		{
			CancelInvoke("UpdateClock");
			GameSceneDirector.instance.TriggerGameOver("You ran out of time");
		}
		else
		{
			UpdateConstraintUI(true);
		}
	}
	#endregion

	#region PillLimit
	private void DecrementPills()
	{
		--piecesRemaining;
		UpdateConstraintUI(true);

		// Spawner.SetNoMorePills is called at zero; the next board change that still leaves
		// viruses then ends the game.
		if (piecesRemaining <= 0)
		{
			Spawner.instance.SetNoMorePills();
		}
	}
	#endregion
}
