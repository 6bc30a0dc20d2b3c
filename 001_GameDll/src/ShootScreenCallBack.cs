/*
 * Void callback signature that receives one ShootArg.
 */
namespace GameDll
{
    public delegate void ShootScreenCallBack(ShootArg arg);
}
