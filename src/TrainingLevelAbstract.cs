/*
 * Implements ILevelDefinition for the training scene with fixed values and hands control to a
 * PlayMaker state machine. Subclasses draw lessons and plug in two delegates. PillLandedDelegate
 * replaces the normal board analysis when a pill is added, and CheckGameboardDelegate runs on
 * every board change. Dialog clicks become state machine events only after fade-in has finished.
 */
using UnityEngine;
using System.Collections;
using System;
using MyEnums;

public abstract class TrainingLevelAbstract : MonoBehaviour, ILevelDefinition
{
	public BlockColor[] colors;
	
	public TutorialDialog tutorialDialog;
	
	public GameObject pillHalfPrefab;
	
	public GameObject pillOutlineHorizontal;
	public GameObject pillOutlineVertical;
	
	private GameObject pillOutline;
	private GameObject pillOutline2;

	private bool fadeInFinished;

	#region ILevelDefinition Accessors

	/// <summary>
	/// Training always reports level 0 and ignores assignments.
	/// </summary>
	public int LevelNum
	{
		get
		{
			return 0;
		}
		set
		{
			// does nothing 
		}
	}
	
	// color of spawnable pills
	public BlockColor[] Colors
	{
		get
		{
			return colors;
		}
	}
	
	// default score of a threatened and popped virus
	public int BaseScore
	{
		get
		{
			return 50;
		}
	}
	
	// default base of a popped virus in a combo
	public int ComboBonusBaseScore
	{
		get
		{
			return 10;
		}
	}
	
	// slowing down gravity
	public float VelocityMultiplier
	{
		get
		{
			return 0.85f;
		}
	}

	public float GetVelocityMultiplier() 
	{
		return 0.85f;
	}

	#endregion

	#region Mediator Variables 
	// game state processor
	protected PlayMakerFSM fsm;
	#endregion

	protected delegate void PillLandedChecker(Pill pill);
	protected PillLandedChecker PillLandedDelegate;

	protected System.Action CheckGameboardDelegate;

	#region MonoBehavior
	void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();

		GameSceneDirector.IsTraining = true;

		GameSceneDirector.instance.SetLevelText("Training");

		BackgroundPanel.instance.SetDefaultBackground(0.0f);
		// Replaces any inspector-set colours, so training pills are only blue and green.
		colors = new BlockColor[2];
		colors[0] = BlockColor.Blue;
		colors[1] = BlockColor.Green;
	}
	#endregion

	public void BeforeFadeIn()
	{		
		tutorialDialog.Show();
		// The buttons wait for AfterFadeIn. Together with fadeInFinished, this keeps clicks from
		// reaching the state machine during the fade.
		tutorialDialog.HideButtons();
		tutorialDialog.SetButton1Handler(ClickedDialogButton);

		GameSceneDirector.instance.StartPlaylist("Training Playlist", false, 3.0f);

		Spawner.instance.ShowPreview(false);

		ScoreManager.instance.SetMeterStyle(2, true);
	}
	
	public void AfterFadeIn()
	{
		fadeInFinished = true;
		tutorialDialog.ShowButtons();
	}

	public void AfterGo()
	{
	}
	
	// hide the outlines when used
	public void AfterPillAdded(Pill pill)
	{
		// Both outlines are destroyed as soon as any pill is added. A lesson's PillLandedDelegate,
		// when set, runs instead of Gameboard.TriggerAnalyze.
		if (pillOutline != null)
		{
			Destroy(pillOutline);
		}
		if (pillOutline2 != null)
		{
			Destroy(pillOutline2);
		}

		if (PillLandedDelegate != null)
		{
			PillLandedDelegate(pill);
		}
		else
		{
			Gameboard.instance.TriggerAnalyze();
		}
	}
	
	public void AfterGameboardChanged()
	{
		if (CheckGameboardDelegate != null)
		{
			CheckGameboardDelegate();
		}
	}

	public void AfterGameboardCompletionSequence()
	{
	}
	
	public IEnumerator AfterLevelCompletionSequence()
	{
		yield return 0;
	}
	
	public void ShowDialogMessage(string newText, string newButtonText, string newWindowTitle = null)
	{
		tutorialDialog.ShowDialogMessage(newText, newButtonText, newWindowTitle);
		
		GameSceneDirector.instance.SetLevelText(string.Empty);
	}
	
	protected void AddBlock(BlockColor color, int column, int row)
	{
		GameObject obj = Gameboard.instance.AddItem(pillHalfPrefab, column, row);
		PillHalf pillHalf = obj.GetComponent<PillHalf>();
		pillHalf.setColor(color);
	}
	
	protected void ShowOutline(int column, int row, bool isHorizontal)
	{
		// Clears both outlines before placing the first. ShowOutline2 replaces only the second, so
		// call it after this one when two outlines are wanted.
		if (pillOutline != null)
		{
			Destroy(pillOutline);
		}
		
		if (pillOutline2 != null)
		{
			Destroy(pillOutline2);
		}

		if (isHorizontal)
		{
			pillOutline = Gameboard.instance.AddItem(pillOutlineHorizontal, column, row);
		}
		else
		{
			pillOutline = Gameboard.instance.AddItem(pillOutlineVertical, column, row);
		}
	}
	
	protected void ShowOutline2(int column, int row, bool isHorizontal)
	{
		if (pillOutline2 != null)
		{
			Destroy(pillOutline2);
		}
		if (isHorizontal)
		{
			pillOutline2 = Gameboard.instance.AddItem(pillOutlineHorizontal, column, row);
		}
		else
		{
			pillOutline2 = Gameboard.instance.AddItem(pillOutlineVertical, column, row);
		}
	}
	
	public void SetTrainingCompleted()
	{
		PlayerGameData.instance.GetLevelDataList().isTrainingCompleted = true;
	}
	
	public void ClickedDialogButton()
	{
		// Both click handlers do nothing until AfterFadeIn has set fadeInFinished.
		if (fadeInFinished)
		{
			fsm.SendEvent("ClickedDialogButton");
		}
	}

	public void ClickedDialogSkipButton()
	{
		if (fadeInFinished)
		{
			fsm.SendEvent("Skip");
		}
	}
}
