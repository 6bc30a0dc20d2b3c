/*
 * Keeps one card's scene object in step with its Card model: texts, numbers, textures, frames,
 * highlight, tips, arrows, particle effects and input components. A CardRender wraps an existing
 * GameObject and reaches every part by child path, so many steps are skipped when a path is
 * absent. SetAllCardInfo is the full refresh: it calls SetUI_CardBack, SetCardNumInfo and the
 * other SetUI_ methods, then shows or hides the parts that fit the card type. Effects from special
 * abilities are counted per effect name in m_SpecialAbilityEffectDic, so stacked sources share one
 * effect, and it is hidden only when the last source goes. ReBindCard must run whenever the same
 * object is given another Card, because several components keep their own Card reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace GameDll
{
	/// <summary>
	/// Holds no game state of its own beyond display flags. The Card is the data source, and the
	/// GameObject holds every visual child looked up below.
	/// </summary>
	public class CardRender
	{
		/// <summary>
		/// Root of the card's visual hierarchy. It is set to null by DestroyObject, and most
		/// methods dereference it without a check, so they must not be called after that.
		/// </summary>
		private GameObject m_Obj;
		/// <summary>
		/// Card whose data is drawn. It is public so other code can read it, but ReBindCard is the
		/// only method that also updates the components that cache the card.
		/// </summary>
		public Card m_Card;
		/// <summary>
		/// Arrows added by addArrow while ShowArrow(true) runs. They are kept so that
		/// ShowArrow(false) can remove exactly these arrows from ArrowMark's global set.
		/// </summary>
		private List<ArrowMark> m_Arrows;
		/// <summary>
		/// Preview mesh created on demand by ShowCreaturePreviewMesh. It is destroyed, not hidden,
		/// when the preview is turned off, so it stays null whenever no preview exists.
		/// </summary>
		public GameObject m_previewObj;
		public Transform m_previewEffect;
		/// <summary>
		/// Reference count per particle effect name, maintained by SetCardEffectRef. A value above
		/// zero means at least one active source still wants the effect shown.
		/// </summary>
		public Dictionary<string, int> m_SpecialAbilityEffectDic;
		/// <summary>
		/// Tip object instantiated by ShowUseSkillTips and deleted by HidenUseSkillTips. At most
		/// one exists at a time, because showing deletes the previous one first.
		/// </summary>
		private GameObject m_CardTipObj;
		/// <summary>
		/// useBtn child cached in the constructor. Both EnableScaleUseBtn and the particle effect
		/// in SetUI_ShowSkillBtn use it.
		/// </summary>
		private Transform m_UseBtnTrans;
		/// <summary>
		/// True while the use button is at double size. It lets EnableScaleUseBtn undo exactly one
		/// doubling, so repeated calls cannot grow or shrink the button without limit.
		/// </summary>
		public bool m_IsUseBtnScaled;
		/// <summary>
		/// Set by SetPreviewCard. Preview cards read live values from the scene copy of the card
		/// with the same serial id, use the initial life for display, and load the larger head
		/// texture.
		/// </summary>
		private bool m_isPreviewCard;
		private bool m_bShowKeywordAndBuff;
		/// <summary>
		/// Whether the mini mesh currently shows the token texture. ShowTokenEffect swaps textures
		/// only when this differs from the card flag.
		/// </summary>
		private bool m_isShowingTokenState;
		/// <summary>
		/// Taken from Card.IsFlashCard in the constructor and after that never read from the card
		/// again. It selects gold textures, frames and the gold mini object.
		/// </summary>
		public bool m_isGoldCard;
		/// <summary>
		/// Back id that was last loaded successfully. It is set only inside the load callback, and
		/// SetUI_CardBack skips loading when the wanted id equals it.
		/// </summary>
		private ushort m_CardBackId;
		/// <summary>
		/// Local Y of the info text recorded on the first SetUI_Info call. Every later call moves
		/// the text relative to this value, not to wherever the text currently is.
		/// </summary>
		private float? m_InfoTextBaseY;

		/// <summary>
		/// Plain factory with the same effect as the constructor.
		/// </summary>
		public static CardRender Create(Card card, GameObject go)
		{
			CardRender card_render = new CardRender(card, go);
			return card_render;
		}
		/// <summary>
		/// Wires the use button to the card, attaches CardActionEventReceiver and turns the root
		/// shadow on. A card whose useBtn already has a CardBtnEvent gets that component re-pointed
		/// instead of a second one added.
		/// </summary>
		public CardRender(Card card, GameObject obj)
		{
			m_Obj = obj;
			m_Card = card;
			m_IsUseBtnScaled = false;
			m_UseBtnTrans = m_Obj.transform.Find("useBtn");
            if (m_UseBtnTrans != null)
            {
                var cardbtn = m_UseBtnTrans.gameObject.GetComponent<CardBtnEvent>();
                if (cardbtn == null)
                {
                    var onclick = Util.AddComponent<CardBtnEvent>(m_UseBtnTrans.gameObject);
                    onclick.m_Card = m_Card;
                }
                else
                {
                    cardbtn.m_Card = m_Card;
                }
            }
            m_Arrows = new List<ArrowMark>();
			m_SpecialAbilityEffectDic = new Dictionary<string, int>();
            // AddComponent runs on every construction. Building two CardRenders on the same
            // GameObject therefore attaches this receiver twice.
            m_Obj.AddComponent<CardActionEventReceiver>();
            ShowCardShadow(true);
			// The card can be null here. In that case the gold flag keeps its default of false.
			if (m_Card != null) {
				m_isGoldCard = m_Card.IsFlashCard ();
			}
		}

		/// <summary>
		/// Doubles or halves the use button's local scale, with m_IsUseBtnScaled as the guard. For
		/// example, scale 1 becomes 2 on the first true call, further true calls do nothing, and
		/// one false call returns it to 1.
		/// </summary>
		public void EnableScaleUseBtn(bool scale)
		{
			if (m_UseBtnTrans == null)
				return;

			// An inactive button is left alone and the flag is not changed. A later call after
			// reactivation still sees the old flag.
			if (false == m_UseBtnTrans.gameObject.activeInHierarchy)
				return;

			// A gray button is never enlarged. A request to enlarge a gray button turns into a
			// request to shrink it back, so a button that turns gray while enlarged returns to
			// normal size.
			var sprite = m_UseBtnTrans.Find("Sprite");
			if (sprite != null && sprite.GetComponent<SpriteRenderer>().material.GetFloat("IsGray") == 1)
				scale = false;

		if (scale)
		{
				if (m_IsUseBtnScaled)
					return;

				m_IsUseBtnScaled = true;

				m_UseBtnTrans.transform.localScale = m_UseBtnTrans.localScale * 2;
			}
		else
		{
				if (!m_IsUseBtnScaled)
					return;

                m_IsUseBtnScaled = false;

                m_UseBtnTrans.localScale = m_UseBtnTrans.localScale / 2;

			}
		}

		/// <summary>
		/// Points every component that caches a Card at the new card: the use button handler, each
		/// action handler, its immediate and nested actions, and the three touch components. If
		/// this step is skipped, input on a reused object would act on the old card.
		/// </summary>
		public void ReBindCard(Card card)
		{
			m_Card = card;

			var useBtn = m_Obj.transform.Find("useBtn");
			if (useBtn != null)
			{
				var cardbtn = useBtn.gameObject.GetComponent<CardBtnEvent>();
				if (cardbtn == null)
				{
					var onclick = Util.AddComponent<CardBtnEvent>(useBtn.gameObject);
					onclick.m_Card = m_Card;
				}
				else
				{
					cardbtn.m_Card = m_Card;
				}
			}
			CardActionHandler card_action = m_Obj.GetComponent<CardActionHandler>();

			if (card_action != null)
			{
				card_action.m_Card = card;

				// Only two levels of nested actions are updated. Deeper nesting keeps its old card
				// reference.
				foreach(var action in card_action.m_Actions)
				{
					action.m_Card = card;

					if (action.m_Actions != null)
					{
						foreach (var action4 in action.m_Actions)
						{
							action4.m_Card = card;
						}
					}
				}

				foreach(var action2 in card_action.m_ActionsRightNow)
				{
					action2.m_Card = card;

					if (action2.m_Actions != null)
					{
						foreach (var action3 in action2.m_Actions)
						{
							action3.m_Card = card;
						}
					}
				}
			}

			CardTouchEvent c = Util.GetComponentDelegate(m_Obj.transform, "CardTouchEvent") as CardTouchEvent;

			CardTouchEvent2 c2 = m_Obj.transform.GetComponent<CardTouchEvent2>();

			CardInTableTouchEvent c3 = m_Obj.transform.GetComponent<CardInTableTouchEvent>();

			if (c != null)
				c.m_Card = m_Card;

			if (c2 != null)
				c2.m_Card = m_Card;

			if (c3 != null)
				c3.m_Card = m_Card;
		}

		public GameObject GetObject()
		{
			return m_Obj;
		}

		/// <summary>
		/// Destroys the GameObject and clears the reference. A second call does nothing.
		/// </summary>
		public void DestroyObject()
		{
			if (m_Obj != null)
			{
				UnityEngine.GameObject.Destroy(m_Obj);
				m_Obj = null;
			}
		}

		/// <summary>
		/// Preview cards never show the root shadow. The keyword flag is only read later by
		/// SetAllCardInfo, which shows keyword tips only when both flags are true.
		/// </summary>
		public void SetPreviewCard(bool isPreviewCard, bool bShowKeywordAndBuff = true)
		{
			m_isPreviewCard = isPreviewCard;
			m_bShowKeywordAndBuff = bShowKeywordAndBuff;
			if(isPreviewCard)
				ShowCardShadow(false);
		}
		/// <summary>
		/// Sets shadows on the root and on cardCanvas separately. The icon shadow is off unless
		/// requested, as ShowBattleZoneDragState does when a card is over the battle zone.
		/// </summary>
		public void ShowCardShadow(bool show, bool showIconShadow = false)
		{
			ShowObjShadow(m_Obj.transform, show);
			ShowObjShadow(m_Obj.transform.Find("cardCanvas"), showIconShadow);
		}
		public void ShowObjShadow(Transform objTransform, bool show)
		{
		}

		/// <summary>
		/// Writes the cost, life and attack numbers, the type text and, for heroes, the job name.
		/// Missing life or power in the data hides the matching number instead.
		/// </summary>
		public void SetCardNumInfo()
		{
			CardData data = m_Card.GetCardData ();
			if (data == null)
				return;
			
			CardTag_SkillData tag_skill = null;
			if(m_Card.m_Tag is CardTag_SkillData)
			{
				tag_skill = (CardTag_SkillData)m_Card.m_Tag;
			}

			// Cards carrying an active skill tag stop here: the type text is hidden and cost, life
			// and attack are left as they were.
			if(tag_skill != null && tag_skill.m_SkillData.m_SkillType == ESkillType.Active)
			{
				//主动技能为了显示费用 |2017-6-1
				if (getTypeTextObj() != null)
					getTypeTextObj().gameObject.SetActive(false);
				return;
			}

			int val = data.GetLevel().m_Value;
	
			//cast
			SetUI_CastNum(val ,false);

			if (data.GetLife() != null)
			{

				val = data.GetLife().m_Value;

				// A creature shows its current life rather than the printed value. A preview shows
				// the creature's initial life, so the preview matches the base card, not damage
				// taken in play.
				if(m_Card.ToCreatureCard() != null)
				{
					val = m_Card.ToCreatureCard().GetLife();

					if (m_isPreviewCard)
					{
						val = m_Card.ToCreatureCard().m_InitLife;
					}
				}

				SetUI_HpNum(val,false);
			}
			else
			{
				if(getHpObj() != null)
					getHpObj().transform.gameObject.SetActive(false);
			}

			if (data.GetPower () != null)
			{

				val = data.GetPower().m_Value;

				if (m_Card.ToCreatureCard () != null) {

					val = m_Card.ToCreatureCard().GetPower();
				}

				SetUI_AttackNum(val, false);
			}
			else
			{
				if(getAttackObj() != null)
					getAttackObj().transform.gameObject.SetActive(false);
			}

			SetUI_TypeText();

			// For heroes, a non-empty job name on the controller replaces the card name shown by
			// the name text.
			if (m_Card.GetCardData().GetType() == ECardType.Hero)
			{
				if (m_Card != null && m_Card.GetControler() != null && m_Card.GetControler().m_JobName != "")
				{
					string name2 = m_Card.GetControler().m_JobName;
					SetUI_Name(name2);
				}
				else
				{
					SetUI_Name(data.GetName());
				}
			}
		}
		/// <summary>
		/// Full refresh of the card face. The order matters: the back comes first, then numbers,
		/// rule text, name, then textures and type-specific visibility, with keyword tips last. If
		/// any step throws, the catch still writes the rule and name and logs the error.
		/// </summary>
		public void SetAllCardInfo()
		{
			try 
			{
				SetUI_CardBack(null);
				
				CardData data = m_Card.GetCardData ();
				if (data == null)
					return;

				SetCardNumInfo ();

				CardTag_SkillData tag_skill = null;
				if(m_Card.m_Tag is CardTag_SkillData)
				{
					tag_skill = (CardTag_SkillData)m_Card.m_Tag;
				}

				// isShowBtn is false only for cards tagged with an active skill. For those, the
				// cost, attack and life blocks are hidden below.
				bool isShowBtn = false;
				if(tag_skill == null || tag_skill.m_SkillData.m_SkillType != ESkillType.Active)
				{
					isShowBtn = true;
				}

				string rule = data.GetRule();
				// A non-empty skill text or skill display name from the tag replaces the card's
				// own rule text or name.
				if (tag_skill != null && !string.IsNullOrEmpty(tag_skill.m_SkillData.m_Text))
				{
					rule = tag_skill.m_SkillData.m_Text;
				}

				SetUI_Info(rule);


				string name = data.GetName();

				if(tag_skill != null && !string.IsNullOrEmpty(tag_skill.m_SkillData.m_ShowCardName))
				{
					name = tag_skill.m_SkillData.m_ShowCardName;
				}
				
				SetUI_Name(name);
				SetUI_ShowSkillBtn(false);
				SetUI_MiniHeadTexture();
				
				// Heroes get quality -1 and skip head, gold and name background textures. The
				// quality node is hidden for heroes further down anyway.
				if (m_Card.GetCardData().GetType() == ECardType.Hero)
				{
					SetUI_Quality(-1);
				} else
				{
					SetUI_Quality(data.GetRarity ());

					if(m_isGoldCard)
					{
						SetUI_GoldHeadMaterial();
					}
					else
					{
						SetUI_HeadTexture();
					}

					// The name background is set when no deck UI exists or the deck UI owns this
					// card. Otherwise it is left unchanged.
					if(DeckUI.GetInstance() == null || DeckUI.GetInstance().HasCard(data.GetId()))
					{
						SetUI_BGTexture();
					}
				}
				
				if (m_Card.GetCardData ().GetType () == ECardType.Hero) 
				{
					// A hero preview looks up the live hero by serial id to show its job name.
					// Without a scene, SetCardNumInfo has already set the name.
					if(Scene.Get()!=null ){
						if(m_isPreviewCard)
						{
							Card outheroCard = Scene.Get().GetCardBySerialId(m_Card.m_SerialId);
							if (outheroCard != null && outheroCard.GetControler() != null && outheroCard.GetControler().m_JobName != "")
							{
								 
								string name2 = outheroCard.GetControler().m_JobName;
								SetUI_Name(name2);
							}
						}else if(m_Card.GetControler() != null && m_Card.GetControler().m_JobName != "")
						{
							string name2 = m_Card.GetControler().m_JobName;
							SetUI_Name(name2);
						}
					}
					// The parent of each number node is toggled, so the whole cost, attack or life
					// block, including its background, appears or disappears.
					if (getCastObj() != null)
						getCastObj().transform.parent.gameObject.SetActive (false);
					if (getAttackObj() != null)
						getAttackObj().transform.parent.gameObject.SetActive (false);
					
					if (getHpObj() != null)
						getHpObj().transform.parent.gameObject.SetActive (isShowBtn);

					var quality = m_Obj.transform.Find("otherMesh/quality");
					if (quality != null)
						quality.gameObject.SetActive (false);
				}
				else if (m_Card.GetCardData ().GetType () == ECardType.Creature) {
					if (getCastObj() != null)
						getCastObj().transform.parent.gameObject.SetActive (isShowBtn);
					if (getAttackObj() != null)
						getAttackObj().transform.parent.gameObject.SetActive (isShowBtn);

					if (getHpObj() != null)
						getHpObj().transform.parent.gameObject.SetActive (isShowBtn);

					var hp_atk = m_Obj.transform.Find("otherMesh/card_Att_Hp");
					if (hp_atk != null)
						hp_atk.gameObject.SetActive (true);

				// The creature and magic type markers exclude each other. Weapons use the magic
				// marker.
				UiUtil.SafeActiveObject(m_Obj.transform.Find("otherMesh/type_create"), true);
				UiUtil.SafeActiveObject(m_Obj.transform.Find("otherMesh/type_magic"), false);

				}
				else if (m_Card.GetCardData ().GetType () == ECardType.Magic ||
					m_Card.GetCardData ().GetType () == ECardType.InstantMagic) {
					if (getCastObj() != null)
						getCastObj().transform.parent.gameObject.SetActive (isShowBtn);
					if (getHpObj() != null)
						getHpObj().transform.parent.gameObject.SetActive (false);
					if (getAttackObj() != null)
						getAttackObj().transform.parent.gameObject.SetActive (false);

					var hp_atk = m_Obj.transform.Find("otherMesh/card_Att_Hp");
					if (hp_atk != null)
						hp_atk.gameObject.SetActive (false);

				UiUtil.SafeActiveObject(m_Obj.transform.Find("otherMesh/type_create"), false);
				UiUtil.SafeActiveObject(m_Obj.transform.Find("otherMesh/type_magic"), true);
				}else if (m_Card.GetCardData ().GetType () == ECardType.CreatureWeapon ||
					m_Card.GetCardData ().GetType () == ECardType.HeroWeapon) 
				{
					if (getCastObj() != null)
						getCastObj().transform.parent.gameObject.SetActive (isShowBtn);
					if (getHpObj() != null)
						getHpObj().transform.parent.gameObject.SetActive (false);
					if (getAttackObj() != null)
						getAttackObj().transform.parent.gameObject.SetActive (false);

					var hp_atk = m_Obj.transform.Find("otherMesh/card_Att_Hp");
					if (hp_atk != null)
						hp_atk.gameObject.SetActive (false);
					
					UiUtil.SafeActiveObject(m_Obj.transform.Find ("otherMesh/type_create"), false);
					UiUtil.SafeActiveObject(m_Obj.transform.Find ("otherMesh/type_magic"), true);

					//武器
					bool isHeroWeapon = m_Card.GetCardData ().GetType () == ECardType.HeroWeapon;

					UiUtil.SafeActiveObject(m_Obj.transform.Find ("Small/weaponSmall/heroweaponSmall"), isHeroWeapon);
					UiUtil.SafeActiveObject(m_Obj.transform.Find ("Small/weaponSmall/weaponSmall"), !isHeroWeapon);

					if (isHeroWeapon && m_isGoldCard) {
						set_MaterialTexture("Small/weaponSmall/heroweaponSmall", "card/allcard", "GoldHeroEquip");
					}
				}
				ShowKeyWordTips(m_isPreviewCard && m_bShowKeywordAndBuff);
			}
			catch (Exception e) 
			{				
				CardData carddata = m_Card.GetCardData();

				string name = "";

				if (carddata != null)
				{
					name = carddata.GetName();
					string rule = carddata.GetRule();
					SetUI_Info(rule);

					string m_name = carddata.GetName();
					SetUI_Name(m_name);
				}
				Debug.LogError("设置卡片信息错误 " + e.Message + " Name " + name);
			}
		}


		/// <summary>
		/// Returns the highlight child to toggle. When the card's Small mesh for its render type is
		/// active, that is head/bailight inside it; otherwise it is bailight directly under the
		/// root. It returns null without a card or when the Small root is missing.
		/// </summary>
		public Transform GetHighLightTrans()
		{
            if (m_Card != null && m_Obj.transform != null)
			{
				ECardRenderType render = CardRenderCreator.GetCardRenderType(m_Card);
				string childStr = "head";

				// The render type picks the Small child: creatureSmall, one of two weapon meshes,
				// heroSmall, or "head" for any other type.
				if(render == ECardRenderType.Creature)
				{
					childStr = "creatureSmall";
				}
				else if (render == ECardRenderType.Weapon)
				{
					
					if (m_Card.GetCardData ().IsHeroWeapon ()) {
						childStr = "weaponSmall/heroweaponSmall";
					} else
					{
						childStr = "weaponSmall/weaponSmall";
					}
				}
				else if (render == ECardRenderType.Hero)
				{
					childStr = "heroSmall";
				}

				var smallRoot = m_Obj.transform.Find("Small");
				if (smallRoot == null)
					return null;
				
				var meshChild = smallRoot.Find(childStr);
				if(meshChild != null && meshChild.gameObject.activeInHierarchy)
				{
					var m_head = meshChild.Find("head").gameObject;
					if(m_head != null)
					{
						var bailight = m_head.transform.FindChild("bailight");
						return bailight;
					}
				}

				var otherMesh = m_Obj.transform;

				if (otherMesh == null)
					return null;
				
				
				var trans_hightlight = otherMesh.FindChild("bailight");
				return trans_hightlight;

			}
			return null;
		}

		/// <summary>
		/// Activates the highlight object and switches only its renderer. Turning the highlight off
		/// keeps the object active but invisible.
		/// </summary>
		public void SetHighLight(bool ishighlight)
		{
			var trans = GetHighLightTrans ();

			if(trans != null)
			{
				trans.gameObject.SetActive(true);

				trans.gameObject.GetComponent<MeshRenderer>().enabled = ishighlight;
			}
		}

		public void SetHighLightColor(Color color)
		{
            var trans = GetHighLightTrans();
            if (trans != null)
			{
                // Reading .material gives this renderer its own material instance, so the colour
                // change affects only this card.
                trans.gameObject.GetComponent<MeshRenderer>().material.color = color;
			}
		}

		/// <summary>
		/// Writes the cost number and optionally punches its scale. The punch runs only in mini
		/// state; see doAction.
		/// </summary>
		public void SetUI_CastNum(int cast ,bool showChangeAction)
		{

			var ui = getCastObj ();

			if (ui != null)
			{
				var text = ui.GetComponent<Text>();
				if (text != null)
					text.text = cast + "";
				
				if (showChangeAction)
				{
					doAction(ui.transform);
				}
			}
		}

		/// <summary>
		/// Adds delHp to the number currently shown, not to a model value, and returns the result.
		/// It returns 100 when there is no life node or text. For example, shown "3" with delHp 2
		/// gives 5; with an initial life of 4 the text turns green, while 4 stays white and
		/// anything lower turns red.
		/// </summary>
		public int SetUI_HpAddNum(int delHp ,bool showChangeAction)
		{
			int curHpNum = 100;
			var ui = getHpObj ();

			if (ui != null)
			{
				var text = ui.GetComponent<Text> ();
				if (text != null)
				{
					// int.Parse throws if the shown text is not a plain integer, for example the
					// "?" some cost texts use.
					curHpNum = int.Parse (text.text) + delHp;

					//加血减血颜色
					Color curColor = Color.white;
					if (m_Card != null && m_Card.m_CardData != null && m_Card.ToCreatureCard() != null)
					{
						int inithp = m_Card.ToCreatureCard().m_InitLife;
						if (curHpNum > inithp)
							curColor = Color.green;
						else if (curHpNum < inithp)
							curColor = Color.red;
					}

					text.text = curHpNum + "";
					text.color = curColor;
					// The outline takes the same colour as the text, so both always change
					// together.
					ui.GetComponent<Outline>().effectColor = curColor;
				}

				if (showChangeAction)
				{
					doAction(ui.transform);
				}
			}

			return curHpNum;
		}

		/// <summary>
		/// Same colouring as SetUI_HpAddNum, but sets an absolute value. On a hero in the battle
		/// zone, getHpObj returns the table life number, so this updates the table display.
		/// </summary>
		public void SetUI_HpNum(int curHp,bool showChangeAction)
		{

			var ui = getHpObj ();
			
			if (ui != null)
			{
				var text = ui.GetComponent<Text>();
				if (text != null)
				{
					//加血减血颜色
					Color curColor = Color.white;
					if (m_Card != null && m_Card.m_CardData != null && m_Card.ToCreatureCard() != null)
					{
						int inithp = m_Card.ToCreatureCard().m_InitLife;
						if (curHp > inithp)
							curColor = Color.green;
						else if (curHp < inithp)
							curColor = Color.red;
					}

					text.text = curHp + "";
					text.color = curColor;
					ui.GetComponent<Outline>().effectColor = curColor;
				}

				if (showChangeAction)
				{
					doAction(ui.transform);
				}
			}
		}

		/// <summary>
		/// Like SetUI_HpAddNum for attack, but it compares against the printed power in the card
		/// data rather than an initial value, and it returns nothing.
		/// </summary>
		public void SetUI_AttackAddNum(int delHp ,bool showChangeAction)
		{
			var ui = getAttackObj ();
			
			if (ui != null)
			{
				var text = ui.GetComponent<Text> ();

				if (text != null)
				{
					int curNum = int.Parse (text.text) + delHp;

					//加血减血颜色
					Color curColor = Color.white;
					// The colour stays white when the card data has no power value.
					if (m_Card != null && m_Card.m_CardData != null && m_Card.m_CardData.GetPower() != null)
					{
						if (curNum > m_Card.m_CardData.GetPower().m_Value)
							curColor = Color.green;
						else if (curNum < m_Card.m_CardData.GetPower().m_Value)
							curColor = Color.red;
					}

					text.text = curNum + "";
					text.color = curColor;
					ui.GetComponent<Outline>().effectColor = curColor;
				}

				if (showChangeAction)
				{
					doAction(ui.transform);
				}
			}
		}

		public void SetUI_AttackNum(int attackNum , bool showChangeAction)
		{
			var ui = getAttackObj ();
			
			if (ui != null)
			{
				var text = ui.GetComponent<Text> ();

				if (text != null)
				{
					//加血减血颜色
					Color curColor = Color.white;
					if (m_Card != null && m_Card.m_CardData != null && m_Card.m_CardData.GetPower() != null)
					{
						if (attackNum > m_Card.m_CardData.GetPower().m_Value)
							curColor = Color.green;
						else if (attackNum < m_Card.m_CardData.GetPower().m_Value)
							curColor = Color.red;
					}

					text.text = attackNum + "";
					text.color = curColor;
					ui.GetComponent<Outline>().effectColor = curColor;
				}

				if (showChangeAction)
				{
					doAction(ui.transform);
				}
			}
		}

		//设置卡牌说明
		private static string ParseBlodKeyWords(string info,string world)
		{
            // Double quotes become single quotes so the text cannot end a quoted label value
            // early.
            info = info.Replace("\"", "'");

            string rs = info;

            int fixSize = 0;
            // Text already in label form, for example from an earlier keyword pass, keeps its
            // shape. Its SZ size, if present, is copied onto every split label.
            if (rs.StartsWith("{"))
            {
                string szstr = CompLabel.GetJsonFormatVal(rs, 0, "SZ");
                if (szstr != null)
                {
                    int.TryParse(szstr, out fixSize);
                }
            }
            else
            {
                rs = "{ 'T':'" + rs + "'}";
            }

            string res = "";
            int worldlength = world.Length;
            // Each pass cuts the text before the keyword into a closed label, adds the bold
            // keyword label, and reopens a label for the rest. The loop ends when the rest no
            // longer contains the keyword.
            while (rs.Contains(world))
            {
                int pos = rs.IndexOf(world);
                if (pos >= 0)
                {
                    string s1 = rs.Substring(0, pos);
                    res += s1 + "'},";
                    if (fixSize <= 0)
                    {
                        res += "{ 'T':'" + world + "','B':'1'}";
                    }
                    else
                    {
                        res += "{ 'T':'" + world + "','B':'1','SZ':'" + fixSize + "'}";
                    }
                    if (pos + worldlength >= rs.Length)
                    {
                        break;
                    }
                    else
                    {
                        if (fixSize <= 0)
                        {
                            rs = ",{'T':'" + rs.Substring(pos + worldlength);
                        }
                        else
                        {
                            rs = ",{'SZ':'" + fixSize + "','T':'" + rs.Substring(pos + worldlength);
                        }
                        
                    }
                }
            }
			res += rs;

			return res;
		}

		/// <summary>
		/// Applies ParseBlodKeyWords once per keyword found in the text. After the first pass the
		/// string starts with "{", so later passes keep it in label form instead of wrapping it
		/// again.
		/// </summary>
		public static string ReplaceKeyWordsFormat(string info)
		{
			string res = info;
			List<string> arrKeyWord = new List<string> ();
			checkKeyWordTips(res, ref arrKeyWord);
			Dictionary<string,Util.KeyWord> keywords = Util.GetKeyWordList();
			foreach (var keyword in arrKeyWord)
			{
                res = ParseBlodKeyWords(res, keywords[keyword].m_key);
			}
			return res;
		}
		/// <summary>
		/// Renders rule text through a CompLabel with width 240, size 27 and centred alignment. It
		/// then grows the background to fit and shifts the text down. If the label JSON fails to
		/// parse, the same text is appended as plain text instead.
		/// </summary>
		public void SetUI_Info(string info)
		{
            int sizenormal = 27;
            float WidthNormal = 240;

            var cardcanvasobj = m_Obj.transform.Find("cardCanvas");
            if (cardcanvasobj == null)
                return;
            var ui = cardcanvasobj.Find("info_Text");
            if (ui == null)
                return;
            var texttrans = ui.Find("info_Text");
            if (texttrans == null)
                return;

			info = ReplaceKeyWordsFormat(info);

            RectTransform rect_bg = ui as RectTransform;
            RectTransform rect_text = texttrans as RectTransform;

            Color normalcolor = Color.black;
				
				if(DeckUI.GetInstance() == null || DeckUI.GetInstance().HasCard(m_Card.m_CardData.GetId()))
				{
					normalcolor = MyColor.white2;
				}
				else
				{
					normalcolor = MyColor.white2;
				}

			try
			{
				CompLabel complabel = texttrans.GetComponent<CompLabel>();
				if (complabel == null)
				{
					complabel = texttrans.gameObject.AddComponent<CompLabel>();
				}
				else
				{
					complabel.Clear();
				}
				complabel.m_MaxLimitWidth = WidthNormal;
                complabel.m_TextAlignment = TextAlignment.Center;
				complabel.SetDefaultFont(MFontType.System);
				complabel.SetDefaultSize(sizenormal);
				complabel.SetDefaultColor(normalcolor);
				// The label list becomes {"Lbs":[...]}. Text without keywords is still wrapped by
				// ParseBlodKeyWords? No: text without keywords stays as it was, so
				// CreateWithJsonStr may throw and the catch path draws it as plain text.
				string jsonstr = "{\"Lbs\":[" + info + "]}";
				complabel.CreateWithJsonStr(jsonstr);
			}
			catch (Exception e)
			{
				CompLabel complabel = texttrans.GetComponent<CompLabel>();
				if (complabel == null)
				{
					complabel = texttrans.gameObject.AddComponent<CompLabel>();
				}
				else
				{
					complabel.Clear();
				}
				complabel.m_MaxLimitWidth = WidthNormal;
                complabel.m_TextAlignment = TextAlignment.Center;
				complabel.AppendText(info, normalcolor, sizenormal, false, false);
			}

            // The background only grows, never shrinks. For example, text height 200 against a 180
            // background gives 240, while text height 100 leaves the background at 180.
            float height = Mathf.Max(rect_text.sizeDelta.y + 40, rect_bg.sizeDelta.y);

            rect_bg.sizeDelta = new Vector2(rect_bg.sizeDelta.x, height);

            
            // A zero-length tween places the text 90 below the position it had on the first
            // call, so calling this again does not move it further.
            if (!m_InfoTextBaseY.HasValue)
                m_InfoTextBaseY = texttrans.localPosition.y;
            texttrans.DOLocalMoveY(m_InfoTextBaseY.Value - 90, 0);
		}

		//设置卡牌名字
		public void SetUI_Name(string name)
		{
			var nameObj = getNameObj ();
			
			if (nameObj != null) {
				var cardnametrans = nameObj.transform as RectTransform;

				int xi = name.IndexOf("(稀)");
				int ji = name.IndexOf("(纪念)");

				Transform otherdes = cardnametrans.parent.transform.Find("xiyou");
				bool find_xi = false;
				bool find_ji = false;
				
				if (xi > 0)
				{
					nameObj.text = name.Substring(0, xi);
					find_xi = true;
				}
				else if (ji > 0)
				{
					nameObj.text = name.Substring(0, ji);
					find_ji = true;
				}
				else
				{
					nameObj.text = name;
				}

				if (otherdes != null)
					otherdes.gameObject.SetActive(false);

				// xiyou is hidden first and shown again only when a marker was found, so a renamed
				// card never keeps a stale marker.
				if (find_ji || find_xi)
				{
					if (otherdes != null)
					{
						otherdes.gameObject.SetActive(true);
					if (find_ji)
						UiUtil.SetText(otherdes, "xi", "纪");
					if (find_xi)
						UiUtil.SetText(otherdes, "xi", "稀");
					}
				}
				
				// Layout is recalculated after every name change, because position and spacing
				// depend on the length of the new text.
				_SetCardNameTextSizeAndFont(false);
			}
		}

		//设置卡牌品质
		public void SetUI_Quality(int level)
		{
			var quality = m_Obj.transform.Find("otherMesh/quality/card_pingzhi");
			if (quality != null)
			{
				var render = quality.GetComponent<MeshRenderer>();
				int cardsetno = m_Card.GetCardData().m_SetNo;

				string resname = "pz_";

				if(cardsetno == 1)
				{
					resname += "xl";
				}
				else if(cardsetno == 2)
				{
					resname += "fy";
				}
				else if(cardsetno == 3)
				{
					resname += "cz";
				}
				else if(cardsetno == 4)
				{
					resname += "bt";
				}
				resname += level.ToString();
				TextureMgs.GetInstance().LoadTexture("card/allcard", resname, render);

			}

			var UI_Xilian = m_Obj.transform.Find("otherMesh/quality/pz_fy");
			var UI_Fengyun = m_Obj.transform.Find("otherMesh/quality/pz_kt");
			var UI_Wutu = m_Obj.transform.Find("otherMesh/quality/pz_yl");
			var UI_Wutu_hero = m_Obj.transform.Find("otherMesh/quality/pz_bt");

			// Only UI_Xilian is null-checked. The other three badges are assumed to exist whenever
			// it does.
			if (UI_Xilian != null)
			{

				UI_Xilian.gameObject.SetActive(false);
				UI_Fengyun.gameObject.SetActive(false);
				UI_Wutu.gameObject.SetActive(false);
				UI_Wutu_hero.gameObject.SetActive(false);
				
				int cardsetno = m_Card.GetCardData().m_SetNo;

				if(cardsetno == 1)
				{
					UI_Fengyun.gameObject.SetActive(true);
				}
				else if(cardsetno == 2)
				{
					UI_Wutu.gameObject.SetActive(true);
				}
				else if(cardsetno == 3)
				{
					UI_Xilian.gameObject.SetActive(true);
				}
				else if(cardsetno == 4)
				{
					UI_Wutu_hero.gameObject.SetActive(true);
				}
			}
		}

		//设置卡背
		public void SetUI_CardBack(CardZone zone = null)
		{
			ushort CardBackId = 1;
			if (Scene.Get() != null) {
                CardBackId = Scene.Get().GetOpponentFighter().m_UseCardBackId;
                if (zone != null)
                {
                    CardBackId = zone.GetFighter().m_UseCardBackId;
                }
                else if(m_Card.GetControler() != null)
                {
                    CardBackId = m_Card.GetControler().m_UseCardBackId;
                }
            }
			else if (Player.GetLocalPlayer () != null) {
                CardBackId = Player.GetLocalPlayer().m_OwnCards.m_UseCardBackId;
            }

			if (m_CardBackId == CardBackId)
				return;
			
			var pTrans = m_Obj.transform.Find("otherMesh/bg/Bg");
			if (pTrans != null)
			{
				var render = pTrans.GetComponent<MeshRenderer>();
				// The loaded object replaces Bg. It copies Bg's parent, position, name and active
				// state, is rotated 180 degrees on X, and Bg is then destroyed. Because it takes
				// the name Bg, the next call finds the new back.
				CardRenderCreator.LoadCardBackObj(CardBackId, new OnClickHandlerParameter((obj) => 
				{
                    m_CardBackId = CardBackId;

					obj.transform.SetParent(pTrans.parent, false);
					obj.transform.localPosition = pTrans.localPosition;		
					obj.transform.localEulerAngles = new Vector3(180, 0, 0);
					obj.name = pTrans.name;	
					obj.SetActive(pTrans.gameObject.activeSelf);
					// The sweep child is active only outside a battle scene, and the edge child is
					// always off.
					UiUtil.SafeActiveObject(obj.transform.Find("saoguang01"), (Scene.Get() == null));
					UiUtil.SafeActiveObject(obj.transform.Find("edge"), false);
					Util.SafeDestroyObject(pTrans.gameObject);


					var dummyRenderer = m_Obj.transform.Find("otherMesh/bg/dummyBg");
					if (dummyRenderer != null)
					{
						// dummyBg gets the same texture. HidenCastHpAttackAtBackState shows
						// dummyBg when the face is hidden.
						dummyRenderer.GetComponent<MeshRenderer>().material.mainTexture = obj.transform.Find("Bg").GetComponent<MeshRenderer>().material.mainTexture;
					}
				}));
			}
		}

		//设置卡牌类型文字
		public void SetUI_TypeText()
		{
			CardData carddata = m_Card.m_CardData;
			string typetext = "";
			if (carddata.GetType () == ECardType.Hero)
			{
				switch (m_Card.m_CardData.GetLevel().m_Value)
				{
				case 1:
					typetext = "单五行";
					break;
				case 2:
					typetext = "双五行";
					break;
				case 3:
					typetext = "三五行";
					break;
				case 4:
					typetext = "四五行";
					break;
				case 5:
					typetext = "全五行";
					break;
				default:
					break;
				}
			} else if (carddata.GetType () == ECardType.Creature) {
				//生物
				int sndtype = carddata.m_SndType;
				if (m_Card.ToCreatureCard() != null)
					sndtype = m_Card.ToCreatureCard().GetSndType();
				typetext += CreatureCard.GetSndTypeText((ESndType) sndtype);
			}
			else if (carddata.GetType() == ECardType.Magic)
			{
				// A magic card with at least one trigger skill gets the trigger-magic label
				// instead of the plain magic label.
				if (carddata.m_TriggerSkillCount > 0)
					typetext += Util.GetString("CardType_TriggerMagic");
				else
					typetext += Util.GetString("CardType_Magic");
			}
			else if (carddata.GetType() == ECardType.InstantMagic)
				typetext += Util.GetString("CardType_InstantMagic");
			else if (carddata.GetType () == ECardType.CreatureWeapon)
				typetext += Util.GetString("CardType_CreatureWeapon");
			else if (carddata.GetType() == ECardType.HeroWeapon)
				typetext += Util.GetString("CardType_HeroWeapon");
				
			var ui = getTypeTextObj ();
			if (ui != null)
			{
                ui.text = typetext;
            }
		}

		//设置图标
		public void SetUI_ShowSkillBtn(bool isShow)
		{
			if (Scene.Get() == null)
				return;
			
			bool isCanUseSkill = false;
			int castcost = 0;
			
			// Only creatures that have active skills can show the button. Weapons are turned off
			// further below as well.
			if (m_Card.ToWeaponCard() == null && m_Card.ToCreatureCard() == null)
			{
				isShow = false;
			}
			else
			{
				if (m_Card.ToCreatureCard () != null) {
					if (m_Card.ToCreatureCard ().GetActiveSkillCount () == 0) {
						isShow = false;
					}
				}
			}
			
			if (m_Card.ToCreatureCard () != null)
			{
				CreatureCard creature = m_Card.ToCreatureCard();
				if (creature != null)
				{
					int count = creature.GetActiveSkillCount();
					for (int i = 0;i < count;i++)
					{
						bool isCurSkillActive = false;
						GetSkillData skillGet = creature.m_GetActiveSkills[i];
						// The last argument tells CanUseActiveSkill whether the card belongs to
						// the opponent. For a hero, only skills whose source is this card make the
						// button usable.
						if (SkillSelectPanel.CanUseActiveSkill(creature, skillGet, m_Card.GetControler() == Scene.Get().GetOpponentFighter()))
						{
							if (m_Card.m_isHero)
							{
								if (skillGet.GetSourceCard() == m_Card)
								{
									//技能可用
									isCanUseSkill = true;
								}
							}
							else
							{
								//技能可用
								isCanUseSkill = true;
							}
							
							isCurSkillActive = true;
						}

                        if (m_Card.m_isHero)
                        {
                            if (skillGet != null)
                            {
                                // Bit 2 of m_ValueFromType marks skills granted through the hero,
                                // and those show their effect on the source hero card. The & here
                                // is a non-short-circuit bool and, so the effect shows only when
                                // isShow and this skill's usability are both true.
                                if ((skillGet.m_ValueFromType & 2) > 0)
                                {
                                    Card heroCard = SceneMgr.GetInstance().m_Scene.GetCardBySerialId(skillGet.m_SourceCardSerialId);
                                    if (heroCard != null)
                                    {
                                        ParticleSystemMgr.ShowEffect(heroCard.GetTransform(),
                                        ParticleConfig.ParticleType_HeroZBSkillCanUse, isShow & isCurSkillActive);
                                    }
                                }

                                // castcost is overwritten on each loop pass, so with several
                                // skills the cost of the last matching one is shown.
                                if(skillGet.GetSourceCard() == m_Card)
				                {
                                    //显示主动技能花费
				                    castcost = SkillSelectPanel.GetActiveSkillManaCast(creature.GetControler(),
				                    creature, skillGet.GetActiveSkillData().m_ActiveConditions);
				                }
                            }
						}
						else
						{
                            if (skillGet != null)
                            {
                                if (SceneMgr.GetInstance().m_Scene.GetCardBySerialId(skillGet.m_SourceCardSerialId) != null)
                                {
                                    ParticleSystemMgr.ShowEffect(m_UseBtnTrans,
                                        ParticleConfig.ParticleType_CreatureSkillCanUse, isShow & isCurSkillActive);
                                }

                                //显示主动技能花费
                                castcost = SkillSelectPanel.GetActiveSkillManaCast(creature.GetControler(),
                                creature, skillGet.GetActiveSkillData().m_ActiveConditions);
                            }

						}
					}
				}
			}
			else if (m_Card.ToWeaponCard () != null)
			{
				isShow = false;
			}
			
			// For heroes the cost and icon live on the table, not on the card. After updating
			// them, isShow is forced false so the card's own button stays hidden. A negative cost
			// is shown as "?".
			if (m_Card.m_isHero)
			{
				if (Scene.Get().m_GameScene != null)
				{
					if (m_Card.GetControler() != Scene.Get().GetLocalFighter())
					{
						isShow = false;
					}

					Scene.Get().m_GameScene.UpdateSkillIcon(isShow & isCanUseSkill);

					//英雄卡主动技能的花费
					var skillCast = Scene.Get().m_GameScene.m_TableRoot.Find("TabelCanvas/down/SkillCastBg/SkillCast");
					if (skillCast != null)
					{
						skillCast.parent.gameObject.SetActive(isShow & isCanUseSkill);
						if (isCanUseSkill)
							skillCast.GetComponent<Text>().text = castcost >= 0 ? castcost.ToString() : "?";
					}

					isShow = false;
				}
			}
			
			// The local player sees useBtn; the opponent's cards show OppoSkillMark instead. The
			// mark is grayed through the IsGray material value, 1 when no skill is usable.
			bool bIsLocalPlayer = m_Card.GetControler() == Scene.Get().GetLocalFighter();
			
			var imgIcon = m_Obj.transform.Find("useBtn");
			if (imgIcon != null)
			{
				if (bIsLocalPlayer)
				{
					imgIcon.gameObject.SetActive(isShow);
					
					UiUtil.SafeActiveObject(imgIcon.Find("Canvas/Image"), isCanUseSkill);
					UiUtil.SafeActiveObject(imgIcon.Find("Canvas/ImageGray"), !isCanUseSkill);
			
						var skillCast = imgIcon.Find("Canvas/Text");
						if (skillCast != null)
						{
							skillCast.gameObject.SetActive(isCanUseSkill);
							skillCast.GetComponent<Text>().text = castcost >= 0 ? castcost.ToString() : "?";
						}
				}
				else
				{
					imgIcon.gameObject.SetActive(false);
				}
			}
			
			var oppoMarkt = m_Obj.transform.Find("Small/creatureSmall/OppoSkillMark");

			if (oppoMarkt != null)
			{
				if (!bIsLocalPlayer)
				{
					oppoMarkt.gameObject.SetActive(isShow);
					oppoMarkt.gameObject.GetComponent<SpriteRenderer>().material.SetFloat("IsGray", isCanUseSkill?0:1);
				}
				else
				{
					oppoMarkt.gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Loads the large head image into headBorder/head. A preview first tries the max-size path
		/// and falls back to the normal path when that file does not exist.
		/// </summary>
		public void SetUI_HeadTexture()
		{
			var headBorder = m_Obj.transform.Find("headBorder");
			if(headBorder != null)
			{
				ECardRenderType render = CardRenderCreator.GetCardRenderType(m_Card);
				string childStr = "head";
				
				var m_head = headBorder.Find(childStr).gameObject;
				if(m_head != null)
				{
					Renderer m_Icon = m_head.GetComponent<Renderer>();
					
					string path = GetUI_HeadTexturePath(m_Card.GetCardData(),false,m_isPreviewCard);

					if (!Util.HasFile(path))
					{
						path = GetUI_HeadTexturePath(m_Card.GetCardData(),false,false);						
					}	
					TextureMgs.GetInstance().LoadTexture(path, m_Card.GetCardData().m_IconCardId + "", m_Icon, m_head);
				}
			}
		}
		/// <summary>
		/// Starts two loads into the same head renderer: a shared default gold image, then the
		/// card's own gold image. Each completion callback calls SetUI_HeadTexture.
		/// </summary>
		public void SetUI_GoldHeadMaterial()
		{
			var headBorder = m_Obj.transform.Find("headBorder");
			if(headBorder != null)
			{
				string childStr = "head";
				
				var m_head = headBorder.Find(childStr).gameObject;
				if(m_head != null)
				{
					Renderer m_Icon = m_head.GetComponent<Renderer>();
					
					ushort uCardID = m_Card.GetCardData().m_IconCardId;
					string path = "card/gold" + "/" + uCardID;
					string goldSrcResName =  uCardID + "_" + "Cold";

					{
						//默认加载一个黑色统一头像
						TextureMgs.GetInstance().LoadTexture("card/gold" + "/" + "1000", "1000" + "_" + "Cold", m_Icon, m_head, ()=>
							{
								SetUI_HeadTexture();
							}); 
						//真正的皮肤头像
						TextureMgs.GetInstance().LoadTexture(path, goldSrcResName, m_Icon, m_head, 
						()=>
						{
							SetUI_HeadTexture();
						});
					}
					
					
				}
			}
		}
		/// <summary>
		/// Loads the small head used on the table mesh. It needs a game scene, and magic cards
		/// return because they have no mini mesh.
		/// </summary>
		public void SetUI_MiniHeadTexture()
		{
            if (Scene.Get() == null || Scene.Get().m_GameScene == null)
                return;

            ECardRenderType render = CardRenderCreator.GetCardRenderType(m_Card);
			string childStr = "head";
			
			if(render == ECardRenderType.Creature)
			{
				childStr = "creatureSmall";
			}
			else if (render == ECardRenderType.Weapon)
			{
				if (m_Card.GetCardData().IsHeroWeapon()) {
					childStr = "weaponSmall/heroweaponSmall";
				} else
				{
					childStr = "weaponSmall/weaponSmall";
				}
			}
			else if (render == ECardRenderType.Hero)
			{
				childStr = "heroSmall";
			}else if (render == ECardRenderType.Magic)
			{
				return;
			}
			
			var smallRoot = m_Obj.transform.Find("Small");
			if (smallRoot != null)
			{
				var meshChild = smallRoot.Find(childStr);
				
				if(meshChild != null)
				{
					var m_head = meshChild.Find("head").gameObject;
					if(m_head != null)
					{
						Renderer m_Icon = m_head.GetComponent<Renderer>();
						SetMiniHeadTexture(m_Card.GetCardData(), m_Icon);
					}
					
				}
			}
		}

		/// <summary>
		/// True only when the bg node is inactive in the hierarchy and its X scale is above 0.002.
		/// For example, a hidden bg at scale 0.001 counts as not mini. doAction uses this to punch
		/// numbers only on mini cards.
		/// </summary>
		public bool IsMiniState()
		{
			var bgTrans = m_Obj.transform.Find("otherMesh/bg");
			if (bgTrans != null)
			{
				if (!bgTrans.gameObject.activeInHierarchy)
				{
					if (bgTrans.localScale.x <= 0.002f)
						return false;
					else
						return true;
				}
			}
			return false;
		}


        void set_MaterialTexture(string gameObjectName,string packName,string resName)
        {
            var tranform = m_Obj.transform.Find(gameObjectName);
            if (tranform != null)
            {
                var gameObject = tranform.gameObject;
                if (gameObject != null)
                {
                    var render = gameObject.GetComponent<Renderer>();
                    var mat = render.material;
                    mat = render.material;
                    TextureMgs.GetInstance().LoadTexture(packName, resName, render);
                }
            }

        }

		/// <summary>
		/// Heroes take the colour of the card their icon id refers to, falling back to their own
		/// colour when that card is missing.
		/// </summary>
		public ECardColor GetCardColor()
		{
			ECardColor col = m_Card.GetCardData().GetColor();
			if (m_Card.GetCardData().GetType() == ECardType.Hero)
			{
				ushort idHero = m_Card.GetCardData().m_IconCardId;
				CardData dataHero = CardDataMgr.GetInstance().GetCardData(idHero);

				if (dataHero != null)
				{
					col = dataHero.GetColor();
				}

			}
			return col ;
		}


		/// <summary>
		/// Maps the colour to a texture suffix. For example, Fire gives "_huo", so the name
		/// background becomes "name_huo", or "name_gold_huo" for gold cards. Any other colour gives
		/// an empty suffix.
		/// </summary>
		public string getResColorName()
		{
			ECardColor color = GetCardColor();
			string colorName = "";
            switch (color)
            {
                case ECardColor.Gold:
					colorName = "_jin";
                    break;
                case ECardColor.Wood:
					colorName = "_mu";
                    break;
                case ECardColor.Water:
					colorName = "_shui";
                    break;
                case ECardColor.Fire:
					colorName = "_huo";
                    break;
                case ECardColor.Earth:
					colorName = "_tu";
                    break;
                default:

                    break;

            }
			return colorName;
		}
		//设置上面头像的颜色
		public void SetUI_BGTexture()
		{
			if (m_isGoldCard) {
				set_MaterialTexture("otherMesh/namebg", "card/allcard", "name_gold" + getResColorName ());
			} else {
				set_MaterialTexture("otherMesh/namebg", "card/allcard", "name" + getResColorName ());
			}
			//金卡特殊效果
			UiUtil.SafeActiveObject(m_Obj.transform.Find("otherMesh/namebg/gold"), m_isGoldCard);

            //尖角
            set_MaterialTexture("Small/creatureSmall/CastBG/cast", "card/allcard", "name" + getResColorName());

			//金卡，金元素
			bool bIsGoldMini = m_isGoldCard && !m_Card.IsToken();

			UiUtil.SafeActiveObject(m_Obj.transform.Find("Small/creatureSmall/goldMini"), bIsGoldMini);
			//金卡不加载原来坐标的卡背， 因为金元素自己带卡背
			Transform tmp_trans = m_Obj.transform.Find("Small/creatureSmall");
			if (tmp_trans != null)
			{
				// When the gold mini object is shown, the creatureSmall renderer is turned off so
				// the two do not draw over each other.
				tmp_trans.GetComponent<MeshRenderer>().enabled = !bIsGoldMini;
			}

			//卡边
			Set_BGMode();

		}

		/// <summary>
		/// Hides both frames, then shows the skill frame for magic and weapons or the creature
		/// frame for other non-heroes. Heroes end with no frame, and gold cards also get the gold
		/// frame texture and decoration.
		/// </summary>
		public void Set_BGMode(bool isMovingToHand = false)
		{
			if (m_Card.GetCardData() == null)
				return;
			
			Transform meshline = m_Obj.transform.Find("otherMesh/bg/");
			
			if (meshline == null)
				return;

			var pooline = meshline.Find("paikuang");
			var skillline = meshline.Find("paikuang_skill");
			
			pooline.gameObject.SetActive(false);
			skillline.gameObject.SetActive(false);
			if (m_Card.GetCardData().GetType() != ECardType.Hero)
			{
				if (m_Card.GetCardData().IsMagic()|| m_Card.GetCardData().IsWeapon())
				{
					skillline.gameObject.SetActive(true);
					if (m_isGoldCard)
					{
						set_MaterialTexture("otherMesh/bg/paikuang_skill", "card/allcard", "goldCardFront_magic");
					}
					//金卡特殊效果
					UiUtil.SafeActiveObject(skillline.Find("gold"), m_isGoldCard);
				}
				else
				{
					pooline.gameObject.SetActive(true);
					if (m_isGoldCard)
					{
						set_MaterialTexture("otherMesh/bg/paikuang", "card/allcard", "goldCardFront_Create");
					}
					//金卡特殊效果
					UiUtil.SafeActiveObject(pooline.Find("gold"), m_isGoldCard);
				}
			}
		}

		//卡牌拖动时的背景颜色显示
		public void ShowBattleZoneDragState(bool isInBattleZone)
		{
			if (Player.GetLocalPlayer() == null || !Player.GetLocalPlayer().CanOperatorWithDrag())
				return;
			
			//有动画和颜色
			if (m_Card != null && m_Card.ToCreatureCard() != null)
			{
				float parentScale = 1.0f;
				if (m_Obj.transform.parent)
				{
					parentScale = m_Obj.transform.parent.localScale.x;
				}

				if (isInBattleZone)
				{
					// Finishing running tweens first stops an earlier enter or exit tween from
					// competing with the new one.
					DOTween.Complete(m_Obj.transform);

				m_Obj.transform.DOScale ( 1.0f / parentScale, 0.2f);
				m_Obj.transform.DOLocalRotate (new Vector3(0,0,0), 0.2f);

					m_Obj.GetComponent<Animation>().Play("creatureDragEnter");
				}
				else
				{
					DOTween.Complete(m_Obj.transform);
					m_Obj.transform.DOLocalRotate (m_Card.m_OrgLocalRotate, 0.2f);
					m_Obj.transform.DOScale (m_Card.m_OrgLocalScale, 0.2f);
				
					m_Obj.GetComponent<Animation>().Play("creatureDragExit");
				}

				m_Card.GetCardRender().ShowCardShadow(true, isInBattleZone);
			}
		}

		/// <summary>
		/// With isShow true, draws arrows from the card to the targets encoded in the stack
		/// arguments of the move. With false, removes every arrow added earlier. Targets are read
		/// only when the destination zone is the stack.
		/// </summary>
		public void ShowArrow(bool isShow, CardZone tozone = null, MoveCardArg arg = null)
		{
			if (isShow)
			{
				MoveCardArg outheroCard = arg;
				if(outheroCard.m_StackArg == null)
					return;

				if(outheroCard.m_StackArg.m_Args == null)
					return;
				
				if (m_Card != null && tozone.GetCardZoneType() == ECardZone.Stack)
				{
					if (m_Card.GetCardData ().GetType () == ECardType.Creature)
					{
						//随从
						int posArg = (int)outheroCard.m_StackArg.m_Args[0].m_Args[0];

						// Slot positions are encoded as fighter index times ten plus slot index.
						// For example, 13 means fighter 1, slot 3, child "Zone4".
						int fighterId = posArg / 10;
						int battleZoneIndex = posArg % 10;
						Fighter fighter = Scene.Get().GetFighterByIndex(fighterId);
						Transform battleNode = fighter.m_BattleZone.m_Transform.FindChild("Zone" + (battleZoneIndex + 1));

						if (battleNode != null)
						{
							addArrow(battleNode);
						}
					}
					else if (m_Card.GetCardData().GetType() == ECardType.Magic || m_Card.GetCardData().GetType() == ECardType.InstantMagic)
					{
						//魔法
						CardArgs[] t_StackArg = outheroCard.m_StackArg.m_Args;
						int t_SkillIndex = outheroCard.m_SkillIndex;

						//施法时找技能参数而非随机
						if (m_Card.GetCardData ().m_MagicSkillCount <= t_SkillIndex) {
							Debug.LogError(m_Card.GetCardData().m_Name + " m_MagicSkillCount:" + m_Card.GetCardData().m_MagicSkillCount + " - skillIndex:" + t_SkillIndex);
							return;
						}
						SkillData skillDataGet = m_Card.GetCardData().m_MagicSkills[t_SkillIndex];

						#region 下面这个代码保证与CardActionUseSkillWithTarget服务器参数一致
						// Arguments are consumed in effect order and, within each effect, in
						// option order. argIndex restarts at zero for each effect, and effect i
						// reads from t_StackArg[i].
						for (int i = 0; i < skillDataGet.m_SkillEffectCount; i++)
						{
							int argIndex = 0;

							SkillEffectData skillEffectData = skillDataGet.m_SkillEffects[i];

							for (int j = 0; j < skillEffectData.GetArgCount(); j++)
							{
								EOptionType optionType = skillEffectData.GetOptionType(j);
								if (optionType == EOptionType.Fighter)
								{
									// A fighter option consumes an argument only when its own arg
									// equals 10. Other fighter options take nothing from the
									// stack.
									if ((int)skillEffectData.GetArg(j) == 10) {
										int iFighterIndex = (int)t_StackArg[i].m_Args[argIndex++];
										Card heroCard = Scene.Get().GetFighterByIndex(iFighterIndex).GetHeroCard();
										addArrow(heroCard.GetTransform());
									}
									
								}
								else if (optionType == EOptionType.Card)
								{
									CardOption option = skillEffectData.GetCardOption(j);
									if (option != null)
									{
										if (option.m_CardOption == ECardOption.Target)
										{
											int iCardSerialId = (int)t_StackArg[i].m_Args[argIndex++];
											Card unknowCard = Scene.Get().GetCardBySerialId((uint)iCardSerialId);
											if (unknowCard != null)
											{
												addArrow(unknowCard.GetTransform());
											}
										}
										else if(option.m_FighterOption == EFighterOption.Target)
										{					
											int iFighterIndex = (int)t_StackArg[i].m_Args[argIndex++];
											
											addArrow (Scene.Get ().GetFighterByIndex (iFighterIndex).m_HeroCard.GetTransform ());
										}
									}
								}
								else if (optionType == EOptionType.Slot)
								{
                                    SlotOption slotoption = skillEffectData.GetSlotOption(j);

                                    if (slotoption != null && slotoption.m_SlotOption == ESlotOption.Target)
                                    {
                                        int posArg = (int)t_StackArg[i].m_Args[argIndex++];

                                        int fighterId = posArg / 10;
                                        int battleZoneIndex = posArg % 10;
                                        Fighter fighter = Scene.Get().GetFighterByIndex(fighterId);
                                        Transform battleNode = fighter.m_BattleZone.m_Transform.FindChild("Zone" + (battleZoneIndex + 1));

                                        if (battleNode != null)
                                        {
                                            addArrow(battleNode);
                                        }
                                    }
								}
							}
						}
						#endregion
					}
					else if(m_Card.GetCardData().GetType() == ECardType.HeroWeapon || m_Card.GetCardData().GetType() == ECardType.CreatureWeapon)
					{
						//武器
						int serialId = (int)outheroCard.m_StackArg.m_Args[0].m_Args[0];
						Card unknowCard = Scene.Get().GetCardBySerialId((uint)serialId);
						
						if (unknowCard != null)
						{
							addArrow(unknowCard.GetTransform());
						}
					}
				}
			}
			else
			{
				// ArrowMark.RemoveArrow is called for each arrow, then the list is emptied, so a
				// second hide call removes nothing.
				foreach (var a in m_Arrows)
				{
					ArrowMark.RemoveArrow(a);
				}
				m_Arrows.Clear();
			}
		}

		/// <summary>
		/// Creates the preview mesh the first time, parents it to the table root and places it 0.1
		/// above pos. If the table root is missing, the new mesh is kept but not positioned or
		/// shown.
		/// </summary>
		public void ShowCreaturePreviewMesh(bool show,Vector3 pos)
		{
			if (show )
			{
				if (m_previewObj == null)
				{
					m_previewObj = createPreviewMesh();
					var outheroCard = GameScene.GetTableRoot();
					if (outheroCard == null)
						return;
					m_previewObj.transform.SetParent(outheroCard.transform);
				}
				
				m_previewObj.transform.position = pos + new Vector3(0,0.1f,0);
				m_previewObj.SetActive(true);

			}
			else
			{
				if (m_previewObj != null)
				{
					UnityEngine.Object.DestroyObject(m_previewObj);
					m_previewObj = null;
				}
			}
			
		}
		/// <summary>
		/// Index 0 maps to Equips/Equip1. It returns null when the Equips node or the slot is
		/// missing.
		/// </summary>
		public GameObject GetWeaponNode(int index)
		{
			var card = m_Obj.transform.Find("Equips");
			if (card != null)
			{
				var node = card.Find("Equip" + (index + 1));
				if (node != null)
				{
					return node.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A hero in the battle zone uses the table life number, the lower one for the local
		/// fighter and the upper one for the opponent. Every other card uses the life number on its
		/// own canvas.
		/// </summary>
		public Transform getHpObj()
		{
			//英雄卡头像上的血量和攻击力
			if (m_Card.m_isHero && m_Card.GetCardZone() != null && m_Card.GetCardZone().GetCardZoneType() == ECardZone.Battle)
			{
                if(SceneMgr.GetInstance().m_GameScene != null)
                {
					Transform life;
					if (m_Card.GetCardZone ().GetFighter () == Scene.Get ().GetLocalFighter ()) {
						life = SceneMgr.GetInstance ().m_GameScene.m_TableRoot.Find ("TabelCanvas/down/Line/Life/LifeNum");
					} else {
						life = SceneMgr.GetInstance ().m_GameScene.m_TableRoot.Find ("TabelCanvas/up/Line/Life/LifeNum");
					}
					return life;
                }
			}

			var floor = m_Obj.transform.Find("cardCanvas");
			if (floor != null)
			{
				return floor.Find("life/life_Num").gameObject.transform;
			}
			return null;
		}
		
		private Transform getAttackObj()
		{
			var floor = m_Obj.transform.Find("cardCanvas");
			if (floor != null)
			{
				return floor.Find("Attack/Attack_Num").gameObject.transform;
			}
			return null;
		}

		private Text getInfoText()
		{
			var floor = m_Obj.transform.Find("cardCanvas");
			if (floor != null)
			{
				var text = floor.Find("info_Text/info_Text").gameObject;
				if (text != null)
				{
					return text.GetComponent<Text>();
				}
			}
			return null;
		}
		
		/// <summary>
		/// Heroes in any zone use the table hero name, lower or upper as in getHpObj. Everything
		/// else, or a hero when that node is missing, uses the name text on the card.
		/// </summary>
		private Text getNameObj()
		{
			//英雄卡头像上的名字
			if (m_Card.GetCardData() != null && m_Card.GetCardData().GetType() == ECardType.Hero && m_Card.GetCardZone() != null)
			{
               if(SceneMgr.GetInstance().m_GameScene != null)
                {
					Transform name;
					if (m_Card.GetCardZone ().GetFighter () == Scene.Get ().GetLocalFighter ()) {
						name = SceneMgr.GetInstance ().m_GameScene.m_TableRoot.Find ("TabelCanvas/down/HeroName");
					} else {
						name = SceneMgr.GetInstance ().m_GameScene.m_TableRoot.Find ("TabelCanvas/up/HeroName");
					}

					if(name != null)
						return name.GetComponent<Text>();
                }
			}

			var floor = m_Obj.transform.Find("cardCanvas");
			
			if (floor != null)
			{
				var objNameText = floor.Find("name/name_Text").gameObject;
				if (objNameText != null)
				{
					return objNameText.GetComponent<Text>();
				}
			}
			return null;
		}
		
		/// <summary>
		/// Recomputes name layout for non-hero cards in a zone, using the larger hand font when the
		/// zone is the hand.
		/// </summary>
		public void SetCardNameTextSize()
		{
			if (!m_Card.m_isHero && m_Card.GetCardZone() != null)
			{
				bool isInHand = m_Card.GetCardZone().m_CardZoneType == ECardZone.Hand;
				
				_SetCardNameTextSizeAndFont(false, isInHand);
			}
		}

		/// <summary>
		/// Lays out the name by its shown length. Spacing and size shrink as names grow, and a
		/// marker node is placed under the name. For example, a three-character name with a marker
		/// in hand gets spacing 0.86, name Y 0, and the marker node at Y -130.
		/// </summary>
		private void _SetCardNameTextSizeAndFont(bool isInit = false, bool isInHand = false)
		{
            if (isInit)
				isInHand = false;

            if (false == m_Card.m_isHero) {
				Text nameObj = getNameObj();
                
                if (nameObj == null)
                    return;

                var nameothersetobj = nameObj.transform.parent.transform.Find("xiyou");

                nameObj.fontSize = isInHand ? 50 : 43;
				

                //强制调试尺寸
                CardData cardData = m_Card.GetCardData();
				if (cardData != null && cardData.GetType() != ECardType.Hero)
				{
					var finalstr = cardData.GetName();
					int xi = finalstr.IndexOf("(稀)");
					// Whether a marker exists is checked on the card data name, while the length
					// below is taken from the shown text, which SetUI_Name has already stripped of
					// the marker.
					int ji = finalstr.IndexOf("(纪念)");
					var t_face = false;
					var ji_face = false;
					
					if (xi > 0)
					{
						t_face = true;
					}
					else if (ji > 0)
					{
						ji_face = true;
					}

					float setickysize = -20;
					float setickyheight = 60;
					var isfinaface = ji_face || t_face;
					if (nameObj.text.ToString().Length == 2)
					{
						nameObj.lineSpacing = 1.1f;
						setickyheight = 103;
						if (isfinaface)
						{
							setickysize = -10;
						}
					}
					else if (nameObj.text.ToString().Length == 3)
					{
						nameObj.lineSpacing = 1.0f;
						setickyheight = 130;
						if (isfinaface)
						{
						
							if (isInHand)
							{
								nameObj.lineSpacing = 0.86f;
							}
							else
							{
								nameObj.lineSpacing = 0.96f;
							}

							setickyheight = 130;
							setickysize = 0;
						}

					}else if (nameObj.text.ToString().Length == 4)
					{
						setickysize = -10;
						setickyheight = 143;
						nameObj.lineSpacing = 0.9f;

						if (isInHand)
				    	{
							nameObj.lineSpacing = 0.8f;
				    	}

						if (isfinaface)
						{
							setickysize = 0;
							nameObj.lineSpacing = 0.77f;
							if (isInHand)
							{
								nameObj.lineSpacing = 0.75f;
							}
							nameObj.fontSize = isInHand ? 48 : 43;
						}
					}
					else if (nameObj.text.ToString().Length > 4)
					{
						setickysize = 0;
						 
						nameObj.fontSize = isInHand ? 48 : 43;
						setickyheight = 201;
						nameObj.lineSpacing = 0.77f;
						if (isInHand)
				    	{
							nameObj.lineSpacing = 0.75f;
				    	}
					}

					nameObj.transform.localPosition = new Vector3(0, setickysize, -2);

					// The marker glyphs are moved below the name and take the name's final font
					// size.
					if (isfinaface && nameothersetobj != null)
					{
						nameothersetobj.localPosition = new Vector3(0, -setickyheight, -2);
						for(int i = 0;i < nameothersetobj.childCount;i++)
						{
							Text othersettext = nameothersetobj.GetChild(i).GetComponent<Text>();
							if (othersettext != null)
							{
								othersettext.fontSize = nameObj.fontSize;
							}
						}
					}
				}
			}
		}
		
		private Text getTypeTextObj()
		{
			var floor = m_Obj.transform.Find("cardCanvas");
			if (floor != null)
			{
				var objText = floor.Find("type/type_Text").gameObject;
				if (objText != null)
				{
					return objText.GetComponent<Text>();
				}
			}
			return null;
		}
		
		private Transform getCastObj()
		{
			var floor = m_Obj.transform.Find("cardCanvas");
			if (floor != null)
			{
				return floor.Find("cast/cast_Num").gameObject.transform;
			}
			return null;
		}

		/// <summary>
		/// Punches the scale of a number node, only on mini cards. A negative time means 0.4
		/// seconds. Earlier tweens are completed first, so the punch starts from the settled scale;
		/// its size is twice the current scale, with 10 vibrations and no elasticity.
		/// </summary>
		private void doAction(Transform transform, float actionTime = -1)
		{
			if (!IsMiniState())
				return;

			if (actionTime < 0)
			{
				actionTime = 0.4f;
			}

			DOTween.Complete(transform);

			Vector3 pScale = transform.localScale * 2f;

			var tweener = transform.DOPunchScale(pScale, actionTime, 10, 0);
		}

		/// <summary>
		/// Arrows start at the card and follow a curve to the target. Each is registered both
		/// locally and in ArrowMark.
		/// </summary>
		private void addArrow(Transform endPos)
		{
			//随从ZONE后面放指示的箭头
			ArrowMark arrowSignQp = new ArrowMark (m_Card.GetTransform (), endPos, ArrowMark.ArrowMode.Curve);
			m_Arrows.Add (arrowSignQp);
			ArrowMark.AddArrow (arrowSignQp);
		}
		
        /// <summary>
        /// Switches both the rigidcoll child and the root BoxCollider, so the card stops receiving
        /// clicks or collisions from either.
        /// </summary>
        public void ActiveCollBox(bool active)
        {
            var box = m_Obj.transform.Find("rigidcoll");
            if (box != null)
            {
                box.gameObject.SetActive(active);
            }
            BoxCollider collbox = m_Obj.transform.GetComponent<BoxCollider>();
            if(collbox != null)
            {
                collbox.enabled = active;
            }
        }

        /// <summary>
        /// Removes all three touch handlers, then adds the one that fits the type. Battle uses
        /// CardTouchEvent2 when its USE switch is on, otherwise the delegate-based CardTouchEvent.
        /// Any other type leaves the card without a touch handler.
        /// </summary>
        public void SetTouchEventType(ECardTouchType type)
		{
			if (m_Obj == null)
				return;

			if (m_Obj.transform == null)
				return;

			CardTouchEvent cardTouchEvnet = Util.GetComponentDelegate(m_Obj.transform, "CardTouchEvent") as CardTouchEvent;
			CardInTableTouchEvent component = m_Obj.transform.GetComponent<CardInTableTouchEvent>();
			CardTouchEvent2  component2 = m_Obj.transform.GetComponent<CardTouchEvent2>();

			Util.DelComponentDelegate(cardTouchEvnet);
			UnityEngine.Object.Destroy(component);
			UnityEngine.Object.Destroy(component2);
			switch (type)
			{
			case ECardTouchType.Battle:
			{
				if(CardTouchEvent2.USE)
				{
					m_Obj.AddComponent<CardTouchEvent2>().m_Card = this.m_Card;
				}
				else
				{
					CardTouchEvent new_cardTouchEvnet = new CardTouchEvent();
					bool bRet = Util.AddComponentDelegate(m_Obj.transform, new_cardTouchEvnet, "CardTouchEvent");
					if (!bRet)
						break;

					new_cardTouchEvnet.m_Card = m_Card;
				}
			}
				break;
			case ECardTouchType.ChooseTable:
			{
					var m_input = Util.AddComponent<CardInTableTouchEvent>(m_Obj);
					m_input.m_Card = m_Card;
			}
				break;
			}
		}
		
		/// <summary>
		/// Instantiates the mini preview prefab, colours its cost corner and loads the mini head.
		/// It returns null when the asset is not loaded.
		/// </summary>
		private GameObject createPreviewMesh()
		{
			GameObject obj = null;

			Asset b = AssetMgr.Instance().GetAsset("card/allcard","creatureMiniPreView");
			if (b != null)
            {
                obj = GameObject.Instantiate((GameObject)b.GetObjectByName("creatureMiniPreView")) as GameObject;
				obj.SetActive(true);
				Transform tf = obj.transform.Find("headBorder/CastBG/cast");

				if (tf != null)
				{
					GameObject costObj = tf.gameObject;
					if (costObj != null)
					{
						Renderer render = costObj.GetComponent<Renderer>();
						
						var mat = render.material;
						mat = render.sharedMaterial;
						TextureMgs.GetInstance().LoadTexture("card/allcard", "name" + getResColorName(), mat);
					}
				}
				
				var headBorder = obj.transform.Find("headBorder");
				string childStr = "head";
				
				var m_head = headBorder.gameObject.transform.Find(childStr).gameObject;
				Renderer m_Icon = m_head.GetComponent<Renderer>();
				SetMiniHeadTexture(m_Card.GetCardData(), m_Icon);
            }
			return obj;
		}
		
		/// <summary>
		/// Reads the texture currently on the large head renderer, which may still be a placeholder
		/// if a load is pending.
		/// </summary>
		public Texture GetCardHeadTexture()
		{
			ECardRenderType render = CardRenderCreator.GetCardRenderType(m_Card);
			string childStr = "head";
			
			var m_head = m_Obj.transform.Find("headBorder").Find(childStr).gameObject;
			Renderer m_Icon = m_head.GetComponent<Renderer>();
			return m_Icon.material.mainTexture;
		}
		/// <summary>
		/// Clones one tip row, fills its icon and text, and sets the colour border. Heroes show the
		/// skill icon of the local or opposing hero, depending on isLocalPlayer. Other cards show
		/// their mini head; the mask and one of the border images are enabled only when a weapon
		/// colour is given.
		/// </summary>
		private void setBuffTipsCell(GameObject cellTemplate, GameObject parentObj, CardData cardData, string text,Color textColor, ECardColor weaponColor = ECardColor.None, bool isLocalPlayer = true)
		{
			Transform cellTr = (UnityEngine.Object.Instantiate(cellTemplate.transform));
			cellTr.SetParent(parentObj.transform, false);
			cellTr.gameObject.SetActive(true);
			var iconParentGo = cellTr.Find ("fix/mask/RawImage").gameObject;
			var textGo = cellTr.Find ("Text").gameObject;
			var mImage = iconParentGo.GetComponent<RawImage>();

			if (cardData.GetType () == ECardType.Hero) {
				uint m_HeadIcon = cardData.GetId ();

				if (isLocalPlayer) {
					m_HeadIcon = Scene.Get().GetLocalFighter().m_HeroCard.GetCardData().GetId();
				} else {
					m_HeadIcon = Scene.Get().GetOpponentFighter().m_HeroCard.GetCardData().GetId();
				}

				m_HeadIcon = SkillIconDataMgr.GetInstance().GetIconId((ushort)m_HeadIcon);
				if (m_HeadIcon >= 0) {
					string name = "skill" + m_HeadIcon;
					TextureMgs.GetInstance ().LoadTexture ("ui/skillicon", name, mImage);
				}
			}
			else {
				SetMiniHeadTexture (cardData, mImage);
			}
			textGo.GetComponent<Text> ().text = text;
			textGo.GetComponent<Text>().color = textColor;
			

			cellTr.Find ("fix/mask").GetComponent<Mask> ().enabled = false;
			// All six border images are hidden first, so a reused template never shows two
			// borders.
			for (int i = 0; i <= 5; i++) {
				cellTr.Find ("fix/Image" + i).gameObject.SetActive (false);
			}

			if (cardData.GetType () != ECardType.Hero) 
			{
				cellTr.Find ("fix/mask").GetComponent<Mask> ().enabled = weaponColor != ECardColor.None;
				switch(weaponColor)
				{
				case ECardColor.Gold:
					cellTr.Find ("fix/Image" + 1).gameObject.SetActive (true);
					break;
				case ECardColor.Wood:
					cellTr.Find ("fix/Image" + 2).gameObject.SetActive (true);
					break;
				case ECardColor.Water:
					cellTr.Find ("fix/Image" + 3).gameObject.SetActive (true);
					break;
				case ECardColor.Fire:
					cellTr.Find ("fix/Image" + 4).gameObject.SetActive (true);
					break;
				case ECardColor.Earth:
					cellTr.Find ("fix/Image" + 5).gameObject.SetActive (true);
					break;
				default:
					cellTr.Find ("fix/Image" + 0).gameObject.SetActive (true);
					break;
				}
			}
		}
		/// <summary>
		/// Rebuilds the buff list: token state, weapons, changed second type, gained and lost
		/// abilities, merged attack changes, and gained skills. Entries with m_ValueFromType 1 or 2
		/// are left out of the ability and skill lists. Hiding only repositions the tips.
		/// </summary>
		public void ShowBuffTips(bool show)
		{
			Transform BuffTipsNode = GetObject().transform.Find("TipsCanvas/buffPanel");
			
			BuffTipsNode.gameObject.SetActive(show);
			if(!show)
			{
				SetBuffAndKeyWordTipsPos();
				return;
			}
			
			GameObject tipsPanel = BuffTipsNode.Find ("tips").gameObject;
			GameObject cell = BuffTipsNode.Find ("cell").gameObject;
			int offsetCount = 0;
			
			Card fromCard = m_Card;
			// A preview draws from the live scene card with the same serial id, and falls back to
			// its own card when that card is not found.
			if(m_isPreviewCard)
			{
				//预览卡，不对决斗状态特质刷新
				//所以要找决斗的预览牌获取决斗中的最新状态加上卡片原始状态
				fromCard = Scene.Get().GetCardBySerialId(m_Card.m_SerialId);
				if(fromCard == null)
					fromCard = m_Card;
			}
			
			GameObject TmpParantTr = new GameObject();
			// Old rows are moved under a temporary object that is destroyed at the end. Destroy is
			// deferred until the end of the frame, so the reparenting keeps childCount counting
			// only the new rows.
			for(int i = tipsPanel.transform.childCount - 1; i >=0; i--)
			{
				tipsPanel.transform.GetChild(i).SetParent(TmpParantTr.transform,false);
			}

			if(fromCard.ToWeaponCard() != null)
			{
				WeaponCard weaponCard = fromCard.ToWeaponCard();

				if ( (weaponCard.m_CardSpecialFlag & 2u) > 0)
				{
					string text = Util.GetString ("TokenState");

					setBuffTipsCell (cell, tipsPanel, m_Card.GetCardData (), text, Color.black, ECardColor.None, true);
					offsetCount++;
				}

			}
			else if(fromCard.ToCreatureCard() != null)
			{
				CreatureCard creatureCard = fromCard.ToCreatureCard();


				for(int i = 0; i < creatureCard.GetMaxWeaponCount(); i++){
					Card equipCard = creatureCard.m_Weapons[i];
					if(equipCard != null){
                        string text = equipCard.m_CardData.GetRule();
                        text = CompLabel.GetNormalString(text);
                        setBuffTipsCell(cell, tipsPanel, equipCard.GetCardData(), text, Color.black, equipCard.GetCardData().GetColor(), true);
					}
				}

				int sndType = creatureCard.GetSndType();
				// A row is added only when the current second type differs from the printed one.
				if(sndType != fromCard.GetCardData().m_SndType)
				{
					string text = "身份改为：" + CreatureCard.GetSndTypeText((ESndType) sndType);

					setBuffTipsCell(cell, tipsPanel, m_Card.GetCardData(), text, Color.black, ECardColor.None, true);
					offsetCount++;
				}

				if ((creatureCard.m_CardSpecialFlag & 2u) > 0)
				{
					string text = Util.GetString("TokenState");
					setBuffTipsCell (cell, tipsPanel, m_Card.GetCardData (), text, Color.black, ECardColor.None, true);
					offsetCount++;
				}

				if(creatureCard.m_GetSpecialAbilitys != null)
				{
					for(int i = 0; i < creatureCard.m_GetSpecialAbilitys.Count; i++)
					{
						SpecialAbilityValue ability = creatureCard.m_GetSpecialAbilitys[i];
						
						if (ability == null)
						{
							continue;
						}
						if (ability.m_ValueFromType == 2)
						{
							continue;
						}
						//为增加主动技能时显示临时能力
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}

						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SourceCard ==null");
							continue;
						}
						
						string text = ability.m_SpecialAbility.GetText();
						if(text == null || text.Equals(""))
						{
							text = ability.GetSourceCard().m_CardData.GetRule();
							text = CompLabel.GetNormalString(text);
						}
						setBuffTipsCell(cell, tipsPanel, ability.GetSourceCard().m_CardData, text, Color.black, ECardColor.None, ability.GetSourceCard() == Scene.Get().GetLocalFighter().m_HeroCard);
						offsetCount++;
					}
				}
				
				if(creatureCard.m_LostSpecialAbilitys != null)
				{
					for(int i = 0; i < creatureCard.m_LostSpecialAbilitys.Count; i++)
					{
						GetValue ability = creatureCard.m_LostSpecialAbilitys[i];
						
						if (ability == null)
						{
							continue;
						}
						if (ability.m_ValueFromType == 2)
						{
							continue;
						}
						//为增加主动技能时显示临时能力
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}

						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SourceCard ==null");
							continue;
						}
						
						string text = ability.GetSourceCard().m_CardData.GetRule();
						text = CompLabel.GetNormalString(text);

						setBuffTipsCell(cell, tipsPanel, ability.GetSourceCard().GetCardData(), text, Color.black, ECardColor.None, ability.GetSourceCard() == Scene.Get().GetLocalFighter().m_HeroCard);
						offsetCount++;
					}
				}

				if(creatureCard.m_GetPowers != null)
				{
					// Attack changes from the same source card are summed into one row. For
					// example, +2 and -1 from card A and +3 from card B give rows "+1" and "+3".
					// The merge works on new GetValue copies, so the creature's own entries keep
					// their values.
					List<GetValue> listReduceAttack = new List<GetValue>();
					//同一来源的攻击力变化合并显示
					for(int i = 0; i < creatureCard.m_GetPowers.Count; i++)
					{
						bool bNeedCombine = false;
						GetValue ability = creatureCard.m_GetPowers[i];
						
						if (ability == null)
						{
							continue;
						}
						
						if (ability.m_ValueFromType == 2)
						{
							continue;
						}
						
						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SourceCard ==null");
							continue;
						}
						
                        for (int i_listReduceAttack = 0; i_listReduceAttack < listReduceAttack.Count; i_listReduceAttack++)
                        {
                            GetValue shiliGet = listReduceAttack[i_listReduceAttack];
                            if (shiliGet.GetSourceCard() == ability.GetSourceCard())
                            {
                                shiliGet.m_Value += ability.m_Value;
                                bNeedCombine = true;
                                break;
                            }
                        }
						
                        if (false == bNeedCombine)
                        {
                            GetValue newAbility = new GetValue();
                            newAbility.m_Value = ability.m_Value;
                            newAbility.m_Time = ability.m_Time;
                            newAbility.m_SourceCardSerialId = ability.m_SourceCardSerialId;
                            newAbility.m_SerialId = ability.m_SerialId;
                            newAbility.m_ValueFromType = ability.m_ValueFromType;

                            listReduceAttack.Add(newAbility);
                        }
                    }
					
					for (int i_listReduceAtk = 0; i_listReduceAtk < listReduceAttack.Count; i_listReduceAtk++)
					{
						GetValue getAtkGet = listReduceAttack[i_listReduceAtk];
						if (getAtkGet == null)
						{
							continue;
						}
						
						string text = getAtkGet.m_Value.ToString();
						// Only positive sums get a plus sign. A sum of zero still shows a row
						// reading 0.
						if(getAtkGet.m_Value > 0)
							text = "+" + text;
						
						text = Util.GetString("Attack") + text;
						setBuffTipsCell(cell, tipsPanel, getAtkGet.GetSourceCard().GetCardData(), text, Color.black, ECardColor.None, getAtkGet.GetSourceCard() == Scene.Get().GetLocalFighter().m_HeroCard);
						offsetCount++;
					}
				}
				
				if(creatureCard.m_GetActiveSkills != null)
				{
					for(int i = 0; i < creatureCard.m_GetActiveSkills.Count; i++)
					{
						GetSkillData ability = creatureCard.m_GetActiveSkills[i];
						if (ability == null)
						{
							continue;
						}
						if (ability.m_ValueFromType == 2)
						{
							continue;
						}
						//为增加主动技能时显示临时能力
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}
						
						if(ability.m_SkillData == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SkillData ==null");
							continue;
						}
						string text = ability.m_SkillData.m_Text;
						if(text == null ||text.Equals(""))
						{
							text = ability.m_SkillData.m_CardData.GetRule();
							text = CompLabel.GetNormalString(text);
						}
						
						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SourceCard ==null");
							continue;
						}
						setBuffTipsCell(cell, tipsPanel, ability.GetSourceCard().GetCardData(), text, Color.black, ECardColor.None, true);
						offsetCount++;
					}
				}
				
				
				
				if(creatureCard.m_GetTriggerSkills != null)
				{
					for(int i = 0; i < creatureCard.m_GetTriggerSkills.Count; i++)
					{
						GetSkillData ability = creatureCard.m_GetTriggerSkills[i];
						
						if (ability == null)
						{
							continue;
						}
						
						if (ability.m_ValueFromType == 2)
						{
							continue;
						}

						//为增加主动技能时显示临时能力
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}

						if(ability.m_SkillData == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SkillData ==null");
							continue;
						}

						string text = ability.m_SkillData.m_Text;
						if(text == null || text.Equals(""))
						{
							text = ability.m_SkillData.m_CardData.GetRule();
							text = CompLabel.GetNormalString(text);
						}

						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowBuffTips()  m_GetSpecialAbilitys -> ability.m_SourceCard ==null");
							continue;
						}
						setBuffTipsCell(cell, tipsPanel, ability.GetSourceCard().GetCardData(), text, Color.black, ECardColor.None, true);
						offsetCount++;
					}
				}
				
			}
			tipsPanel.SetActive (tipsPanel.transform.childCount > 0);
			UnityEngine.Object.DestroyObject(TmpParantTr);
			SetBuffAndKeyWordTipsPos();
		}
		/// <summary>
		/// Swaps the mini texture between token and normal only when flag bit 2 of the card and the
		/// recorded state differ. Repeated calls with the same state load nothing.
		/// </summary>
		public void ShowTokenEffect()
		{
			bool iscupcake = (m_Card.m_CardSpecialFlag & 2u) != 0;
			var meshChild = m_Obj.transform.Find("Small/creatureSmall");
			if(meshChild != null)
			{
				if(iscupcake && !m_isShowingTokenState)
				{
					TextureMgs.GetInstance().LoadTexture("card/allcard", "token_mini", meshChild.GetComponent<MeshRenderer>());
				}
				else if(!iscupcake && m_isShowingTokenState)
				{
					string name = "minibg";
					TextureMgs.GetInstance().LoadTexture("card/allcard", name, meshChild.GetComponent<MeshRenderer>());
				}
				m_isShowingTokenState = iscupcake;
			}
		}
		//处理某种特效是否要重复播放
		private bool SetCardEffectRef(string effectname, int refAdd)
		{
			if (m_SpecialAbilityEffectDic.ContainsKey(effectname))
			{
				m_SpecialAbilityEffectDic[effectname] += refAdd;
			}
			else
			{
				// A new key starts at 1 for a show and 0 for a hide. A hide for an unknown effect
				// therefore still reaches the hide call.
				m_SpecialAbilityEffectDic.Add(effectname, refAdd > 0 ? 1 : 0);
			}
			return refAdd > 0 ? m_SpecialAbilityEffectDic[effectname] > 1 : m_SpecialAbilityEffectDic[effectname] > 0;
		}
		/// <summary>
		/// Maps an ability type to its particle effect and shows or hides it through the reference
		/// count. Cards that are not creatures are ignored.
		/// </summary>
		public void ShowSpecialAbilityEffect(SpecialAbilityValue value, bool show)
		{
			if(value == null || value.m_SpecialAbility == null)
				return;

			CreatureCard creature = m_Card.ToCreatureCard();
			if (creature == null)
			{
				return;
			}
			//所有特效添加时都要加前置条件卡牌身上没有该特效才添加

			switch(value.m_SpecialAbility.m_SpecialAbilityType)
			{
			case ESpecialAbilityType.Sleep:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_Sleep, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_Sleep, show);
				}break;
			case ESpecialAbilityType.CantAttack:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_CantAttack, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), ParticleConfig.ParticleType_Buff_CantAttack, show);
				}break;
			case ESpecialAbilityType.Silence:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_Fengyin, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), ParticleConfig.ParticleType_Buff_Fengyin, show);
				}break;
			case ESpecialAbilityType.CanAttackFirstTurn:
				{
					// This case only hides the first-turn effect when the ability is gained, and
					// does nothing when it is lost.
					if (!show)
						break;
					ParticleSystemMgr.ShowEffect(m_Card.GetTransform(),
						ParticleConfig.ParticleType_CantAttackFirstTurn, false);
				}break;
			case ESpecialAbilityType.IncreaseDamage:
			case ESpecialAbilityType.IncreaseDamagePercent:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_IncreaseDamage, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_Buff_IncreaseDamage, show);
				}
				break;
			case ESpecialAbilityType.ReduceDamage:
			case ESpecialAbilityType.ReduceDamagePercent:
			case ESpecialAbilityType.NoDamage:
				{
					string effectName = "";
						// NoDamage reads its flags from argument 0, the percent and flat forms
						// from argument 2. Bit 1 selects attack, bit 2 selects mana, and both bits
						// or 0 select all. For example, 3 gives all and 2 gives mana, while 4
						// picks nothing and the case ends.
						int arg = (int)value.m_SpecialAbility.GetArg(value.m_SpecialAbility.m_SpecialAbilityType == ESpecialAbilityType.NoDamage?0:2);
					if (arg == 0)
					{
						effectName = ParticleConfig.ParticleType_Buff_Jianshang_all;
					}
					else if ((arg & 1) > 0
						&& (arg & 2) > 0)
					{
						effectName = ParticleConfig.ParticleType_Buff_Jianshang_all;
					}
					else if ((arg & 1) > 0)
					{
						effectName = ParticleConfig.ParticleType_Buff_Jianshang_atk;
					}
					else if ((arg & 2) > 0)
					{
						effectName = ParticleConfig.ParticleType_Buff_Jianshang_mana;
					}

					if (effectName == "")
						break;

					// The reduce-damage effects are counted but not drawn here.
					// CombinationJianshangEffect draws them from all three counts together.
					SetCardEffectRef(effectName, show ? 1 : -1);
					CombinationJianshangEffect();
				}
				break;
			case ESpecialAbilityType.AoeAttack:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_AoeAttack, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_AoeAttack, show);
				}
				break;
			case ESpecialAbilityType.MoreAttack:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_MoreAttack, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_MoreAttack, show);
				}
				break;
			case ESpecialAbilityType.DirectAttackPlayer:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_DirectAttackPlayer, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_DirectAttackPlayer, show);
				}
				break;
			case ESpecialAbilityType.AttackBack:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_AttackBack, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_AttackBack, show);
				}
				break;
			case ESpecialAbilityType.AttackDamageBack:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_AttackDamageBack, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_AttackDamageBack, show);
				}
				break;
			case ESpecialAbilityType.AttackPowerDamage:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_AttackPowerDamage, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_AttackPowerDamage, show);
				}
				break;
			case ESpecialAbilityType.CantBeTarget:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_CantBeTarget, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_CantBeTarget, show);
				}
				break;
			case ESpecialAbilityType.PreventReturnHand:
				{
					if (SetCardEffectRef(ParticleConfig.ParticleType_Buff_PreventReturnHand, show ? 1 : -1))
						break;
					ParticleSystemMgr.ShowEffect(creature.GetTransform(),
					ParticleConfig.ParticleType_Buff_PreventReturnHand, show);
				}
				break;

			}
		}

		/// <summary>
		/// Shows the "all" effect when its count is positive, or when both the mana and attack
		/// counts are positive, and hides the two single effects in that case. Otherwise "all" is
		/// hidden and each single effect follows its own count.
		/// </summary>
		public void CombinationJianshangEffect()
		{
			CreatureCard creature = m_Card.ToCreatureCard();
			if (creature == null)
			{
				return;
			}
			int allEffectCount = 0;
			int manaEffectCount = 0;
			int atkEffectCount = 0;
			m_SpecialAbilityEffectDic.TryGetValue(ParticleConfig.ParticleType_Buff_Jianshang_all, out allEffectCount);
			m_SpecialAbilityEffectDic.TryGetValue(ParticleConfig.ParticleType_Buff_Jianshang_mana, out manaEffectCount);
			m_SpecialAbilityEffectDic.TryGetValue(ParticleConfig.ParticleType_Buff_Jianshang_atk, out atkEffectCount);

			if (allEffectCount > 0)
			{
				// 有全减伤时，单独的减魔和减攻特效都要隐藏
				if (manaEffectCount > 0)
				{
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_Jianshang_mana, false);
				}
				if (atkEffectCount > 0)
				{
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					ParticleConfig.ParticleType_Buff_Jianshang_atk, false);
				}
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_all, true);
			}
			else if (manaEffectCount > 0
				&& atkEffectCount > 0)
			{
				// 如果两个都有则隐藏两个，显示一次并且icon都显示减攻减魔的combine图标
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_mana, false);
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_atk, false);
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_all, true);
			}
			else
			{
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_all, false);
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_mana, manaEffectCount > 0);
				ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
				ParticleConfig.ParticleType_Buff_Jianshang_atk, atkEffectCount > 0);
			}
		}
		/// <summary>
		/// Hides every effect that has a count, clears the counts, then lets
		/// CombinationJianshangEffect hide the reduce-damage effects with all counts at zero.
		/// </summary>
		public void DelAllSpecialAbilityEffect()
		{
			if (m_SpecialAbilityEffectDic == null || m_SpecialAbilityEffectDic.Count <= 0)
			{
				return;
			}

			foreach(string effectName in m_SpecialAbilityEffectDic.Keys)
			{
				CreatureCard creature = m_Card.ToCreatureCard();
				if (creature != null)
				{
					ParticleSystemMgr.ShowEffect(creature.GetTransform(), 
					effectName, false );
				}
			}

			m_SpecialAbilityEffectDic.Clear();
			CombinationJianshangEffect();
		}
		/// <summary>
		/// Clears counted effects, then destroys particle children of the card whose names contain
		/// the instance suffix. With onlyLoop true, only loop effect types are removed. The
		/// owner-mismatch effect stays while the card is in battle, hand or stack under a
		/// controller other than its owner.
		/// </summary>
		public void DelAllEffect(bool onlyLoop = true)
		{
			DelAllSpecialAbilityEffect();
			for (int i = m_Card.GetTransform().childCount - 1; i >= 0; i--)
			{
				Transform particleTr = m_Card.GetTransform().GetChild(i);
				string _effect = ParticleSystemMgr.GetEffectInstanceName(m_Card.GetTransform(), "");
				string _name = particleTr.name;
				if (_name.Contains(_effect))
				{
					// The type is what remains after removing the suffix from the end of the child
					// name.
					string rsttype = _name.Remove(_name.Length - _effect.Length, _effect.Length);
					if(rsttype == ParticleConfig.ParticleType_OwnerUserNotSame)
					{
						//归属不一致时保留归属特效
						if(m_Card.m_CardZone != null 
						   && (m_Card.m_CardZone.GetCardZoneType() == ECardZone.Battle 
						       || m_Card.m_CardZone.GetCardZoneType() == ECardZone.Hand 
						       || m_Card.m_CardZone.GetCardZoneType() == ECardZone.Stack) 
						   && m_Card.GetControler() != m_Card.GetOwner())
						{
							continue;
						}
					}
					if(!onlyLoop || ParticleConfig.IsLoopEffect(rsttype))
					{
						Util.SafeDestroyObject(particleTr.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Replaces any previous tip with a fresh copy of the active-skill or trigger-skill
		/// template from the game scene's hidden objects. It is parented to the card and shifted
		/// -0.7 on Z for heroes.
		/// </summary>
		public void ShowUseSkillTips(bool isAvtiveSkill)//是否为发动主动技能
		{
			if(m_CardTipObj != null)
			{
				UiUtil.SafeDeleteObject(m_CardTipObj.transform);
			}


            if (Scene.Get().m_GameScene !=null)
            {
                string path = "";
                if(isAvtiveSkill)
                {
					path = "HidenObject/UseSkillTips";
                }else
                {
					path = "HidenObject/TriggerSkillTips";
                }
							
				GameObject prefab = Scene.Get().m_GameScene.GetObject().transform.Find (path).gameObject;
				
				m_CardTipObj = GameObject.Instantiate (prefab) as GameObject;
				m_CardTipObj.transform.SetParent (m_Obj.transform, false);

				if(m_Card.m_isHero)
				{
					m_CardTipObj.transform.position = m_CardTipObj.transform.position + new Vector3(0,0,-0.7f);
				}
			}
		}
		
		/// <summary>
		/// Plays the end effect and deletes the tip, after 0.5 seconds when haveAction is set and
		/// at once otherwise. Heroes offset the effect by -0.7 on X.
		/// </summary>
		public void HidenUseSkillTips(bool haveAction)
		{
			if(m_CardTipObj == null)
			{
				return;
			}
			if(haveAction)
			{
				Util.DelayCall(0.5f, GameScene.GetTableRoot(), ()=>{

					float offx = 0;
					if(m_Card.m_isHero)
					{
						offx = -0.7f;
					}
					ParticleSystemMgr. ShowEffect(m_Card.GetTransform(),
						ParticleConfig.ParticleType_Chufaxiaoguo_end, true, 0, offx);
					
					UiUtil.SafeDeleteObject(m_CardTipObj);
					m_CardTipObj = null;
				});
			}
			else
			{
				float offx = 0;
				if(m_Card.m_isHero)
				{
					offx = -0.7f;
				}
				
				ParticleSystemMgr. ShowEffect(m_Card.GetTransform(),
					ParticleConfig.ParticleType_Chufaxiaoguo_end, true, 0, offx);
				
				UiUtil.SafeDeleteObject(m_CardTipObj);
				m_CardTipObj = null;
			}
		}

		/// <summary>
		/// Returns m_TexturePath when it is set, otherwise "cardtexture/" plus the icon id, with
		/// "max/" added for a full-size preview. For example, icon 1203 gives
		/// "cardtexture/max/1203" when previewing. It returns an empty string for null data.
		/// </summary>
		public static string GetUI_HeadTexturePath(CardData cardData,bool small = false,bool isShowMax = false)
		{
            if (null == cardData)
            {
                return "";
            }

			string filepath = cardData.m_TexturePath;
			if (filepath == null || filepath.Equals (""))
			{
				int iconCardId = cardData.m_IconCardId;
				if (!small)
				{
					if (isShowMax)
					{
						filepath = "cardtexture/max/" + iconCardId;
					}
					else
					{
						filepath = "cardtexture/" + iconCardId;
					}
				}
				else
				{
					filepath = "cardtexture/" + iconCardId;
				}
			}

			return filepath;
		}
		
		/// <summary>
		/// Heroes get the controller's head icon through HeadImageMgr. Other cards load their icon
		/// and apply its UV rect, defaulting to the upper half of the texture, (0, 0.5, 1, 0.5),
		/// when no UV data is found.
		/// </summary>
		public void SetMiniHeadTexture(CardData cardData ,object obj )
		{
			if (cardData.GetType() == ECardType.Hero)
			{
				uint m_HeadIcon = cardData.m_IconCardId;
				if (m_Card.GetControler() != null)
					m_HeadIcon = m_Card.GetControler().m_HeadIcon;
				HeadImageMgr.Instance().SetHead(obj, m_HeadIcon, m_Obj);
			}
			else
			{
				string path = GetUI_HeadTexturePath (cardData);

				TextureMgs.GetInstance ().LoadTexture (path, "" + cardData.m_IconCardId, obj ,m_Obj);

				Rect uvData = default(Rect);
				if (TextureMgs.GetInstance().GetUVDataByName("" + cardData.m_IconCardId, ref uvData))
				{
					UiUtil.SetImageUV(obj, uvData);
				}
				else
					UiUtil.SetImageUV(obj, new Rect(0f, 0.5f, 1f, 0.5f));
			}
		}
		
		/// <summary>
		/// Builds keyword explanation boxes from the card's rule, type line, token flag and every
		/// gained or lost ability text. It stops early when there is no local guide, when prop or
		/// util guides are running, or when the setting is off. In a scene the root is always the
		/// card's own panel.
		/// </summary>
		public void ShowKeyWordTips(bool show , Transform root = null)
		{
			if(Player.m_LocalPlayer == null || Player.m_LocalPlayer.m_Guide == null)
			{
				return ;
			}

			//显示道具引导如果停用所有的关键字引导就关闭
			if(Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowPropTips))
			{
				return;
			}
			//显示工具引导如果停用所有的关键字引导就关闭
			if(Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowUtilTips))
			{
				return;
			}

			//一级开关
			if(!Player.m_LocalPlayer.GetSettingValAsBool(ESettingType.ShowKeyWordsDescp))
			{
				return;
			}

			//给牌堆单张卡包用的父节点
			if (Scene.Get () != null) {
				root = GetObject ().transform.Find ("TipsCanvas/smallTipPanel");
			} else {
				if (root == null)
					return;
			}

			root.gameObject.SetActive (show);
			if(!show)
			{
				return;
			}
			
			var smallRep = root.Find("smallTips").gameObject;
			var smallBox = root.Find("SmallTipsBox").gameObject;
			
			
			Card fromCard = m_Card;
			if(m_isPreviewCard && Scene.Get() != null)
			{
				//预览卡，不对决斗状态特质刷新
				//所以要找决斗的预览牌获取决斗中的最新状态加上卡片原始状态
				fromCard = Scene.Get().GetCardBySerialId(m_Card.m_SerialId);
				if(fromCard == null)
					fromCard = m_Card;
			}
			
			
			GameObject TmpParantTr = new GameObject();
			for(int i = smallRep.transform.childCount - 1; i >=0; i--)
			{
				smallRep.transform.GetChild(i).SetParent(TmpParantTr.transform,false);
			}
			
			// The old boxes are moved off and destroyed before new ones are added, so repeated
			// calls do not stack boxes.
			UnityEngine.Object.DestroyObject(TmpParantTr);
			List<string> keyword_arrs = new List<string>();
			
			checkKeyWordTips(fromCard.m_CardData.GetRule(), ref keyword_arrs);

			var weaponCard = fromCard.ToWeaponCard();
			if (weaponCard != null)
			{
				//装备卡牌显示衍生物标签规则
				if ((weaponCard.m_CardSpecialFlag & 2u) > 0
				    && keyword_arrs.Contains("KeyWordTips_yanshengwu")==false)
				{
					keyword_arrs.Add("KeyWordTips_yanshengwu");
				}
			}

			var utextobj = getTypeTextObj();
			if (utextobj != null)
			{
				checkKeyWordTips(utextobj.text, ref keyword_arrs);
			}

			if (fromCard.ToCreatureCard() != null)
			{
				CreatureCard creatureCard = fromCard.ToCreatureCard();

				//随从卡牌显示衍生物标签规则
				if ((creatureCard.m_CardSpecialFlag & 2u) > 0
				    && keyword_arrs.Contains("KeyWordTips_yanshengwu")==false)
				{
					keyword_arrs.Add("KeyWordTips_yanshengwu");
				}

				#region 牌效果的关键字显示
				if(creatureCard.m_GetSpecialAbilitys != null)
				{
				
					for(int i = 0; i < creatureCard.m_GetSpecialAbilitys.Count; i++)
					{
						SpecialAbilityValue ability = creatureCard.m_GetSpecialAbilitys[i];
						
						if (ability == null)
						{
							continue;
						}
						//刷新面板不重复添加被动技能
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}
						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowKeyWordTips()  creatureCard.m_GetSpecialAbilitys[" + i + "].m_SourceCard ==null" + " Card=" +creatureCard.m_CardData.GetName());
							continue;
						}
						
						string text = ability.m_SpecialAbility.GetText();
						if(text == null || text.Equals(""))
						{
							text = ability.GetSourceCard().m_CardData.GetRule();
						}
						checkKeyWordTips(text, ref keyword_arrs);
					}
				}
				
				if(creatureCard.m_LostSpecialAbilitys != null)
				{
					for(int i = 0; i < creatureCard.m_LostSpecialAbilitys.Count; i++)
					{
						GetValue ability = creatureCard.m_LostSpecialAbilitys[i];
						
						if (ability == null)
						{
							continue;
						}
						//刷新面板不重复添加被动技能
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}
						if(ability.GetSourceCard() == null)
						{
							LogUtil.LogError (" !!!! ShowKeyWordTips()  creatureCard.m_LostSpecialAbilitys[" + i + "].m_SourceCard ==null" + " Card=" +creatureCard.m_CardData.GetName());
							continue;
						}
						
						string text = ability.GetSourceCard().m_CardData.GetRule();
						checkKeyWordTips(text, ref keyword_arrs);
					}
				}

				if(creatureCard.m_GetActiveSkills != null)
				{
					for(int i = 0; i < creatureCard.m_GetActiveSkills.Count; i++)
					{
						GetSkillData ability = creatureCard.m_GetActiveSkills[i];
						
						if (ability == null)
						{
							continue;
						}
						//刷新面板不重复添加被动技能
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}
						if(ability.m_SkillData == null)
						{
							LogUtil.LogError (" !!!! ShowKeyWordTips()  creatureCard.m_GetActiveSkills[" + i + "].m_SkillData ==null" + " Card=" +creatureCard.m_CardData.GetName());
							continue;
						}
						string text = ability.m_SkillData.m_Text;
						if(text == null)
							text = "";
						
						if(text.Equals(""))
						{
							text = ability.m_SkillData.m_CardData.GetRule();
						}

						checkKeyWordTips(text, ref keyword_arrs);
					}
				}

				if(creatureCard.m_GetTriggerSkills != null)
				{
					for(int i = 0; i < creatureCard.m_GetTriggerSkills.Count; i++)
					{
						GetSkillData ability = creatureCard.m_GetTriggerSkills[i];
						
						if (ability == null)
						{
							continue;
						}
						//刷新面板不重复添加被动技能
						if (ability.m_ValueFromType == 1)
						{
							continue;
						}
						if(ability.m_SkillData == null)
						{
							LogUtil.LogError (" !!!! ShowKeyWordTips()  creatureCard.m_GetTriggerSkills[" + i
							                  + "].m_SkillData ==null" + " Card=" +creatureCard.m_CardData.GetName());
							continue;
						}
						string text = ability.m_SkillData.m_Text;
						if(text == null || text.Equals(""))
						{
							text = ability.m_SkillData.m_CardData.GetRule();
						}

						checkKeyWordTips(text, ref keyword_arrs);
					}
				}
			}
			#endregion

			var num = 0;
			
			var kwlist = Util.GetKeyWordList();
			foreach (var li in keyword_arrs)
			{
				// Outside a scene, at most two boxes are created.
				if (Scene.Get () == null && num >= 2) {
					break;
				}
				num += 1;

				var tt = UnityEngine.Object.Instantiate(smallBox) as GameObject;
				tt.SetActive(true);
				tt.transform.SetParent(smallRep.transform,false);
				tt.transform.localScale = new Vector3(1,1,1);
				var key_name = kwlist[li].m_key;
				var key_des = kwlist[li].m_value;
				
				tt.transform.Find("Name").GetComponent<Text>().text = key_name;
				tt.transform.Find("Text").GetComponent<Text>().text = key_des;
				
				// While the keyword guide is running, each box also shows its guide marker.
				if(Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowKeyWord))
				{
					tt.transform.Find("show1").gameObject.SetActive(true);
				}
			}


			//关键字和BUFF提示重设位置
			if (Scene.Get() != null)
				SetBuffAndKeyWordTipsPos();

		}	

        /// <summary>
        /// Appends each keyword whose display text appears in str, in the order the keyword list
        /// enumerates. Keys already in the list are not added again.
        /// </summary>
        private static void checkKeyWordTips(string str, ref List<string> arrKeyWord)
        {
            foreach (KeyValuePair<string, Util.KeyWord> li in Util.GetKeyWordList())
            {
                if (str.Contains(li.Value.m_key))
                {
                    if (false == arrKeyWord.Contains(li.Key))
                    {
                        arrKeyWord.Add(li.Key);
                    }
                }
            }
        }

		
		
		/// <summary>
		/// Shows the guide panel for one guide type. Prop tips appear only when this card's id is
		/// in the guide's prop card list. Util tips show the sub-panel matching the render type,
		/// with the level row hidden on one specific level id.
		/// </summary>
		public void ShowGuideTips(EGuideType gtype, bool show)
		{
			
			Transform BuffTipsNode = GetObject().transform.Find("TipsCanvas/GuidePanel");
			
			BuffTipsNode.gameObject.SetActive(show);
			if(!show)
			{
				return;
			}
			
			Transform infor, tips;
			infor = BuffTipsNode.FindChild("PropInfor");
			tips = BuffTipsNode.FindChild("UtilTips");
			
			infor.gameObject.SetActive(false);
			tips.gameObject.SetActive(false);
			
			if(gtype == EGuideType.ShowPropTips)
			{
				int _TempArrayCount = Player.m_LocalPlayer.m_Guide.m_PropCards.Count;
				for(int i = 0; i < _TempArrayCount; i++)
				{
					if(Player.m_LocalPlayer.m_Guide.m_PropCards[i] == m_Card.GetCardData().GetId())
					{
						infor.gameObject.SetActive(true);
						return;
					}
				}
			}
			else if(gtype == EGuideType.ShowUtilTips)
			{
				tips.gameObject.SetActive(true);
				
				Transform creatureT, weaponT, spellT;
				
				creatureT = tips.FindChild("CreatureTips");
				weaponT = tips.FindChild("WeaponTips");
				spellT = tips.FindChild("MagicCardTips");
				
				creatureT.gameObject.SetActive(false);
				weaponT.gameObject.SetActive(false);
				spellT.gameObject.SetActive(false);
				
				ECardRenderType ctype = CardRenderCreator.GetCardRenderType(m_Card);
				if(ctype == ECardRenderType.Creature)
				{
					creatureT.gameObject.SetActive(true);
					
					if(Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1001)
					{
						creatureT.Find("Lv").gameObject.SetActive(false);
					}
					
				}
				else if(ctype == ECardRenderType.Weapon)
				{
					weaponT.gameObject.SetActive(true);
				}
				else if(ctype == ECardRenderType.Magic)
				{
					spellT.gameObject.SetActive(true);
				}
			}
		}

		// 在被移除时隐藏文字
		public void HidenTextInGraveyard(bool isInGraveyard)
		{
			var quality = m_Obj.transform.Find("otherMesh/quality");
			var name = m_Obj.transform.Find("cardCanvas/name");
			var cost = m_Obj.transform.Find("cardCanvas/cast");
			var info = m_Obj.transform.Find("cardCanvas/info_Text");
			var typeText = m_Obj.transform.Find("cardCanvas/type/type_Text");

			if (quality != null &&(false == m_Card.m_isHero) )
				quality.gameObject.SetActive(!isInGraveyard);

			if (name != null)
				name.gameObject.SetActive(!isInGraveyard);

			if (cost != null && !m_Card.m_isHero)
				cost.gameObject.SetActive(!isInGraveyard);

			if (info != null)
				info.gameObject.SetActive(!isInGraveyard);

			if (typeText != null)
				typeText.gameObject.SetActive(!isInGraveyard);

			if(m_Card.GetCardData().GetType() == ECardType.Creature)
			{
				var hp = m_Obj.transform.Find("cardCanvas/life");
				if (hp != null)
					hp.gameObject.SetActive(!isInGraveyard);

				var atk = m_Obj.transform.Find("cardCanvas/Attack");
				if (atk != null)
					atk.gameObject.SetActive(!isInGraveyard);
			}

			Set_BGMode();
		}


		public void HidenTextInHand(bool isHid)
		{
		}

		/// <summary>
		/// Shows the shadow between hand cards only when it is requested and the card is not the
		/// first model in its zone. Neither hand-usable glow may be attached, and the card must not
		/// be in an active choose table.
		/// </summary>
		public void ShowBetweenHandShadow(bool bShow)
		{
			if (m_Obj == null)
				return;

			var line = m_Obj.transform.Find("cardCanvas/handCardShadow");
			if (line != null)
			{
				bool IsMulSelectMgr = bShow;

				//非流程控制，但是比较容易.
				if (IsMulSelectMgr)
				{
					//允许表现Move效果
					var cardOutArea = m_Card.GetCardZone();
					if (cardOutArea != null)
					{
						//单张卡无需表现
						if (cardOutArea.m_CardModels.Count > 0 && m_Card == cardOutArea.m_CardModels[0])
						{
							IsMulSelectMgr = false;
						}
					}

					//发光闪闪效果开关
					List<string> aura_hasList = new List<string>
						{
							ParticleConfig.ParticleType_HandCardCanUse,
							ParticleConfig.ParticleType_HandCardCanUseing,
						};

					foreach (string aura_type in aura_hasList)
					{
						var effectChild_tp_name = ParticleSystemMgr.GetEffectInstanceName(
							m_Obj.transform, aura_type);
						var effectChild = m_Obj.transform.Find(effectChild_tp_name);
						if (effectChild != null)
						{
							IsMulSelectMgr = false;
							break;
						}
					}
				}

				ChooseTable chooseTable = Scene.Get().m_GameScene.m_ChooseTable;
				if (IsMulSelectMgr && chooseTable.IsActived() && chooseTable.m_Cards.Contains(m_Card))
				{
					IsMulSelectMgr = false;
				}

				line.gameObject.SetActive(IsMulSelectMgr);
			}
				
		}

		/// <summary>
		/// Places the buff panel right of the card unless its point passes the right edge of the
		/// viewport, in which case it flips left. The keyword panel goes left unless its point is
		/// off the left of the screen and the buff panel did not flip. When either flips, the
		/// keyword panel is moved down by the buff panel height after a short delay, so the two
		/// stack instead of overlapping.
		/// </summary>
		public void SetBuffAndKeyWordTipsPos()
		{
			bool bAdjust = false;

			//buffer
			Transform BuffTipsNode = GetObject().transform.Find("TipsCanvas/buffPanel");

			RectTransform bufftips = BuffTipsNode.Find("tips").GetComponent<RectTransform>();

			if (BuffTipsNode.gameObject.activeInHierarchy)
			{
				GameObject point = BuffTipsNode.Find("point").gameObject;
				RectTransform rect_bufftips_tipsroot = BuffTipsNode.GetComponent<RectTransform>();

				if (UnityEngine.Camera.main.WorldToViewportPoint(point.transform.position).x > 1.0f)
				{
					bAdjust = true;

					rect_bufftips_tipsroot.pivot = new Vector2(1, 1);
					rect_bufftips_tipsroot.anchorMax = new Vector2(0, 1);
					rect_bufftips_tipsroot.anchorMin = new Vector2(0, 1);
					rect_bufftips_tipsroot.anchoredPosition = Vector3.zero;
				}
				else
				{
					rect_bufftips_tipsroot.pivot = new Vector2(0, 1);
					rect_bufftips_tipsroot.anchorMax = new Vector2(1, 1);
					rect_bufftips_tipsroot.anchorMin = new Vector2(1, 1);
					rect_bufftips_tipsroot.anchoredPosition = Vector3.zero;
				}
			}

			//smallrep
			Transform smallTipTips = GetObject().transform.Find("TipsCanvas/smallTipPanel");

			if (smallTipTips.gameObject.activeInHierarchy)
			{

				GameObject pointWD = new GameObject { name = "xxxxx" };
				pointWD.transform.SetParent(smallTipTips);
				GameObject point = smallTipTips.Find("point").gameObject;
				RectTransform smallTipRootRect = smallTipTips.GetComponent<RectTransform>();

				if (UnityEngine.Camera.main.WorldToScreenPoint(point.transform.position).x < 0
				    && !bAdjust)
				{
					smallTipRootRect.pivot = new Vector2(0, 1);
					smallTipRootRect.anchorMax = new Vector2(1, 1);
					smallTipRootRect.anchorMin = new Vector2(1, 1);
					smallTipRootRect.anchoredPosition = Vector3.zero;
					bAdjust = true;

				}
				else
				{
					smallTipRootRect.pivot = new Vector2(1, 1);
					smallTipRootRect.anchorMax = new Vector2(0, 1);
					smallTipRootRect.anchorMin = new Vector2(0, 1);
					smallTipRootRect.anchoredPosition = Vector3.zero;
				}
				if(bAdjust)
				{
					Util.DelayCall(0.001f, smallTipTips.gameObject, ()=>{
						// The rect is checked again because the panel may have been destroyed
						// before the delayed call runs.
						if(smallTipRootRect){
							smallTipRootRect.anchoredPosition = (Vector3)new Vector3(
								0f, -bufftips.rect.size.y * bufftips.localScale.y, 0f);
						}
					});
				}

			}

			if(Scene.Get()!=null)
				GetObject().transform.Find("TipsCanvas").GetComponent<Animator>().enabled = true;
		}
		//归属不一致，添加特效或者替换
		public void ShowEffectOwnerUserNotSame(CardZone toZone)
		{
			if (Scene.Get() == null || m_Card == null)
				return;
			if(toZone == null)
				toZone = m_Card.GetCardZone();
			if(toZone == null)
				return;
			bool bOwnerNotSame = false;
			if (m_Card.GetControler() != m_Card.GetOwner())
			{
				bOwnerNotSame = true;
			}
			//手牌不管
			if(bOwnerNotSame && 
				toZone.m_CardZoneType == ECardZone.Hand 
			    && m_Card.GetControler() != Scene.Get().GetLocalFighter())
			{
				bOwnerNotSame = false;
			}
			//武器不管
			if(bOwnerNotSame && 
				toZone.m_CardZoneType == ECardZone.Battle 
				&& m_Card.ToWeaponCard() != null)
			{
				bOwnerNotSame = false;
			}
			ParticleSystemMgr.ShowEffect(m_Card.GetTransform(), ParticleConfig.ParticleType_OwnerUserNotSame, bOwnerNotSame);
		}
		/// <summary>
		/// Hides the face parts and shows dummyBg, which carries the back texture, or the reverse
		/// when hiden is false. Cards without data only have both frames hidden and never get them
		/// turned back on.
		/// </summary>
		public void HidenCastHpAttackAtBackState(bool hiden = true)
		{
			var cardobj = GetObject();
			UiUtil.SafeActiveObject(cardobj.transform.Find("otherMesh/namebg"), !hiden);
			UiUtil.SafeActiveObject(cardobj.transform.Find("cardCanvas"), !hiden);
			UiUtil.SafeActiveObject(cardobj.transform.Find("headBorder"), !hiden);
			UiUtil.SafeActiveObject(cardobj.transform.Find("otherMesh/bg/dummyBg"), hiden);

			if (m_Card.GetCardData() == null)
			{
				if (hiden)
				{
					UiUtil.SafeActiveObject(cardobj.transform.Find("otherMesh/bg/paikuang"), false);
					UiUtil.SafeActiveObject(cardobj.transform.Find("otherMesh/bg/paikuang_skill"), false);
				}
			}
			else
			{
				if (m_Card.GetCardData().IsCreature())
				{
					UiUtil.SafeActiveObject(cardobj.transform.Find("otherMesh/bg/paikuang"), !hiden);
				}
				else
				{
					UiUtil.SafeActiveObject(cardobj.transform.Find("otherMesh/bg/paikuang_skill"), !hiden);
				}
			}
		}
	}
}
