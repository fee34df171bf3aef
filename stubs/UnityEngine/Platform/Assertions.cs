// Stand-in for the Unity engine (UnityEngine.Assertions): the game imports the namespace but calls
// no Assert method, so only the exception that failed assertions throw is here.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : userMessage + "\n" + message)
        {
        }
    }
}
