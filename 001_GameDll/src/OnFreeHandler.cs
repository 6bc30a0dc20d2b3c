/*
 * Parameterless callback signature with no return value.
 */
namespace GameDll
{
    public delegate void OnFreeHandler();
}
