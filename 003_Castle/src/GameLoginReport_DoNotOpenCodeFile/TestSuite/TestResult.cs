/*
 * Serializable container whose public List field collects TestInfo records; Add appends one to the
 * end.
 */
using System.Collections.Generic;

namespace CogentTestSuite
{
    [System.Serializable]
    public class TestResult
    {
        public TestResult()
        {
        }
        public List<TestInfo> List = new List<TestInfo>();

        public void Add(TestInfo info)
        {
            this.List.Add(info);
        }
    }

}
