/*
 * Builds card display objects from the shared "card/allcard" asset and loads card-back prefabs
 * asynchronously. GetRenderInstance instantiates the colored or gray prefab, parents it,
 * deactivates it, and lets InitCardObject strip or enable child parts based on render type and on
 * whether a game scene exists. LoadCardBackObj queues callbacks per card-back key in m_waitingDic
 * and shares one Asset per pack in m_CardBackCacheDic. OnLoadCardBackObjFinish then creates one
 * instance per queued callback, applies the big background texture and empties that queue.
 * RecycleToPool parks pool entries under s_ObjPoolRoot and destroys other objects, while
 * CleanCardBackCache frees card-back assets that are not cached.
 */
using System;
using System.Collections.Generic;
using GamePlugin;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameDll
{
    public class CardRenderCreator
    {
        static Boolean        m_Inited          = false;
        /// <summary>
        /// Loaded on the first GetRenderInstance call and reused after that.
        /// </summary>
        public static Asset   m_CardAsset       = null;
        /// <summary>
        /// Every new card object is placed here before it is parented.
        /// </summary>
        public static Vector3 m_InitPosition    = new Vector3( 0, -1f, 0 );
        /// <summary>
        /// Number of slots that RecycleToPool and DestroyRenderPool scan in s_ObjPool.
        /// </summary>
        public static Int32   MAX_POOL_SZIE     = 20;
        static CardRenderCreator[] m_Models;
        static String[]              m_ModelsStr;
        public static GameObject[] s_ObjPool;
        public static GameObject   s_ObjPoolRoot;

        public static GameObject GetRenderInstance( Card cd )
        {
            return GetRenderInstance( cd, null);
        }

        /// <summary>
        /// The object is returned inactive. hasOwn is forced true whenever a scene exists, so the
        /// gray prefab can only be chosen outside a game scene.
        /// </summary>
        public static GameObject GetRenderInstance( Card cd, Transform parent, Boolean worldPositionStays = true, Boolean hasOwn = true )
        {
            if ( m_CardAsset == null )
            {
                m_CardAsset = AssetMgr.Instance().GetAsset( "card/allcard", "AllCard" );
            }

            // A missing asset is only logged; the code then goes on to use it.
            if ( m_CardAsset == null )
            {
                LogUtil.LogError( "卡牌ASSET 为空" );
            }

            GameObject obj = null;

            if ( Scene.Get() != null )
            {
                hasOwn = true;
            }

            if ( hasOwn )
            {
                obj = Object.Instantiate( m_CardAsset.GetObjectByName( "AllCard") ) as GameObject;
            }
            else
            {
                obj = Object.Instantiate( m_CardAsset.GetObjectByName( "AllCardGray" ) ) as GameObject;
            }

            // The position is set before parenting: with worldPositionStays true the object keeps
            // world position (0, -1, 0), while with false those coordinates become its local
            // position under the parent.
            obj.transform.position = m_InitPosition;
            if ( parent != null )
            {
                obj.transform.SetParent( parent, worldPositionStays );
            }
            else
            {
                // Without a parent, the object goes under MainMonoBehaviour.s_TempSaveCardParent.
                obj.transform.SetParent( MainMonoBehaviour.s_TempSaveCardParent, worldPositionStays );
            }

            obj.SetActive( false );

            InitCardObject( obj, GetCardRenderType( cd ) );
            return obj;
        }

        /// <summary>
        /// Cards without data render as Dummy, and unlisted card types fall back to Creature; for
        /// example, a HeroWeapon card maps to Weapon.
        /// </summary>
        public static ECardRenderType GetCardRenderType( Card cd )
        {
            ECardRenderType type = ECardRenderType.Creature;
            if ( cd.GetCardData() == null )
            {
                //类型指定为假卡
                type = ECardRenderType.Dummy;
            }
            else
            {
                switch ( cd.GetCardData().GetType() )
                {
                    case ECardType.Hero:
                        type = ECardRenderType.Hero;
                        break;
                    case ECardType.Creature:
                        type = ECardRenderType.Creature;
                        break;
                    case ECardType.CreatureWeapon:
                    case ECardType.HeroWeapon:
                        type = ECardRenderType.Weapon;
                        break;
                    case ECardType.Magic:
                    case ECardType.InstantMagic:
                        type = ECardRenderType.Magic;
                        break;
                    default:
                        type = ECardRenderType.Creature;
                        break;
                }
            }

            return type;
        }

        public static void InitCardObject( GameObject obj, ECardRenderType type )
        {
            Boolean isScene = Scene.Get() != null;
            // A dummy card keeps little more than its background: dummyBg is activated under
            // otherMesh/bg, and most other named children are deleted, including the canvases,
            // equips, button and collider object.
            if ( type == ECardRenderType.Dummy  )
            {
                Transform otherMesh = obj.transform.Find( "otherMesh" );
                if ( otherMesh != null )
                {
                    if ( otherMesh.Find( "bg" ) != null )
                    {
                        Transform bgBg = otherMesh.Find("bg");

                        UiUtil.SafeActiveObject( bgBg.Find( "dummyBg" ) );
                        UiUtil.SafeDeleteObject( bgBg.transform.Find( "paikuang" ) );
                        UiUtil.SafeDeleteObject( bgBg.transform.Find( "paikuang_skill" ) );
                    }

                    UiUtil.SafeDeleteObject( otherMesh.transform.Find( "card_cast" ) );
                    UiUtil.SafeDeleteObject( otherMesh.transform.Find( "namebg" ) );
                    UiUtil.SafeDeleteObject( otherMesh.transform.Find( "card_head_shadow" ) );
                    UiUtil.SafeDeleteObject( otherMesh.transform.Find( "quality" ) );
                    UiUtil.SafeDeleteObject( otherMesh.transform.Find( "cardshadow" ) );

                }

                UiUtil.SafeDeleteObject( obj.transform.Find( "headBorder" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "cardCanvas" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "Equips" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "useBtn" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "Small" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "bailight" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "rigidcoll" ) );
                UiUtil.SafeDeleteObject( obj.transform.Find( "TipsCanvas" ) );
            }
            else
            {
                UiUtil.SafeActiveObject( obj.transform.Find( "headBorder" ) );
                UiUtil.SafeActiveObject( obj.transform.Find( "cardCanvas" ) );

                // Outside a game scene, the interactive parts are deleted and the canvas shadow is
                // activated.
                if ( !isScene )
                {
                    UiUtil.SafeDeleteObject( obj.transform.Find( "Equips" ) );
                    UiUtil.SafeDeleteObject( obj.transform.Find( "useBtn" ) );
                    UiUtil.SafeDeleteObject( obj.transform.Find( "Small" ) );
                    UiUtil.SafeDeleteObject( obj.transform.Find( "rigidcoll" ) );
                    UiUtil.SafeActiveObject( obj.transform.Find( "cardCanvas/shadow" ) );
                }
            }

            // In a game scene that hides hero cards, every direct child is deactivated and the
            // BoxCollider is disabled, so the hero card neither shows nor receives clicks; the
            // prefab is expected to carry a BoxCollider.
            if ( isScene
                 && type == ECardRenderType.Hero )
            {
                if ( !Scene.Get().m_GameScene.IsShowHeroCard() )
                {
                    for ( int i = 0; i < obj.transform.childCount; i++ )
                    {
                        Transform t = obj.transform.GetChild( i );
                        if ( t )
                        {
                            t.gameObject.SetActive( false );
                        }
                    }
                    obj.GetComponent<BoxCollider>().enabled = false;
                }
            }
        }

        public static void CreateRenderPool()
        {
        }

        public static void DestroyRenderPool()
        {
            for ( int i = 0; i < MAX_POOL_SZIE; i++ )
            {
                if ( s_ObjPool[i] != null )
                {
                    Object.Destroy( s_ObjPool[i] );
                }
            }
        }

        /// <summary>
        /// Callbacks waiting for a card back, keyed by "CardBack" plus the show id.
        /// </summary>
        private static Dictionary<String, List<OnClickHandlerParameter>> m_waitingDic       = new Dictionary<String, List<OnClickHandlerParameter>>();
        /// <summary>
        /// Card-back assets keyed by pack path, so each pack is loaded only once.
        /// </summary>
        private static Dictionary<String, Asset>                         m_CardBackCacheDic = new Dictionary<String, Asset>();

        public static GameObject GetObjFromPool()
        {
            return null;
        }

        /// <summary>
        /// Only an object already stored in s_ObjPool is renamed, reparented under s_ObjPoolRoot
        /// and zeroed in place; for example, the entry at index 3 becomes "CDPool3". Any other
        /// object is destroyed.
        /// </summary>
        public static void RecycleToPool(GameObject obj)
        {
            for (int i = 0; i < MAX_POOL_SZIE; i++)
            {
                if (s_ObjPool[i] == obj
                    && obj != null)
                {
                    s_ObjPool[i].name = "CDPool" + i;
                    obj.transform.parent = s_ObjPoolRoot.transform;
                    obj.transform.localPosition = new Vector3(0, 0, 0);
                    return;
                }
            }

            Object.Destroy(obj);
        }

        public static void SetDefualtCardBack()
        {
        }

        /// <summary>
        /// Only assets whose cache type is None are freed, but every entry is removed from the
        /// dictionary.
        /// </summary>
        public static void CleanCardBackCache()
        {
            foreach (String f in m_CardBackCacheDic.Keys)
            {
                Asset tmpCB = m_CardBackCacheDic[f];
                if (tmpCB != null )
                {
                    if (tmpCB.m_CacheType == EAssetCacheType.None )
                    AssetMgr.Instance().FreeAsset(tmpCB );
                }
            }
            m_CardBackCacheDic.Clear();
        }

        /// <summary>
        /// Example: m_ShowCardBacks "5" gives pack "card_back/cardback5" and key "CardBack5". The
        /// callback is queued before any load starts, so the finish handler always finds it. An
        /// unknown id returns without queuing.
        /// </summary>
        public static void LoadCardBackObj( ushort id, OnClickHandlerParameter call)
        {
            CardBack cb = CardDataMgr.GetInstance().GetCardBack(id);
            if (cb == null)
            {
                return;
            }

            String packName = "card_back/cardback" + cb.m_ShowCardBacks;
            String keyName  = "CardBack" + cb.m_ShowCardBacks;
            if (!m_waitingDic.ContainsKey(keyName))
            {
                m_waitingDic.Add(keyName, new List<OnClickHandlerParameter>());
            }
            m_waitingDic[keyName].Add(call);

            // A cached entry that is null leaves the callback queued with no load pending.
            if (m_CardBackCacheDic.ContainsKey(packName))
            {
                Asset ab = m_CardBackCacheDic[packName];
                if (ab == null)
                {
                    return;
                }
                // m_FileName is overwritten with the key, because OnLoadCardBackObjFinish uses it
                // to find the queue and the prefab name.
                ab.m_FileName = keyName;
                if (ab.m_HasLoaded)
                {
                    // If the asset has already loaded, the queued callbacks run right away within
                    // this call.
                    OnLoadCardBackObjFinish(ab,ab.m_PackName );
                }
                else
                {
                    ab.AddLoadedCallBackFun( OnLoadCardBackObjFinish);
                }
            }
            else
            {
                // A new asset is registered with AssetMgr and tagged with the show id in
                // m_ExtenData, which the finish handler needs for the texture name.
                Asset ab = new Asset( packName,keyName ,EAssetCacheType.None);
                AssetMgr.Instance().AddToAssetMap( ab );
                ab.m_ExtenData = cb.m_ShowCardBacks;
                ab.AddLoadedCallBackFun(OnLoadCardBackObjFinish);
                ab.StartLoad();
                m_CardBackCacheDic[packName] = ab;
            }
        }

        /// <summary>
        /// Each queued callback receives its own new instance; an instance is still created for a
        /// null callback, but that callback is skipped. Example: id "5" looks for texture
        /// "card_bg5_big".
        /// </summary>
        public static void OnLoadCardBackObjFinish(object ast, string packName)
        {
            Asset ab = ast as Asset;

            if (ab == null)
            {
                // With no usable asset, packName is used as the key of the queue to drop.
                m_waitingDic.Remove(packName);
                return;
            }

            String keyName = ab.m_FileName;

            // Without m_ExtenData, the queue is left in place and no callback runs.
            if (ab.m_ExtenData != null)
            {
                String cardBackId = (String)ab.m_ExtenData;
                if (m_waitingDic.ContainsKey(keyName))
                {
                    foreach (OnClickHandlerParameter func in m_waitingDic[keyName])
                    {
                        GameObject obj = Object.Instantiate(ab.GetObjectByName(keyName)) as GameObject;
                        if (obj.transform.FindChild("Bg") != null)
                        {
                            String str = "card_bg" + cardBackId + "_big";
                            MeshRenderer rd = obj.transform.FindChild("Bg").GetComponent<MeshRenderer>();
                            if (rd != null)
                            {
                                Object bgTexture = ab.GetObjectByName(str);
                                if (bgTexture != null && (bgTexture as Texture ) != null)
                                {
                                    rd.material.mainTexture = bgTexture as Texture;
                                }
                            }
                        }

                        if (func == null)
                        {
                            continue;
                        }
                        func(obj);
                    }
                    m_waitingDic.Remove(keyName);
                }
            }
        }

         
    }
}
