/*
 * Loads packed image assets and applies a named entry to UI or rendering targets, queueing each
 * request by pack until that pack's asset has loaded. LoadTexture queues the request and then uses
 * an asset from AssetMgr, from its own pack-keyed cache or a newly started load; OnLoadFinished
 * then empties that pack's queue. SetSpriteOrTextrue resolves the entry to a sprite, texture or
 * material, and the setMaterialTexture overloads assign it according to the target's type. Image
 * targets are cropped with UV rects parsed by ReadUVData.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Xml;
using System.Globalization;
using GamePlugin;


namespace GameDll
{
    public class TextureMgs
    {
        #region singleton
        /// <summary>
        /// Created lazily by GetInstance; because the constructor is private, all callers share the
        /// same caches and queues.
        /// </summary>
        private static TextureMgs instance;
        #endregion singleton
        /// <summary>
        /// Keyed by pack name; entries are added only by LoadTexture when AssetMgr has no asset,
        /// and are removed by RemoveAssetInCache.
        /// </summary>
        private Dictionary<string,Asset> m_DicTextureCach;//记录texture资源<textureName,textureAssetName>
        /// <summary>
        /// Each list holds WaitingSetTextureArg entries for one pack, stored as object and cast
        /// back when the list is emptied.
        /// </summary>
        private Dictionary<string, List<object>> m_WaitingList = new Dictionary<string, List<object>>();//等待列表
        private Dictionary<string, Rect> m_UVDatas = new Dictionary<string, Rect>();//缓存从服务器中动态读出的UV配置

        public static TextureMgs GetInstance()
        {
            if (instance == null)
            {
                instance = new TextureMgs();
            }
            return instance;
        }
        /// <summary>
        /// Maps an Asset reference to the objects recorded as using it; a list stays in the table
        /// even after it becomes empty.
        /// </summary>
        public Hashtable m_TextureAstMap= new Hashtable();//记录asset引用图<ast对象,objrefrenceList>

        private TextureMgs()
        {
            m_DicTextureCach = new Dictionary<string, Asset>();
            m_WaitingList = new Dictionary<string, List<object>>();
            m_UVDatas    = new Dictionary<string, Rect>();
        }
        public void Clear()
        {
            m_WaitingList.Clear();
            // Pending requests are dropped, so loads that finish later apply nothing for them; the
            // caches and the reference map are left as they are.
            Resources.UnloadUnusedAssets();
        }
        public void RemoveAssetInCache(Asset ast)
        {
            if(ast!=null)
            {
                string removeKey=null;
                // Linear scan by value; if several keys hold the same asset, only the last one
                // found is removed.
                foreach (var item in m_DicTextureCach)
                {
                    if(item.Value==ast)
                    {
                        removeKey=item.Key;
                    }
                }

                if(removeKey!=null)
                {
                    m_DicTextureCach.Remove(removeKey);
                }
            }

            if(ast!=null)
            {
                // The asset is unloaded even when it was not in this cache.
                ast.Unload(true);
            }
        }
        public void RemoveCache(string path, string name)
        {
        }
        void AppendToWaitingList(string packName, string fileName, object tex, UnityAction callback)
        {
            // Example: two calls with the same pack, file, target and callback leave one entry,
            // and a different target or callback adds a second. Callbacks compare by delegate
            // equality, so the same method on the same instance counts as identical.
            if (m_WaitingList.ContainsKey(packName))
            {
                List<object> list = m_WaitingList[packName];
                foreach (WaitingSetTextureArg arg in list)
                {
                    if (arg.fileName == fileName && arg.obj == tex && arg.call == callback)
                    {
                        Debug.Log(" ## TextureMgs.AppendToWaitingList() 存在相同,自动忽略! packName:"+packName+" fileName:"+fileName + " obj:" +tex.GetType());
                        return;//函数,同一个图片确定是给同一个对象调用,并且是同一个回调的情况,忽略
                    }
                }

                WaitingSetTextureArg newArg = new WaitingSetTextureArg(fileName, tex, callback);
                list.Add(newArg);
            }
            else
            {
                List<object> newList = new List<object>();
                WaitingSetTextureArg arg = new WaitingSetTextureArg(fileName, tex, callback);
                newList.Add(arg);

                this.m_WaitingList.Add(packName, newList);
            }
        }
        public Asset LoadTexture(string packName, string name, object tex, GameObject onObj = null, UnityAction callback = null)
        {
            if (packName.Equals(""))
            {
                return null;
            }

            // The request is queued before any load check, because OnLoadFinished may run
            // synchronously below and applies only what is already in the pack's queue.
            this.AppendToWaitingList(packName, name, tex,callback);

            //通过assetmgr查看资源是否已经缓存了
            Asset ast = AssetMgr.Instance().GetAsset(packName,name);
            if (ast != null)
            {
                // An asset held by AssetMgr takes precedence over this class's cache and is tagged
                // with the requested entry name.
                ast.m_FileName = name;
                if (ast.m_HasLoaded)
                {
                    this.OnLoadFinished(ast, ast.m_PackName);
                }
                else
                {
                    ast.AddLoadedCallBackFun(OnLoadFinished);
                }
                return ast;
            }
            else if (m_DicTextureCach.ContainsKey(packName))
            {
                ast = m_DicTextureCach[packName];

                AddtoAssetRefrenceMap(ast, onObj);

                // An asset that is still loading gets no new callback here; this path relies on
                // the one registered when the asset was created to empty the queue, this request
                // included.
                if (ast.m_HasLoaded)
                {
                    this.OnLoadFinished(ast,ast.m_PackName);
                }
                return ast;
            }
            else
            {
                // For a new pack, the asset is cached before loading starts, so later requests for
                // the pack reuse it instead of starting a second load.
                Asset nwAst = new Asset(packName, name);

                AddtoAssetRefrenceMap(nwAst, onObj);

                m_DicTextureCach.Add(packName, nwAst);

                nwAst.AddLoadedCallBackFun(OnLoadFinished);

                nwAst.StartLoad();
                return nwAst;
            }
        }
        public void OnLoadFinished(object obj, string packName)
        {
            Asset ast = (Asset)obj;
            if (ast == null)
            {
                // A null asset discards every request queued under the given pack name; the
                // indexer throws if that pack has no queue.
                m_WaitingList[packName].Clear();
                return;
            }

            string newpackName = ast.m_PackName;
            if (m_WaitingList.ContainsKey(newpackName))
            {
                // The queue is copied and cleared before it is applied, so a callback that calls
                // LoadTexture for the same pack adds to the emptied list instead of changing the
                // list being iterated. Every pending request receives the same asset and resolves
                // its own file name.
                List<object> pending = new List<object>(m_WaitingList[newpackName]);
                //因为列表中可能有空的对象,所以直接暴力清空列表
                m_WaitingList[newpackName].Clear();
                foreach(WaitingSetTextureArg item in pending)
                {
                    // Targets are skipped rather than removed, so the Clear above also drops them.
                    if (item.obj != null)
                    {
                        SetSpriteOrTextrue(ast, item.fileName, item.obj);
                        item.call?.Invoke();
                    }
                }
            }
        }
        public void RemoveFromAssetRefrenceMap(Asset ast, object obj)
        {
            if (ast == null || obj == null)
            {
                return;
            }
            if (m_TextureAstMap.ContainsKey(ast))
            {
                // Removes only the first matching occurrence, so an object added twice needs two
                // removals.
                List<object> objList = (List<object>)m_TextureAstMap[ast];

                objList.Remove(obj);
            }
        }
        public void AddtoAssetRefrenceMap(Asset ast, object obj)
        {
            if (ast == null || obj==null)
            {
                return;
            }

            if (m_TextureAstMap.ContainsKey(ast))
            {
                List<object> objList = (List<object>)m_TextureAstMap[ast];
                // Duplicates are kept, so adding one object twice records it twice.
                objList.Add(obj);
            }
            else
            {
                List<object> objList = new List<object>();
                objList.Add(obj);
                this.m_TextureAstMap.Add(ast, objList);
            }
        }
        void SetSpriteOrTextrue(Asset ast, string fileName, object obj)
        {
            Texture tex = null;
            // A sprite found by name wins. Otherwise the named object decides: a Texture or Sprite
            // is applied below, while a Material goes straight onto a MeshRenderer or RawImage
            // target and nothing else is applied.
            Sprite sprite = ast.GetSpriteByName(fileName);
            UnityEngine.Object realObj = ast.GetObjectByName(fileName);
            if (sprite == null)
            {
                // These tests use Unity's implicit bool on the cast result, which is false for a
                // failed cast or a destroyed object.
                if(realObj as Texture)
                {
                    tex = realObj as Texture;
                }
                else if (realObj as Sprite)
                {
                    sprite = realObj as Sprite;
                }
                else if (realObj as Material)
                {
                    MeshRenderer targetMesh = obj as MeshRenderer;
                    RawImage targetRawImage = obj as RawImage;
                    if (targetMesh != null)
                    {
                        targetMesh.material = realObj as Material;
                    }
                    else if (targetRawImage != null)
                    {
                        targetRawImage.material = (realObj as Material); 
                    }
                }
            }

            if (sprite)
            {
                setMaterialTexture(obj, sprite,fileName);
            }
            else if (tex)
            {
                setMaterialTexture(obj, tex,fileName);
            }
        }
        void setMaterialTexture(object cb, Texture go,string name)
        {
            if (cb != null)
            {
                if (cb as Material)
                {
                    (cb as Material).mainTexture = go;
                }
                else if (cb as MeshRenderer)
                {
                    MeshRenderer renderer = (cb as MeshRenderer);
                    // Reading renderer.material gives this renderer its own copy of the material,
                    // so the sharedMaterial write below changes only this renderer, not every user
                    // of the original material.
                    Material instanceMat = renderer.material;

                    renderer.sharedMaterial.mainTexture = go;
                }
                else if (cb as RawImage)
                {
                    (cb as RawImage).texture = go;
                }
                else if (cb as Image)
                {
                    // The default crop in normalized coordinates is full width, from halfway up to
                    // the top. For a 512x1024 texture that is position (0,512) and size (512,512)
                    // in pixels, the upper half.
                    Rect uvRect = new Rect(0, 0.5f, 1.0f, 0.5f);
                    if (!GetUVDataByName(name, ref uvRect)){
                        uvRect = new Rect(0, 0.5f, 1.0f, 0.5f);
                    };

                    Texture2D tex2D = go as Texture2D;
                    if (tex2D != null)
                    {
                        Image inputImage = cb as Image;
                        uvRect.position = new Vector2(uvRect.position.x * tex2D.width, uvRect.position.y * tex2D.height);
                        uvRect.size     = new Vector2(uvRect.size.x * tex2D.width, uvRect.size.y * tex2D.height) ;

                        try
                        {
                            inputImage.sprite = Sprite.Create(tex2D, uvRect, new Vector2(0.5f, 0.5f));

                        }
                        catch (Exception ex)
                        {
                            // Sprite.Create throws when the rect falls outside the texture; the
                            // retry uses a rect at the origin with size (1,1) in pixels and logs
                            // the failure.
                            uvRect.position = new Vector2(0f, 0f);
                            uvRect.size     = new Vector2(1f, 1f);

                            inputImage.sprite = Sprite.Create(tex2D, uvRect, new Vector2(0.5f, 0.5f));
                            LogUtil.LogError(" -- 插画[ " + name + " ]头像UV坐标超出图片边界,创建头像失败!!!!");
                            LogUtil.LogError(" -- setMaterialTexture Error name="+name+" Exp="+ex.Message);
                        }

                        inputImage.sprite.name = "mini_" + name;

                        Vector2 size = inputImage.gameObject.GetComponent<RectTransform>().sizeDelta;
                        // Keeps the width and sets the height from the sprite's aspect; for
                        // example, a 200-wide Image showing a 256x512 rect becomes 400 tall.
                        size = new Vector2(size.x, size.x * inputImage.sprite.textureRect.size.y / inputImage.sprite.textureRect.size.x);
                        inputImage.gameObject.GetComponent<RectTransform>().sizeDelta = size;
                    }
                }
                else
                {
                    LogUtil.LogError("load Texture Error!! objectType = " + cb.GetType());
                }
            }
        }
        void setMaterialTexture(object cb, Sprite go, string name)
        {
            if (cb!=null)
            {
                if (cb as Material)
                {
                    (cb as Material).mainTexture = go.texture;

                    // Converts the sprite's pixel rect to normalized UVs for UiUtil.SetImageUV.
                    // For example, a 256x256 rect at (256,512) in a 1024x1024 atlas gives position
                    // (0.25,0.5) and size (0.25,0.25).
                    Vector2[] r = go.uv;
                    Rect rr = new Rect();
                    rr.position = new Vector2(go.textureRect.position.x / go.texture.width, go.textureRect.position.y / go.texture.height);
                    rr.size = new Vector2(go.textureRect.size.x / go.texture.width, go.textureRect.size.y / go.texture.height);
                    UiUtil.SetImageUV(cb as Material, rr);
                }
                else if (cb as MeshRenderer)
                {
                    MeshRenderer renderer = (cb as MeshRenderer);
                    // As in the texture overload, this gives the renderer its own material copy,
                    // so the texture and UV change stay on this renderer.
                    Material instanceMat = renderer.material;

                    renderer.sharedMaterial.mainTexture = go.texture;
                    Vector2[] r = go.uv;
                    Rect uvRect = new Rect();
                    uvRect.position = new Vector2(go.textureRect.position.x / go.texture.width, go.textureRect.position.y / go.texture.height);
                    uvRect.size = new Vector2(go.textureRect.size.x / go.texture.width, go.textureRect.size.y / go.texture.height);
                    UiUtil.SetImageUV(renderer.sharedMaterial, uvRect);
                }
                else if (cb as RawImage)
                {
                    (cb as RawImage).texture = go.texture;
                    Vector2[] r = go.uv;
                    Rect uvRect = new Rect();
                    uvRect.position = new Vector2(go.textureRect.position.x / go.texture.width, go.textureRect.position.y / go.texture.height);
                    uvRect.size = new Vector2(go.textureRect.size.x / go.texture.width, go.textureRect.size.y / go.texture.height);
                    UiUtil.SetImageUV(cb as RawImage, uvRect);
                }
                else if (cb as Image)
                {
                    (cb as Image).sprite = go;
                    Vector2 size = ((cb as Image)).gameObject.GetComponent<RectTransform>().sizeDelta;
                    // Sliced images keep their current size; other types keep their width and take
                    // the sprite's aspect, as in the texture overload.
                    if ((cb as Image).type != Image.Type.Sliced)
                    {
                        ((cb as Image)).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.x * go.textureRect.size.y / go.textureRect.size.x);
                    }
                }
                else
                {
                    LogUtil.LogError("load Texture Error!! objectType = " + cb.GetType());
                }
            }
        }
        //解析UV坐标配置信息
        public void ReadUVData(string dataStr)
        {
            // Replaces all UV data. float.Parse uses the invariant culture and throws on a
            // missing attribute, and a duplicate ID throws from Add.
            m_UVDatas.Clear();

            XmlDocument xmlDocumentHDQ = new XmlDocument();
            // With no resolver set, external resources such as DTDs are not fetched while the
            // string is parsed.
            xmlDocumentHDQ.XmlResolver = null;
            xmlDocumentHDQ.LoadXml(dataStr);
            XmlElement xmlElementHDQ = xmlDocumentHDQ.DocumentElement;
            // Only direct children of the root named UVData are read, and other elements are
            // ignored. X, Y, W and H are fractions of the texture size, which the Image path of
            // setMaterialTexture scales to pixels.
            foreach (XmlElement element in xmlElementHDQ.SelectNodes("*"))
            {
                if (element.Name == "UVData")
                {
                    string spritename = element.GetAttribute("ID");
                    float xx = float.Parse(element.GetAttribute("X"), CultureInfo.InvariantCulture);
                    float yy = float.Parse(element.GetAttribute("Y"), CultureInfo.InvariantCulture);
                    float ww = float.Parse(element.GetAttribute("W"), CultureInfo.InvariantCulture);
                    float hh = float.Parse(element.GetAttribute("H"), CultureInfo.InvariantCulture);
                    m_UVDatas.Add(spritename, new Rect(xx,yy,ww,hh));
                }
            }
        }
        public bool GetUVDataByName(string name, ref Rect rect)
        {
            string spritename = name;
            // On a miss, rect keeps whatever value the caller passed in.
            if (m_UVDatas.ContainsKey(spritename))
            {
                rect = m_UVDatas[spritename];
                return true;
            }

            return false;
        }

        //等待队列参数体
        public class WaitingSetTextureArg
        {
            /// <summary>
            /// One queued request: the entry name within the pack, the target that receives it and
            /// an optional callback run after the target is set.
            /// </summary>
            public string fileName;
            public object obj;
            public UnityAction call = null;

            public WaitingSetTextureArg(string name, object tex,UnityAction callback)
            {
                fileName = name;
                obj = tex;
                call = callback;
            }
        }
    } 
}
