// Stand-in for Unity's engine (UnityEngine): TouchPhase, the state of a touch in a frame.
namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
}
