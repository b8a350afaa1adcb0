/*
 * Runs one queued test per "Next Test" click. OnGUI sets runNext, and the next Update consumes it,
 * wraps the first test in startUp and shutDown, then removes that test from testList.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Discrete shuts down and starts up your scenario for each test. 
/// </summary>
public class unit_Discrete : unit_Simple {
    public unit_Discrete() {}
    
    public bool runNext = false;
    
    void Start() {
        setTests();
    }
    
    public void Update() {
        if(!runNext) {
            return;
        }
        // The flag is cleared before the test runs, so one click runs at most one test.
        runNext = false;
        
        Debug.Log("Unit Test: " + testName + " begin run.");
        if(testList.Count > 0) {
            unit_Simple.testCase now = testList[0];
            
            startUp();
            now();
            shutDown();
            
            testList.Remove(now);
        }
      
        
        Debug.Log("Unit Test: " + testName + " end run.");
    }
    
    public virtual void OnGUI() {
        if(GUI.Button(new Rect(0f, 0f, 100f, 100f), "Next Test")) {
            runNext = true;
        }
    }
}
