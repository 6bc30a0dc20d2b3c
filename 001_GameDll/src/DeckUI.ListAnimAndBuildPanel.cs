/*
 * Drives two parts of the deck screen: the short card-flight tweens between the card book and the
 * deck list, and the preview panel where a card is built, broken or made flash by hecheng. The add
 * and remove animations place their target row either from its transform or from
 * CalculatePositionInScrollView, which works it out from the grid layout and m_CardWithNums. Each
 * flight makes a temporary Card with its own render object and destroys it from a DOTween callback
 * once the flight ends. InitPanelBuild and OnClick_HechengFlash work out the same hecheng fee from
 * ValueConfigs, including the free-make case, so the panel display and the click check stay in
 * step. The hecheng click ends in SendPacketHechengCard, either directly or through a confirmation
 * MessageBox.
 */
using DG.Tweening;
using GamePlugin;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
namespace GameDll
{ 
    public partial class DeckUI: UiBase 
    {
        /// <summary>
        /// Plays the removal of a card from the deck list in one of two ways. With no cell in the
        /// card book (cardTrans null), a copy of the list row slides away and fades out. Otherwise
        /// a temporary rendered card flies from the row back to its cell along a curved path.
        /// isInSrcoll false means the row is not part of the scroll content, so the row is shrunk
        /// or destroyed here.
        /// </summary>
        void PlayDelCardInListAnim(CardData addCardData, Transform cardTrans, Transform listTrans, bool isInSrcoll)
        {
            if(cardTrans == null ) //不在全部卡牌列表中
            {
                
                // The place is taken from the layout, not from listTrans. If the card is no longer
                // in m_CardWithNums[m_TabIndex], this is the slot after the last row.
                Vector3 position = CalculatePositionInScrollView(addCardData, m_TabIndex);
                // The copy is what gets animated, so the real row can be destroyed right away
                // further down.
                Transform copyCardTrans = UnityEngine.Object.Instantiate(listTrans);
                if (copyCardTrans == null)
                {
                    return;
                }
                
                //移除操作碰撞，不需要操作
                BoxCollider bc = copyCardTrans.GetComponent<BoxCollider>();
                // The copy is for display only; its colliders and its CardInDeckMouseEvent are
                // turned off so it takes no clicks while it flies.
                if(bc != null)
                {
                    bc.enabled = false;
                }
                BoxCollider2D bc2D = copyCardTrans.GetComponent<BoxCollider2D>();
                if(bc2D != null)
                {
                    bc2D.enabled = false;
                }
                CardInDeckMouseEvent cardMouseEvent = copyCardTrans.GetComponent<CardInDeckMouseEvent>();
                if(cardMouseEvent != null )
                {
                    cardMouseEvent.enabled = false;
                }

                // The count text and count image are hidden on the copy so only the card face
                // moves. FindChild is used on these names with no null check.
                copyCardTrans.FindChild("Text_Num").gameObject.SetActive(false);
                copyCardTrans.FindChild("Image_Num").gameObject.SetActive(false);

                // Instantiate gives the copy no parent, so it is put under this UI's root object
                // and then given its world position.
                copyCardTrans.SetParent(GetObject().transform);
                copyCardTrans.position = position;
                copyCardTrans.localScale = Vector3.one;
                // Slides 600 to the left and 200 back along z in 0.3 s. The fade starts at
                // m_DelayMoveCardTime and the copy is destroyed at 0.4 s. The two delayed calls
                // run on separate timers, both tied to the copy's GameObject.
                copyCardTrans.DOMove(position -new Vector3(600, 0, 200), 0.3f).SetEase(Ease.InSine);
                Util.DelayCall(m_DelayMoveCardTime, copyCardTrans.gameObject, () =>
                {
                    UiUtil.SetChildrenFadeOut(copyCardTrans.gameObject, m_DelayMoveCardTime);
                });
                Util.DelayCall(0.4f, copyCardTrans.gameObject, () =>
                {
                    Util.SafeDestroyObject(copyCardTrans.gameObject);
                });

               // A row that belongs to the scroll content stays where it is. Only a row outside it
               // is destroyed along with the animation.
               if(!isInSrcoll &&  listTrans !=null)
                {
                    Util.SafeDestroyObject(listTrans.gameObject);
                }
               return;
            }

            // This sequence holds the optional row shrink, then the flight, then the final move
            // and the cleanup. One extra rotation tween runs outside it, further down.
            Sequence seq = DOTween.Sequence();
            Card card = new Card();
            
            card.m_CardData = addCardData;
            //信息不全的卡牌，作为飞入动画进行播放
            GameObject go = CardRenderCreator.GetRenderInstance(card, cardTrans.Find("card"), false,HasCard(addCardData.GetId()));
            // worldPositionStays is true, so the render keeps its on-screen place when it is moved
            // under the UI root.
            go.transform.SetParent(GetObject().transform, true);
            go.SetActive(true);
          
            // Attaching the CardRender to the Card is what lets card.Destory at the end of the
            // sequence clean up the render object.
            card.m_RenderObject = new CardRender(card, go);
            card.m_RenderObject.SetAllCardInfo();

            Vector3 toPosition = listTrans.position;
            // For an inactive row, the target falls back to the place worked out from the layout.
            if(!listTrans.gameObject.activeSelf)
            {
                toPosition = CalculatePositionInScrollView(addCardData, m_TabIndex);
            }

            // Clamps the target's viewport height to the range 0.05 to 0.95 and keeps its x and
            // depth. For example, a row scrolled down to viewport y -0.2 is moved up to 0.05, so
            // the flight starts at the bottom edge of the screen.
            Vector3 viewPoint = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>().WorldToViewportPoint(toPosition);
            if (viewPoint.y < 0.05f)
            {
                viewPoint.y = 0.05f;
                toPosition = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>().ViewportToWorldPoint(viewPoint);
            }
            else if (viewPoint.y > 0.95f)
            {
                viewPoint.y = 0.95f;
                toPosition = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>().ViewportToWorldPoint(viewPoint);
            }


            // For a row outside the scroll, the flying card stays hidden while the row shrinks to
            // zero over 0.3 s. The callback then shows the card and destroys the row. listTrans is
            // checked again because the callback runs 0.3 s later.
            if(!isInSrcoll)
            {
                go.SetActive(false);
                seq.Append(listTrans.DOScale(Vector3.zero, 0.3f));
                seq.AppendCallback(() =>
                {
                    go.SetActive(true);
                    if (listTrans != null)
                    {
                        listTrans.gameObject.SetActive(false);
                        Util.SafeDestroyObject(listTrans.gameObject);
                    }      
                    
                });
            }

            // Despite its name, this is where the path ends: an offset of (40, 0, -340) from the
            // cell. It is raised 16 units when the cell sits in the lower half of the viewport.
            // The last tween then moves the card from here onto the cell itself.
            Vector3 startPoint = cardTrans.position + new Vector3(40, 0, -340);
            Vector3 startPointViewPoint = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>().WorldToViewportPoint(cardTrans.position);

            if(startPointViewPoint.y<0.5f)
            {
                startPoint.y += 16;
            }

            Vector3 endPoint = startPoint;
            // The path starts 40 units in z beyond the list row.
            Vector3 insertPoint = toPosition +  new Vector3(0, 0, 40);

            //位移
            Transform moveTrans = go.transform;

            //缩小
            moveTrans.localScale = moveTrans.localScale * 0.5f;

            //翻转后
            moveTrans.localRotation = Quaternion.Euler(moveTrans.localRotation.eulerAngles + new Vector3(90, 0, 0));
             
            // The card starts at half scale and turned +90 degrees on x. The joined tweens below
            // double the scale back and undo the tilt during the flight.
            moveTrans.position = insertPoint;
           

            
            //移动
            float moveDist = Vector3.Distance(insertPoint, endPoint);
            // The middle control point lies two thirds of the way from the end toward the start in
            // the xy plane; giving both points insertPoint's z zeroes the z part. It is then
            // pushed 40 units in z toward the start. Example: end (0,0,-300) and start (600,0,40)
            // give a distance of about 689.6, t = (1,0,0), so the point is (459.7,0,-300) and then
            // (459.7,0,-260).
            Vector3 t = insertPoint - new Vector3(endPoint.x, endPoint.y,insertPoint.z);
            t.Normalize();
            Vector3 ExtraPoint = endPoint + t * moveDist / 3 * 2;
            Vector3 t2 = new Vector3(0, 0, insertPoint.z) - new Vector3(0, 0, endPoint.z);
            t2.Normalize();
            ExtraPoint += t2 * 40;

            // The duration is the distance divided by 6000, with a floor of 0.5 s. 689.6 units
            // gives about 0.115 s, which is raised to 0.5; only paths longer than 3000 units take
            // longer.
            float time = moveDist / 3000*0.5f;
            if(time < 0.5)
            {
                time = 0.5f;
            }

            Vector3[] paths = new Vector3[]
            {
               insertPoint,
               ExtraPoint,
               endPoint,
            };
            
            // A Catmull-Rom path through the three points with resolution 10, at constant speed.
            seq.Append(moveTrans.DOPath(paths,time, PathType.CatmullRom,PathMode.Full3D,10).SetEase(Ease.Linear));

            //翻转回来
            seq.Join(moveTrans.DOLocalRotate(moveTrans.localRotation.eulerAngles + new Vector3(-90, -45, 0), time).SetEase(Ease.InSine));
            // Both joined tweens read the render's current, already halved and flipped state, so
            // ×2 restores the full scale. The rotation ends at the starting x angle turned -45 on
            // y.
            seq.Join(moveTrans.DOScale(moveTrans.localScale * 2, time).SetEase(Ease.InSine));

            // After the path, the card settles onto the cell's exact position over
            // m_DelayMoveCardTime.
            seq.Append(moveTrans.DOMove(cardTrans.position, m_DelayMoveCardTime).SetEase(Ease.OutCubic));

            // The temporary Card and its render are only destroyed after the whole sequence, so
            // the render lives for the full flight.
            seq.AppendCallback(() =>
            {
                card.Destory();
            });

            // This rotation is not in the sequence, so its delay has to account for what runs
            // first. It starts halfway through the path, 0.3 s later when the row shrink comes
            // first, and runs at the same time as the sequence's own rotate.
            float dropTime = time/2;
            if (!isInSrcoll)
            {
                dropTime += 0.3f;
            }
            moveTrans.DOLocalRotate(moveTrans.localRotation.eulerAngles + new Vector3(-90 , 0, 0), time/2).SetEase(Ease.OutSine).SetDelay(dropTime);
           
           

        }

