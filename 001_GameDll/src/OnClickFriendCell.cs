/*
 * Callback signature that receives one Friend and returns nothing.
 */
namespace GameDll
{
    public delegate void OnClickFriendCell(Friend friend);
}
