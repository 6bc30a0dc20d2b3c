/*
 * Builds DOTween animations for battle visuals: curved flights along paths, attack lunges with hit
 * callbacks, a damage number popup, a card moving toward the camera, and a camera shake. The
 * movement methods return their tween or sequence so callers can chain or kill it, and they attach
 * an optional completion callback through OnComplete. The attack methods run as sequences in which
 * attAction fires at the moment of impact, between the approach and the return. Some methods read
 * Camera.main, so a main camera must exist when they run.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using UnityEngine;

namespace GameDll
{
    class TweenAction
    {
        // 试验场战斗测试
        public static Tweener DoMyTestAction(GameObject obj, Vector3 startPos, Vector3 endPos, TweenCallback completeAction)
        {
            // Only the three middle points keep these fixed coordinates. The first and last are
            // overwritten with startPos and endPos below.
            Vector3[] path = new Vector3[5] 
            {
            new Vector3(0.7673346f, -0.6932297f, 0.6834636f),
            new Vector3(1.104427f, 0.6776938f, 0.6447377f),
            new Vector3(-0.9225457f, 0.1980929f, 0.8277943f),
            new Vector3(-1.538479f, -0.2912393f, 0.4790928f),
            new Vector3(0.1533337f, -0.1232157f, -0.5317948f),
            };

            float duration = 5f;
            path[0] = startPos;
            path[path.Length - 1] = endPos;


            // A Catmull-Rom curve passes through every point, so the object visits the three fixed
            // points in order over 5 s with linear easing.
            Tweener twMove = obj.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Ignore); // 移动

            twMove.SetEase(Ease.Linear);
            if (completeAction != null)
            {
                twMove.OnComplete(completeAction);
            }
            return twMove;
        }

        /// <summary>
        /// 抛物线动作
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <param name="startPos">起始位置</param>
        /// <param name="endPos">结束位置</param>
        /// <param name="completeAction">完成动作</param>
        public static Tweener DoLineAction(GameObject obj, Vector3 startPos, Vector3 endPos, TweenCallback completeAction, float duration = 2f)
        {
            // centerPos works out to the midpoint of start and end, then is pushed 2 units toward
            // the main camera so that the arc bulges toward the viewer. Example: start (0,0,0),
            // end (4,0,0) and camera (2,0,-10) give (2,0,-2).
            float distance = Vector3.Distance(endPos, startPos);
            Vector3 checkto = endPos - startPos;
            checkto.Normalize();
            Vector3 centerPos = startPos + checkto * distance / 2;
            Vector3 checkPos = Camera.main.transform.position - centerPos;
            checkPos.Normalize();
            centerPos += checkPos * 2;
            Vector3[] path = new Vector3[] { startPos, centerPos, endPos };

            // The object is snapped to startPos first, so the path begins where the object stands.
            obj.transform.position = startPos;
            Tweener twMove = obj.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Ignore);

            twMove.SetEase(Ease.Linear);
            if (completeAction != null)
            {
                twMove.OnComplete(completeAction);
            }
            return twMove;
        }

        /// <summary>
        /// 生物攻击的动作
        /// </summary>
        /// <param name="attackObj"></param>
        /// <param name="targetObj"></param>
        /// <param name="completeAction"></param>
        /// <returns></returns>
        public static Tween DoAttackAction(GameObject attackObj, GameObject targetObj, TweenCallback attAction, TweenCallback completeAction, bool hasMulit = false)
        {
            // Approach, hit and return form one sequence. It lasts about 0.43 s, or 0.57 s when
            // the attacker is lifted first.
            Vector3 startPos = attackObj.transform.position;
            Vector3 endPos = targetObj.transform.position;
            float distance = Vector3.Distance(endPos, startPos);

            Vector3 dirVec = endPos - startPos;
            dirVec.Normalize();
            float liftUp = 0.3f;
            float advance = 0.2f;

            Sequence seq = DOTween.Sequence();

            #region 将自己隐藏起来(现在攻击和回来都没有隐身)
            Vector3 centerPos = startPos;
            // An attacker whose local y is below 0.9 is first raised one world unit and eased back
            // 0.2 along the attack direction. startPos is reassigned to that raised point, which
            // also becomes the return target.
            if (attackObj.transform.localPosition.y < 0.9f)
            {
                startPos = attackObj.transform.position + new Vector3(0, 1, 0);
                centerPos = startPos - dirVec * advance;
                Tweener sUp1 = attackObj.transform.DOMove(centerPos, 0.1425f).SetEase(Ease.OutSine);
                seq.Append(sUp1);
            }
            // The strike point sits 0.5 short of the target along the approach line and 0.3 above
            // it.
            centerPos = endPos + new Vector3(0, liftUp, 0) - dirVec * 0.5f;
            Tweener sUp = attackObj.transform.DOMove(centerPos, 0.1425f).SetEase(Ease.InExpo);
            seq.Append(sUp);

            // Tilts 30 degrees about x: positive when the target's z is at least the start's z,
            // negative otherwise. The tilt and the scale to 0.9 are joined, so both run alongside
            // the strike move.
            Tweener sRot = attackObj.transform.DORotate(new Vector3((endPos.z >= startPos.z ? 1 : -1) * 30, 0, 0), 0.095f, RotateMode.Fast).SetEase(Ease.InExpo).SetDelay(0.0342f);
            seq.Join(sRot);


            Tweener sScale = attackObj.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.114f).SetEase(Ease.Linear);
            seq.Join(sScale);
            #endregion

            // attAction fires when the attacker reaches the strike point, before the return
            // starts.
            seq.AppendCallback(attAction);

            #region 冲向目标点，,然后移动到初始位置，瞬间ok的
            centerPos = startPos;
            // With hasMulit set, the return stops 0.2 short of startPos along the attack line.
            if (hasMulit)
            {
                centerPos = startPos - dirVec * advance;
            }

            Tweener s3 = attackObj.transform.DOMove(centerPos, 0.285f).SetEase(Ease.OutQuart); //冲撞点2

            seq.Append(s3);

            // Rotation and scale are restored during the 0.285 s return.
            Tweener sRot4 = attackObj.transform.DORotate(new Vector3(0, 0, 0), 0.285f, RotateMode.Fast).SetEase(Ease.Linear);
            seq.Join(sRot4);
            Tweener sScale4 = attackObj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.285f).SetEase(Ease.Linear);
            seq.Join(sScale4);
            #endregion

            if (completeAction != null)
            {
                seq.OnComplete(completeAction);
            }
            return seq;
        }

        public static Tween DoDirectAttackPlayerAction(GameObject attackObj, GameObject oppositeObj, GameObject targetObj, TweenCallback attAction, TweenCallback completeAction)
        {
            // Unlike DoAttackAction, this never lifts, tilts or scales the attacker. It backs off
            // 0.2, waits 0.1 s, curves past the opposite object to the strike point in 0.2 s,
            // hits, and returns to its exact start over 0.6 s.
            Vector3 startPos = attackObj.transform.position;
            Vector3 endPos = targetObj.transform.position;
            Vector3 oppositePos = oppositeObj.transform.position;
            float distance = Vector3.Distance(endPos, startPos);

            Vector3 dirVec = endPos - startPos;
            dirVec.Normalize();
            float liftUp = 0.3f;
            float advance = 0.2f;

            Sequence seq = DOTween.Sequence();

            #region 将自己隐藏起来(现在攻击和回来都没有隐身)

            Vector3 centerPos = startPos - dirVec * advance;
            Tweener sUp1 = attackObj.transform.DOMove(centerPos, 0.1f).SetEase(Ease.OutSine);
            seq.Append(sUp1);

            seq.AppendInterval(0.1f);

            // The waypoint is 0.3 above oppositeObj and shifted 0.5 in z in the direction from the
            // attacker toward it. Example: opposite z 2 and start z 0 give +0.5.
            float z = oppositePos.z > startPos.z ? 1 : -1;
            z = z * 0.5f;
            Vector3 bezierPointA = centerPos;
            Vector3 bezierPointB = oppositePos + new Vector3(0, liftUp, z);
            Vector3 bezierPointC = endPos + new Vector3(0, liftUp, 0) - dirVec * 0.5f;

            Vector3[] path = { bezierPointA, bezierPointB, bezierPointC };
            seq.Append(attackObj.transform.DOPath(path, 0.2f, PathType.CatmullRom, PathMode.Ignore).SetEase(Ease.InExpo));
            #endregion

            seq.AppendCallback(attAction);

            #region 冲向目标点，,然后移动到初始位置，瞬间ok的
            centerPos = startPos;
            Tweener dirTween = attackObj.transform.DOMove(centerPos, 0.6f).SetEase(Ease.OutQuart); //冲撞点2

            seq.Append(dirTween);
            #endregion

            if (completeAction != null)
            {
                seq.OnComplete(completeAction);
            }
            return seq;
        }
        /// <summary>
        /// 显示伤害包
        /// </summary>
        /// <param name="Obj">伤害值负责显示在自己目标</param>
        /// <param name="damage">伤害值</param>
        /// <param name="completeAction">完成回调事件</param>
        public static void DoShowDamageAction(GameObject Obj, int damage, TweenCallback completeAction, float time = 0.5f)
        {
            GameObject copyObject = null;
            // With no table root, nothing is shown and completeAction never runs.
            GameObject table = GameScene.GetTableRoot();
            if (table == null)
            {
                return;
            }
            GameObject tPrefab = table.transform.Find("HidenObject/DamagePlane").gameObject;
            if (tPrefab != null)
            {
                // The clone follows Obj as its child, 0.25 above Obj's local origin.
                copyObject = UnityEngine.Object.Instantiate(tPrefab.transform).gameObject;
                copyObject.SetActive(true);
                copyObject.transform.SetParent(Obj.transform);
                copyObject.transform.localPosition = new Vector3(0f, 0.25f, 0f);

                Sequence seq = DOTween.Sequence();
                // After 1.1 s the popup is destroyed, and then completeAction is invoked.
                Util.DelayCall(1.1f, GameScene.GetTableRoot(), delegate()
                {
                    GameObject.Destroy(copyObject);
                    if (completeAction != null)
                    {
                        completeAction();
                    }
                });
                GameObject damageDecText = copyObject.transform.FindChild("DamageCanvas").FindChild("DamageDecText").gameObject;
                GameObject damageAddText = copyObject.transform.FindChild("DamageCanvas").FindChild("DamageAddText").gameObject;
                // Positive damage goes to the add text with a plus sign, so 12 shows as "+12".
                // Zero or negative damage goes to the decrease text unchanged, so -7 shows as "-7"
                // and 0 as "0".
                if (damage > 0)
                {
                    damageAddText.GetComponent<UnityEngine.UI.Text>().text = "+" + damage.ToString();
                    damageAddText.SetActive(true);
                    damageDecText.SetActive(false);
                }
                else
                {
                    damageDecText.GetComponent<UnityEngine.UI.Text>().text = damage.ToString();
                    damageAddText.SetActive(false);
                    damageDecText.SetActive(true);
                }
            }
        }

        public static Tweener DoViewAction(Card card)
        {
            // Zeroing x and z aims the card at the point on the world y axis level with the
            // camera, and the card moves 6 units toward it. Example: a card at the origin with the
            // camera at height 10 ends at (0,6,0). DOComplete first finishes any running tweens on
            // the card, so the move starts from their end state. Returns null when there is no
            // card or transform.
            if (card != null)
            {
                Transform trans = card.GetTransform();
                if (trans != null)
                {
                    Vector3 cameraPos = Camera.main.transform.position;
                    cameraPos.x = cameraPos.z = 0;
                    Vector3 moveVec = cameraPos - trans.position;
                    moveVec.Normalize();
                    Vector3 endPos = trans.position + moveVec * 6;
                    trans.DOComplete();
                    return trans.DOMove(endPos, 0.2F);
                }
            }
            return null;
        }
        /// <summary>
        /// Shakes for 0.5 s with strength 0.4 on x and y and none on z, 14 vibrations, randomness
        /// 90 and snapping on.
        /// </summary>
        public static Tweener DoCameraShake(Camera camera, TweenCallback completeAction)
        {
            // The callback, when given, runs once the shake ends.
            Tweener twShake = camera.DOShakePosition(0.5f, new Vector3(0.4f, 0.4f, 0), 14, 90, true);
            if (completeAction != null)
            {
                twShake.OnComplete(completeAction);
            }
            return twShake;
        }
    }
}
