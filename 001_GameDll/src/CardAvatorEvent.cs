/*
 * Forwards Unity mouse callbacks on a card object into the operator command queue. Each handler
 * takes the command object that OptCmd.GetConstOptCmd returns for its event type, sets its OrgCard
 * argument to m_Card and hands it to OperatorMgr.PushCmd. The two mouse-up handlers drop the event
 * when Util.IsPointOnUi reports the pointer over UI.
 */
using GamePlugin;
using UnityEngine;

namespace GameDll
{
    /// <summary>
    /// 卡牌自定义事件类
    /// </summary>
    class CardAvatorEvent : MonoBehaviour
    {
        /// <summary>
        /// Sent as OrgCard in every pushed command, so it must be assigned before input arrives; no
        /// handler here checks it for null.
        /// </summary>
        public Card m_Card;

        //在3D卡片上松开鼠标，不管按下时在哪个位置上（用于卡片自己接收自己的点击事件，不需要包含该脚本的物体具有collider)
        //注意：实测接收相同事件的脚本必须毗邻：如果多个脚本中存在上述代码块，那么这么多脚本之间如果有非对应该函数的脚本脚本，则将不接受事件推送
        public void OnMouseUpAsButton()
        {
            // Only the two up events are filtered; enter, exit and down are forwarded even while
            // the pointer is over UI.
            if(Util.IsPointOnUi())
            {
                return;
            }

            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseUpOnMe);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        // Camera必须有Physics collider，接受鼠标松开事件
        public void OnMouseUp()
        {
            if (Util.IsPointOnUi())
            {
                return;
            }

            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseUp);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        public void OnMouseExit()
        {
            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseExit);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        public void OnMouseEnter()
        {
            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseEnter);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);

        }

        public void OnMouseDown()
        {
            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseDown);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }
    }
}
