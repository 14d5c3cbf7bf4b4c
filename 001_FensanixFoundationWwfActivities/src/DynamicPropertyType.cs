/*
 * Types for dynamic parameter declarations; Undefined, the zero default, maps to no type.
 */
namespace Fensanix.Foundation.Wwf.Activities
{
    /// <summary>
    /// The types a dynamically declared parameter can have
    /// </summary>
    public enum DynamicPropertyType
    {
        Undefined = 0,
        SystemString = 1,
        SystemInt32 = 2,
    }
}
