/*
 * Concrete record of a test's name, description, status and reports, with settable properties. It
 * can be built from its parts or copied from any iTest.
 */
using System.Collections.Generic;

namespace CogentTestSuite
{
    public class TestInfo : iTest
    {
        string _Name;
        string _Description;
        TestStatus _Status;
        List<Report> _Reports;
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
            }
        }
        public TestStatus Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this._Status = value;
            }
        }
        public List<Report> Reports
        {
            get
            {
                return this._Reports;
            }
            set
            {
                this._Reports = value;
            }
        }
        /// <summary>
        /// Leaves Reports null until it is set.
        /// </summary>
        public TestInfo()
        {

        }
        public TestInfo(string Name, string Description, TestStatus Status, List<Report> Reports)
        {
            this._Name = Name;
            this._Description = Description;
            this._Status = Status;
            this._Reports = Reports;
        }
        /// <summary>
        /// Copies the Reports reference, not the list, so the snapshot and the source iTest share
        /// one list and later changes show in both.
        /// </summary>
        public TestInfo(iTest copy)
        {
            this._Name = copy.Name;
            this._Description = copy.Description;
            this._Status = copy.Status;
            this._Reports = copy.Reports;
        }
    }
}
