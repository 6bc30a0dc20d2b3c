/*
 * Declares a class whose only member is an empty parameterless constructor.
 */
using DG.Tweening;

namespace GameDll
{
    class AttackActionMgr
    {
        public AttackActionMgr()
        {

        }


    }
}