        /// <summary>
        /// Flies a copy of the card from its cell in the card book to its row in the deck list.
        /// A row made for this card (isInSrcoll false) is not laid out yet in this frame, so its
        /// place is worked out from the scroll view, and the row grows in from nothing.
        /// </summary>
        void PlayAddCardInListAnim(CardData addCardData, Transform cardTrans, Transform listTrans, bool isInSrcoll)
        {
            // Only a row already in the scroll content has a usable position. A new row, or a
            // missing one, is placed from the layout.
            Vector3 toPosition = (isInSrcoll && listTrans != null) ? listTrans.position : CalculatePositionInScrollView(addCardData, m_TabIndex);
            if (!isInSrcoll && listTrans != null)
            {
                // The new row starts at zero scale and grows to full size over 0.3 s, once
                // m_DelayMoveCardTime has passed, as the flying card reaches it.
                listTrans.localScale = Vector3.zero;
                listTrans.DOScale(Vector3.one, 0.3f).SetDelay(m_DelayMoveCardTime);
            }
            // Without a cell in the card book there is nothing to fly from.
            if (cardTrans == null)
            {
                return;
            }

            Card card = new Card();
            card.m_CardData = addCardData;
            // Same temporary render setup as the removal flight. The render starts at the cell in
            // the card book, under the UI root.
            GameObject go = CardRenderCreator.GetRenderInstance(card, cardTrans.Find("card"), false, HasCard(addCardData.GetId()));
            go.transform.SetParent(GetObject().transform, true);
            go.SetActive(true);
            card.m_RenderObject = new CardRender(card, go);
            card.m_RenderObject.SetAllCardInfo();

            // The copy shrinks to half while it moves, then the temporary Card and its render
            // object are destroyed.
            Sequence seq = DOTween.Sequence();
            seq.Append(go.transform.DOMove(toPosition, 0.3f).SetEase(Ease.InSine));
            seq.Join(go.transform.DOScale(go.transform.localScale * 0.5f, 0.3f));
            seq.AppendCallback(() =>
            {
                card.Destory();
            });
        }

