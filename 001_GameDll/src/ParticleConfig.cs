/*
 * Maps battle events, buffs and selection hints to particle effect names held as static strings.
 * IsLoopEffect tells callers whether an effect name belongs to the looping set by comparing it
 * against a fixed list of these fields. The fields are plain mutable statics, so a value changed
 * at runtime changes what IsLoopEffect matches too.
 */
using UnityEngine;

namespace GameDll
{
    /// <summary>
    /// All members are static; the class is never instantiated for its values.
    /// </summary>
    class ParticleConfig
    {
        /// <summary>
        /// One-shot effects for stat changes, creatures entering or dying, and skill use; none of
        /// these are in the looping list.
        /// </summary>
        public static string ParticleType_XiuweiAdd = "xiuweizengjia";//修为增加
        public static string ParticleType_XiuweiDel = "xiuweijianshao";//修为减少
        public static string ParticleType_TokenCreatureEnter = "1_TokenEnter";//衍生生灵
        public static string ParticleType_CreatureEnter = "1_EnterBattle";//上阵+入阵
        public static string ParticleType_CreatureDead = "xiaomieshengling";//销毁或者死亡
        public static string ParticleType_KillEquip = "xiaomeihuoxishengzhuangbei";//装备
        public static string ParticleType_AddPower = "gongjilitigao";//攻击力提高
        public static string ParticleType_DecPower = "gongjilijiangdi";//攻击力降低
        public static string ParticleType_UseSkill = "shiyongshenglingjineng"; //技能使用
        public static string ParticleType_UseSkill_ex = "shiyongshenglingjineng_yan";//技能配合
        public static string ParticleType_UseHeroSkill = "shiyongzhujuejineng";
        public static string ParticleType_Xiulian = "1_xiulian";

        /// <summary>
        /// Hit and heal effects, also one-shot.
        /// </summary>
        public static string ParticleType_DecHp = "beiji";
        public static string ParticleType_DecHp_da = "beiji_da";
        public static string ParticleType_DecHp1 = "beiji_jianxue";
        public static string ParticleType_AddHp = "huixue";
        public static string ParticleType_Skill_Explode = "fireExplode";
        public static string ParticleType_Skill_Fly = "gongjiqiuguangxi";

        /// <summary>
        /// Paired effects per element suffix: the _01_01 name is the impact, and the shorter name
        /// is the projectile.
        /// </summary>
        public static string ParticleType_Skill_Explode_jin = "Jin_gongji01_01";
        public static string ParticleType_Skill_Fly_jin = "Jin_gongji01";
        public static string ParticleType_Skill_Explode_mu = "Mu_gongji01_01";
        public static string ParticleType_Skill_Fly_mu = "Mu_gongji01";
        public static string ParticleType_Skill_Explode_shui = "Shui_gongji01_01";
        public static string ParticleType_Skill_Fly_shui = "Shui_gongji01";
        public static string ParticleType_Skill_Explode_huo = "Huo_gongji01_01";
        public static string ParticleType_Skill_Fly_huo = "Huo_gongji01";
        public static string ParticleType_Skill_Explode_tu = "Tu_gongji01_01";
        public static string ParticleType_Skill_Fly_tu = "Tu_gongji01";
        
        /// <summary>
        /// A second projectile and impact pair that is not tied to an element suffix.
        /// </summary>
        public static string ParticleType_Skill_Fly1 = "xiaoguoguanxiqiu_tuowei";
        public static string ParticleType_Skill_Explode1 = "xiaoguoguanxiqiu_bao";
        public static string ParticleType_Skill_StartGame = "kaizhan";
        public static string ParticleType_Chufaxiaoguo_end = "xiaoguochufa_xiaoshi";//特效结束
        /// <summary>
        /// Both this field and ParticleType_HeroDead hold the same name, so either field plays the
        /// same effect.
        /// </summary>
        public static string ParticleType_kaibaobaozha = "kaibaobaozha";//开宝爆炸
        public static string ParticleType_HeroDead = "kaibaobaozha";
        
