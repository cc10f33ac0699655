/*
 * Spawns five rings of bubbles one per frame with auto-spawn off. After 3 s the test passes only
 * if the score is still 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Test1 : AbstractTest
{
 public override void runTest(TestHandler handler)
 {
  base.runTest(handler);

  resetBubblesHandler();
  deactivateAutoSpawn();

  StartCoroutine(testCoroutine());
 }

 IEnumerator testCoroutine()
 {
  int colorIndex = 0;

  for (int horizontalWidth = 1; horizontalWidth < 6; horizontalWidth++)
  {
   // Ring w gets 6w bubbles spaced PI/(3w), e.g. w = 2 gives 12 at 30° steps covering the full
   // circle; colours cycle through four values across the rings.
   for (int i = 0; i < horizontalWidth * 6; i++)
   {
    bubblesHandler.spawnColor = (BubbleColor)(colorIndex++ % 4);
    bubblesHandler.spawnAngle = (Mathf.PI / horizontalWidth / 3) * i;
    bubblesHandler.spawn();
    yield return null;
   }
  }

  yield return new WaitForSeconds(3);

  testFinished();
 }

 protected override void testFinished()
 {
  if (ScoreHandler.Instance.getScore() == 0)
  {
   testResult = "OK";
  }
  else
  {
   testResult = "Failed: some Bubbles popped";
  }

  base.testFinished();
 }

}
