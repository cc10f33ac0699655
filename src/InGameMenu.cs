/*
 * Pause menu that open toggles: opening pauses the game, hides the HUD and fades the panel in over
 * 8 frames, and a second call closes it. When the panel is active, close fades it out over 8
 * frames, then deactivates it and resumes the game. The fades count frames rather than seconds, so
 * they do not depend on Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameMenu : AbstractMenu
{
 public GameObject inGameMenuPanel;

 public CanvasGroup inGameMenuGroup;

 public static InGameMenu Instance;

 private void Awake()
 {
  Instance = this;
 }

 public override void open()
 {
  if (isOpen)
  {
   close();

   return;
  }

  inGameMenuPanel.SetActive(true);

  isOpen = true;

  UIHandler.Instance.pauseGame();

  // Cancels a fade-out in progress, which would otherwise deactivate the panel after this open.
  StopAllCoroutines();

  StartCoroutine(openRoutine());

  UIHandler.Instance.setVisibleHUD(false);
 }

 IEnumerator openRoutine()
 {
  inGameMenuGroup.alpha = 0;

  float frameCount = 8;

  int counter = 0;

  while (counter < frameCount)
  {
   inGameMenuGroup.alpha = (float)counter / frameCount;

   yield return null;

   counter++;
  }

  inGameMenuGroup.alpha = 1;
 }

 public override void close()
 {
  isOpen = false;

  StopAllCoroutines();

  // Fades out only when the panel is showing; otherwise the panel is just deactivated and
  // resumeGame is not reached.
  if (inGameMenuPanel.activeInHierarchy)
  {
   StartCoroutine(closeRoutine());
  }
  else
  {
   inGameMenuPanel.SetActive(false);
  }

  UIHandler.Instance.setVisibleHUD(true);

  if (!GameManager.Instance.gameOver && GameManager.Instance.outterCircleAnimator != null && GameManager.Instance.outterCircleAnimator.isInDanger())
  {
   AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.DANGER, BubbleColor.auto);
  }
 }

 IEnumerator closeRoutine()
 {
  float frameCount = 8;

  // Alpha steps from 7/8 down to 0/8, one step per frame.
  int counter = (int)frameCount - 1;

  while (counter >= 0)
  {
   inGameMenuGroup.alpha = (float)counter / frameCount;

   yield return null;

   counter--;
  }

  inGameMenuGroup.alpha = 0;

  isOpen = false;

  inGameMenuPanel.SetActive(false);

  UIHandler.Instance.resumeGame();
 }

}
