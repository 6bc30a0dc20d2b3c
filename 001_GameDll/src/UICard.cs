/*
 * Builds and fills one card view. Create instantiates the UICard prefab from card/allcard, but
 * only when that asset is already loaded. It then calls SetAllCardInfo, which pushes the held
 * CardData into child objects found by fixed paths under cardCanvas: first numbers, type and name
 * through SetCardNumInfo, then rule text, quality frame, head picture and frame images, and last
 * the visibility of the number groups by card type. The setters and getters read m_Obj without a
 * null check, so they need the object Create made. An exception anywhere in SetAllCardInfo stops
 * the remaining steps and is logged with the card name.
 */
using System;
using UnityEngine;
using GamePlugin;
using UnityEngine.UI;
using DG.Tweening;

namespace GameDll
{
    public class UICard
    {
        /// <summary>
        /// Card whose values are shown; set only by the constructor. When it is null,
        /// SetCardNumInfo and SetAllCardInfo return without touching the view.
        /// </summary>
        private CardData m_CardData = null;
        /// <summary>
        /// Prefab instance. It stays null when the asset was not loaded at Create time, and
        /// DestroyObject sets it back to null.
        /// </summary>
        private GameObject m_Obj = null;

        /// <summary>
        /// When card/allcard is missing or still loading, the returned UICard has no object and
        /// nothing is filled in, so GetObject returns null for it.
        /// </summary>
        public static UICard Create(CardData carddata)
        {
            var uiCard = new UICard(carddata);
            Asset asset = AssetMgr.Instance().GetAsset("card/allcard", "UICard");
            if (asset != null && asset.m_HasLoaded)
            {
                uiCard.m_Obj = GameObject.Instantiate((GameObject)asset.GetObjectByName("UICard"));
                uiCard.m_Obj.SetActive(true);
                uiCard.SetAllCardInfo();
            }
            return uiCard;
        }

        public UICard(CardData carddata)
        {
            m_CardData = carddata;
        }

        public GameObject GetObject()
        {
            return m_Obj;
        }

        public void DestroyObject()
        {
            // Uses Unity's bool test on objects, so an object that was already destroyed also
            // counts as absent.
            if (m_Obj)
            {
                GameObject.Destroy(m_Obj);
                // Clearing the field makes a second call do nothing.
                m_Obj = null;
            }
        }

        /// <summary>
        /// Writes cost, life, attack, type text and name. A missing life or power hides only that
        /// number object; SetAllCardInfo later decides, by card type, whether the group around it
        /// is shown.
        /// </summary>
        public void SetCardNumInfo()
        {
            CardData cardData = m_CardData;
            if (cardData == null)
            {
                return;
            }

            // The level value is what the cast slot shows, and GetLevel is read without a check,
            // so every card needs a level.
            int num = cardData.GetLevel().m_Value;

            SetUI_CastNum(num, false);

            if(cardData.GetLife() != null)
            {
                num = cardData.GetLife().m_Value;
                SetUI_HpNum(num, false);
            }else{
                if(getHpObj() != null) getHpObj().transform.gameObject.SetActive(false);
            }

            if(cardData.GetPower() != null)
            {
                num = cardData.GetPower().m_Value;
                SetUI_AttackNum(num, false);
            }else{
                if(getAttackObj() != null) getAttackObj().transform.gameObject.SetActive(false);
            }

            SetUI_TypeText();
            SetUI_Name(cardData.GetName());
        }