        //冲锋生灵
        public static string ParticleType_CantAttackFirstTurn = "jinchangwufagongji_1";
        //沉睡状态
        public static string ParticleType_Buff_Sleep = "chenshui";
        //无法攻击状态
        public static string ParticleType_Buff_CantAttack = "wufagongji";
        //封印状态
        public static string ParticleType_Buff_Fengyin = "chuyufengyinzhuangtai";
        //修为增益状态
        public static string ParticleType_Buff_PropAdd = "chuyuzengyizhuangtai";
        //修为减益状态
        public static string ParticleType_Buff_PropDec = "";
        //精气减益状态
        public static string ParticleType_Buff_IncreaseDamage = "chuyujianyizhuangtai";
        //所有伤害减免
        public static string ParticleType_Buff_Jianshang_all = "shanghaijianmian_zi";
        //精气伤害减免
        public static string ParticleType_Buff_Jianshang_mana = "shanghaijianmian_hong";
        //攻击伤害减免
        public static string ParticleType_Buff_Jianshang_atk = "shanghaijianmian";
        //被抢走状态
        public static string ParticleType_OwnerUserNotSame = "beiqiangzouzhuangtai";

        /// <summary>
        /// Buff markers for attack-related states; each one in this group is listed as looping.
        /// </summary>
        public static string ParticleType_Buff_AoeAttack = "Buff_qungong01";

        public static string ParticleType_Buff_MoreAttack = "Buff_lianji";

        public static string ParticleType_Buff_DirectAttackPlayer = "Buff_chuangtou";

        public static string ParticleType_Buff_AttackBack = "Buff_fanji";

        public static string ParticleType_Buff_AttackDamageBack = "Buff_fantan";

        public static string ParticleType_Buff_AttackPowerDamage = "Buff_tougu";

        public static string ParticleType_Buff_CantBeTarget = "Buff_mubiaomianyi";

        /// <summary>
        /// Together with the status fields above, these make up most of the looping set.
        /// </summary>
        public static string ParticleType_Buff_PreventReturnHand = "Buff_wufahuishou";


        //可以使用卡牌
        public static string ParticleType_HandCardCanUse = "shoupaikeyong";
        //可以使用卡牌（玩家已选择）
        public static string ParticleType_HandCardCanUseing = "yubeishiyong";
        //卡牌高亮
        public static string ParticleType_CardHighLight = "shoupaikeyong";
        //玩家主角技能可用
        public static string ParticleType_HeroSkillCanUse = "jinengkeyong";
        //装备技能可用
        public static string ParticleType_HeroZBSkillCanUse = "zhuangbeijinengkeyong";
        //生灵技能可用
        public static string ParticleType_CreatureSkillCanUse = "zhuangbeijinengkeyong";

        /// <summary>
        /// Rarity highlights, looping while the card is shown.
        /// </summary>
        public static string ParticleType_Pingzhi_Jin = "xiyoudutishi";       //金
        public static string ParticleType_Pingzhi_Zi = "xiyoudutishi_zise";    //紫
        /// <summary>
        /// Target-selection markers for empty slots, creatures and heroes; all of them loop until
        /// selection ends.
        /// </summary>
        public static string ParticleType_SlotCanbeTarget = "kexuankongwei";            //空位可选择
        public static string ParticleType_CardCanbeTarget = "shenglingkexuan";           //生灵可选择
        public static string ParticleType_CardCanbeTarget_select = "shenglingkexuan_1"; //左右两个空位子伤害角色，生灵可以被选中
        public static string ParticleType_CardCanbeTarget_hero = "jinengxuanzhe01";      //目标为角色可选择
        public static string ParticleType_XiuLianTai = "xiuliantai";                    //修炼特效
        
        /// <summary>
        /// Looping, while its companion ending effect ParticleType_Chufaxiaoguo_end is not.
        /// </summary>
        public static string ParticleType_Chufaxiaoguo = "xiaoguochufa_xuanhuan";      //触发效果
        
