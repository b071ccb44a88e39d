/*
 * Adds an extension form of string.IsNullOrEmpty that can be called on a null reference.
 */
namespace ETModel
{
    public static class StringHelper
    {
        public static bool IsNullOrEmpty(this string self) => string.IsNullOrEmpty(self);
    }
}
