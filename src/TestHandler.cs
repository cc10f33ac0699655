/*
 * Runs the listed tests in order: each test receives this handler and testComplete starts the next
 * one. After the last test, every result is logged.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestHandler : MonoBehaviour
{
 public List<AbstractTest> tests;

 private int currentTestCount;

 // Start is called before the first frame update
 void Start()
 {
  runTests();
 }

 void runTests()
 {
  if (tests.Count > currentTestCount)
  {
   tests[currentTestCount].runTest(this);
   currentTestCount++;
  }
  else
  {
   printResults();
  }
 }

 public void testComplete()
 {
  runTests();
 }

 void printResults()
 {
  foreach (AbstractTest test in tests)
  {
   Debug.Log(test.testResult);
  }
 }
}
