namespace System.Collections.Generic
{
    /// <summary>
    /// Extension methods for Stack type.
    /// </summary>
    public static class StackExtensions
    {
        /// <summary>
        /// Peek the Stack or null if the doesn't have any value
        /// </summary>
        /// <typeparam name="T">Stack type</typeparam>
        /// <param name="stack">Stack instance</param>
        /// <returns>Stack top value or null</returns>
        public static T PeekOrDefault<T>(this Stack<T> stack)
        {
            // For value types the empty result is default(T), such as 0, which cannot be told
            // apart from a stored default.
            if (stack.Count == 0)
            {
                return default(T);
            }

            return stack.Peek();
        }
    }
}
