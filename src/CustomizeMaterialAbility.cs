/*
 * Swaps the shared materials of every mesh and skinned mesh renderer, found under RootForFind or
 * else under the animal, for the selected skin's material set. The number of skins becomes
 * totalObjects.
 */
using UnityEngine;
using System.Linq;

[Prefix("Замена скина", null)]
public class CustomizeMaterialAbility : CustomizeAbillity
{
    [System.Serializable]
    public class Skin
    {
        public Material[] materials;
    }

    public Skin[] skins;

    [HideInInspector]
    public Renderer[] renderers;
    public Transform RootForFind;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        if (RootForFind)
        {
            // Inactive children are included so hidden parts also get the skin.
            renderers = RootForFind.GetComponentsInChildren<Renderer>(true).Where(o=>o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
        }
        else
        {
            renderers = animal.GetComponentsInChildren<Renderer>(true).Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
        }
        totalObjects = skins.Length;
    }

    protected override void Set()
    {
        // Set can run before renderers is filled, so the lookup is done on demand.
        if(renderers==null)
            AbilityAwake();
        foreach (var r in renderers)
        {
            if (r)
            {
                r.sharedMaterials = skins[selected].materials;
            }
        }
    }
}