        public void SetAllCardInfo()
        {
            try
            {
                CardData cardData = m_CardData;
                if (cardData == null)
                {
                    return;
                }

                // Runs first so that numbers, type and name are in place even if a later step
                // throws into the catch below.
                SetCardNumInfo();

                CardTag_SkillData skillData = null;


                string text = cardData.GetRule();
                if (skillData != null && (string.IsNullOrEmpty(skillData.m_SkillData.m_Text) == false))
                {
                    text = skillData.m_SkillData.m_Text;
                }

                SetUI_Info(text);



                // Heroes pass -1, so the frame name ends in -1 instead of a rarity: set 1 gives
                // pz_xl-1.
                if (m_CardData.GetType() == ECardType.Hero){
                    SetUI_Quality(-1);
                }else{
                    SetUI_Quality(cardData.GetRarity());
                }
                SetUI_HeadTexture();
                SetUI_BGTexture();
                
                // These calls switch the parent of each number, so the whole group turns on or
                // off. Heroes hide all three groups and creatures show all three. Magic, instant
                // magic and both weapon types show only cost. Any other type keeps the groups as
                // the prefab has them.
                if(m_CardData.GetType() == ECardType.Hero){
                    if(getCastObj() != null) getCastObj().transform.parent.gameObject.SetActive(false);
                    if(getAttackObj() != null) getAttackObj().transform.parent.gameObject.SetActive(false);
                    if(getHpObj() != null) getHpObj().transform.parent.gameObject.SetActive(false);
                }else if(m_CardData.GetType() == ECardType.Creature){
                    if(getCastObj() != null) getCastObj().transform.parent.gameObject.SetActive(true);
                    if(getAttackObj() != null) getAttackObj().transform.parent.gameObject.SetActive(true);
                    if(getHpObj() != null) getHpObj().transform.parent.gameObject.SetActive(true);
                }
                else if(m_CardData.GetType() == ECardType.Magic || m_CardData.GetType() == ECardType.InstantMagic){
                    if(getCastObj() != null) getCastObj().transform.parent.gameObject.SetActive(true);
                    if(getHpObj() != null) getHpObj().transform.parent.gameObject.SetActive(false);
                    if(getAttackObj() != null) getAttackObj().transform.parent.gameObject.SetActive(false);
                }else if(m_CardData.GetType() == ECardType.CreatureWeapon || 
                            m_CardData.GetType() == ECardType.HeroWeapon){
                    if(getCastObj() != null) getCastObj().transform.parent.gameObject.SetActive(true);
                    if(getHpObj() != null) getHpObj().transform.parent.gameObject.SetActive(false);
                    if(getAttackObj() != null) getAttackObj().transform.parent.gameObject.SetActive(false);
                }
            }
            catch (System.Exception er)
            {
                // Card data is read again here because the try block's local is out of scope. The
                // name is empty when there is no card.
                CardData cardData = m_CardData;
                string cardName = "";
                if(cardData != null)
                {
                    cardName = cardData.GetName();
                }
                Debug.LogWarning("设置卡片信息错误 " + er.Message+" Name "+ cardName);
            }
        }

        /// <summary>
        /// Writes cast as decimal text into the Text on cast/cast_Num. It does nothing when
        /// cardCanvas or the Text component is missing.
        /// </summary>
        public void SetUI_CastNum(int cast, bool showChangeAction)
        {
            var castObj = getCastObj();
            if (castObj != null)
            {
                Text castText = castObj.GetComponent<Text>();
                if (castText != null)
                {
                    castText.text = cast + "";
                }
            }
        }

        /// <summary>
        /// Same pattern as the cast number, for life/life_Num.
        /// </summary>
        public void SetUI_HpNum(int curHp, bool showChangeAction)
        {
            var hpObj = getHpObj();
            if (hpObj != null && hpObj.GetComponent<Text>() != null)
            {
                hpObj.GetComponent<Text>().text = curHp + "";
            }
        }

        /// <summary>
        /// Same pattern again, for Attack/Attack_Num.
        /// </summary>
        public void SetUI_AttackNum(int attackNum, bool showChangeAction)
        {
            Transform attackTrans = getAttackObj();
            if (attackTrans != null && attackTrans.GetComponent<Text>() != null)
            {
                attackTrans.GetComponent<Text>().text = attackNum+"";
            }
        }

