/*
 * Shows a queue of rewards one at a time in a popup. Create takes a CreateArg from the open
 * options; CreateArg gathers items, merging entries with the same item and sub id, along with
 * cards and an optional start icon. Init turns on the caption nodes for the show type, binds
 * clicks on Bg to ShowNext and schedules the first ShowNext. Each ShowNext call shows the start
 * icon first, then uses up one card, then one item. When nothing is left it runs the finish
 * callback and OnClose, which lets PopUIMgr open the next popup.
 */
using GamePlugin;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace GameDll
{
    public class CommonRewardUI : UiBase
    {
        /// <summary>
        /// Set by Create. Init and ShowNext read it without a null check, and ShowNext drains its
        /// card and item lists as rewards are shown.
        /// </summary>
        public CreateArg m_CreateArg = null;

        /// <summary>
        /// Reward queue passed in through UiOpenOptionAndStyle.m_CreateArg. m_Cards holds (card id,
        /// isLingshi) pairs in show order. The start icon fields are shown once before any card,
        /// and m_content is used only by the GM style.
        /// </summary>
        public class CreateArg
        {
            public List<MultiItemData> m_Items = null;
            public List<KeyValuePair<ushort, bool>> m_Cards = null;
            public string m_assetName = "";
            public string m_IconName = "";
            public string m_Describe = "";
            public string m_content = "";
            public ERewardUIStyle m_ShowType = ERewardUIStyle.None;
            public UnityAction m_finishCallback = null;

            public CreateArg()
            {
                m_Items = new List<MultiItemData>();
                m_Cards = new List<KeyValuePair<ushort, bool>>();
                m_ShowType = ERewardUIStyle.None;
            }

            /// <summary>
            /// Merges a batch into m_Items. An entry whose item id and sub id match an existing
            /// entry adds its count to that entry; the rest are appended afterwards in input order.
            /// Matches are looked up only in m_Items, so two equal entries inside items are both
            /// appended. Example: with (5,0,x2) held, adding (5,0,x3) and (7,1,x1) gives (5,0,x5)
            /// and (7,1,x1).
            /// </summary>
            public void AddItem(List<MultiItemData> items)
            {
                List<MultiItemData> _temp = new List<MultiItemData>();
                foreach (MultiItemData _item in items)
                {
                    bool _needAdd = false;
                    for (int i = 0; i < m_Items.Count; i++)
                    {
                        if (m_Items[i].m_ItemId == _item.m_ItemId && m_Items[i].m_SubId == _item.m_SubId)
                        {
                            // The count goes into the object already in the list; the incoming
                            // entry itself is not stored.
                            m_Items[i].m_ItemCount += _item.m_ItemCount;
                            _needAdd = true;
                            break;
                        }
                    }
                    if (!_needAdd)
                        _temp.Add(_item);
                }
                m_Items.AddRange(_temp);
            }

            /// <summary>
            /// Same merge rule for a single item: the count is added to a matching (itemId, subId)
            /// entry, otherwise a new entry is appended.
            /// </summary>
            public void AddItem(ushort itemId, ushort subId, uint count)
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    if (m_Items[i].m_ItemId == itemId && m_Items[i].m_SubId == subId)
                    {
                        m_Items[i].m_ItemCount += count;
                        return;
                    }
                }
                MultiItemData _item = new MultiItemData();
                _item.m_ItemId = itemId;
                _item.m_SubId = subId;
                _item.m_ItemCount = count;
                m_Items.Add(_item);
            }

            /// <summary>
            /// Cards are not merged, so adding the same id twice shows it twice.
            /// </summary>
            public void AddCard(ushort cardId,bool isLingshi = false)
            {
                KeyValuePair<ushort,bool> _item = new KeyValuePair<ushort,bool>(cardId,isLingshi);
                m_Cards.Add(_item);
            }

            /// <summary>
            /// Only one start icon is held, and a second call replaces the first. ShowNext uses it
            /// only when assetName and IconName are both non-empty.
            /// </summary>
            public void AddStartIcon(string assetName,string IconName,string Describe)
            {
                this.m_assetName = assetName;
                this.m_IconName = IconName;
                this.m_Describe = Describe;
            }
        }

        /// <summary>
        /// Returns the "Root" child when present, so every Find path in this class resolves from
        /// it; otherwise falls back to the base object.
        /// </summary>
        public GameObject GetObject()
        {
            GameObject _root = base.GetObject();
            if (_root == null)
                return null;

            Transform _content = _root.transform.FindChild("Root");
            if (_content == null)
            {
                return _root;
            }

            return _content.gameObject;
        }

        public static CommonRewardUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            CommonRewardUI _ui = new CommonRewardUI();
            // The cast throws if style.m_CreateArg holds another type; a null value leaves
            // m_CreateArg null.
            _ui.m_CreateArg = (CreateArg)style.m_CreateArg;
            return _ui;
        }

        public override void Init()
        {
            GameObject _ui = GetObject();

            TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "TopRight");

            // Every click on Bg advances the sequence by one reward.
            EventTriggerListener.Get(_ui.transform.Find("Bg").gameObject).onClick = ShowNext;
            _ui.transform.Find("Dup_Txet").gameObject.SetActive(false);
            _ui.transform.Find("Dup_Txet2").gameObject.SetActive(false);
            _ui.transform.Find("Dup_Txet3").gameObject.SetActive(false);
            _ui.transform.Find("Dup_Txet4").gameObject.SetActive(false);
            _ui.transform.Find("Dup_Txet5").gameObject.SetActive(false);
            _ui.transform.Find("Dup_Txet7").gameObject.SetActive(false);
            _ui.transform.Find("GMType").gameObject.SetActive(false);

            // All caption nodes were hidden above, so only the one matching m_ShowType is shown; a
            // style not listed here leaves them all hidden.
            if(m_CreateArg.m_ShowType == ERewardUIStyle.Activity
                || m_CreateArg.m_ShowType == ERewardUIStyle.ForcePop)
            {
                _ui.transform.Find("Dup_Txet3").gameObject.SetActive(true);
            }
            else if (m_CreateArg.m_ShowType == ERewardUIStyle.BattleWinReward)
            {

                _ui.transform.Find("Dup_Txet2").gameObject.SetActive(true);
            }
            else if (m_CreateArg.m_ShowType == ERewardUIStyle.DupFirstWinReward)
            {
                _ui.transform.Find("Dup_Txet").gameObject.SetActive(true);
            }
            else if(m_CreateArg.m_ShowType == ERewardUIStyle.GM)
            {
                _ui.transform.Find("GMType").gameObject.SetActive(true);
                UiUtil.SetText(_ui.transform, "GMType/GM_ContentText", m_CreateArg.m_content);
            }
            else if (m_CreateArg.m_ShowType ==  ERewardUIStyle.PveRewardShow)
            {
                _ui.transform.Find("Dup_Txet4").gameObject.SetActive(true);
            }
            else if (m_CreateArg.m_ShowType == ERewardUIStyle.AddDeck)
            {
                // AddDeck reuses the Dup_Txet caption and also shows the AddDeck node.
                _ui.transform.Find("Dup_Txet").gameObject.SetActive(true);
                _ui.transform.Find("AwardNode/AddDeck").gameObject.SetActive(true);
                _ui.transform.Find("GMType").gameObject.SetActive(false);
            }
            else if (m_CreateArg.m_ShowType == ERewardUIStyle.WinRewardShow)
            {
                _ui.transform.Find("Dup_Txet5").gameObject.SetActive(true);
            }
            else if (m_CreateArg.m_ShowType == ERewardUIStyle.NomalReward)
            {
                _ui.transform.Find("Dup_Txet7").gameObject.SetActive(true);                
            }

            // These three styles drop the UI_fafangjianli01 effect and the card count. ShowNext
            // pairs them with a visible item description instead.
            if (m_CreateArg.m_ShowType == ERewardUIStyle.PveRewardShow
                || m_CreateArg.m_ShowType == ERewardUIStyle.WinRewardShow
                || m_CreateArg.m_ShowType == ERewardUIStyle.NomalReward)
            {
                _ui.transform.Find("UI_fafangjianli01").gameObject.SetActive(false);
                _ui.transform.Find("AwardNode/CardCount").gameObject.SetActive(false);
            }

            // The first reward is shown through Util.DelayCall tied to _ui rather than directly
            // inside Init; later rewards come from clicks.
            Util.DelayCall(0.001f, _ui, () =>
            {
                ShowNext(null);
            });
        }

        /// <summary>
        /// Called from ShowNext once the queue is empty. It hides the share button again and lets
        /// PopUIMgr show the next queued popup.
        /// </summary>
        public void OnClose()
        {
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");

            PopUIMgr.GetInstance().ShowNextPopUI();
        }

        /// <summary>
        /// Pops the first card from m_Cards. Returning right after Remove keeps the foreach from
        /// advancing over the changed list. On an empty list it returns 0 and leaves isLingshi
        /// untouched, so 0 means no card.
        /// </summary>
        private ushort getNextCard(ref bool isLingshi) 
        {
            ushort _id = 0;

            foreach (KeyValuePair<ushort, bool> _item in m_CreateArg.m_Cards)
            {
                isLingshi = _item.Value;
                _id = _item.Key;
                m_CreateArg.m_Cards.Remove(_item);
                return _id;
            }
            return _id;
        }

        /// <summary>
        /// Pops the first item, or returns null when none remain.
        /// </summary>
        private MultiItemData getNextItem() 
        {
            if (m_CreateArg.m_Items.Count > 0)
            {
                MultiItemData _item = m_CreateArg.m_Items[0];
                m_CreateArg.m_Items.RemoveAt(0);
                return _item;
            }
            return null;
        }

        /// <summary>
        /// Advances the sequence by one step per call: start icon, then cards, then items, and
        /// finally the finish callback and close. Each branch returns after showing one reward, so
        /// the next click continues from there. The parameter is the clicked object and is not
        /// read.
        /// </summary>
        public void ShowNext(GameObject o)
        {
            GameObject _mainNode = GetObject();
            _mainNode.transform.FindChild("AwardNode").GetComponent<Animation>().Play();
            Transform _cardNode = _mainNode.transform.FindChild("AwardNode/Card");
            Transform _iconNode = _mainNode.transform.FindChild("AwardNode/Icon");
            Transform _cardCount = _mainNode.transform.FindChild("AwardNode/CardCount");
            Transform _icon = _iconNode.transform.FindChild("Image");
            Transform _iconCount = _iconNode.transform.FindChild("Text");
            Transform _cardName = _mainNode.transform.FindChild("AwardNode/CardNameText");
            Transform _itemDesc = _mainNode.transform.FindChild("AwardNode/CardDescText");
            _itemDesc.gameObject.SetActive(false);
            if (m_CreateArg.m_ShowType != ERewardUIStyle.PveRewardShow 
                && m_CreateArg.m_ShowType != ERewardUIStyle.WinRewardShow
                && m_CreateArg.m_ShowType != ERewardUIStyle.NomalReward)
            {
                // Turning the effect off and on re-enables it at each step, so its OnEnable
                // behaviour runs again for every reward.
                _mainNode.transform.Find("UI_fafangjianli01").gameObject.SetActive(false);
                _mainNode.transform.Find("UI_fafangjianli01").gameObject.SetActive(true);
            }
            else
            {
                // The reward-show styles keep a description line; it is cleared here and filled by
                // the item branch.
                _itemDesc.gameObject.SetActive(true);
                _itemDesc.GetComponent<Text>().text = "";
            }
            // Clearing the start icon fields after loading makes the icon a one-time first step.
            if (m_CreateArg.m_assetName != "" && m_CreateArg.m_IconName != "")
            {
                TextureMgs.GetInstance().LoadTexture(m_CreateArg.m_assetName, m_CreateArg.m_IconName, _icon.GetComponent<RawImage>(), _icon.gameObject, SetImageSizeCallBack);
                _iconCount.GetComponent<Text>().text = m_CreateArg.m_Describe;
                _iconNode.gameObject.SetActive(true);
                _cardNode.gameObject.SetActive(false);
                m_CreateArg.m_assetName = "";
                m_CreateArg.m_IconName = "";
                m_CreateArg.m_Describe = "";
                return;
            }

            bool _isLingshi = false;
            ushort _cardid = getNextCard(ref _isLingshi);
            // A card id of 0 means the card list was empty.
            if (_cardid > 0)
            {
                SoundPlayMgr.GetInstance().PlayEffect("IssueReward", ESoundPlayChannel.None);
                _iconNode.gameObject.SetActive(false);
                _cardNode.gameObject.SetActive(true);
                _cardCount.gameObject.SetActive(true);
                // The count always reads x1 for a card; it is hidden for PveRewardShow and
                // WinRewardShow.
                if (m_CreateArg.m_ShowType == ERewardUIStyle.PveRewardShow || m_CreateArg.m_ShowType == ERewardUIStyle.WinRewardShow)
                {
                    _cardCount.gameObject.SetActive(false);
                }
                else
                {
                    _cardCount.gameObject.SetActive(true);
                }
                _cardCount.GetComponent<Text>().text = "x1";
                // Removes the previous card render so only the current card sits under the node.
                Util.SafeDestroyObjectChildren(_cardNode);
                CardData _data = CardDataMgr.GetInstance().GetCardData(_cardid);
                // Without card data the node stays empty, but the card is still used up and the
                // step ends.
                if (_data != null)
                {
                    Card _card = new Card();
                    _card.m_CardId = _cardid;
                    _card.m_CardData = _data;
                    GameObject _render = CardRenderCreator.GetRenderInstance(_card, _cardNode, false, true);
                    OpenDeckUI.TriggerTianKaSound(_data);
                    _render.SetActive(true);
                    CardRender _cardRender = new CardRender(_card, _render);
                    _cardRender.SetAllCardInfo();
                    _itemDesc.gameObject.SetActive(false);
                    _cardName.gameObject.SetActive(false); 
                    // For isLingshi cards, a copy of the fenjieText template is attached to the
                    // render and info_Text is hidden. After 0.5 s the copy appears, showing the
                    // value from DeckUI.GetBreakLingshi.
                    if (_isLingshi)
                    {
                        Transform _piceImage = _mainNode.transform.FindChild("AwardNode/fenjieText");

                        if (_piceImage != null)
                        {
                            Transform copyEffect = UnityEngine.GameObject.Instantiate(_piceImage);
                            copyEffect.gameObject.SetActive(false);
                            copyEffect.SetParent(_render.transform, false);
                            copyEffect.localPosition = Vector3.zero;
                            copyEffect.localEulerAngles = Vector3.zero;
                            copyEffect.localScale = Vector3.one;
                            copyEffect.name = "effect_fenjieText";

                            _render.transform.Find("cardCanvas/info_Text").gameObject.SetActive(false);

                            ushort _rarity = _data.m_Rarity;
                            bool _isXiyou = _data.IsXiyouCard();
                            EOwnCardType _ownType = EOwnCardType.Normal;
                            // Ids above 10000 are priced as EOwnCardType.Flash and all others as
                            // Normal.
                            if (_cardid > 10000)
                            {
                                _ownType = EOwnCardType.Flash;
                            }
                            int _addLingshi = DeckUI.GetBreakLingshi(_data, _ownType);
                            copyEffect.Find("textNum").GetComponent<TextMesh>().text = _addLingshi + "";
                            Util.DelayCall(0.5f, GetObject(), () =>
                            {
                                // Unity's null check skips the activation if the copy was
                                // destroyed during the 0.5 s, for example by the next card's
                                // render clearing.
                                if (copyEffect != null)
                                    copyEffect.gameObject.SetActive(true);
                            });
                        }
                    }
                }
                return;
            }

            MultiItemData _item = getNextItem();
            
            if (_item != null)
            {
                SoundPlayMgr.GetInstance().PlayEffect("IssueReward", ESoundPlayChannel.None);
                _iconNode.gameObject.SetActive(true);
                _cardNode.gameObject.SetActive(false);
                _cardCount.gameObject.SetActive(false);
                _icon.gameObject.SetActive(true);
                // Removes any headObj child that an earlier step left under the icon node.
                Transform portrait = _iconNode.Find("headObj");
                if(portrait != null)
                {
                    UiUtil.SafeDeleteObject(portrait);
                }

                // Item 33000 loads its icon from ui/cardpiecesicon, named by the sub id. The size
                // is fitted now and again when the load calls back.
                if (_item.m_ItemId == 33000)
                {
                    TextureMgs.GetInstance().LoadTexture("ui/cardpiecesicon", _item.m_SubId.ToString(), _icon.GetComponent<RawImage>(), null ,SetImageSizeCallBack);
                    _iconCount.GetComponent<Text>().text = "x" + _item.m_ItemCount;
                    SetImageSizeCallBack();
                }
                else if(_item.m_ItemId == 37000)
                {
                    // Item 37000 hides the plain icon and builds a framed head from
                    // Util.GetUint16Low of the sub id, scaled 2x and centred.
                    _icon.gameObject.SetActive(false);
                    GameObject _headObj = HeadImageMgr.Instance().SetHeadWithFrame(_iconNode.gameObject, Util.GetUint16Low(_item.m_SubId));
                    _headObj.transform.localScale = new Vector3(2, 2, 2);
                    _headObj.transform.localPosition = Vector3.zero;
                    _iconCount.GetComponent<Text>().text = "x" + _item.m_ItemCount;
                    SetImageSizeCallBack();
                }
                else if (_item.m_ItemId == 36000)
                {
                    // Item 36000 shows a card back in the card node. It loads asynchronously, so
                    // parenting, setting IsGray to 0 and resizing happen in the callback.
                    Util.SafeDestroyObjectChildren(_cardNode);
                    _iconNode.gameObject.SetActive(false);
                    _cardNode.gameObject.SetActive(true);
                    _cardName.gameObject.SetActive(false);
                    CardRenderCreator.LoadCardBackObj(_item.m_SubId, (GameObject cardBackobj) => 
                    {
                        cardBackobj.transform.SetParent(_cardNode, false);    
                        cardBackobj.transform.FindChild("Bg").GetComponent<MeshRenderer>().material.SetFloat("IsGray", 0);
                        cardBackobj.transform.FindChild("edge").GetComponent<MeshRenderer>().material.SetFloat("IsGray", 0);
                        SetImageSizeCallBack();
                    });
                }
                else if(_item.m_ItemId == 38000)
                {
                    // Item 38000 shows a card count: the sum of m_MainCards counts in the
                    // m_PenglaiGiveCards deck whose id equals the sub id, or 40 if no deck
                    // matches. Example: a deck with one card x3 and another x2 shows x5.
                    int _cardCountInGroup =40;
                    List<DeckInfo> _deckInfo = CardDataMgr.GetInstance().m_PenglaiGiveCards;
                    for (int i = 0; i < _deckInfo.Count; i++)
                    {
                        DeckInfo _itemInfo = _deckInfo[i];
                        if (_itemInfo.m_Id == _item.m_SubId)
                        {
                            _cardCountInGroup = 0;
                            foreach (ushort card in _itemInfo.m_Deck.m_MainCards.Keys)
                            {
                                _cardCountInGroup = _cardCountInGroup + (ushort)_itemInfo.m_Deck.m_MainCards[card];
                            }
                            break;
                        }
                    }
                    
                    HeadImageMgr.Instance().SetImage(_icon.GetComponent<RawImage>(), "Item_" + _item.m_ItemId);
                    _iconCount.GetComponent<Text>().text = "x" + _cardCountInGroup;
                    SetImageSizeCallBack();
                }
                else
                {
                    HeadImageMgr.Instance().SetImage(_icon.GetComponent<RawImage>(), "Item_" + _item.m_ItemId);
                    _iconCount.GetComponent<Text>().text = "x" + _item.m_ItemCount;
                    SetImageSizeCallBack();
                }

                // Name and description are set for every item branch, including 36000, whose name
                // node was hidden.
                _cardName.GetComponent<Text>().text = ItemDataMgr.GetInstance().GetItemName(_item, false);
                _itemDesc.GetComponent<Text>().text = ItemDataMgr.GetInstance().GetItemDesc(_item);
                return;
            }

            // Reached only after the start icon, cards and items are all used up; the callback
            // fires before OnClose.
            if ( m_CreateArg.m_finishCallback != null)
                m_CreateArg.m_finishCallback();
            OnClose();
        }

        /// <summary>
        /// Keeps the icon width and derives the height from the aspect of the shown texture area:
        /// width × (uvRect height × texture height) / (uvRect width × texture width). Example:
        /// width 200, a full uvRect and a 256×128 texture give a height of 100.
        /// </summary>
        public void SetImageSizeCallBack()
        {
            Transform _icon = GetObject().transform.FindChild("AwardNode/Icon").transform.FindChild("Image");
            RawImage _rawIcon = _icon.GetComponent<RawImage>();
            Vector2 _size = _icon.GetComponent<RectTransform>().sizeDelta;
            _size = new Vector2(_size.x, _size.x * (_rawIcon.uvRect.size.y * _rawIcon.texture.height) / (_rawIcon.uvRect.size.x * _rawIcon.texture.width));
            _icon.GetComponent<RectTransform>().sizeDelta = _size;
        }
    }
}
