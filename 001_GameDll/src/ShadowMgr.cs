/*
 * Keeps a flat shadow object under the game scene's Shadow layer for each card on the table and
 * each opponent hand model, updating them every frame after other scripts have moved the cards.
 * LateUpdate walks the scene's cards and the opponent hand; UpdateCardShadow fetches or creates
 * the card's pair of shadows through GetCardShadow and picks, places, scales and fades one of
 * them. ClearUnuseShadow then destroys shadows whose card can no longer be found. Start must have
 * found the Shadow layer; without it UpdateCardShadow does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameDll
{
    class ShadowMgr : MonoBehaviour
    {
        private Transform m_LightPositionObj = null;
        /// <summary>
        /// Added to a card GameObject's instance id to key shadows of cards whose serial id is 0;
        /// GetCardShadow and ClearUnuseShadow must build this key the same way.
        /// </summary>
        private const uint m_InstanceIDbase = 1100000;
        /// <summary>
        /// As initialised, offsets come from the point light at LightPosition; when false they
        /// follow the camera-to-light direction.
        /// </summary>
        private bool m_IsPointLight=true;//还有一个方向光
        Transform m_ShadowLayer = null;
        /// <summary>
        /// Shadow pairs keyed by card serial id or by the instance-id key, created lazily by
        /// GetCardShadow.
        /// </summary>
        private Dictionary<uint, CardShadow> m_shadowList = null;

        public void Start()
        {
            if (Scene.Get() != null && Scene.Get().m_GameScene != null)
            {
                m_ShadowLayer = Scene.Get().m_GameScene.GetObject().transform.Find("Shadow");
                // LightPosition is looked up under the same layer; both stay null when no game
                // scene exists yet.
                m_LightPositionObj = m_ShadowLayer.Find("LightPosition");

                // Leftover children of the Normal and Mini containers are destroyed so only
                // shadows created by this manager live there.
                Util.SafeDestroyObjectChildren(m_ShadowLayer.Find("Normal"));
                Util.SafeDestroyObjectChildren(m_ShadowLayer.Find("Mini"));
            }

            if (m_shadowList == null)
            {
                m_shadowList = new Dictionary<uint, CardShadow>();
            }

        }

        public void OnDestroy()
        {
        }

        public void OnEnable()
        {
        }

        /// <summary>
        /// Runs after Update so shadows follow the card transforms of the current frame.
        /// </summary>
        public void LateUpdate()
        {
            if (Scene.Get() == null)
            {
                return;
            }
            Scene scene = Scene.Get();
            Hashtable cards = scene.m_Cards;
            // Cards without a render are skipped, and any shadow they already have is left as it
            // is.
            foreach (uint serialId in cards.Keys)
            {
                Card cd = (Card)cards[serialId];
                if (cd != null && cd.GetCardRender() != null)
                {
                    UpdateCardShadow(cd);
                }

            }
            // Opponent hand models are handled separately; when their serial id is 0 their shadows
            // are keyed by instance id.
            CardZone zone = scene.GetOpponentFighter().m_HandZone;
            foreach (Card cd in zone.m_CardModels)
            {
                if (cd != null && cd.GetCardRender() != null)
                {
                    UpdateCardShadow(cd);
                }
            }
            // Removal runs after every shadow for this frame has been fetched or created.
            ClearUnuseShadow();
        }

        public void UpdateCardShadow(Card cd)
        {
            if (cd == null || cd.GetGameObject() == null)
            {
                return;
            }

            if (m_ShadowLayer == null)
            {
                return;
            }

            // Heroes get no shadow; the return comes before GetCardShadow, so none is created for
            // them.
            if (cd.GetCardData() != null && cd.GetCardData().GetType() == ECardType.Hero)
            {
                return;
            }

            Camera mainCamera = GameScene.GetTableCamera();
            Vector3 lightPosition = m_LightPositionObj.position;
            // Direction from the camera to the light, used only when the point-light switch is
            // off.
            Vector3 shadowDirection = lightPosition - mainCamera.transform.position;

            CardShadow cs = GetCardShadow(cd);

            ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
            // While the choose table is active every card's shadow is hidden; the pair is still
            // created first.
            if (chooseTable != null && chooseTable.IsActived())
            {
                cs.m_Obj.gameObject.SetActive(false);
                cs.m_ObjMini.gameObject.SetActive(false);

                return;
            }

            //播放死亡动画
            if (cd.GetTransform().localScale.x <= 0.002f)
            {
                cs.m_Obj.gameObject.SetActive(false);
                cs.m_ObjMini.gameObject.SetActive(false);
                return;
            }

            // Set when a shadow is shown again below, so that it is placed even if the card has
            // not moved.
            bool shown = false;
            //是否显示，小图还是大图阴影
            if (cd.GetGameObject().activeInHierarchy)
            {
                // Full-size cards use the normal shadow and mini cards the mini one; at most one
                // of the pair is left active.
                if (!cd.GetCardRender().IsMiniState())
                {
                    if (!cs.m_Obj.gameObject.activeInHierarchy)
                    {
                        cs.m_Obj.gameObject.SetActive(true);
                        shown = true;
                    }
                    if (cs.m_ObjMini.gameObject.activeInHierarchy)
                    {
                        cs.m_ObjMini.gameObject.SetActive(false);
                    }

                }
                else
                {
                    if (cs.m_Obj.gameObject.activeInHierarchy)
                    {
                        cs.m_Obj.gameObject.SetActive(false);
                    }

                    Transform miniTrans = cd.GetTransform().Find("Small/creatureSmall");
                    // Weapon cards in mini state get no shadow, and neither does a mini card whose
                    // Small/creatureSmall child exists but is inactive; the mini shadow is turned
                    // on only when neither case applies.
                    if (cd.ToWeaponCard() != null)
                    {
                        if (cs.m_ObjMini.gameObject.activeInHierarchy)
                        {
                            cs.m_ObjMini.gameObject.SetActive(false);
                        }
                    }
                    else if (miniTrans != null && miniTrans.gameObject.activeInHierarchy == false)
                    {
                        if (cs.m_ObjMini.gameObject.activeInHierarchy)
                        {
                            cs.m_ObjMini.gameObject.SetActive(false);
                        }
                    }
                    else if (!cs.m_ObjMini.gameObject.activeInHierarchy)
                    {
                        cs.m_ObjMini.gameObject.SetActive(true);
                        shown = true;
                    }
                }

            }
            else
            {
                // Inactive cards hide both shadows and skip placement below.
                if (cs.m_Obj.gameObject.activeInHierarchy)
                {
                    cs.m_Obj.gameObject.SetActive(false);
                }
                if (cs.m_ObjMini.gameObject.activeInHierarchy)
                {
                    cs.m_ObjMini.gameObject.SetActive(false);
                }
            }

            if (cd.GetGameObject().activeInHierarchy)
            {
                Transform tr = cd.GetGameObject().transform;
                // Position unchanged since the last placement, and no shadow shown again: skip the
                // rest. Scale, rotation narrowing and alpha are then also not refreshed until the
                // card moves.
                if (!shown && cs.m_CardOldPosition == tr.position)
                {
                    return;
                }
                cs.m_CardOldPosition = tr.position;

                // With the point light the offset runs from light to card, otherwise from camera
                // to light; normalising it leaves the height as the only length.
                Vector3 offset = shadowDirection;
                if (m_IsPointLight)
                {
                    offset = cd.GetTransform().position - lightPosition;
                }
                offset.Normalize();

                Transform shadow = cs.m_ObjMini;
                if (!cd.GetCardRender().IsMiniState())
                {
                    shadow = cs.m_Obj;
                }

                // Length is the vertical gap between card and layer. Example: card at y = 3, layer
                // at y = 0, so length = 3 and the shadow lands 3 units along the unit offset from
                // the card.
                float length = Mathf.Abs(cd.GetTransform().position.y - m_ShadowLayer.position.y);
                Vector3 pos = cd.GetTransform().position + offset * length;
                shadow.position = pos;

                // If the shadow's container is level with or below the card, local z is zeroed to
                // keep the shadow flat in its container; otherwise the shadow is pulled to 0.1
                // under the card's height.
                if (shadow.parent.position.y <= cd.GetTransform().position.y)
                {//背景在卡牌实体上面，把阴影移动到卡牌实体下一层
                    Vector3 lp = shadow.localPosition;
                    lp.z = 0;
                    shadow.localPosition = lp;
                }
                else
                {
                    pos.y = cd.GetTransform().position.y - 0.1f;
                    shadow.position = pos;
                }
                if (cd.GetCardRender().IsMiniState())
                {
                    // Mini shadows are shifted by the MiniTemplate's local position, so that
                    // template's offset sets where mini shadows fall relative to the card.
                    Vector3 miniPos = shadow.localPosition + m_ShadowLayer.Find("MiniTemplate").localPosition;
                    shadow.localPosition = miniPos;
                }
                else
                {
                    // ratio = 2 * (1 - length / 10), clamped to 0.5..1.5: length 3 gives 1.4,
                    // length 8 gives 0.4, which is raised to 0.5.
                    float ratio = 1.0f - length / 10.0f;
                    ratio *= 2.0f;
                    ratio = ratio < 0.5f ? 0.5f : ratio;
                    ratio = ratio > 1.5f ? 1.5f : ratio;

                    shadow.localScale = cs.m_SrcScale * ratio;
                    // The scale that remains is the source scale multiplied axis by axis by the
                    // card's world scale, so shadows grow and shrink with the card.
                    shadow.localScale = new Vector3(cs.m_SrcScale.x * cd.GetTransform().lossyScale.x, cs.m_SrcScale.y * cd.GetTransform().lossyScale.y, cs.m_SrcScale.z * cd.GetTransform().lossyScale.z);

                    if (cd.m_CardZone != null && cd.m_CardZone == Scene.Get().GetLocalFighter().m_HandZone)
                    {
                        // Tilted cards in the local hand get a narrower shadow. eulerAngles.z lies
                        // in 0..360; va % 180 over 180 gives a 0..1 fraction, Lerp maps it to
                        // -1..1, and its absolute value scales the width: 10 degrees gives about
                        // 0.89, 90 gives 0, 170 about 0.89.
                        if (cd.GetTransform().eulerAngles.z < -0.01f || cd.GetTransform().eulerAngles.z > 0.01f)
                        {
                            int va = (int)cd.GetTransform().eulerAngles.z % 360;
                            if (va < 0)
                            {
                                va += 360;
                            }
                            float xScale = Mathf.Lerp(-1f, 1f, (va % 180) / 180f);
                            shadow.localScale = new Vector3(shadow.localScale.x * Mathf.Abs(xScale), shadow.localScale.y, shadow.localScale.z);
                        }
                    }

                    float alpah = 1.0f - length / 10.0f;
                    alpah = ratio < 0.2f ? 0.2f : alpah;
                    alpah = ratio > 1.0f ? 1.0f : alpah;
                    // Reading material gives this renderer its own material instance, so the alpha
                    // change affects only this shadow.
                    Color color = shadow.GetComponent<MeshRenderer>().material.color;
                    color.a = alpah;
                    shadow.GetComponent<MeshRenderer>().material.color = color;
                }
            }
        }

        /// <summary>
        /// Returns the cached pair for a card, or on first use clones NormalTemplate and
        /// MiniTemplate into the Normal and Mini containers; both clones start active at the
        /// container origin with no rotation.
        /// </summary>
        private CardShadow GetCardShadow(Card cd)//return CardShadow
        {
            CardShadow rst;
            uint serialId = cd.m_SerialId;
            // Serial id 0 falls back to the instance-id key, as for opponent hand models;
            // ClearUnuseShadow matches the same form.
            if (serialId == 0)
            {
                serialId = m_InstanceIDbase + (uint)cd.GetGameObject().GetInstanceID();
            }
            if (m_shadowList.ContainsKey(serialId))
            {
                rst = m_shadowList[serialId];
            }
            else
            {
                rst = new CardShadow();
                rst.m_SerialId = serialId;

                rst.m_Obj = GameObject.Instantiate(m_ShadowLayer.Find("NormalTemplate"));
                rst.m_Obj.gameObject.SetActive(true);
                rst.m_Obj.SetParent(m_ShadowLayer.Find("Normal"), false);
                rst.m_Obj.localPosition = Vector3.zero;
                rst.m_Obj.localEulerAngles = Vector3.zero;

                rst.m_ObjMini = GameObject.Instantiate(m_ShadowLayer.Find("MiniTemplate"));
                rst.m_ObjMini.gameObject.SetActive(true);
                rst.m_ObjMini.SetParent(m_ShadowLayer.Find("Mini"), false);
                rst.m_ObjMini.localPosition = Vector3.zero;
                rst.m_ObjMini.localEulerAngles = Vector3.zero;

                // The normal clone's unscaled size, taken once, is the base UpdateCardShadow
                // multiplies by the card's scale.
                rst.m_SrcScale = rst.m_Obj.localScale;

                m_shadowList.Add(serialId, rst);
            }

            return rst;
        }

        /// <summary>
        /// Destroys every shadow object and empties the cache; returns at once when the cache was
        /// never created.
        /// </summary>
        public void Clear()
        {
            if (null == m_shadowList)
            {
                return;
            }

            foreach (KeyValuePair<uint, CardShadow> kvp in m_shadowList)
            {
                Util.SafeDestroyObject(kvp.Value.m_Obj.gameObject);
                Util.SafeDestroyObject(kvp.Value.m_ObjMini.gameObject);
            }

            m_shadowList.Clear();
        }

        /// <summary>
        /// A key is dropped when no scene card has it as serial id and no opponent hand model with
        /// a render produces it as an instance-id key. Matches are collected first and removed
        /// afterwards because a Dictionary cannot be changed while it is being enumerated.
        /// </summary>
        void ClearUnuseShadow()
        {
            if (Scene.Get() == null)
            {
                // With no scene every shadow is destroyed.
                Clear();
                return;
            }

            List<CardShadow> needRemoveUseShadow = new List<CardShadow>();
            foreach (KeyValuePair<uint, CardShadow> item in m_shadowList)
            {
                Card card = Scene.Get().GetCardBySerialId(item.Key);
                if (card == null)//没有找到serialId对应的卡
                {
                    bool find = false;
                    foreach (Card cd in Scene.Get().GetOpponentFighter().m_HandZone.m_CardModels)
                    {
                        if (cd != null && cd.GetCardRender() != null
                            && m_InstanceIDbase + (uint)cd.GetGameObject().GetInstanceID() == item.Key)
                        {
                            find = true;
                        }
                    }
                    if (!find)
                    {
                        needRemoveUseShadow.Add(item.Value);
                    }

                }
            }

            foreach (CardShadow cs in needRemoveUseShadow)
            {
                Util.SafeDestroyObject(cs.m_Obj.gameObject);
                Util.SafeDestroyObject(cs.m_ObjMini.gameObject);
                m_shadowList.Remove(cs.m_SerialId);
            }
        }

        /// <summary>
        /// Editor aid: draws a red sphere of radius 0.5 at the light position in its local space,
        /// then restores the Gizmos matrix and colour it changed.
        /// </summary>
        void OnDrawGizmos()
        {
            if (m_LightPositionObj == null)
            {
                return;
            }

            Matrix4x4 defaultMatrix = Gizmos.matrix;
            Gizmos.matrix = m_LightPositionObj.localToWorldMatrix;

            Color defaultColor = Gizmos.color;
            Gizmos.color = Color.red;

            Gizmos.DrawSphere(Vector3.zero, 0.5f);
            Gizmos.color = defaultColor;

            Gizmos.matrix = defaultMatrix;
        }

        
    }
}
