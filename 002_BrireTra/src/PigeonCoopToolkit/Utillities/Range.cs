/*
 * Serializable min/max pair whose WithinRange test includes both ends, e.g. Min 0, Max 1 accepts 0
 * and 1.
 */
using System;
using UnityEngine;

namespace PigeonCoopToolkit.Utillities {

    [Serializable]
    public class Range {

        public float  Min ;

        public float  Max ;

        public  Range ( ) {}

        public  bool  WithinRange(float value) {
            return ( Min <= value && Max >= value );
        }
    }
}
