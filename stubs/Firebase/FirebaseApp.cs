// Stands in for Firebase's Unity SDK (Analytics); prints what the game reports instead of sending it.
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseApp
    {
        /// <summary>
        /// Always Available, but completed on a worker thread so an await resumes later through the
        /// caller's synchronization context, as in Unity.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.Run(() => DependencyStatus.Available);
        }
    }
}
