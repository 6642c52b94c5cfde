/*
 * Keeps reusable copies of Resources prefabs in lists keyed by load path. Instantiate loads a
 * prefab, gives every transform in the copy a RestorePoolState holding its starting active flag,
 * and files the copy under its path. Add uses Instantiate to pre-create hidden copies. GetResource
 * hands out the first inactive copy after rewinding it to that recorded state, and creates a new
 * pooled copy when none is free.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Added to each transform of a pooled copy when the copy is created; activeSelf holds whether that
/// object started active.
/// </summary>
public class RestorePoolState : MonoBehaviour{
    internal bool activeSelf;

    internal void Reset() {
        gameObject.SetActive(activeSelf);
    }
}

public class CharacterPool {
    Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();


    public GameObject GetResource(string path) {
        if(pool.ContainsKey(path)){
            var go = FindInPool(path);
            if(go != null){
                var particleSystems = go.GetComponentsInChildren<ParticleSystem>(true);
                foreach(var particleSystem in particleSystems){
                    particleSystem.Stop();
                    // Passing restart as true clears existing particles, so the reused copy starts
                    // with none.
                    particleSystem.Simulate(0f, false, true);
                }
                var components = go.GetComponentsInChildren<RestorePoolState>(true);
                foreach (var c in components) {
                    c.Reset();
                }
                // A transform without a RestorePoolState was attached after creation, so it is
                // destroyed; the root and the original children carry one and are kept.
                var newComponents = go.GetComponentsInChildren<Transform>(true)
                    .Where(t => !t.gameObject.GetComponent<RestorePoolState>());

                foreach (var c in newComponents) {
                    Object.Destroy(c.gameObject);
                }

                go.SetActive(true);
                return go;
            }
        }

        Debug.LogWarning(string.Format("Unable to find object '{0}' in pool, maybe we're using too many units?", path));
        return Instantiate(path);
    }

    public void Add(string path){
        var go = Instantiate(path);
        if(go != null){
            go.SetActive (false);
        }
    }

    private GameObject FindInPool(string path){
        var lst = pool[path];
        if(lst == null) return null;
        for(int i = 0; i < lst.Count; ++i){
            var go = lst[i];
            // The first copy that is not active in the hierarchy is treated as free; there is no
            // separate in-use flag.
            if(go.activeInHierarchy == false) return go;
        }
        return null;
    }

    private GameObject Instantiate(string path){
        var obj = Resources.Load(path);
        if(obj == null){
            Debug.LogWarning("Couldn't find resource " + path);
            return null;
        }
        var go = Object.Instantiate(obj) as GameObject;
        var components = go.GetComponentsInChildren<Transform>(true);
        foreach (var c in components) {
            c.gameObject.AddMissingComponent<RestorePoolState>().activeSelf = c.gameObject.activeSelf;
        }

        if(!pool.ContainsKey (path)){
            var lst = new List<GameObject>();
            pool.Add(path, lst);
        }
        pool[path].Add(go);
        return go;
    }
}
