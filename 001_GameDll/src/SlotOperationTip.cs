/*
 * Toggles the "bailight" glow under a slot's "bg" child to mark battle-zone slots and the mana
 * zone as targets. Battle slots are found by the child name "Zone" plus index+1, so slot index 0
 * maps to "Zone1". SetSlotTip does the toggling and registers shown slots with OperatorMgr. The
 * zone-level helpers show, pick or clear tips across slots. SetEmptySlotsTip decodes a combined
 * position whose tens part is the fighter index and whose units digit is the slot.
 */
using System;
using GamePlugin;
using UnityEngine;


namespace GameDll
{
    public class SlotOperationTip
    {
        /// <summary>
        /// The slot is registered first; then a bingo tip with checkState true returns before
        /// touching the glow, so with bingo only a checkState false call changes it. The slot must
        /// have a "bg" child.
        /// </summary>
        public static void SetSlotTip( bool isShow, Transform slot, bool bingo = false, bool checkState = true )
        {
            if ( (bool)slot )
            {
                if ( isShow )
                {
                    OperatorMgr.Get().AddToTipTransforms( slot );
                }

                Transform bingoLight = slot.FindChild( "bg" ).FindChild( "bailight" );
                if ( bingoLight != null )
                {
                    if ( bingo && checkState )
                    {
                        return;
                    }

                    bingoLight.gameObject.SetActive( isShow );
                }
            }
        }

        public static void RemoveBingoTip( Transform slot )
        {
            if ( slot )
            {
                Transform bingoLight = slot.FindChild( "bg" ).FindChild( "bailight" );
                if ( bingoLight != null )
                {
                    bingoLight.gameObject.SetActive( false );
                }
            }
        }

        /// <summary>
        /// Only slots holding no card get the tip; m_Cards must have at least MAX_SLOT_COUNT
        /// entries.
        /// </summary>
        public static void SetBattleZoneEmptySlotsTip( bool show, CardZone zone )
        {
            for ( var i = 0;
                  i < CardZone.MAX_SLOT_COUNT; i++ )
            {
                if ( zone.m_Cards[i] == null )
                {
                    var slot = zone.m_Transform.FindChild( "Zone" + ( i + 1 ) );
                    SetSlotTip( show, slot );
                }
            }
        }

        /// <summary>
        /// Example: 13 gives fighter 1 and slot 3, which is "Zone4". A slot outside 0 to
        /// MAX_SLOT_COUNT - 1, or a slot that is not empty, is ignored.
        /// </summary>
        public static void SetEmptySlotsTip( bool show, Int32 slotPosition )
        {
            Int32 fighterIndex = slotPosition / 10;
            Int32 slotIndex = slotPosition % 10;
            var fighter = Scene.Get().GetFighterByIndex( fighterIndex );
            if ( fighter == null )
            {
                return;
            }

            if ( slotIndex < 0 || slotIndex >= CardZone.MAX_SLOT_COUNT )
            {
                return;
            }

            if ( fighter.m_BattleZone.IsEmptySlot( slotIndex ) )
            {
                var slot = fighter.m_BattleZone.m_Transform.FindChild( "Zone" + ( slotIndex + 1 ) );
                SetSlotTip( show, slot );
            }
        }

        public static void ClearBingoTip( CardZone zone, Int32 id )
        {
            if ( zone == null )
            {
                return;
            }

            // A battle zone clears one slot's glow, while a mana zone clears the glow on the zone
            // transform itself.
            if ( zone.m_CardZoneType == ECardZone.Battle )
            {
                if ( id < 0 || id > CardZone.MAX_SLOT_COUNT )
                {
                    return;
                }

                var slot = zone.m_Transform.FindChild( "Zone" + ( id + 1 ) );
                SlotOperationTip.RemoveBingoTip( slot );
            }
            else if ( zone.m_CardZoneType == ECardZone.Mana )
            {
                SetSlotTip( false, zone.m_Transform, bingo: false );
            }
        }

        public static void SetZoneSlotTip( bool show, CardZone zone, Int32 id )
        {
            if ( zone == null )
            {
                return;
            }

            // For a battle slot, bingo with the default checkState registers the slot but leaves
            // its glow unchanged; for a mana zone, checkState false lets the glow follow show.
            if ( zone.m_CardZoneType == ECardZone.Battle )
            {
                if ( id < 0 || id > CardZone.MAX_SLOT_COUNT )
                {
                    return;
                }

                var slot = zone.m_Transform.FindChild( "Zone" + ( id + 1 ) );
                SetSlotTip( show, slot, bingo: true );
            }
            else if ( zone.m_CardZoneType == ECardZone.Mana )
            {
                SetSlotTip( show, zone.m_Transform, bingo: true, checkState: false );
            }
        }

        public static void ClearAllZoneTips()
        {
            // Clears both fighters' battle zones but only the local fighter's mana zone.
            ClearZoneTip( PlayerOperation.GetScene().GetLocalFighter().m_BattleZone );
            ClearZoneTip( PlayerOperation.GetScene().GetOpponentFighter().m_BattleZone );
            ClearZoneTip( PlayerOperation.GetScene().GetLocalFighter().m_ManaZone );
        }

        public static void ClearAllBattleZoneTips()
        {
            ClearZoneTip( PlayerOperation.GetScene().GetLocalFighter().m_BattleZone );
            ClearZoneTip( PlayerOperation.GetScene().GetOpponentFighter().m_BattleZone );
        }

        public static void ClearZoneTip( CardZone zone )
        {
            if ( zone == null )
            {
                return;
            }

            if ( zone.m_CardZoneType == ECardZone.Battle )
            {
                // Every battle slot is cleared, occupied or not.
                for ( var i = 0; i < CardZone.MAX_SLOT_COUNT; i++ )
                {
                    var slot = zone.m_Transform.FindChild( "Zone" + ( i + 1 ) );
                    SetSlotTip( false, slot, bingo: false );
                }
            }
            else if ( zone.m_CardZoneType == ECardZone.Mana )
            {
                SetSlotTip( false, zone.m_Transform, bingo: false );
            }
        }
    }
}