        /// <summary>
        /// One name per element suffix, numbered _01 to _05; all five loop.
        /// </summary>
        public static string ParticleType_shiyongwumubiaofashu_shui = "dianjishiyong_01";      //点击使用，按照属性种类播放对应不同的特效
        public static string ParticleType_shiyongwumubiaofashu_tu = "dianjishiyong_02";      //点击使用，按照属性种类播放对应不同的特效
        public static string ParticleType_shiyongwumubiaofashu_mu = "dianjishiyong_03";      //点击使用，按照属性种类播放对应不同的特效
        public static string ParticleType_shiyongwumubiaofashu_huo = "dianjishiyong_04";      //点击使用，按照属性种类播放对应不同的特效
        public static string ParticleType_shiyongwumubiaofashu_jin = "dianjishiyong_05";      //点击使用，按照属性种类播放对应不同的特效

        

        /// <summary>
        /// Decides by value equality, so any field holding the same string as another counts for
        /// both; names not listed, such as hit, heal and projectile effects, return false.
        /// </summary>
        public static bool IsLoopEffect(string name)
        {
            // The checks run in sequence and return at the first match, so order does not affect
            // the result.
            if(name == ParticleType_CantAttackFirstTurn)
                return true;
            if (name == ParticleType_Buff_Sleep)
                return true;
            if(name == ParticleType_Buff_CantAttack)
                return true;
            if (name == ParticleType_Buff_Fengyin)
                return true;
            if(name == ParticleType_Buff_PropAdd)
                return true;
            if(name == ParticleType_Buff_PropDec)
                return true;
            if(name == ParticleType_Buff_Jianshang_all)
                return true;
            if(name == ParticleType_Buff_Jianshang_mana)
                return true;
            if(name == ParticleType_Buff_Jianshang_atk)
                return true;
            if(name == ParticleType_Buff_IncreaseDamage)
                return true;
            
            if(name == ParticleType_OwnerUserNotSame)
                return true;
            // ParticleType_HandCardCanUse and ParticleType_CardHighLight hold the same value, so
            // both checks match the same name; the same holds for the hero-equipment and creature
            // skill fields.
            if (name == ParticleType_HandCardCanUse)
                return true;
            if (name == ParticleType_HandCardCanUseing)
                return true;
            if (name == ParticleType_HeroSkillCanUse)
                return true;
            if (name == ParticleType_HeroZBSkillCanUse)
                return true;
            if (name == ParticleType_CreatureSkillCanUse)
                return true;
            if (name == ParticleType_CardCanbeTarget)
                return true;
            if (name == ParticleType_CardCanbeTarget_select)
                return true;
            if (name == ParticleType_CardCanbeTarget_hero)
                return true;
            if (name == ParticleType_Pingzhi_Jin)
                return true;
            if (name == ParticleType_Pingzhi_Zi)
                return true;
            if (name == ParticleType_SlotCanbeTarget)
                return true;
            if (name == ParticleType_XiuLianTai)
                return true;
            
            if (name == ParticleType_Chufaxiaoguo)
                return true;
            
            if (name == ParticleType_CardHighLight)
                return true;
            
            if (name == ParticleType_shiyongwumubiaofashu_shui)
                return true;
            if (name == ParticleType_shiyongwumubiaofashu_tu)
                return true;
            if (name == ParticleType_shiyongwumubiaofashu_mu)
                return true;
            if (name == ParticleType_shiyongwumubiaofashu_huo)
                return true;
            if (name == ParticleType_shiyongwumubiaofashu_jin)
                return true;
            if (name == ParticleType_Buff_AoeAttack)
                return true;
            if (name == ParticleType_Buff_MoreAttack)
                return true;
            if(name == ParticleType_Buff_DirectAttackPlayer)
                return true;
            if(name == ParticleType_Buff_AttackBack)
                return true;
            if(name == ParticleType_Buff_AttackDamageBack)
                return true;
            if(name == ParticleType_Buff_AttackPowerDamage)
                return true;
            if(name == ParticleType_Buff_CantBeTarget)
                return true;
            if (name == ParticleType_Buff_PreventReturnHand)
                return true;
            // Reached by any name outside the looping set, including a null name, which matches no
            // field's initial value.
            return false;
        }
    }
}
