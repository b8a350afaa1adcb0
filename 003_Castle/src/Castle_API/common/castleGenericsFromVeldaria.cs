/*
 * Declares an observed event path holder and an action contract with undo, apply, immediate apply
 * and finalize.
 */
using Castle;
using Castle.Generics;
using Castle.Utilities;



namespace Castle.Generics {
    public interface iObservableEventPath {
        string ObservedEventPath { get; set; }
    }


    public interface iAction {
        void undo();
        void apply();
        void applyImmediate();
        void finalize();
    }
}
