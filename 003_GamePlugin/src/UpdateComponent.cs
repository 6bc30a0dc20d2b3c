/*
 * Calls a handler with its own Transform at most once every m_FrameTime seconds, and does nothing
 * until m_IsActived is set, either through SetUpdateFun or directly.
 */
using UnityEngine;

namespace GamePlugin
{
    public class UpdateComponent : MonoBehaviour
    {
        public ComponentUpdateFun m_Hander;
        public bool m_IsActived = false;
        public float m_FrameTime = 0;

        private float m_Timer;

        public void SetUpdateFun(ComponentUpdateFun fun, bool active = true)
        {
            m_Hander = fun;
            m_IsActived = active;
        }
        public void Awake()
        {
           
        }

        public void Start()
        {
            
        }
        public void Update()
        {
            if (!m_IsActived)
                return;

            float time = Time.time - m_Timer;
            // The timer resets to the current frame time, not to the due time. With m_FrameTime
            // 0.5 and a last call at 2.0, a frame at 2.3 is skipped and a frame at 2.55 fires, so
            // the next call waits until 3.05.
            if (time >= m_FrameTime)
            {
                m_Timer = Time.time;
                if (m_Hander != null)
                    m_Hander( this.transform);
            }       
        }
    }
}
