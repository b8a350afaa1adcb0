/*
 * Abstract base for tests. It holds a settable status, a done flag that only a subclass can raise,
 * and a list of reports. Subclasses supply the name, the description and whether Unity must be in
 * play mode.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CogentTestSuite
{
    public abstract class BaseTest : iTest
    {
        TestStatus status;
        /// <summary>
        /// Starts false and is only ever set to true by declareDone; nothing shown resets it.
        /// </summary>
        bool done;

        protected BaseTest()
        {
        }

        public abstract string Name
        {
            get;
        }

        public TestStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        public bool Done
        {
            get { return done; }
        }

        public abstract string Description
        {
            get;
        }

        protected void declareDone()
        {
            done = true;
        }

        public abstract bool RequireApplication_isPlaying
        {
            get;
        }



        protected List<Report> reports = new List<Report>();
        /// <summary>
        /// Returns the live list rather than a copy, so any caller's changes show up in this test's
        /// reports.
        /// </summary>
        public List<Report> Reports
        {
            get { return reports; }
        }
        protected void addReport(Report report)
        {
            this.reports.Add(report);
        }
    }
}