        /// <summary>
        /// World position of the middle of the card's row in the deck list of tabIndex, from the
        /// grid layout: one row per card, from the top of the content. A card not in the list
        /// gets the place after the last row.
        /// </summary>
        Vector3 CalculatePositionInScrollView(CardData cardData, int tabIndex)
        {
            // Uses only the grid's cellSize.y and spacing.y, so each card gets one row from the
            // top of the content rect. The card is found by comparing m_CardData with ==.
            RectTransform content = m_Scroll_Deck.FindChild("Viewport/Content") as RectTransform;
            GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
            int index = m_CardWithNums[tabIndex].FindIndex(cardWithNum => cardWithNum.m_CardData == cardData);
            if (index < 0)
            {
                index = m_CardWithNums[tabIndex].Count;
            }
            Rect rect = content.rect;
            // Example: yMax 500, cell height 60, spacing 4 and index 2 give 500 - 2*64 - 30 = 342,
            // the middle of the third row. The point is then turned into world space at the rect's
            // horizontal center.
            float y = rect.yMax - index * (grid.cellSize.y + grid.spacing.y) - grid.cellSize.y / 2;
            return content.TransformPoint(new Vector3(rect.center.x, y, 0));
        }

        /// <summary>
        /// isOn means the normal side is chosen. The panels and labels are updated first. The
        /// preview card is rebuilt only when its flash state no longer matches the choice.
        /// </summary>
        void OnClick_BuildCardToggle(bool isOn)
        {
            bool createNormalCard = isOn;
            // toggle_FlashCard is the Toggle_Normal object and toggle_NormalCard is the
            // Toggle_Flash one. Each shows Label1 when on and Label2 when off.
            Toggle toggle_FlashCard = m_Panel_Preview.FindChild("Panel_Build/ToggleGroup/Toggle_Normal").GetComponent<Toggle>();
            Toggle toggle_NormalCard = m_Panel_Preview.FindChild("Panel_Build/ToggleGroup/Toggle_Flash").GetComponent<Toggle>();

            toggle_FlashCard.transform.Find("Label1").gameObject.SetActive(toggle_FlashCard.isOn);
            toggle_FlashCard.transform.Find("Label2").gameObject.SetActive(!toggle_FlashCard.isOn);
            toggle_NormalCard.transform.Find("Label1").gameObject.SetActive(toggle_NormalCard.isOn);
            toggle_NormalCard.transform.Find("Label2").gameObject.SetActive(!toggle_NormalCard.isOn);

            m_Panel_Preview.FindChild("Panel_Build/createNormalCard").gameObject.SetActive(createNormalCard);
            m_Panel_Preview.FindChild("Panel_Build/createFlashCard").gameObject.SetActive(!createNormalCard);
            // The preview card is only rebuilt while the panel is active in the hierarchy and
            // holds a CardData.
            if (m_Panel_Preview.GetComponent<DataComponent>() != null)
            {
                CardData cardData = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
                if (cardData == null)
                {
                    return;
                }

                if (m_Panel_Preview.gameObject.activeInHierarchy)
                {
                    int allCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All);

                    // The flash preview is used only when the flash side is chosen and the player
                    // owns at least one copy of the card of any type. Otherwise the preview stays
                    // normal.
                    bool createFlashCard = createNormalCard == false && allCount > 0;
                    if (m_PreCard.IsFlashCard() != createFlashCard)
                    {
                        // Rebuilding the preview card is followed by a full InitPanelBuild so the
                        // counts and buttons match it.
                        CreatPreviewCardObject(m_PreCard, cardData, createFlashCard);
                        InitPanelBuild(cardData);
                    }
                }
                

            }
        }

