/*
 * Shows the end-of-round screen. open reads the round's score and high score, fills the labels,
 * then starts a coroutine that fades the panel in, enables input, reveals or counts up the score,
 * starts the leaderboard button's wobble loop and finally plays the theme audio. All timing uses
 * unscaled time or frame counts, so it does not depend on Time.timeScale. close stops the
 * coroutines, hides the panel, shows the HUD again and restores the button scale cached in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenu : AbstractMenu
{
 public GameObject gameOverMenuPanel;

 public CanvasGroup gameOverGroup;

 public Text currentScore;

 public Text highScore;

 public Text newHighScore;

 public GameObject shareScoreButton;

 public Transform leaderboardButton;

 private long score;

 /// <summary>
 /// Set in Awake, so it points at the last GameOverMenu to wake.
 /// </summary>
 public static GameOverMenu Instance;

 private Vector3 leaderboardButtonStartScale;

 private Vector3 leaderboardButtonTargetScale;

 private void Awake()
 {
  Instance = this;

  // Cached before any open, so the wobble can grow from this scale and close can restore it.
  leaderboardButtonStartScale = leaderboardButton.localScale;
 }

 void Start()
 {
  currentScore.text = string.Empty;

  highScore.text = string.Empty;

  // Starts hidden; close also shows the HUD and resets the button scale.
  close();

  shareScoreButton.SetActive(false);
 }

 public override void open()
 {
  // Does nothing when there is no current mode or round.
  if (GameManager.Instance.currentMode != null && GameManager.Instance.currentMode.round != null)
  {
   open(GameManager.Instance.currentMode.round);
  }
 }

 public void open(RoundStats round)
 {
  UIHandler.Instance.setVisibleHUD(false);

  currentScore.text = string.Empty;

  score = round.getScore();

  gameOverGroup.interactable = false;

  // In count-up mode the label stays empty until openRoutine fills it.
  if (!GameManager.Instance.shouldCountScoreUp())
  {
   currentScore.text = score.ToString().addTSDSpace();
  }

  // An equal score counts as a new high score, e.g. 500 against a stored 500 takes the else
  // branch.
  if (round.getScore() < round.getHighScore())
  {
   shareScoreButton.SetActive(false);

   // The custom group format renders zero as an empty string, hence the explicit "0"; otherwise
   // 1234567 becomes "1 234 567" once the leading spaces are trimmed.
   highScore.text = "最高分  " + (round.getHighScore() == 0 ? "0" : round.getHighScore().ToString("### ### ### ### ### ###").TrimStart(new char[] { ' ' }));

   newHighScore.text = string.Empty;

   if (PlayerPrefs.GetInt("didGetFreeBoostAmount", 0) < 1)
   {
    NotificationHandler.Instance.showBoostsPopUp(2);
   }
  }
  else
  {
   shareScoreButton.SetActive(true);

   highScore.text = string.Empty;

   newHighScore.text = "<color=#FFBE3C>最高分!</color>";
  }

  gameOverMenuPanel.SetActive(true);

  StartCoroutine(openRoutine());
 }

 IEnumerator openRoutine()
 {
  // Count-up mode fades by time over 0.8 s; otherwise it fades over 15 frames with alpha 0, 1/15 …
  // 14/15, and alpha is set to 1 below.
  float fadeDuration = 0.8f;

  float startTime;

  gameOverGroup.alpha = 0;

  startTime = Time.unscaledTime;

  if (GameManager.Instance.shouldCountScoreUp())
  {
   while (Time.unscaledTime - startTime < fadeDuration)
   {
    gameOverGroup.alpha = (Time.unscaledTime - startTime) / fadeDuration;
    yield return null;
   }
  }
  else
  {
   float frameCount = 15;

   int counter = 0;

   while (counter < frameCount)
   {
    gameOverGroup.alpha = counter / frameCount;

    yield return null;

    counter++;
   }
  }

  gameOverGroup.alpha = 1;

  // Input and the open flag are enabled only after the fade completes.
  isOpen = true;

  gameOverGroup.interactable = true;

  AchievementHandler.Instance.onGameOverMenuOpened();

  float duration = 1f;

  startTime = Time.unscaledTime;

  long addScore;

  if (GameManager.Instance.shouldCountScoreUp())
  {
   addScore = 0;

   while (Time.unscaledTime - startTime < duration)
   {
    // Interpolates on floats, e.g. 0.5 s into the 1 s count a score of 800 shows 400; the exact
    // score is written after the loop.
    addScore = (int)Mathf.Lerp(0, score, (Time.unscaledTime - startTime) / duration);

    currentScore.text = addScore.ToString().addTSDSpace();

    yield return null;
   }
  }
  else
  {
   currentScore.text = score.ToString().addTSDSpace();

   // Waits the same 1 s, so both modes reach the wobble at the same point.
   while (Time.unscaledTime - startTime < duration)
   {
    yield return null;
   }
  }

  // Runs alongside this routine until close calls StopAllCoroutines.
  StartCoroutine(leaderBoardWobbleRoutine());

  currentScore.text = score.ToString().addTSDSpace();

  duration = 1.5f;

  startTime = Time.unscaledTime;

  while (Time.unscaledTime - startTime < duration)
  {
   yield return null;
  }

  // Plays after a further 1.5 s pause.
  AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.THEME, BubbleColor.auto);
 }

 IEnumerator leaderBoardWobbleRoutine()
 {
  // apply offset to end scale

  leaderboardButtonTargetScale = leaderboardButtonStartScale;

  // Only x and y grow by 10%; z keeps its start value.
  leaderboardButtonTargetScale.x *= 1.1f;

  leaderboardButtonTargetScale.y *= 1.1f;

  while (true)
  {
   // uppper lerp

   for (int i = 0; i < 8; i++)
   {
    // t = i/4 reaches 1 at i = 4 and Lerp clamps it, so the button grows over 4 frames and holds
    // the 1.1 scale for frames 4 to 7.
    leaderboardButton.localScale = Vector3.Lerp(leaderboardButtonStartScale, leaderboardButtonTargetScale, (float)i / 4);

    yield return null;
   }

   // reverse lerp

   for (int i = 0; i < 14; i++)
   {
    // t = i/9 returns to the start scale at i = 9 and holds it through i = 13, then the loop
    // pauses 0.5 s before repeating.
    leaderboardButton.localScale = Vector3.Lerp(leaderboardButtonTargetScale, leaderboardButtonStartScale, (float)i / 9);

    yield return null;
   }

   // end

   float startTime = Time.unscaledTime;

   while (Time.unscaledTime - startTime < 0.5f)
   {
    yield return null;
   }
  }
 }

 public override void close()
 {
  // Also ends the wobble and any fade or count still running.
  StopAllCoroutines();

  isOpen = false;

  gameOverMenuPanel.SetActive(false);

  UIHandler.Instance.setVisibleHUD(true);

  leaderboardButton.localScale = leaderboardButtonStartScale;
 }

}
