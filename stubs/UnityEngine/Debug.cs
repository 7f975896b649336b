// Stand-in for Unity's Debug: messages go to standard output, errors and exceptions to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        internal static int errorCount;

        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            errorCount++;
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            errorCount++;
            Console.Error.WriteLine(exception);
        }

        /// <summary>
        /// Draws nothing in this stub; Unity shows the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }
}
