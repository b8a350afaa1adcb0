/*
 * Declares shared contracts: test reports and tests with status and priority, input-driven
 * operators, serialization hooks that carry a timestamp, and coroutine and timer helpers. Only
 * interfaces and one delegate are declared here, so all behaviour comes from the types that
 * implement them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Operators;
using Castle.Serialization;

namespace CogentTestSuite {
    public interface iReport {
        ReportPriority ReportPriority{ get; }
        string Name { get; }
        string Message { get; }
        string StackTrace { get; }
    }


    public interface iTest {
        string Name{ get; }
        string Description { get; }
        TestStatus Status{ get; }	// is set by the runner
        List<Report> Reports{ get; }	// test results added by the test function
    }
}

namespace Castle.Operators {

    public interface Operator {
        string Title { get; }
        void begin();
        void end();
        bool valid( cuiInputEvent ev );
        /// <summary>
        /// create takes the same input event that valid checks and returns an Operator, so one
        /// implementation can serve as a factory for new operators.
        /// </summary>
        Operator create( cuiInputEvent ev );
    }

    public interface WindowOperator : Operator {
        bool valid( cuiInputEvent ev, cuiWindow window );
        /// <summary>
        /// These overloads add a target window and narrow create's return type to WindowOperator;
        /// they sit beside the inherited single-argument forms, so an implementer must provide both
        /// sets.
        /// </summary>
        WindowOperator create( cuiInputEvent ev, cuiWindow target );
    }
}

namespace Castle.Serialization {
    /// <summary>
    /// Because it inherits iSerializableDated, every initializable type must also expose the
    /// LastSerializationDateTime string alongside init.
    /// </summary>
    public interface iSerializableInitialize : iSerializable, iSerializableDated {
        bool 		init();
    }

    public interface iSerializableDated : iSerializable {
        string 		LastSerializationDateTime { get; set; }
    }
}

namespace Castle.Utilities {

    /// <summary>
    /// Returning IEnumerator lets the process run as a coroutine; it receives the agent that
    /// started it as sender, and param defaults to null when omitted.
    /// </summary>
    public delegate System.Collections.IEnumerator CoroutineYieldingProcess( CoroutineAgentInterface sender, object param = null );

    public interface CoroutineAgentInterface {
        void startCoroutine( CoroutineYieldingProcess process, object param = null );
    }
    public interface MainThreadTimer {
        /// <summary>
        /// One start overload takes an interval in milliseconds as a float; the other takes no
        /// interval.
        /// </summary>
        void 			 	start( float intervalMilliSec );
        void				start();
        void 				stop();
        bool 				isRunning();
        ObservableEvent 	onFire { get; set; }
    }
}
