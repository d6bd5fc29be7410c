/*
 * Stand-in for Il2CppInterop's array wrapper, which hands managed arrays to Il2Cpp methods. Here it
 * only holds the managed array.
 */
namespace Il2CppInterop.Runtime.InteropTypes.Arrays;

public sealed class Il2CppStructArray<T> where T : unmanaged
{
    internal readonly T[] Managed;

    public Il2CppStructArray(T[] array) => Managed = array;
}