        /// <summary>
        /// Renders rule text through a CompLabel on cardCanvas/info_Text/info_Text at size 27 with
        /// a 240 width limit, then grows the background to fit the text. The text first goes
        /// through CardRender.ReplaceKeyWordsFormat and is wrapped as a Lbs array for
        /// CreateWithJsonStr. If that throws, the catch prepares the label again and appends the
        /// string as plain text with the same width, alignment, colour and size.
        /// </summary>
        public void SetUI_Info(string info)
        {
            int size = 27; 
            float maxW = 240f; 
            // Any missing level of the path ends the method quietly, leaving the old text in
            // place.
            Transform content = m_Obj.transform.Find("cardCanvas");
            if (content == null)
            {
                return;
            }

            Transform infoBG = content.Find("info_Text");
            if (infoBG == null)
            {
                return;
            }

            Transform infoText = infoBG.Find("info_Text");
            if (infoText == null)
            {
                return;
            }

            info = CardRender.ReplaceKeyWordsFormat(info);

            RectTransform textBGRt = infoBG as RectTransform;
            RectTransform textRt = infoText as RectTransform;

            Color color = Color.black;

            if (DeckUI.GetInstance() == null || DeckUI.GetInstance().HasCard(m_CardData.GetId()))
            { color = MyColor.white2; }
            else { color = MyColor.white2; }

            try
            {
                // A label already on the object is cleared and reused, so repeated calls replace
                // the text rather than adding to it.
                CompLabel textLabel = textRt.GetComponent<CompLabel>();
                if (textLabel == null)
                {
                    textLabel = textRt.gameObject.AddComponent<CompLabel>();
                }
                else
                {
                    textLabel.Clear();
                }
                textLabel.m_MaxLimitWidth = maxW;
                textLabel.m_TextAlignment = TextAlignment.Center;
                textLabel.SetDefaultFont(MFontType.System);
                textLabel.SetDefaultSize(size);
                textLabel.SetDefaultColor(color);
                //前后加花括号和中括号
                string jsonstr = "{\"Lbs\":[" + info + "]}";
                textLabel.CreateWithJsonStr(jsonstr);
            }
            catch (System.Exception)
            {
                CompLabel textLabel = textRt.GetComponent<CompLabel>();
                if (textLabel == null)
                {
                    textLabel = textRt.gameObject.AddComponent<CompLabel>();
                }
                else
                {
                    textLabel.Clear();
                }
                textLabel.m_MaxLimitWidth = maxW;
                textLabel.m_TextAlignment = TextAlignment.Center;
                textLabel.AppendText(info, color, size);
            }

            //宽度一定，让高度变化
            float textBGH = Math.Max((textRt.sizeDelta.y + 40), textBGRt.sizeDelta.y);
            // The height is the text height plus 40, but never less than the background's current
            // height. For a 160-high background, text of 150 gives 190 and text of 100 keeps 160.
            textBGRt.sizeDelta = new Vector2(textBGRt.sizeDelta.x, textBGH);

            //infoBG需要把文本挤下来
            textRt.DOLocalMoveY(textRt.localPosition.y - 90, 0, false);
        }

