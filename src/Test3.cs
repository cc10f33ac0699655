/*
 * Sets auto-rotation speed to 1.2 and spawns a pair of joker bubbles at angles 0 and PI once per
 * second for 25 seconds, 50 bubbles in all. After 2 more seconds it checks every settled bubble
 * for overlaps on the CollidedBubble layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Test3 : AbstractTest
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
  bubblesHandler.autoRotationSpeed = 1.2f;

  for (int i = 0; i < 25; i++)
  {
   bubblesHandler.spawnColor = BubbleColor.joker;
   bubblesHandler.spawnAngle = 0;
   bubblesHandler.spawn();

   bubblesHandler.spawnAngle = Mathf.PI;
   bubblesHandler.spawn();

   yield return new WaitForSeconds(1);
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
    // The search radius is the bubble radius divided by 1.4; more than one hit fails only bubbles
    // that have collided and finished positioning.
    hit = Physics2D.OverlapCircleAll(myBubble.transform.position, myBubble.radius / 1.4f, LayerMask.GetMask("CollidedBubble"));

    if (hit.Length > 1)
    {
     if (myBubble.hasCollided && !myBubble.isPositioning)
     {
      success = false;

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
