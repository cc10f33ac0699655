/*
 * Fires three rings of joker bubbles, each ring in a single frame followed by 2 s to settle. It
 * then checks that no settled bubble overlaps another on the CollidedBubble layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Test2 : AbstractTest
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
  for (int horizontalWidth = 1; horizontalWidth < 4; horizontalWidth++)
  {
   // Ring w gets 13w bubbles spaced PI/(6w), so w = 1 puts 13 bubbles at 30° steps and the last
   // one lands at angle 2π, on top of the first.
   for (int i = 0; i < horizontalWidth * 13; i++)
   {
    bubblesHandler.spawnColor = BubbleColor.joker;
    bubblesHandler.spawnAngle = (Mathf.PI / horizontalWidth / 6) * i;
    bubblesHandler.spawn();
   }

   yield return new WaitForSeconds(2);
  }

  yield return new WaitForSeconds(2);

  testFinished();
 }

 protected override void testFinished()
 {
  bool success = true;

  Collider2D[] hit;
  foreach (AbstractBubble myBubble in bubblesHandler.bubbles)
  {
   if (myBubble != null)
   {
    // The search radius is the bubble radius divided by 1.4, so only colliders closer than that
    // are counted.
    hit = Physics2D.OverlapCircleAll(myBubble.transform.position, myBubble.radius / 1.4f, LayerMask.GetMask("CollidedBubble"));

    if (hit.Length > 1)
    {
     if (myBubble.hasCollided && !myBubble.isPositioning)
     {
      success = false;

      // Renames the first two hits so they can be found in the hierarchy.
      hit[0].name = "Failed";

      hit[1].name = "Failed";
     }
    }
   }
  }

  if (success)
  {
   testResult = "OK";
  }
  else
  {
   testResult = "Failed: some Bubbles are overlapping";
  }

  base.testFinished();
 }

}
