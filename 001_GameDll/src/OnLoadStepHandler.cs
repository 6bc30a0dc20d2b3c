/*
 * Callback taking total first and cur second; both are int, so swapped arguments still compile.
 */
namespace GameDll
{
    public delegate void OnLoadStepHandler(int total, int cur);
}
