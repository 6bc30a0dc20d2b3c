/*
 * Turns mouse clicks and trigger contacts on one slot of a card zone into operator commands, each
 * tagged with the zone and slot id, and pushes them to OperatorMgr.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameDll
{
    class ZoneTouchEvent : MonoBehaviour
    {
        public CardZone m_Zone;
        public int m_Id;

        /// <summary>
        /// A click that starts and ends on this object's collider pushes a ClickedZone command.
        /// </summary>
        public void OnMouseUpAsButton()
        {

            OptCmd cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.ClickedZone);
            cmd.SetArg(OptCmd.CmdArgType.Zone, m_Zone);
            cmd.SetArg(OptCmd.CmdArgType.SlotId, m_Id);

            OperatorMgr.PushCmd(cmd);
        }
        /// <summary>
        /// True only when the collider is the "rigidcoll" child of the card currently being
        /// dragged. Every other contact, or having no operator or no dragged card, returns false.
        /// </summary>
        bool IsCardTriggerCardZone(Transform trans)
        {
            if (trans == null) return false;
            if (OperatorMgr.Get() == null) return false;
            if (OperatorMgr.Get().GetDragCard() == null) return false;
            var cardRig = OperatorMgr.Get().GetDragCard().GetTransform().FindChild("rigidcoll");
            if (cardRig == null) return false;
            if (trans == cardRig) return true;

            return false;
        }
        /// <summary>
        /// Entering and leaving push CollideZone and LeaveZone, so handlers can track which slot
        /// the dragged card is over.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (IsCardTriggerCardZone(other.transform))
            {
                OptCmd cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.CollideZone);
                cmd.SetArg(OptCmd.CmdArgType.Zone, m_Zone);
                cmd.SetArg(OptCmd.CmdArgType.SlotId, m_Id);
                OperatorMgr.PushCmd(cmd);
            }
        }
        void OnTriggerExit(Collider other)
        {
            if (IsCardTriggerCardZone(other.transform))
            {
                OptCmd cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.LeaveZone);
                cmd.SetArg(OptCmd.CmdArgType.Zone, m_Zone);
                cmd.SetArg(OptCmd.CmdArgType.SlotId, m_Id);
                OperatorMgr.PushCmd(cmd);
            }
        }
    }
}
