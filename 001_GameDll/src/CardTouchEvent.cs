/*
 * Turns mouse and trigger callbacks on a card's object into OptCmd commands for OperatorMgr, each
 * carrying m_Card as OrgCard. The mouse handlers match CardAvatorEvent's, and the up events are
 * dropped while the pointer is over UI. Trigger enter and exit push CollideCard or LeaveCard only
 * when IsCardCollision passes. Start makes the BoxCollider solid, and EnableTrigger later switches
 * its isTrigger flag.
 */
using GamePlugin;
using UnityEngine;

namespace GameDll
{
    class DragEvent
    {

    }

    /// <summary>
    /// 处理卡片3D点击事件，监听collision事件，并产生相应命令对象，推入命令栈
    /// </summary>
    class CardTouchEvent : MonoBehaviourDelegate
    {
        public Card m_Card;

        /// <summary>
        /// Cached in Start. It is null when the object has no BoxCollider, and then EnableTrigger
        /// only logs.
        /// </summary>
        private BoxCollider m_box;
        private Vector3 m_TouchInitPos;
        public override void Start()
        {
            // The collider is read from m_Instance's transform, the object this delegate serves,
            // and starts as a non-trigger collider.
            m_box = m_Instance.transform.GetComponent<BoxCollider>();
            if(m_box != null)
            {
                m_box.isTrigger = false;
            }
        }

        public void EnableTrigger(bool enable)
        {
            if(m_box != null)
            {
                m_box.isTrigger = enable;
            }
            Debug.Log("  EnableTrigger  =====  " + enable.ToString()+"  T " + Time.time);
        }

        //在3D卡片上松开鼠标，不管按下时在哪个位置上（用于卡片自己接收自己的点击事件，不需要包含该脚本的物体具有collider)
        //注意：实测接收相同事件的脚本必须毗邻：如果多个脚本中存在上述代码块，那么这么多脚本之间如果有非对应该函数的脚本脚本，则将不接受事件推送
        public override void OnMouseUpAsButton()
        {
            if (Util.IsPointOnUi())
            {
                return;
            }

            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseUpOnMe);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        // Camera必须有Physics collider，接受鼠标松开事件
        public override void OnMouseUp()
        {
            if (Util.IsPointOnUi())
            {
                return;
            }

            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseUp);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        public override void OnMouseOver()
        {
        }

        public override void OnMouseExit()
        {
            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseExit);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        public override void OnMouseEnter()
        {
            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseEnter);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);
        }

        /// <summary>
        /// Opens GameScene's preview for m_Card unless the pointer is over UI or no card is set.
        /// </summary>
        public void ShowPreviewCard()
        {
            if(Util.IsPointOnUi())
            {
                return;
            }

            if(m_Card != null)
            {
                GameScene.ShowPreviewCard(m_Card);
            }
        }

        public override void OnMouseDrag()
        {
        }

        public override void OnMouseDown()
        {
            OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.MouseDown);
            _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
            OperatorMgr.PushCmd(_cmd);

            m_TouchInitPos = Input.mousePosition;
        }

        /// <summary>
        /// True only while OperatorMgr reports a dragged card, this card is not in the Hand zone,
        /// and this card is not itself the dragged one, compared by transform. A card with no zone
        /// counts as outside the hand.
        /// </summary>
        private bool IsCardCollision(Transform trans)
        {
            if(m_Card == null)
            {
                return false;
            }
            if(trans==null)
            {
                return false;
            }
            if(OperatorMgr.Get()==null)
            {
                return false;
            }
            if(OperatorMgr.Get().GetDragCard() == null)
            {
                return false;
            }
            CardZone _cardZone = m_Card.GetLocationCardZone();
            if(_cardZone != null && _cardZone.m_CardZoneType == ECardZone.Hand)
            {
                return false;
            }
            if(OperatorMgr.Get().GetDragCard().GetTransform() == m_Instance.transform)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Enter and exit use the same test. A dragged card passing over a card outside the hand
        /// yields CollideCard and then LeaveCard, both naming the touched card, not the dragged
        /// one.
        /// </summary>
        public override void OnTriggerEnter(Collider other)
        {
            if(m_Card == null)
            {
                return;
            }
            if(IsCardCollision(other.transform))
            {
                OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.CollideCard);
                _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
                OperatorMgr.PushCmd(_cmd);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            if(m_Card == null)
            {
                return;
            }
            if(IsCardCollision(other.transform))
            {
                OptCmd _cmd = OptCmd.GetConstOptCmd(OptCmd.CmdType.LeaveCard);
                _cmd.SetArg(OptCmd.CmdArgType.OrgCard, m_Card);
                OperatorMgr.PushCmd(_cmd);
            }
        }
    }
}
