/*
 * Serializable list of face blendshape save entries, created empty so entries can be added
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace RPGCreationKit.SaveSystem
{
    [System.Serializable]
    public class FaceBlendshapesSaveData
    {
        [SerializeField] public List<FaceBlendshapeSaveData> allShapes = new List<FaceBlendshapeSaveData>();
    }
}
