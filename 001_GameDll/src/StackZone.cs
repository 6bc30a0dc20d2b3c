/*
 * StackArg decodes the arguments and target cards for a stack entry from a packet. StackZone
 * stores stacked cards in m_Cards and their StackArgs in a second list, keeping the two
 * index-aligned. AddCard and RemoveCard always change both lists together, so index i of each list
 * refers to the same entry.
 */
using GamePlugin;
using System;
using System.Collections.Generic;

namespace GameDll
{
    public class StackArg
    {
        /// <summary>
        /// One CardArgs per argument group. An entry stays null when its group has no values.
        /// </summary>
        public CardArgs[] m_Args = null;
        public bool m_IsEffect = false;
        public Card[] m_TargetCards = null;

        //参数个数
        public int m_ArgCount
        {
            get
            {
                if (this.m_Args != null)
                {
                    return this.m_Args.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// The layout is a group count, then for each group a value count followed by that many
        /// ints, then a target count followed by (serial id, UInt16) pairs. A zero count leaves the
        /// matching array null.
        /// </summary>
        public void ParseStream(Packet packet, Scene scene)
        {
            ushort groupCount = packet.ReadUInt16();
            if (groupCount > 0)
            {
                this.m_Args = new CardArgs[(int)groupCount];
                for (int i = 0; i < (int)groupCount; i++)
                {
                    ushort valueCount = packet.ReadUInt16();
                    if (valueCount > 0)
                    {
                        this.m_Args[i] = new CardArgs();
                        this.m_Args[i].m_Args = new object[(int)valueCount];
                        for (int j = 0; j < (int)valueCount; j++)
                        {
                            int argValue = packet.ReadInt();
                            // Each value is stored as a boxed int.
                            this.m_Args[i].m_Args[j] = argValue;
                        }
                    }
                }
            }
            ushort targetCount = packet.ReadUInt16();
            if (targetCount > 0)
            {
                this.m_TargetCards = new Card[(int)targetCount];
                for (int k = 0; k < (int)targetCount; k++)
                {
                    uint serialId = packet.ReadUint();
                    ushort cnt = packet.ReadUInt16();
                    // Targets are resolved through the scene's serial-id lookup.
                    this.m_TargetCards[k] = scene.GetCardBySerialId(serialId);
                }
            }
        }
    }
    
    public class StackZone : CardZone
    {
        /// <summary>
        /// Parallel to m_Cards: m_Args[i] belongs to m_Cards[i].
        /// </summary>
        public List<StackArg> m_Args = new List<StackArg>();

        public StackZone()
        {
            this.m_CardZoneType = ECardZone.Stack;
        }

        public bool AddCard(Card card, StackArg stackArg)
        {
            // A null card is rejected and neither list changes. A null stackArg is still accepted.
            if (card == null)
            {
                return false;
            }
            this.m_Cards.Add(card);
            this.m_Args.Add(stackArg);
            return true;
        }

        public override bool RemoveCard(Card card)
        {
            for (int i = 0; i < this.m_Cards.Count; i++)
            {
                // Only the first matching card is removed, and its argument is removed at the same
                // index so the lists stay aligned.
                if (this.m_Cards[i] == card)
                {
                    this.m_Cards.RemoveAt(i);
                    this.m_Args.RemoveAt(i); 
                    return true;
                }
            }
            return false;
        }

        public StackArg GetStackArgByIndex(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if (index < 0 || index >= this.m_Args.Count)
            {
                return null;
            }
            return this.m_Args[index];
        }
    } 
}