        /// <summary>
        /// Refreshes both sides of the build panel for one card. Index 0 of the loop below is the
        /// flash side and index 1 the normal side. It shows counts, build and break fees, which
        /// buttons appear, and, on the flash side only, the hecheng section with its fee and
        /// free-make state.
        /// </summary>
        void InitPanelBuild(CardData cardData)
        {
            Transform panelBuild = m_Panel_Preview.FindChild("Panel_Build");

            UiUtil.UpdateMoneyNum(panelBuild, EMoneyType.Lingshi);
            bool isCanOwn = true;
            // isCanOwn follows CanBuildCard. When false, the build buttons are hidden on both
            // sides and the can't-build text is shown.
            if (cardData.CanBuildCard() == false)
            {
                isCanOwn = false;
            }

            int allCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All);
            int flashCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Flash);
            int normalCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Normal);

            UiUtil.SetText(panelBuild, "createNormalCard/Text_NormalBuildFee", "-" + GetBuildFee(cardData, EOwnCardType.Normal));
            UiUtil.SetText(panelBuild, "createFlashCard/Text_FlashBuildFee", "-" + GetBuildFee(cardData, EOwnCardType.Flash));

            UiUtil.SetText(panelBuild, "createFlashCard/break/Text_FlashBreakFee", "+" + GetBreakLingshi(cardData, EOwnCardType.Flash));
            UiUtil.SetText(panelBuild, "createNormalCard/break/Text_NormalBreakFee", "+" + GetBreakLingshi(cardData, EOwnCardType.Normal));

            // The breakable count is what is owned above 3: flash copies on the flash side, all
            // copies on the normal side. For example, 5 flash copies show "2张". The labels are
            // only shown when the count is above 3.
            UiUtil.SetText(panelBuild, "createFlashCard/break/Text_CanBreakText/Count", (flashCount - 3) + "张");
            UiUtil.SetText(panelBuild, "createNormalCard/break/Text_CanBreakText/Count", (allCount - 3) + "张");

            panelBuild.FindChild("createFlashCard/break/Text_CanBreakText").gameObject.SetActive(flashCount > 3);
            panelBuild.FindChild("createNormalCard/break/Text_CanBreakText").gameObject.SetActive(allCount > 3);

            UiUtil.SetText(panelBuild, "createFlashCard/hecheng/Text_CanHechengText/Count", normalCount + "张");


            for (int i = 0; i < 2; i++)
            {
                //全部/闪卡/卡牌（白卡）
                panelBuild.FindChild(i == 0 ? "createFlashCard/Text_AllNum" : "createNormalCard/Text_AllNum").GetComponent<Text>().text = allCount + "张";
                int count = i == 0 ? flashCount : normalCount;
                panelBuild.FindChild(i == 0 ? "createFlashCard/Text_FlashNum" : "createNormalCard/Text_NormalNum").GetComponent<Text>().text = count + "张";

                int buildFee = i == 0 ? GetBuildFee(cardData, EOwnCardType.Flash) : GetBuildFee(cardData, EOwnCardType.Normal);
                // The build button is white when affordable and black when not. For set 3 the fee
                // is compared with the card pieces count instead of m_Lingshi.
                Color spentColor = Player.GetLocalPlayer().m_Lingshi >= buildFee ? Color.white : Color.black;
                if (cardData.GetSetNo() == 3)
                {
                    spentColor = Player.GetLocalPlayer().m_OwnCards.GetCardPiecesCount(cardData.GetId()) >= buildFee ? Color.white : Color.black;
                }
                panelBuild.FindChild(i == 0 ? "createFlashCard/Button_BuildFlash" : "createNormalCard/Button_BuildNormal").GetComponent<Image>().color = spentColor;

                // The flash build button is limited to fewer than 3 flash copies. The normal build
                // button is shown whenever the card can be built.
                bool isShowCreateBtn = isCanOwn && count < 3;
                if(i==1)
                {
                    isShowCreateBtn = isCanOwn;
                }
                panelBuild.FindChild(i == 0 ? "createFlashCard/Button_BuildFlash" : "createNormalCard/Button_BuildNormal").gameObject.SetActive(isShowCreateBtn);
                panelBuild.FindChild(i == 0 ? "createFlashCard/Text_FlashBuildFee" : "createNormalCard/Text_NormalBuildFee").gameObject.SetActive(isShowCreateBtn);
                panelBuild.FindChild(i == 0 ? "createFlashCard/Image_FlashBuildFee" : "createNormalCard/Image_NormalBuildFee").gameObject.SetActive(isShowCreateBtn);

                // The no-need-to-build text only ever appears on the flash side, at 3 or more
                // flash copies.
                bool isShowNeedCreateText = i !=1 && (isCanOwn && count >= 3);
                panelBuild.FindChild(i == 0 ? "createFlashCard/Text_NoFlashNeedBuild" : "createNormalCard/Text_NoNormalNeedBuild").gameObject.SetActive(isShowNeedCreateText);

                panelBuild.FindChild(i == 0 ? "createFlashCard/Text_CantBuildFlash" : "createNormalCard/Text_CantBuildNormal").gameObject.SetActive(!isCanOwn);

                // Break controls need more than 3 copies: flash copies on the flash side, all
                // copies on the normal side. The no-need-to-break text shows when they are hidden.
                bool isShowBtnBreak = count > 3;
                if (i == 1)
                {
                    isShowBtnBreak = allCount > 3;
                }

                panelBuild.FindChild(i == 0 ? "createFlashCard/break/Text_NoFlashNeedBreak" : "createNormalCard/break/Text_NoNormalNeedBreak").gameObject.SetActive(!isShowBtnBreak);
                panelBuild.FindChild(i == 0 ? "createFlashCard/break/Text_FlashBreakFee" : "createNormalCard/break/Text_NormalBreakFee").gameObject.SetActive(isShowBtnBreak);

                
               
                panelBuild.FindChild(i == 0 ? "createFlashCard/break/Button_BreakFlash" : "createNormalCard/break/Button_BreakNormal").gameObject.SetActive(isShowBtnBreak);
                panelBuild.FindChild(i == 0 ? "createFlashCard/break/Image_FlashBreakFee" : "createNormalCard/break/Image_NormalBreakFee").gameObject.SetActive(isShowBtnBreak);
                // The can't-build text is replaced for xiyou and commemorate cards. The
                // commemorate check comes second, so it wins for a card that is both.
                if (!isCanOwn)
                {
                    
                    if (cardData.IsXiyouCard())
                    {
                        panelBuild.FindChild(i == 0 ? "createFlashCard/Text_CantBuildFlash" : "createNormalCard/Text_CantBuildNormal").GetComponent<Text>().text = Util.GetString("xilie_xiyou_Build");
                    }
                    if (cardData.IsCommemorateCard())
                    {
                        panelBuild.FindChild(i == 0 ? "createFlashCard/Text_CantBuildFlash" : "createNormalCard/Text_CantBuildNormal").GetComponent<Text>().text = Util.GetString("xilie_jinian_Build");
                    }
                }

                if (i == 0)
                {
                    // At 3 or more flash copies the flash side shows the break section. Below 3 it
                    // shows the hecheng section instead.
                    panelBuild.FindChild("createFlashCard/break").gameObject.SetActive(count >= 3);
                    panelBuild.FindChild("createFlashCard/hecheng").gameObject.SetActive(count < 3);
                    // Xiyou cards use fee column 0 and commemorate cards column 4 instead of their
                    // rarity, each with its configured extra m_Lingshi cost. The table is indexed
                    // by [setNo - 1, column].
                    int extraLingshi = 0;
                    int rarity = cardData.GetRarity();
                    if (cardData.IsXiyouCard())
                    {
                        rarity = 0;
                        extraLingshi = ValueConfigs.GetInstance().m_HechengFlashXiyouExtraLingshi;
                    }
                    if (cardData.IsCommemorateCard())
                    {
                        rarity = 4;
                        extraLingshi = ValueConfigs.GetInstance().m_HechengFlashJinianExtraLingshi;
                    }

                    int flashHechengFee = ValueConfigs.GetInstance().m_HechengFlash[cardData.GetSetNo() - 1, rarity];

                    bool isfreehecheng = false;
                    // The free count is indexed by the card's real rarity minus 1, not by the
                    // replaced column. It applies only to set 1 cards that are neither xiyou nor
                    // commemorate. While free, hecheng costs 1 normal card and no m_Lingshi.
                    if(Player.GetLocalPlayer().m_OwnCards.m_FreeMakeFlashCount[cardData.GetRarity() - 1] > 0
                        &&!cardData.IsCommemorateCard()
                        && !cardData.IsXiyouCard()
                        && cardData.GetSetNo() ==1)
                    {
                        flashHechengFee = 1;
                        extraLingshi = 0;
                        isfreehecheng = true;
                    }

                    UiUtil.SetText(panelBuild, "createFlashCard/hecheng/normalCard/Text_FlashHechengFee", "-" + flashHechengFee);
                    UiUtil.SetText(panelBuild, "createFlashCard/hecheng/linshi/Text_FlashHechengFeeLingshi", "-" + extraLingshi);

                    panelBuild.FindChild("createFlashCard/hecheng/linshi").gameObject.SetActive(extraLingshi > 0);

                    // When the only cost is normal cards, the cost icon is enlarged to 1.2 and
                    // centered. Otherwise it is raised 30 units to leave room for the m_Lingshi
                    // line.
                    bool isOnlyOneNormalCard = extraLingshi == 0 && !isfreehecheng;
                    panelBuild.FindChild("createFlashCard/hecheng/normalCard").localScale = isOnlyOneNormalCard ? Vector3.one * 1.2f : Vector3.one;
                    panelBuild.FindChild("createFlashCard/hecheng/normalCard").localPosition = isOnlyOneNormalCard ? Vector3.zero : new Vector3(0, 30, 0);
                    // The hecheng button is white only when both the extra m_Lingshi and the
                    // normal card count cover the fee.
                    bool hechengFlashColor = Player.GetLocalPlayer().m_Lingshi >= extraLingshi &&
                        (normalCount >= flashHechengFee)
                        ;
                    panelBuild.FindChild("createFlashCard/hecheng/Button_HechengFlash").GetComponent<Image>().color = hechengFlashColor ? Color.white : Color.black;
                
                    if(isfreehecheng)
                    {
                        // During a free make, the flash build button is hidden even if the loop
                        // above showed it. The button label switches to the free text, and the
                        // line with the remaining free count is shown.
                        panelBuild.FindChild("createFlashCard/Button_BuildFlash").gameObject.SetActive(false);
                        UiUtil.SetText(panelBuild, "createFlashCard/hecheng/Button_HechengFlash/Text",Util.GetString("FreeHecheng"));
                        string freecountext = string.Format(Util.GetString("FreeFlashCount"), Util.GetString("pingzhi_" + cardData.GetRarity().ToString()), Player.GetLocalPlayer().m_OwnCards.m_FreeMakeFlashCount[cardData.GetRarity() - 1]);
                        UiUtil.SetText(panelBuild, "createFlashCard/hecheng/FreeFlashCount", freecountext);
                        panelBuild.FindChild("createFlashCard/hecheng/FreeFlashCount").gameObject.SetActive(true);
                    }
                    else
                    {
                        UiUtil.SetText(panelBuild, "createFlashCard/hecheng/Button_HechengFlash/Text", Util.GetString("Hecheng"));
                        panelBuild.FindChild("createFlashCard/hecheng/FreeFlashCount").gameObject.SetActive(false);
                    }

                }
            }

            // Set 3 cards also show the player's piece count for this card id.
            if (cardData.GetSetNo() == 3)
            {
                int cardPiece = Player.GetLocalPlayer().m_OwnCards.GetCardPiecesCount(cardData.GetId());
                UiUtil.SetText(panelBuild, "PiecesNum/Text_Num", cardPiece.ToString() + "");

            }
        }

       /// <summary>
       /// Fills the card's source tip: an icon named "pz_" plus a set code plus the rarity, a name
       /// built from localized strings, and a source text. It also sets the fee icons per set. Sets
       /// 1, 2 and 4 share one icon. Set 3 loads the card's own piece icon by id and shows
       /// PiecesNum. Example: set 2 with rarity 3 gives icon "pz_fy3".
       /// </summary>
       public void InitCardFromData(CardData cardData, bool showPanelBuild)
        {
            string cardName = "";
            string cardFrom = "";

            int setNo = cardData.m_SetNo;

            string cardFromIcon = "pz_";


            Transform addOrBreakCardNumText = m_Panel_Preview.FindChild("Panel_Build/LingshiNum");
            // Registers the buy-m_Lingshi button on the LingshiNum node before any set-specific
            // setup.
            UiUtil.RegBuyLingshiBtn(addOrBreakCardNumText);

            if (setNo == 1)
            {
                cardFromIcon += "xl";
                cardName = Util.GetString("xilie_xianglong");
                cardFrom = Util.GetString("xilie_xianglong_From");

                HeadImageMgr.Instance().SetImage(m_Panel_Preview.Find("Panel_Build/createFlashCard/Image_FlashBuildFee").GetComponent<RawImage>(), "Item_3");
                HeadImageMgr.Instance().SetImage(m_Panel_Preview.Find("Panel_Build/createNormalCard/Image_NormalBuildFee").GetComponent<RawImage>(), "Item_3");
                // showPanelBuild only controls showing LingshiNum and PiecesNum. When it is false,
                // both keep their previous state.
                if (showPanelBuild)
                {
                    addOrBreakCardNumText.gameObject.SetActive(true);

                    m_Panel_Preview.FindChild("Panel_Build/PiecesNum").gameObject.SetActive(false);
                }

            }
            else if (setNo == 4)
            {
                cardFromIcon += "bt";
                cardName = Util.GetString("xilie_butian");
                cardFrom = Util.GetString("xilie_butian_From");

                HeadImageMgr.Instance().SetImage(m_Panel_Preview.Find("Panel_Build/createFlashCard/Image_FlashBuildFee").GetComponent<RawImage>(), "Item_3");
                HeadImageMgr.Instance().SetImage(m_Panel_Preview.Find("Panel_Build/createNormalCard/Image_NormalBuildFee").GetComponent<RawImage>(), "Item_3");
                if (showPanelBuild)
                {
                    addOrBreakCardNumText.gameObject.SetActive(true);

                    m_Panel_Preview.FindChild("Panel_Build/PiecesNum").gameObject.SetActive(false);
                }

            }
            else if (setNo == 2)
            {
                cardFromIcon += "fy";
                cardName = Util.GetString("xilie_fanyun");
                cardFrom = Util.GetString("xilie_fanyun_From");

                HeadImageMgr.Instance().SetImage(m_Panel_Preview.Find("Panel_Build/createFlashCard/Image_FlashBuildFee").GetComponent<RawImage>(), "Item_3");
                HeadImageMgr.Instance().SetImage(m_Panel_Preview.Find("Panel_Build/createNormalCard/Image_NormalBuildFee").GetComponent<RawImage>(), "Item_3");
                if (showPanelBuild)
                {
                    addOrBreakCardNumText.gameObject.SetActive(true);

                    m_Panel_Preview.FindChild("Panel_Build/PiecesNum").gameObject.SetActive(false);
                }

            }
            else if (setNo == 3)
            {
                cardFromIcon += "cz";
                cardName = Util.GetString("xilie_canzheng");
                cardFrom = Util.GetString("xilie_cardpieces_From");

                RawImage Image_Num = m_Panel_Preview.FindChild("Panel_Build/createFlashCard/Image_FlashBuildFee").GetComponent<RawImage>();
                string textureName = cardData.GetId() + "";
                TextureMgs.GetInstance().LoadTexture("ui/cardpiecesicon", textureName, Image_Num, null, null);
                // The UV rect (0,0,1,1) shows the whole piece texture on both fee images.
                UiUtil.SetImageUV(Image_Num, new Rect(0, 0, 1, 1));

                Image_Num = m_Panel_Preview.FindChild("Panel_Build/createNormalCard/Image_NormalBuildFee").GetComponent<RawImage>();
                TextureMgs.GetInstance().LoadTexture("ui/cardpiecesicon", textureName, Image_Num, null, null);
                UiUtil.SetImageUV(Image_Num, new Rect(0, 0, 1, 1));


                RawImage cardPiecesIcon = m_Panel_Preview.FindChild("Panel_Build/PiecesNum/icon").GetComponent<RawImage>();
                TextureMgs.GetInstance().LoadTexture("ui/cardpiecesicon", textureName, cardPiecesIcon, null, null);

                if (showPanelBuild)
                {
                    addOrBreakCardNumText.gameObject.SetActive(true);
                    m_Panel_Preview.FindChild("Panel_Build/PiecesNum").gameObject.SetActive(true);

                }
                int cardPieces = Player.GetLocalPlayer().m_OwnCards.GetCardPiecesCount(cardData.GetId());
                UiUtil.SetText(m_Panel_Preview, "Panel_Build/PiecesNum/Text_Num", cardPieces.ToString() + "");

            }

            // Source text priority runs from last to first: a non-empty m_FromDesc beats
            // commemorate, which beats xiyou, which beats the set default. A set number outside 1
            // to 4 leaves cardName and cardFrom empty here.
            if (cardData.IsXiyouCard())
            {
                cardFrom = Util.GetString("xilie_xiyou_From");
            }

            if (cardData.IsCommemorateCard())
            {
                cardFrom = Util.GetString("xilie_jinian_From");
            }

            if(cardData.m_FromDesc.Length > 0)
            {
                cardFrom = cardData.m_FromDesc;
            }

            cardFromIcon += cardData.GetRarity().ToString();

            cardName += Util.GetString("xilie");
            // The color key is "Color" plus GetColorIndex() + 1, so index 0 reads "Color1".
            cardName += Util.GetString("Color" + (cardData.GetColorIndex() + 1));
            cardName += Util.GetString("xi");

            // Rarities other than 1, 2 and 3 add no quality suffix to the name.
            if (cardData.GetRarity() == 1)
            {
                cardName += Util.GetString("pingzhi_1");
            }
            else if (cardData.GetRarity() == 2)
            {
                cardName += Util.GetString("pingzhi_2");
            }
            else if (cardData.GetRarity() == 3)
            {
                cardName += Util.GetString("pingzhi_3");
            }

            RawImage image = m_Panel_Preview.FindChild("Panel_Build/CardFromTips/RawImage").GetComponent<RawImage>();
            TextureMgs.GetInstance().LoadTexture("card/allcard", cardFromIcon, image, null, null);

            m_Panel_Preview.FindChild("Panel_Build/CardFromTips/Name").GetComponent<Text>().text = cardName;
            m_Panel_Preview.FindChild("Panel_Build/CardFromTips/Text").GetComponent<Text>().text = cardFrom;
        }

        
        /// <summary>
        /// The four build and break handlers only choose the EOwnCardType passed to BuildCard or
        /// BreakCard.
        /// </summary>
        public void OnClick_BuildFlash()
        {
            BuildCard(EOwnCardType.Flash);
        }
        public void OnClick_BuildNormal()
        {
            BuildCard(EOwnCardType.Normal);
        }

        public void OnClick_BreakFlash()
        {
            BreakCard(EOwnCardType.Flash);
        }
        public void OnClick_BreakNormal()
        {
            BreakCard(EOwnCardType.Normal);
        }

        /// <summary>
        /// Checks the request locally before sending it, and returns silently on any failed check.
        /// It needs a preview CardData the player can use, a card that is not a hero, fewer than 3
        /// flash copies, enough normal copies for the fee and enough m_Lingshi for any extra. The
        /// fee logic repeats InitPanelBuild's, so a change to one must be made to the other.
        /// </summary>
        public void OnClick_HechengFlash()
        {
            CardData cardData = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
            if (cardData == null)
            {
                return;
            }
            if (!cardData.CanPlayerUse())
            {
                return;
            }
            if (cardData.GetType() == ECardType.Hero)
            {
                return;
            }

            if (Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Flash) >= 3)
            {
                return;
            }

            int extraLingshi = 0;
            int rarity = cardData.GetRarity();

            if (cardData.IsXiyouCard())
            {
                rarity = 0;
                extraLingshi = ValueConfigs.GetInstance().m_HechengFlashXiyouExtraLingshi;
            }
            if (cardData.IsCommemorateCard())
            {
                rarity = 4;
                extraLingshi = ValueConfigs.GetInstance().m_HechengFlashJinianExtraLingshi;
            }

            int flashHechengFee = ValueConfigs.GetInstance().m_HechengFlash[cardData.GetSetNo() - 1, rarity];

            if (Player.GetLocalPlayer().m_OwnCards.m_FreeMakeFlashCount[cardData.GetRarity() - 1] > 0
                && !cardData.IsCommemorateCard()
                && !cardData.IsXiyouCard()
                && cardData.GetSetNo() == 1)
            {
                flashHechengFee = 1;
                extraLingshi = 0;
            }

            // Normal copies are what hecheng spends, so they are checked against the fee.
            int spentCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.Normal);
            if (spentCount < flashHechengFee)
            {
                return;
            }

            if (extraLingshi > 0)
            {
                if (Player.GetLocalPlayer().m_Lingshi < extraLingshi)
                {
                    return;
                }
            }
            
            // With more than one normal copy, the largest count of this card in any one deck is
            // compared with the total left after hecheng, allCount + 1 - fee. Example: allCount 4
            // and fee 3 leave 2. A deck holding 3 gets the DeckUI_Hecheng1 warning, and a deck
            // holding 2 gets DeckUI_Hecheng2 because 2 < 3.
            if (spentCount > 1)//超过一张可能提示用户会破坏牌组
            {
                int allCount = Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardData.GetId(), EOwnCardType.All);
                ushort extraCount = 0;
                int deckCount = Player.GetLocalPlayer().m_Decks.GetDeckCount();
                for (int i = 0; i < deckCount; ++i)
                {
                    ushort tempCount = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(i).GetCardCountByCardId(cardData.GetId());
                    if (tempCount > extraCount) { extraCount = tempCount; }                   
                }

                if (extraCount > 0 && extraCount > (allCount + 1 - flashHechengFee))
                {
                    // Confirming the box calls SendPacketHechengCard with the card id as
                    // m_CallbackArg. Cancel does nothing.
                    MessageBox.Show(new MessageBoxArg("Tip",Util.GetString("Prompt"), Util.GetString("DeckUI_Hecheng1"), Util.GetString("Hecheng"), SendPacketHechengCard, Util.GetString("Cancel"), null)
                        {m_CallbackArg = cardData.GetId()});
                    return;
                }
                else if (allCount + 1 - flashHechengFee < 3)
                {
                    MessageBox.Show(new MessageBoxArg("Tip", Util.GetString("Prompt"), Util.GetString("DeckUI_Hecheng2"), Util.GetString("Hecheng"), SendPacketHechengCard, Util.GetString("Cancel"), null)
                        {m_CallbackArg = cardData.GetId() });
                    return;
                }
            }

            SendPacketHechengCard(cardData.GetId());
        }
        /// <summary>
        /// Sends one hecheng request with three ushort values: the card id, a literal 1 and a count
        /// of 1. Any argument that is not a boxed ushort sends nothing, which is why the id must
        /// reach it as a ushort.
        /// </summary>
        void SendPacketHechengCard(object arg)
        {
            if(arg!=null && arg is ushort)
            { 
                ushort cardId = (ushort)arg;
                ushort cardCount = 1;
                ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
                Packet writePacket = clientConnection.BeginWritePacket(2576);
                writePacket.Write(cardId);
                writePacket.Write((ushort)1);
                writePacket.Write(cardCount);
                clientConnection.EndPacket();
            }
            
        }

        public void OnClick_CardDesc()
        {
            CardData cardData = m_Panel_Preview.GetComponent<DataComponent>().GetObject() as CardData;
            if (cardData == null)
            {
                return;
            }
            Transform cardDesc = m_Panel_Preview.FindChild("cardDesc");
            // An empty m_Desc is replaced with the localized NoCardDesc text before the
            // description panel is shown.
            if(cardData.m_Desc.Length>0)
            {
                UiUtil.SetText(cardDesc, "Tp_xianmo",  cardData.m_Desc);
            }
            else
            {
                UiUtil.SetText(cardDesc, "Tp_xianmo", Util.GetString("NoCardDesc"));
            }
            cardDesc.gameObject.SetActive(true);

        }

        public void OnClick_CloseCardDesc()
        {
            m_Panel_Preview.FindChild("cardDesc").gameObject.SetActive(false);
        }
       
    }
}
