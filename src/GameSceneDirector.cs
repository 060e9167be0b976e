using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

/// <summary>
/// Runs the Game Play scene: makes the level (LevelNum, or the training level TrainingLevel),
/// fades in, spawns the pills, hears when they land and when the board is stable, and ends the
/// game by completion or game over, back to the Levels scene. The Left, Right, Rotate and Down
/// buttons act on the falling pill.
/// </summary>
public class GameSceneDirector : MonoBehaviour
{
	public static GameSceneDirector instance;

	public static int LevelNum;
	public static string TrainingLevel;
	public static bool IsTraining;

	public UILabel levelLabel;
	public UILabel constraintLabel;
	/// <summary>
	/// Turns to the warning colour when the constraint runs low.
	/// </summary>
	public UISprite constraintBackground;
	/// <summary>
	/// "Go!", the game over reason, level completed.
	/// </summary>
	public UILabel messageLabel;

	private const float FADE_TIME = 1.0f;
	private const float GO_TIME = 1.0f;
	private const float GAME_OVER_TIME = 2.0f;
	private static readonly Color WARNING_COLOR = new Color(1.0f, 0.3f, 0.3f);

	private ILevelDefinition level;
	private Pill pill;
	private bool gameEnded;

	public ILevelDefinition Level { get { return level; } }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The level is made here, once the scene's own objects are awake.
	/// </summary>
	IEnumerator Start()
	{
		IsTraining = false;

		level = LevelDefinitions.CreateInstance(TrainingLevel, LevelNum);

		if (IsTraining)
		{
			// no old result shows again
			PlayerGameData.instance.ClearAll(true);
		}
		else
		{
			PlayerGameData.instance.StartNewGame(LevelNum);
		}

		level.BeforeFadeIn();

		yield return new WaitForSeconds(FADE_TIME);

		level.AfterFadeIn();
	}

	#region Level flow

	public void TriggerGoSequence()
	{
		StartCoroutine(GoSequenceCo());
	}

	private IEnumerator GoSequenceCo()
	{
		ShowMessage("Go!");

		yield return new WaitForSeconds(GO_TIME);

		messageLabel.gameObject.SetActive(false);

		level.AfterGo();
		TriggerSpawn();
	}

	public void TriggerSpawn()
	{
		if (gameEnded)
		{
			return;
		}

		pill = Spawner.instance.Spawn();
	}

	public void TriggerLevelCompleted()
	{
		if (gameEnded)
		{
			return;
		}

		gameEnded = true;
		StartCoroutine(LevelCompletedCo());
	}

	private IEnumerator LevelCompletedCo()
	{
		DebugUtils.Log("Level completed");

		ShowMessage("Level Completed!");

		level.AfterGameboardCompletionSequence();

		yield return StartCoroutine(level.AfterLevelCompletionSequence());

		Application.LoadLevel("Levels");
	}

	public void TriggerGameOver(string reason)
	{
		if (gameEnded)
		{
			return;
		}

		DebugUtils.Log("Game over: " + reason);

		gameEnded = true;

		if (pill != null)
		{
			pill.Stop();
		}

		if (!IsTraining)
		{
			LevelDataObscured record = PlayerGameData.instance.GetCurrentLevelData();
			record.completed = false;
			record.gameOverReason = reason;
		}

		ShowMessage(reason);

		StartCoroutine(LoadLevelsCo());
	}

	private IEnumerator LoadLevelsCo()
	{
		yield return new WaitForSeconds(GAME_OVER_TIME);

		Application.LoadLevel("Levels");
	}

	/// <summary>
	/// The falling pill landed: its halves are pieces now.
	/// </summary>
	public void PillLanded(Pill landed)
	{
		pill = null;
		level.AfterPillAdded(landed);
	}

	/// <summary>
	/// The board is stable after an analysis, or a spawn found no more pills.
	/// </summary>
	public void GameboardChanged()
	{
		level.AfterGameboardChanged();
	}

	#endregion

	#region Labels and music

	public void SetLevelText(int levelNum)
	{
		SetLevelText("Level " + levelNum);
	}

	public void SetLevelText(string text)
	{
		levelLabel.text = text;
	}

	public void SetLevelConstraint(string text, bool warning)
	{
		constraintLabel.text = text;
		constraintBackground.color = warning ? WARNING_COLOR : Color.white;
	}

	public void StartPlaylist(string playlistName, bool playFirstClip, float delay)
	{
		StartCoroutine(StartPlaylistCo(playlistName, playFirstClip, delay));
	}

	private IEnumerator StartPlaylistCo(string playlistName, bool playFirstClip, float delay)
	{
		yield return new WaitForSeconds(delay);

		MasterAudio.ChangePlaylistByName(playlistName, playFirstClip);
	}

	private void ShowMessage(string text)
	{
		messageLabel.text = text;
		messageLabel.gameObject.SetActive(true);
	}

	#endregion

	#region Buttons

	public void Left()
	{
		if (pill != null && pill.enabled)
		{
			pill.Move(-1, 0);
		}
	}

	public void Right()
	{
		if (pill != null && pill.enabled)
		{
			pill.Move(1, 0);
		}
	}

	public void Rotate()
	{
		if (pill != null && pill.enabled)
		{
			pill.Rotate();
		}
	}

	public void Down()
	{
		if (pill != null && pill.enabled)
		{
			pill.Move(0, -1);
		}
	}

	#endregion
}
