// Stands in for Firebase's Unity SDK (Analytics); prints what the game reports instead of sending it.

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }
}
