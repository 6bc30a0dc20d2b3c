/*
 * Runs a whole-second countdown on the Text component of the same GameObject and calls the
 * optional handler once the count reaches zero.
 */
using UnityEngine;
using GamePlugin;
using UnityEngine.UI;

namespace GameDll
{
    public  class FriendsCountTimeScript : MonoBehaviour  {
        public int m_CountTimeNum = 15;     //倒计时时间，单位是秒
        public Text m_TextLable;
        public OnTimeOutHandler m_OnTimeOutHander;

        //开始倒计时
        public void StartTime(int countTime, OnTimeOutHandler onTimeOut = null)
        {
            m_CountTimeNum = countTime;
            m_OnTimeOutHander = onTimeOut;
            m_TextLable = this.GetComponent<Text>();
            // Cancelling first keeps a restart from stacking a second repeating call.
            this.CancelInvoke("Countdown");
            //原型是：this.InvokeRepeating("Countdown", waitTime,repeatRate);  waittime：延长时间，reparRate 重复调用的时间
            this.InvokeRepeating("Countdown", 0, 1f);//立即执行（每隔一秒调用一次Countdown方法）
        }

        //每隔一秒钟执行一次
        public void Countdown()
        {
            // If there is no Text component, the count never moves and the handler never fires.
            if (m_TextLable)
            {
                // The first call runs at once, so StartTime(3) shows 2, then 1, then 0, and fires
                // the handler about two seconds after the start.
                m_CountTimeNum--;
                m_TextLable.text = "" + m_CountTimeNum;
                if (m_CountTimeNum <= 0)
                {
                    this.CancelInvoke("Countdown"); // 停止定时调用
                    if (m_OnTimeOutHander != null)
                    {
                        m_OnTimeOutHander();
                    }
                }
            }
        }
    }
}
