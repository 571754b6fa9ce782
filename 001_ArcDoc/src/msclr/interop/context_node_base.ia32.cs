/*
 * Shared base of the marshalling handles; it defines only a static, writable _Needs_Context flag
 * that starts true.
 */
namespace msclr.interop {
    internal class context_node_base {
        public static bool _Needs_Context = true;
    }
}
