// Stand-in for the Unity engine: TextMeshPro's namespace. src imports it but uses none of its types.
namespace TMPro
{
    internal static class TMProNamespace
    {
    }
}
