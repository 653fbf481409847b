// Stand-in for UnityEngine.AsyncOperation: a level load in progress (Application.LoadLevelAsync), done once the level is loaded.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Finish()
        {
            isDone = true;
        }
    }
}
