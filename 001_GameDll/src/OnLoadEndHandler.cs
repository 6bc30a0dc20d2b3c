/*
 * Parameterless void callback; unlike OnLoadStepHandler it carries no progress values.
 */
namespace GameDll
{
    public delegate void OnLoadEndHandler();
}
