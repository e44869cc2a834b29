/*
 * Keeps the last awakened instance as a static handle and clones the progressView prefab at the
 * origin, giving each AI request its own progress bar.
 */
using UnityEngine;

namespace NAP {
    public class NAPSpawnHelper : MonoBehaviour {

        public GameObject progressView;

        private static NAPSpawnHelper _instance;

        private void Awake () {
            _instance = this;
        }

        public static NAPSpawnHelper Instance {
            get { return _instance; }

        }

        public GameObject Spawn () {
            var spawnee = Instantiate ( progressView,Vector3.zero,Quaternion.identity);
            return spawnee;
        }
    }
}
