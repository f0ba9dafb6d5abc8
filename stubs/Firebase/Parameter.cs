// Stands in for Firebase's Unity SDK (Analytics); prints what the game reports instead of sending it.

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }
    }
}
