/*
 * Drives a clickable 3D scroll in the hall scene that opens and closes one of four mode UIs: Pve,
 * LadderMatch, NowMatch and UnFinishDup. ClickJuanzhou saves the scroll's pose, opens the matching
 * UI, changes the background music, and installs an init callback. That callback plays the
 * scroll's open animation, moves it onto the sibling "center" transform, then marks the UI open
 * and notifies Lua through the main camera. The static OnBack finds the scroll by name under the
 * hall scene and plays the animation in reverse back to the saved pose. It closes the UI when that
 * tween completes. Mesh colors move between a highlight color and a dimmed color, both cached per
 * mesh in a DataComponent.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;
using LitJson;
using System.Collections.Generic;
using GamePlugin;
using Random = UnityEngine.Random;

namespace GameDll
{
    public class MainClickbtn : MonoBehaviour , IPointerClickHandler
    {

        /// <summary>
        /// 开始的时候初始化
        /// </summary>
        Vector3 m_startpos;
        /// <summary>
        /// m_startpos and m_startRotation hold the resting pose that the close animation and
        /// ResetJuanzhouBtn return to.
        /// </summary>
        Vector3 m_startRotation;
        /// <summary>
        /// Used only to choose the color after closing: 1 leaves the scroll highlighted, any other
        /// value dims it.
        /// </summary>
        public int m_PosIndex=0;
        /// <summary>
        /// On close the animator runs backwards at this factor and the tween lasts clip length /
        /// 1.3; for example a 2.6 s clip gives a 2 s close.
        /// </summary>
        private const float m_CloseJuanzhouTimeScale = 1.3f;

        public void Start()
        {

            // Captured once here; each ClickJuanzhou branch captures the pose again before
            // opening, so the close returns to wherever the scroll stood at click time.
            m_startpos = transform.position;
            m_startRotation = transform.eulerAngles;
        }

        public void OnEnable()
        {

        }
        /// <summary>
        /// 鼠标点击
        /// </summary>
        public void OnMouseUpAsButton()
        {

        }

        public void OnPointerClick(PointerEventData data)
        {
        }
        /// <summary>
        /// name must equal one of the four HallScene scroll names; any other leaves targetTag at
        /// None and nothing happens. bImmediately skips the animations, arg is stored on the UI as
        /// m_OpenArg, and obj is passed as the create argument only for Pve.
        /// </summary>
        public void ClickJuanzhou(string name, bool bImmediately = false,int arg=0,object obj=null)
        {
            EUiTag targetTag = EUiTag.None;
            if (name == HallScene.g_JuanzhouName_Pve)
            {
                // The pose must be saved before the open animation moves the transform away from
                // it.
                m_startpos = transform.position;
                m_startRotation = transform.eulerAngles;
                targetTag = EUiTag.Pve;
                UiOpenOptionAndStyle option =UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1,obj);
                juanzhou_OpenUi(targetTag, option,bImmediately,arg);

                SoundPlayMgr.GetInstance().PlayBgMusic("taixubg");   // 台旭背景音乐
            }
            else if (name == HallScene.g_JuanzhouName_LadderMatch)
            {
                m_startpos = transform.position;
                m_startRotation = transform.eulerAngles;
                targetTag = EUiTag.LadderMatch;
                juanzhou_OpenUi(targetTag, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1, bImmediately, arg);

                SoundPlayMgr.GetInstance().PlayBgMusic("tongtianbg");   // 通天背景音乐
            }
            else if (name == HallScene.g_JuanzhouName_NowMatch)
            {
                m_startpos = transform.position;
                m_startRotation = transform.eulerAngles;
                targetTag = EUiTag.NowMatch;
                juanzhou_OpenUi(targetTag, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1, bImmediately, arg);
                SoundPlayMgr.GetInstance().PlayBgMusic("xianmobg");   // 仙魔背景音乐
            }
            else if (name == HallScene.g_JuanzhouName_UnFinish)
            {
                m_startpos = transform.position;
                m_startRotation = transform.eulerAngles;
                targetTag = EUiTag.UnFinishDup;
                juanzhou_OpenUi(targetTag, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1, bImmediately, arg);

                SoundPlayMgr.GetInstance().PlayBgMusic("fengshenbg");   // 封神背景音乐
            }

            // The tag stays None unless a branch above opened a UI, so the callback is installed
            // only for a recognised scroll.
            if (targetTag != EUiTag.None)
            {
                UiBase ui = UiMgr.GetInstance().GetUiByTag(targetTag);
                if (ui != null)
                {
                    // Attached after OpenUi has returned, so it only has an effect if the UI runs
                    // m_InitCallBack after this point.
                    ui.m_InitCallBack = () =>
                    {
                        if (!bImmediately)
                        {
                            Transform trans = ui.GetObject().transform;
                            trans = trans.Find("RectMask");
                            if (trans != null)
                            {
                                // Update(0) applies the mask's first animation pose at once
                                // instead of on the next frame.
                                trans.GetComponent<Animator>().Play("RectMask");
                                trans.GetComponent<Animator>().Update(0);
                            }
                        }
                        // PlayJuanzhouOpenAnim starts the scroll animation immediately. Its return
                        // value is the delay before the block below runs: the clip length when
                        // animated, -1 when immediate.
                        Util.DelayCall(PlayJuanzhouOpenAnim(bImmediately), ui.GetObject(), () =>
                        {
                            if (ui.m_juanzhouOpenedCallBack != null)
                            {
                                ui.m_juanzhouOpenedCallBack();
                            }
                            ui.m_IsOpenFinished = true;
                            JsonData json = new JsonData();
                            json["fun"] = "OnJuanzhouOpenFinish";
                            // The arg field is the tag's integer value as a string, so the message
                            // is {"fun":"OnJuanzhouOpenFinish","arg":"<tag number>"}.
                            json["arg"] = (int)targetTag + "";
                            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(json));
                        });
                    };
                }
            }
        }

        /// <summary>
        /// Reads the UI back right after OpenUi and sets its flags then; a null result from
        /// GetUiByTag would throw on the next line.
        /// </summary>
        private void juanzhou_OpenUi(EUiTag tag, UiOpenOptionAndStyle style, bool bImmediately, int arg)
        {
            UiMgr.GetInstance().OpenUi(tag, style);
            UiBase ui = UiMgr.GetInstance().GetUiByTag(tag);
            ui.m_NoOpenAnim = bImmediately;
            ui.m_OpenArg = arg;
        }

        /// <summary>
        /// 播放卷轴打开动画
        /// </summary>
        private float PlayJuanzhouOpenAnim(bool bImmediately=false)
        {

            // Immediate mode jumps to the end of the "opened" state (normalized time 1). Otherwise
            // "open" plays from its start.
            if (bImmediately == true)
            {
                transform.GetComponent<Animator>().Play("opened", 0, 1.0f);
            }
            else
            {
                transform.GetComponent<Animator>().Play("open");
            }
            // Update(0) makes the new state current, so the state info read further down describes
            // it.
            transform.GetComponent<Animator>().Update(0);
            // Stops the idle loop tween with this id without completing it.
            DOTween.Kill("JuanzhouLoopAnim" + transform.name, false);

            Transform trans1 = transform.Find("zhuangshi1");    // 装饰关闭状态
            if (trans1 != null)
            {
                trans1.gameObject.SetActive(false);
            }
            Transform trans2 = transform.Find("piaodai@loop");  // 头部飘带Idle状态
            if (trans2 != null)
            {
                trans2.gameObject.SetActive(false);
            }
            Transform trans3 = transform.FindChild("buff");     // 单个卷轴中每个Buff icon
            if (trans3 != null)
            {
                trans3.gameObject.SetActive(false);
            }

            AnimatorStateInfo info = transform.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            float time = info.length;
            if (bImmediately == true)
            {
                // -1 tells callers that no animated transition happens.
                time = -1;
            }

            // The "center" sibling gives the open pose. Without it the scroll stays in place, but
            // the animation and color change still run.
            Transform tempTrans = transform.parent.Find("center");
            if (tempTrans != null)
            {
                if (!bImmediately)
                {
                    // Position eases linearly while scale and rotation use the default ease, all
                    // over the same duration.
                    transform.DOMove(tempTrans.position, time).SetEase(Ease.Linear);
                    transform.DOScale(tempTrans.localScale, time);
                    transform.DORotate(tempTrans.eulerAngles, time);
                }
                else
                {
                    transform.position = tempTrans.position;
                    transform.localScale = tempTrans.localScale;
                    transform.localRotation = tempTrans.localRotation;
                }
            }

            Transform heirloomShadow1 = transform.Find("Dummy03/tong_shadow");
            Transform heirloomShadow2 = transform.Find("Dummy03/Dummy02/Bone26/Bone27/Bone28/Bone29/Bone30/Bone31/bian_shadow");
            if (heirloomShadow1 != null)
            {
                heirloomShadow1.gameObject.SetActive(true);
            }
            if (heirloomShadow2 != null)
            {
                heirloomShadow2.gameObject.SetActive(true);
            }
            // These two children are looked up without a null check, so they must exist in the
            // scroll's hierarchy.
            transform.Find("Dummy03/tong_shadow1").gameObject.SetActive(false);
            transform.Find("Dummy03/tong_shadow2").gameObject.SetActive(false);

            // With isOpening true, Cylinder01 gets its normal color and the other meshes get their
            // highlight color, whatever isHighLight is.
            SetJuanzhouMeshColorByState(true, time, true);

            // Hides the hall UI while the scroll is open.
            HallScene.GetInstance().ShowUI(false);
            return time;
        }

        /// <summary>
        /// 关闭ui
        /// </summary>
        public static void OnBack(EUiTag tag)
        {
            // Maps each of the four tags to its scroll's path under "scene/"; any other tag leaves
            // the path empty.
            var parentObj = HallScene.GetInstance().GetObject().transform;
           
            string path = "";
            if (tag == EUiTag.Pve)
            {
                path = "scene/" + HallScene.g_JuanzhouName_Pve;
            }
            else if (tag == EUiTag.LadderMatch )
            {
                path = "scene/" + HallScene.g_JuanzhouName_LadderMatch;
            }
            else if (tag == EUiTag.NowMatch )
            {
                path = "scene/" + HallScene.g_JuanzhouName_NowMatch;
            }
            else if (tag == EUiTag.UnFinishDup)
            {
                path = "scene/" + HallScene.g_JuanzhouName_UnFinish;
            }

            Transform trans=parentObj.Find(path);
            if(trans!=null)
            {
                // Closing the UI and restoring the main music are deferred until the scroll's
                // rotate tween completes.
                trans.GetComponent<MainClickbtn>().PlayJuanzhouCloseAnim(delegate() { UiMgr.GetInstance().CloseUi(tag); SoundPlayMgr.GetInstance().PlayBgMusic("mainbg"); });
                UiBase ui = UiMgr.GetInstance().GetUiByTag(tag);
                if (ui != null)
                {
                    Transform rectMask = ui.GetObject().transform;
                    rectMask = rectMask.Find("RectMask");
                    if (rectMask != null)
                    {
                        Animator animator = rectMask .GetComponent<Animator>();
                        // Jumps the mask to its end and sets speed to -1.3, so the mask plays in
                        // reverse at the same factor as the scroll.
                        animator.Play("RectMask",0,1);
                        animator.Update(0);
                        animator.SetFloat("speed", -1.3f);
                    }
                }
                JsonData json=new JsonData();
                json["fun"]="OnJuanzhouCloseing";
                json["arg"]=(int)tag+"";
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(json));
            }
            else
            {
            // When no scroll is found, the UI closes at once with no animation.
            UiMgr.GetInstance().CloseUi(tag);
            SoundPlayMgr.GetInstance().PlayBgMusic("mainbg");   // 初始化背景音乐
        
            }
          
        }
        /// <summary>
        /// 播放卷轴关闭动画
        /// </summary>
        public void PlayJuanzhouCloseAnim(UiBase.CallBackFun callback)
        {
            // Starts at the end of "open" and sets the "loopspeed" parameter negative; the
            // completion block sets it back to 1.
            var animator = transform.GetComponent<Animator>();
            animator.Play("open", 0, 1.0f);
            animator.Update(0);
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            animator.SetFloat("loopspeed", -m_CloseJuanzhouTimeScale);
            // The clip length is divided by the factor; for example 1.3 s / 1.3 gives 1 s for the
            // move, scale and rotate tweens.
            float time = info.length / m_CloseJuanzhouTimeScale;

            Transform trans = transform.parent.Find("center");
            // Without a "center" sibling no tween starts, so the callback is not invoked.
            if (trans != null)
            {
                transform.DOMove(m_startpos, time).SetEase(Ease.Linear);
                // Scale returns to one rather than to a saved scale.
                transform.DOScale(Vector3.one, time);
                transform.DORotate(m_startRotation, time).OnComplete(() =>
                {
                    animator.SetFloat("loopspeed", 1);
                    if (callback != null) callback();
                    transform.Find("Dummy03/tong_shadow1").gameObject.SetActive(true);
                    transform.Find("Dummy03/tong_shadow2").gameObject.SetActive(true);
                });

                SetJuanzhouMeshColorByState(m_PosIndex == 1, time);
            }
        }
        /// <summary>
        /// Snaps back to the resting state at once, with no tween: position, unit scale, saved
        /// rotation, the "init" state, and the decorations and shadows of the closed look.
        /// </summary>
        void PlayJuanzhouCloseAnim(Vector3 pos)
        {
            transform.position = pos;
            transform.localScale = Vector3.one;
            transform.eulerAngles = m_startRotation;
            transform.GetComponent<Animator>().Play("init");

            Transform trans1 = transform.Find("zhuangshi1");    // 装饰关闭状态
            if (trans1 != null)
            {
                trans1.gameObject.SetActive(true);
            }
            Transform trans2 = transform.Find("piaodai@loop");  // 头部飘带Idle状态
            if (trans2 != null)
            {
                trans2.gameObject.SetActive(true);
            }
            Transform trans3 = transform.Find("piaodai@open");  // 头部飘带展开状态
            if (trans3 != null)
            {
                trans3.gameObject.SetActive(false);
            }

            Transform heirloomShadow1 = transform.Find("Dummy03/tong_shadow");
            Transform heirloomShadow2 = transform.Find("Dummy03/Dummy02/Bone26/Bone27/Bone28/Bone29/Bone30/Bone31/bian_shadow");
            if (heirloomShadow1 != null)
            {
                heirloomShadow1.gameObject.SetActive(false);
            }
            if (heirloomShadow2 != null)
            {
                heirloomShadow2.gameObject.SetActive(false);
            }
            transform.Find("Dummy03/tong_shadow1").gameObject.SetActive(true);
            transform.Find("Dummy03/tong_shadow2").gameObject.SetActive(true);

            // A time of -1 sets the colors directly.
            SetJuanzhouMeshColorByState(m_PosIndex == 1, -1);
        }

        public void ResetJuanzhouBtn()
        {
            PlayJuanzhouCloseAnim(m_startpos);
        }

        /// <summary>
        /// Uses the renderer's material, except on Plane04 with three or more materials, where the
        /// third one is used. The first call on a mesh caches its current color as the highlight
        /// color and 0.75 times it as the normal color. Color * float scales all four channels, so
        /// (1, 0.8, 0.4, 1) gives (0.75, 0.6, 0.3, 0.75). Returns a DOColor tween when time &gt; 0;
        /// otherwise it sets the color at once and returns null.
        /// </summary>
        public Tweener SetJuanzhouMeshColor(Transform trans, bool isHighLight, float time = -1)
        {
            if (trans != null)
            {
                Material mat = null;
                if (trans.GetComponent<MeshRenderer>() != null)
                {
                    // .material gives a per-renderer instance, so color changes affect only this
                    // scroll.
                    mat = trans.GetComponent<MeshRenderer>().material;
                }
                else if (trans.GetComponent<SkinnedMeshRenderer>() != null)
                {
                    mat = trans.GetComponent<SkinnedMeshRenderer>().material;
                    
                    if (trans.name == "Plane04" && trans.GetComponent<SkinnedMeshRenderer>().materials.Length >= 3)
                    {
                        mat = trans.GetComponent<SkinnedMeshRenderer>().materials[2];   
                    }
                }

                DataComponent dataCom = trans.GetComponent<DataComponent>();
                // The cache is filled only once, so later calls always switch between the original
                // two colors rather than compounding the 0.75 factor.
                if (dataCom == null)
                {
                    dataCom = trans.gameObject.AddComponent<DataComponent>();
                    // A mesh with neither kind of renderer leaves mat null and throws here.
                    dataCom.AddObject("highLightColor", mat.color);
                    dataCom.AddObject("normalColor", mat.color * 0.75f);
                }

                var color = (Color)dataCom.GetObject("highLightColor");
                if (isHighLight == false)
                {
                    color = (Color)dataCom.GetObject("normalColor");
                }
                if (time > 0)
                {
                   return mat.DOColor(color, time);
                }
                else
                {
                    mat.color = color;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns only the tweens that were started. The list is empty when time &lt;= 0 or when
        /// none of the five meshes is found.
        /// </summary>
        public List<Tweener> SetJuanzhouMeshColorByState(bool isHighLight, float time = -1,bool isOpening=false)
        {
            List<Tweener> lst = new List<Tweener>();
            Transform trans = transform.Find("Dummy03/Dummy01/Cylinder01");
            // Cylinder01 is the one mesh that is dimmed while opening; the other four use
            // isHighLight || isOpening.
            Tweener tw = SetJuanzhouMeshColor(trans, isHighLight&&!isOpening, time);
            if (tw != null)
            {
                lst.Add(tw);
            }

            trans = transform.Find("Dummy03/Dummy01/Box01");
            tw = SetJuanzhouMeshColor(trans, isHighLight || isOpening, time);
            if (tw != null)
            {
                lst.Add(tw);
            }

            trans = transform.Find("Dummy03/Dummy01/Object01");
            tw = SetJuanzhouMeshColor(trans, isHighLight || isOpening, time);
            if (tw != null)
            {
                lst.Add(tw);
            }

            trans = transform.Find("txhjk05");
            tw = SetJuanzhouMeshColor(trans, isHighLight || isOpening, time);
            if (tw != null)
            {
                lst.Add(tw);
            }

            trans = transform.Find("Plane04");
            tw = SetJuanzhouMeshColor(trans, isHighLight || isOpening, time);
            if (tw != null)
            {
                lst.Add(tw);
            }
            return lst;
        }

    }
}
