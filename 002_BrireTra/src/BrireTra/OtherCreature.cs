/*
 * Serializable pairing of an id, a MeshRenderer and a UV rect that is hidden from the Inspector.
 */
using System;
using UnityEngine;

namespace BrireTra
{
    [Serializable]
    public struct OtherCreature
    {
        public int id;
        public MeshRenderer meshRenderer;
        [HideInInspector]
        public Rect uv;
    }
}
