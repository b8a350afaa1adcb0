/*
 * A minimal Unity test harness. On Start a subclass fills the list of test delegates through
 * setTests, and run then calls them in order. startUp runs before each test and shutDown runs
 * after it. Progress goes to the Unity log.
 */
using System.Collections.Generic;
using UnityEngine;

public class unit_Simple : MonoBehaviour {
    public delegate void testCase();
    
    public List<testCase> testList = new List<testCase>();
    public string testName = string.Empty;
   
    public unit_Simple() {}
    
    void Start() {
        // An unset name falls back to the object's ToString, so the begin and end log lines always
        // have a label.
        if(testName == string.Empty) {
            testName = this.ToString();
        }
        
        setTests();
        run();
    }
    public void run() {
        Debug.Log("Unit Test: " + testName + " begin run.");
               
        // Tests run in the order they were added, and a delegate added twice runs twice. If a test
        // throws, its shutDown is skipped and the exception leaves run, so no later test runs.
        foreach(testCase test in testList) {
            startUp();
            
            Debug.Log("Run: " + test.Method.Name);
            test();
            Debug.Log("Done: " + test.Method.Name);
            
            shutDown();
        }
        
        Debug.Log("Unit Test: " + testName + " end run.");
    }
    protected void addTest(testCase test) {
        testList.Add(test);
    }
    
    /// <summary>
    /// For Test setup
    /// </summary>
    public virtual void setTests() {}
    public virtual void startUp() {}
    public virtual void shutDown() {}
    
    /// <summary>
    /// Puts the runtime type name directly before "Error: ", so a subclass named MyTest logs
    /// "MyTestError: msg".
    /// </summary>
    protected void fileError(string message) {
        Debug.LogError(GetType() + "Error: " + message);
    }
}
