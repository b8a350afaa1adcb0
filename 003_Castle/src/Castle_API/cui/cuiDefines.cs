/*
 * Declares generic sender delegates, path resolver delegates, a state function with its commands,
 * test status and report priority enums, and compression enums.
 */
using UnityEngine;
using System;

using Castle;

namespace Castle.Generics {
    public delegate void Delegate();
    public delegate void SenderDelegate<T>( T sender );
    public delegate void SenderDelegateResult<T, TResult>( T sender, TResult result );
    public delegate void SenderDelegateResultResult<T, TResult1,TResult2>( T sender, TResult1 result1, TResult2 result2 );

    public delegate object ObjectPathResolverDel( string path );
    public delegate ObservableEventBase ObservableEventPathResolverDel( string path );
    public delegate cuiWindow WindowPathResolverDel( WindowPath path );

    /// <summary>
    /// A single StateFunction receives every command together with an untyped object, so one
    /// function covers entering, updating and exiting.
    /// </summary>
    public delegate void StateFunction( StateMachineCommand command, object obj );

    /// <summary>
    /// Backed by int with no explicit values, so ENTER is 0, UPDATE is 1 and EXIT is 2.
    /// </summary>
    public enum StateMachineCommand : int {
        ENTER,
        UPDATE,
        EXIT
    };
}

namespace CogentTestSuite {
    public enum TestStatus {
        NOT_ATTEMPTED,
        SUCCESS,
        ERROR,
        FAILED,
        UNDEFINED
    }

    /// <summary>
    /// The values follow declaration order, so VERBOSE is 0 and URGENT is 4.
    /// </summary>
    public enum ReportPriority {
        VERBOSE,
        LOW,
        MEDIUM,
        HIGH,
        URGENT
    }
}

namespace UnityIO.Compression {
    /// <summary>
    /// Declared internal, so only code in the same assembly can use it.
    /// </summary>
    internal enum BlockType {
        Uncompressed,
        Static,
        Dynamic,
    }

    public enum CompressionMode {
        Decompress,
        Compress,
    }
}
