using System;
using System.Text;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A match, from the client's VerifyRequest 1025 on: the table, the mulligan, the moves, surrender and the result.
    /// Each test starts the match as the world pushes a match found (W2C_MatchResult 2050); login.json answers the rest.
    /// </summary>
    public class MatchTests : GameTests
    {
        const string Table = "gameTabel(Clone)";
        const string Mulligan = Table + "/ChooseTable/root";
        const string Down = Table + "/TabelCanvas/down";

        /// <summary>The world's W2C_MatchResult 2050 (WorldScene.OnPacket_MatchResult): OK, the scene's address, its verify code, its id, the player's seat, reconnect.</summary>
        void MatchFound(ushort reconnect = 0)
        {
            m_Server.Send(2050, 1u, 0u, "scene-code", 30001UL, (ushort)0, reconnect);
        }

        /// <summary>The hall, a match found, the table loaded and the opening hand dealt: the mulligan's ChooseTable waits.</summary>
        void StartMatch()
        {
            EnterHall();
            MatchFound();
            Assert.True(RunUntilActive(Mulligan + "/rightPanel/TableChooseEnd", 600));
        }

        /// <summary>Card 13 chosen and the mulligan ended (RedealRequest 1036): turn 1 is the player's.</summary>
        void SwapCard13()
        {
            Click(Mulligan + "/CardMaskLayer/PageCtDealHandCards_0/mask/Grid/Panel2/Card13");
            Click(Mulligan + "/rightPanel/TableChooseEnd");
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card15_0_Hand", 300));
        }

        static bool RunUntilText(string path, string text, int frames = 300)
        {
            return EngineHost.RunUntil(() => GameObject.Find(path) != null && TextAt(path) == text, frames);
        }

        [Fact]
        public void AFoundMatchLoadsTheTableAndTheMulliganSwapsTheChosenCard()
        {
            EnterHall();
            MatchFound();

            // VerifyRequest 1025: entity id, verify code, scene id, the scene's verify code, seat, reconnect.
            byte[] verify = RunUntilSent(1025).Body;
            Assert.Equal(20001UL, BitConverter.ToUInt64(verify, 0));
            Assert.Equal(30001UL, BitConverter.ToUInt64(verify, 31));
            Assert.Equal("scene-code", Encoding.UTF8.GetString(verify, 43, 10));
            Assert.Equal(0, BitConverter.ToUInt16(verify, 55));
            // InitSceneData 1031 loads scene/gametabel1; its LoadSceneOK 1102 brings both heroes and the opening hand.
            Assert.True(RunUntilActive(Mulligan + "/rightPanel/TableChooseEnd", 600));
            Assert.Equal("Rival", TextAt(Table + "/TabelCanvas/up/PlayerName"));
            Assert.Equal("金光术", TextAt(Mulligan + "/CardMaskLayer/PageCtDealHandCards_0/mask/Grid/Panel2/Card13/cardCanvas/name/name_Text"));

            Click(Mulligan + "/CardMaskLayer/PageCtDealHandCards_0/mask/Grid/Panel2/Card13");
            Assert.Equal("1/2", TextAt(Mulligan + "/rightPanel/layoutGroup/SelectNumText/Text"));
            Click(Mulligan + "/rightPanel/TableChooseEnd");

            // RedealRequest 1036: one card, serial 13. RedealResult 1106 gives card 14 for it; turn 1 draws card 15.
            Assert.Equal("01000D000000", Convert.ToHexString(RunUntilSent(1036).Body));
            Assert.True(RunUntilActive(Table + "/FighterDown/CZHand/Card15_0_Hand", 300));
            Assert.Equal("火狐", TextAt(Table + "/FighterDown/CZHand/Card14_0_Hand/cardCanvas/name/name_Text"));
            Assert.Null(GameObject.Find(Table + "/FighterDown/CZHand/Card13_0_Hand"));
            Assert.Equal("第1回合", TextAt(Table + "/TabelCanvas/Text_TurnCount"));
        }
    }
}
