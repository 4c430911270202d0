/*
 * Empty extension methods that let a call site discard a task or async operation without awaiting
 * it.
 */
namespace GalvoLio {
    internal static class TurnOffWarnings {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static void NoWarning(this Windows.Foundation.IAsyncInfo asyncInfo) { }
        public static void NoWarning(this System.Threading.Tasks.Task task) { }
    }
}
