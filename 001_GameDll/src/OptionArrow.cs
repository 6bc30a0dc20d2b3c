/*
 * Shows a guide between two points as a row of waypoint clones spaced about 0.2 units apart, with
 * a particle object hopping from one waypoint to the next. Update resizes and repositions the row
 * on each call and starts the next hop only after the previous tween has finished, so repeated
 * Update calls drive the particle forward. SetActive(false) destroys the row and resets the hop
 * state, so the next activation starts again from the first waypoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{
    public class OptionArrow
    {
        private bool m_IsActive = false;
        private GameObject m_ParticleNode;
        private int m_NextNodeId = -1;
        private bool m_IsMoving = false;
        private List<Transform> m_WayPoits = new List<Transform>();
        private GameObject m_WaySample;

        public OptionArrow(Vector3 startPos, Vector3 endPos)
        {
            // The particle and the waypoint template are existing children of the game scene
            // object, found by name.
            GameScene gameScene = GameScene.Get();
            Transform gameTrans = gameScene.GetObject().transform;
            if (m_ParticleNode == null)
            {
                m_ParticleNode = gameTrans.FindChild("ParticleArrow").gameObject;
            }
            if (m_WaySample == null)
            {
                m_WaySample = gameTrans.FindChild("WayPoint").gameObject;
            }
            m_WayPoits.Clear();
            m_IsMoving = false;
            m_NextNodeId = -1;
        }

        public void SetActive(bool active)
        {
            if (m_IsActive == active)
                return;

            if (m_ParticleNode != null)
                m_ParticleNode.SetActive(active);

            if (active)
            {
                foreach (var wayObj in m_WayPoits)
                {
                    wayObj.gameObject.SetActive(true);
                }
            } else {
                // Pops from the end count times, destroying each clone; the Clear and reset that
                // follow make the next Update rebuild the row and start again at index 0.
                int count = m_WayPoits.Count;
                for (int i = 0; i < count; i++)
                {
                    Transform node = m_WayPoits[m_WayPoits.Count - 1];
                    m_WayPoits.Remove(node);
                    if (node != null)
                    {
                        UnityEngine.Object.Destroy(node.gameObject);
                    }
                }
                m_WayPoits.Clear();
                m_IsMoving = false;
                m_NextNodeId = -1;
            }
            m_IsActive = active;
        }

        public void Update(Vector3 spos, Vector3 epos)
        {
            float len = Vector3.Distance(spos, epos);
            float offset = 0.2f;
            // Example: a length of 0.5 gives 0.5/0.2 = 2.5, truncated to 2, plus 1 = 3 waypoints.
            // A zero length still gives one, so the list is never empty after this method.
            int count = (int)(len / offset) + 1;
            if (count > m_WayPoits.Count)
            {
                int tempCount = count - m_WayPoits.Count;
                for (int i = 0; i < tempCount; i++)
                {
                    GameObject obj = UnityEngine.Object.Instantiate(m_WaySample) as GameObject;
                    obj.SetActive(true);
                    m_WayPoits.Add(obj.transform);
                }
            }
            else if (count < m_WayPoits.Count)
            {
                int tempCount = m_WayPoits.Count - count;
                for (int i = 0; i < tempCount; i++)
                {
                    Transform node = m_WayPoits[m_WayPoits.Count - 1];
                    m_WayPoits.Remove(node);
                    if (node != null)
                    {
                        UnityEngine.Object.Destroy(node.gameObject);
                    }
                }
            }
            // The step is the span divided by count, so three nodes sit at 0, 1/3 and 2/3 of the
            // way; the last is then snapped to epos so the row reaches the end.
            Vector3 offsetCount = (epos - spos) / (float)count;
            for (int i = 0; i < m_WayPoits.Count; i++)
            {
                Transform node = m_WayPoits[i];
                if (node != null)
                {
                    node.position = spos + i * offsetCount;
                    if (i == (m_WayPoits.Count - 1))
                    {
                        node.position = epos;
                    }
                }
            }
            if (!m_IsMoving)
            {
                GotoNextNode();
            }
        }

        public void GotoNextNode()
        {
            m_NextNodeId = m_NextNodeId + 1;
            // Wrapping to index 0 uses a zero-length move, so the particle jumps back to the start
            // instead of sliding backwards; every other hop takes 0.1 seconds.
            if (m_NextNodeId >= m_WayPoits.Count)
            {
                m_NextNodeId = 0;
            }
            Transform node = m_WayPoits[m_NextNodeId];
            if (node == null)
            {
                m_NextNodeId = 0;
            }

            float time = 0.1f;
            if (m_NextNodeId == 0)
            {
                time = 0;
            }
            m_IsMoving = true;
            // The DOTween completion clears m_IsMoving, which lets the next Update call schedule
            // the next hop.
            m_ParticleNode.transform.DOMove(node.position, time).OnComplete(() => {
                m_IsMoving = false;
            });
        }
    }
}
