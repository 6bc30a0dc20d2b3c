/*
 * Produces a repeatable pseudo-random sequence: each NextValue applies one linear congruential
 * step to the seed, wrapping at 32 bits.
 */
using System;

namespace GameDll {
    public class LocalRandom {
        protected UInt32 m_Seed;

        public LocalRandom() {
        }

        public void SetSeed(UInt32 seed) {
            m_Seed = seed;
        }
        public UInt32 NextValue() {
            m_Seed = 214013 * m_Seed + 2531011;
            return m_Seed;
        }
    }
}
