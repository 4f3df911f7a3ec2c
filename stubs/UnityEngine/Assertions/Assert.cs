// Stand-in for Unity's UnityEngine.Assertions (the engine is not on these machines). src/ imports the namespace but
// calls none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
