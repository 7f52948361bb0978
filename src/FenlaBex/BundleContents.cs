/*
 * Serializable Unity asset holding a bundle string and a list of entries, each pairing a guid with
 * a path.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FenlaBex {
    public class BundleContents : ScriptableObject
    {
        public string	bundle = "";
        public List<Asset>	assets = new List<Asset>();

        [System.Serializable]
        public class Asset
        {
            public string	guid;
            public string	path;
        }
    }
}
