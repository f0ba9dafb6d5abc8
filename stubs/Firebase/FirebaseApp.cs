// Stands in for Firebase's Unity SDK (Analytics); prints what the game reports instead of sending it.
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseApp
    {
        /// <summary>
        /// Always Available, but completed on the next frame through the caller's synchronization
        /// context, so an await resumes later as in Unity, at the same frame on every run.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            TaskCompletionSource<DependencyStatus> done = new TaskCompletionSource<DependencyStatus>();
            SynchronizationContext.Current.Post(_ => done.SetResult(DependencyStatus.Available), null);
            return done.Task;
        }
    }
}
