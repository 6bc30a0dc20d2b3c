/*
 * Parameterless void callback signature, the same shape as OnFreeHandler.
 */
namespace GameDll
{
    public delegate void OnTimeOutHandler();
}
