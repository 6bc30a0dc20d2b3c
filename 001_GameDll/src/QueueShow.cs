/*
 * Shows the transforms handed to it one at a time, each for a set time, and destroys each one when
 * its time is up. AddTrans hides the transform, parents it here and then calls ActiveNextShow,
 * which starts the first hidden entry if nothing is showing. The delayed callback destroys that
 * entry, clears m_CurShow, removes the entry and calls ActiveNextShow again, which keeps the queue
 * moving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
    public class QueueShow : MonoBehaviour
    {
        public class ShowTransParm
        {
            public Transform m_Trans;
            public float m_Timer;

            public ShowTransParm(Transform trans, float time)
            {
                m_Trans = trans;
                m_Timer = time;
            }
        }

        Transform m_CurShow = null;
        List<ShowTransParm> m_ShowList = new List<ShowTransParm>();
        public float m_TimerFactor = 0.5f;

        void Awark()
        {

        }

        /// <summary>
        /// Passing false for worldPositionStays keeps the transform's local position, rotation and
        /// scale under this object.
        /// </summary>
        public void AddTrans(Transform trans, float time = 2.0f)
        {
            ShowTransParm parm = new ShowTransParm(trans, time);
            trans.gameObject.SetActive(false);
            m_ShowList.Add(parm);
            trans.SetParent(this.transform, false);
            ActiveNextShow();
        }

        void ActiveNextShow()
        {
            if (m_ShowList.Count <= 0)
                return;

            if(m_CurShow != null)
            {
                return;
            }

            List<ShowTransParm> removeList = new List<ShowTransParm>();
            for (int i = 0; i < m_ShowList.Count; ++i )
            {
                ShowTransParm parm = m_ShowList[i];
                // Unity's == reports destroyed objects as null. Such entries are removed after the
                // loop rather than during it, so the indices stay valid.
                if(parm.m_Trans == null)
                {
                    removeList.Add(parm);
                    continue;
                }
                if(parm.m_Trans.gameObject.activeInHierarchy == false)
                {
                    parm.m_Trans.gameObject.SetActive(true);
                    float timer = parm.m_Timer;
                    // Example: with the default 2 seconds and factor 0.5, an entry shown while
                    // others wait stays 1 second. The last entry in the list gets the full 2.
                    if(i < m_ShowList.Count - 1)
                    {
                        timer *= m_TimerFactor;
                    }
                    m_CurShow = parm.m_Trans;
                    Util.DelayCall(timer, null, delegate()
                        {
                            if(parm != null && parm.m_Trans != null)
                            {
                                Util.SafeDestroyObject(parm.m_Trans.gameObject);
                            }
                            m_CurShow = null;
                            m_ShowList.Remove(parm);
                            ActiveNextShow();
                        });
                    break;
                }
            }

            foreach (ShowTransParm parm in removeList)
            {
                m_ShowList.Remove(parm);
            }
        }
    }
}