        /// <summary>
        /// Cuts a rarity or commemorative marker off the name and, for non-hero cards, places the
        /// name and the xiyou badge by name length. A marker counts only after the first character,
        /// because the check is index &gt; 0. The "(稀)" marker is tested first, so when both are
        /// present the badge gets 稀.
        /// </summary>
        public void SetUI_Name(string name)
        {
            Text nameText = getNameObj();
            if (nameText != null)
            {
                RectTransform textRt = (nameText.transform as RectTransform);
                // Example: "ABC(稀)" gives index 3, so the shown text is "ABC" and xiMode is set.
                int xiIndex = name.IndexOf("(稀)");
                int jnIndex = name.IndexOf("(纪念)");
                var tip = textRt.parent.Find("xiyou");
                bool xiMode = false;
                bool nolmalMode = false;
                if (xiIndex > 0)
                {
                    nameText.text = name.Substring(0, xiIndex);
                    xiMode = true;
                }
                else if (jnIndex > 0)
                {
                    nameText.text = name.Substring(0, jnIndex);
                    nolmalMode = true;
                }
                else
                {
                    nameText.text = name;
                }
                // The badge is hidden first and shown again below only for non-hero cards with a
                // marker, so a reused view never keeps an old badge.
                if (tip != null) tip.gameObject.SetActive(false);
                if (m_CardData.GetType() != ECardType.Hero)
                {
                    var showflludefin = nolmalMode || xiMode;
                    var tempnameposiy = -20f;
                    var postionoffset = 60f;

                    // Length sets line spacing, the name's y and the badge's downward offset. Two
                    // characters use 1.1 and 103, three use 1 and 130, four use 0.9 and 143, and
                    // any other length uses 0.77 and 201. With a badge, y rises from -20 to -10 or
                    // 0. Example: a three-character name with a badge sits at y 0, with the badge
                    // at y -130.
                    if (nameText.text.ToString().Length == 2)
                    {
                        nameText.lineSpacing = 1.1f;
                        postionoffset = 103f;
                        if (showflludefin) { tempnameposiy = -10f; }
                    }
                    else if (nameText.text.ToString().Length == 3)
                    {
                        nameText.lineSpacing = 1f;
                        postionoffset = 130f;
                        if (showflludefin) { tempnameposiy = 0f; }
                    }
                    else if (nameText.text.ToString().Length == 4)
                    {
                        tempnameposiy = -10f;
                        nameText.lineSpacing = 0.9f;
                        postionoffset = 143f;
                        // For four characters with a badge, the spacing tightens to 0.77 so the
                        // name leaves room for the badge.
                        if (showflludefin) { nameText.lineSpacing = 0.77f; tempnameposiy = 0f; }
                    }
                    else
                    {
                        tempnameposiy = 0;
                        nameText.lineSpacing = 0.77f;
                        postionoffset = 201f;
                    }

                    nameText.transform.localPosition = new Vector3(0, tempnameposiy, -2);
                    if(showflludefin && tip != null)
                    {
                        tip.gameObject.SetActive(true);
                        if (nolmalMode) UiUtil.SetText(tip, "xi", "纪");
                        if (xiMode) UiUtil.SetText(tip, "xi", "稀");
                        // The badge goes straight below the name by the offset chosen above. z is
                        // -2, the same as the name.
                        tip.localPosition = new Vector3(0, - postionoffset, -2);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the frame image pz_ + set code + level from card/allcard into
        /// cardCanvas/bg/quality. Sets 1 to 4 add a two-letter code and other sets add none.
        /// Example: set 2 with rarity 3 gives pz_fy3, and set 7 gives pz_3.
        /// </summary>
        public void SetUI_Quality(int level)
        {
            var qualityObj = m_Obj.transform.Find("cardCanvas/bg/quality");
            if (qualityObj != null)
            {
                var quality = qualityObj.GetComponent<Image>();
                int setno = m_CardData.m_SetNo;
                string resname = "pz_";
                if (setno == 1)
                    resname += "xl";
                else if (setno == 2)
                    resname += "fy";
                else if (setno == 3)
                    resname += "cz";
                else if (setno == 4)
                    resname += "bt";
                resname += level;

                TextureMgs.GetInstance().LoadTexture("card/allcard", resname, quality);
            }
        }

        /// <summary>
        /// For heroes, levels 1 to 5 pick a fixed label and other levels leave it empty. Creatures
        /// use the secondary-type text. Magic becomes the trigger variant when m_TriggerSkillCount
        /// is above zero. The remaining listed types use localised strings by key, and any other
        /// type shows an empty string.
        /// </summary>
        public void SetUI_TypeText()
        {
            CardData cardData = m_CardData;
            string typeText = "";
            if (cardData.GetType() == ECardType.Hero)
            {
                // A hero's level is the number of its five-element attributes, matching the label
                // strings below.
                switch (m_CardData.GetLevel().m_Value)
                {
                    case 1:
                        typeText = "单五行";
                        break;
                    case 2:
                        typeText = "双五行";
                        break;
                    case 3:
                        typeText = "三五行";
                        break;
                    case 4:
                        typeText = "四五行";
                        break;
                    case 5:
                        typeText = "全五行";
                        break;

                }
            }else if (cardData.GetType() == ECardType.Creature)
            {
                var sndtype = cardData.m_SndType;
                typeText += CreatureCard.GetSndTypeText((ESndType)sndtype);
            }
            else if (cardData.GetType() == ECardType.Magic)
            {
                if(cardData.m_TriggerSkillCount > 0)
                {
                    typeText += Util.GetString("CardType_TriggerMagic");
                }else{
                    typeText += Util.GetString("CardType_Magic");
                }
            }
            else if (cardData.GetType() == ECardType.InstantMagic)
            {
                typeText += Util.GetString("CardType_InstantMagic");
            }
            else if (cardData.GetType() == ECardType.CreatureWeapon)
            {
                typeText += Util.GetString("CardType_CreatureWeapon");
            }
            else if (cardData.GetType() == ECardType.HeroWeapon)
            {
                typeText += Util.GetString("CardType_HeroWeapon");
            }
            var typtext = getTypeTextObj();
            if(typtext != null)
            {
                typtext.text = typeText;
            }
        }

        /// <summary>
        /// Loads the head picture into the RawImage on cardCanvas/head, using the path from
        /// GetUI_HeadTexturePath and the icon card id as the resource name. The head child must
        /// exist, because .gameObject is read on the Find result.
        /// </summary>
        public void SetUI_HeadTexture()
        {
            Transform content = m_Obj.transform.Find("cardCanvas");
            if (content != null)
            {
                string headTrans = "head";

                GameObject headObj = content.Find(headTrans).gameObject;
                if (headObj != null)
                {
                    RawImage head = headObj.GetComponent<RawImage>();
                    string filepath = GetUI_HeadTexturePath(m_CardData);
                    if (!Util.HasFile(filepath))
                    {
                        filepath = GetUI_HeadTexturePath(m_CardData, false);
                    }
                    TextureMgs.GetInstance().LoadTexture(filepath, "" + m_CardData.m_IconCardId, head, headObj);
                }
            }
        }

        /// <summary>
        /// Heroes use the colour of the card looked up by m_IconCardId, and keep their own colour
        /// when that lookup returns null. Other cards always use their own colour.
        /// </summary>
        public ECardColor GetCardColor()
        {
            ECardColor color = m_CardData.GetColor();
            if (m_CardData.GetType() == ECardType.Hero)
            {
                ushort levelcarid = m_CardData.m_IconCardId;
                CardData cardlevelone = CardDataMgr.GetInstance().GetCardData(levelcarid);
                if (cardlevelone != null)
                {
                    color = cardlevelone.GetColor();
                }
            }
            return color;
        }
        /// <summary>
        /// Returns the element suffix for frame image names. Other and unknown colours give "",
        /// which gives names such as "name_0".
        /// </summary>
        public string getResColorName()
        {
            ECardColor color = GetCardColor();
            string resname = "";
            //金木水火土
            switch (color)
            {
                case ECardColor.Gold:
                    resname = "_jin";
                    break;
                case ECardColor.Wood:
                    resname = "_mu";
                    break;
                case ECardColor.Water:
                    resname = "_shui";
                    break;
                case ECardColor.Fire:
                    resname = "_huo";
                    break;
                case ECardColor.Earth:
                    resname = "_tu";
                    break;
                case ECardColor.Other:
                    break;
            }
            return resname;
        }
        /// <summary>
        /// Looks up a path under the card root and loads resName from packName into its Image. A
        /// missing path is skipped without a message.
        /// </summary>
        private void set_MaterialTexture(string gameObjectName, string packName, string resName)
        {
            Transform obj = m_Obj.transform.Find(gameObjectName);
            if (obj != null)
            {
                GameObject ui = obj.gameObject;
                if (ui != null)
                {
                    Image img = ui.GetComponent<Image>();
                    TextureMgs.GetInstance().LoadTexture(packName, resName, img);
                }
            }
        }

        /// <summary>
        /// Frame names carry the colour suffix: a Wood card loads name_mu_0 for cost and name_mu_1
        /// for arrow.
        /// </summary>
        public void SetUI_BGTexture()
        {
            set_MaterialTexture("cardCanvas/bg/cost", "card/allcard", "name" + getResColorName() + "_0");
            set_MaterialTexture("cardCanvas/bg/arrow", "card/allcard", "name" + getResColorName() + "_1");

            Set_BGMode(false);  //中间背景对不同类型的卡片背景显示做区分；
        }
        /// <summary>
        /// Hides both frames, then shows paikuang_skill for magic or weapon cards and paikuang for
        /// other non-hero cards; heroes get neither. Both children are required once bg exists.
        /// </summary>
        public void Set_BGMode(bool isMovingToHand=false)
        {
            if (m_CardData == null)
                return;
            Transform bgTrans = m_Obj.transform.Find("cardCanvas/bg");
            if (bgTrans == null)
                return;
            Transform paikuang = bgTrans.Find("paikuang");

            Transform paikuang_skill = bgTrans.Find("paikuang_skill");
            paikuang.gameObject.SetActive(false);
            paikuang_skill.gameObject.SetActive(false);
            if (m_CardData.GetType() != ECardType.Hero)
            {
                if (m_CardData.IsMagic() || m_CardData.IsWeapon())
                {
                    paikuang_skill.gameObject.SetActive(true);
                }
                else
                {
                    paikuang.gameObject.SetActive(true);
                }
            }
        }



        /// <summary>
        /// Returns null only when cardCanvas is missing. The child path must exist, since reading
        /// .gameObject on a failed Find throws. The getters below follow the same pattern.
        /// </summary>
        public Transform getHpObj()
        {
            Transform content = m_Obj.transform.Find("cardCanvas");
            if(content != null)
            {
                return content.Find("life/life_Num").gameObject.transform;
            }
            return null;
        }

        private Transform getAttackObj()
        {
            Transform content = m_Obj.transform.Find("cardCanvas");
            if (content != null)
            {
                return content.Find("Attack/Attack_Num").gameObject.transform;
            }
            return null;
        }

        /// <summary>
        /// Returns the Text on the inner info object, or null when that object has no Text
        /// component.
        /// </summary>
        private Text getInfoText()
        {
            Transform content = m_Obj.transform.Find("cardCanvas");
            if (content != null)
            {
                GameObject obj = content.Find("info_Text/info_Text").gameObject;
                if (obj != null)
                {
                    return obj.GetComponent<Text>();
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the name Text used by SetUI_Name, which skips all layout when this returns null.
        /// </summary>
        private Text getNameObj()
        {
            Transform content = m_Obj.transform.Find("cardCanvas");
            if (content != null)
            {
                GameObject obj = content.Find("name/name_Text").gameObject;
                if (obj != null)
                {
                    return obj.GetComponent<Text>();
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the Text that SetUI_TypeText writes; null makes that method skip the write.
        /// </summary>
        private Text getTypeTextObj()
        {
            Transform content = m_Obj.transform.Find("cardCanvas");
            if (content != null)
            {
                GameObject obj = content.Find("type/type_Text").gameObject;
                if (obj != null)
                {
                    return obj.GetComponent<Text>();
                }
            }
            return null;
        }
        /// <summary>
        /// Same pattern for the cost number. SetAllCardInfo toggles its parent group.
        /// </summary>
        private Transform getCastObj()
        {
              Transform content = m_Obj.transform.Find("cardCanvas");
            if(content != null)
            {
                return content.Find("cast/cast_Num").gameObject.transform;
            }
            return null;
        }

        /// <summary>
        /// A non-empty m_TexturePath wins; otherwise the path is built from m_IconCardId. Example:
        /// id 120 gives cardtexture/120, or cardtexture/max/120 when isShowMax is set and small is
        /// not. Null card data gives an empty string.
        /// </summary>
        public static string GetUI_HeadTexturePath(CardData cardData, bool small = false,bool isShowMax=false)
        {
            if(cardData == null){
                return "";
            }
            string pathFile = cardData.m_TexturePath;
            if(pathFile == null || pathFile.Equals("") ){
                int tid = cardData.m_IconCardId;
                if (!small){
                    if(isShowMax)
                        pathFile = "cardtexture/max/"+tid;
                    else
                        pathFile = "cardtexture/"+tid;
                }else{
                    pathFile = "cardtexture/"+tid;
                }
            }
            return pathFile;
        }
    }

}
