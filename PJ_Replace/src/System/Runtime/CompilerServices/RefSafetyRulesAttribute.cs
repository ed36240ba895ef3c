/*
 * Declares a module-level attribute holding a ref-safety rules version number, which may appear at
 * most once per module.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsageAttribute(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version) => Version = version;
    }
}
