/*
 * Gives a bar graph a way to be told to end.
 */
namespace Castle {
    public interface BarGraphCommunicator {
        void EndBarGraph();
    }
}
