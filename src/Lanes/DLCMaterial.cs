/*
 * Replaces the main texture of every skinned mesh renderer under this object, inactive ones
 * included, with one taken from a material in an asset bundle. The bundle URL is the manager's
 * home URL plus the lowercased material name, and the version comes from the content table or
 * defaults to 1. A cached bundle is applied at once; otherwise it is downloaded first. Applying
 * acquires the bundle, and OnDestroy releases it only if that happened.
 */
using UnityEngine;
namespace Lanes {
	public class DLCMaterial : MonoBehaviour {
		public string materialName;
		
		string url;
		bool acquired;
		
		void Start () {
            if (string.IsNullOrEmpty(materialName)) {
                Debug.LogError("DLCMaterial needs a material name.");
                // Without a name there is nothing to load, so the component removes itself.
                Destroy(this);
                return;
            }
			url = AssetBundleManager.HomeURL() + materialName.ToLower();
			
			AssetBundle bundle = AssetBundleManager.getAssetBundle(url, Version);
			
			if(!bundle){
				StartCoroutine(DownloadAB());
			} else {
				ApplyMaterial(bundle);
			}
		}
		
		int Version {
			get { 
				return Content.AssetBundles.ContainsKey(materialName.ToLower()) ? Content.AssetBundles[materialName.ToLower()].version : 1;
			}
		}
		
		System.Collections.IEnumerator DownloadAB(){
			yield return StartCoroutine(AssetBundleManager.downloadAssetBundle(url, Version));
			ApplyMaterial(AssetBundleManager.getAssetBundle(url, Version));
		}

        void OnDestroy() {
            if (acquired) {
                AssetBundleManager.Release(url, Version);
            }
        }

        void ApplyMaterial(AssetBundle bundle){
			if( bundle == null ) {
				return;
			}
            AssetBundleManager.Acquire(url, Version);
            acquired = true;
            try {
                // The name must contain a slash, and the part after the first one is the asset
                // name: "a/b" loads asset "b" from bundle "a/b". Any failure, including a missing
                // slash, is logged and the renderers are left unchanged.
                Material m = Instantiate(bundle.LoadAsset(materialName.Split('/')[1])) as Material;
                foreach (SkinnedMeshRenderer smr in gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true)) {
                    smr.material.mainTexture = m.mainTexture;
                }
                // Only the texture is kept; the material copy is destroyed.
                Destroy(m);
            }
            catch (System.Exception e) {
                Debug.LogException(e);
            }
		}
	}
}
