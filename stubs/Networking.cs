// Stand-in for the networking library (Photon.Pun). It is not a network: items are copied from the
// prefabs registered under their names, on this machine only.
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new();

        public static GameObject InstantiateItem(string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject item = Object.Instantiate(prefabs[prefabName]);
            item.transform.position = position;
            return item;
        }

        public static GameObject InstantiateItemRoom(string prefabName, Vector3 position, Quaternion rotation) => InstantiateItem(prefabName, position, rotation);

        public static void Destroy(GameObject targetGo) => Object.Destroy(targetGo);
    }
}
