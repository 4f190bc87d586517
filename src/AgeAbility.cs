/*
 * Moves an animal through an ordered list of Age assets. Grow advances the shared selected index,
 * wrapping to 0 after the last age, and calls Set(), which resolves the index to an Age. Set(Age)
 * applies scale, ability deactivators, stat multipliers and materials, stores the age in
 * currentAge and raises AgeChanged. Grow then records mission progress, spawns particles the first
 * time and raises Grew. AbilityAwake must run before Grow, because it fills totalObjects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

[Prefix("Рост", "Grow", PrefixAttribute.PrefixType.Show)]
public class AgeAbility : CustomizeAbillity {
    public Action<AgeAbility> Grew;
    public Action<AgeAbility> AgeChanged;
    public List<Age> ages;
    public Age currentAge;

    GameObject growUpParticles;
    public override void AbilityAwake()
    {   
        base.AbilityAwake();
        // totalObjects is the wrap limit used by Grow.
        totalObjects = ages.Count;
    }

    public void Set(Age age)
    {
        // If the age is not in ages, IndexOf gives -1, so the next Grow moves to index 0.
        selected = ages.IndexOf(age);
        animal.animalTransform.localScale = Vector3.one * age.Scale;

        // Type names from the new age that match no ability on the animal are skipped.
        List<Ability> toSetActive = new List<Ability>();
        foreach (var abilityType in age.AbilitiesTypesToDeactivate)
        {
            Type type = Type.GetType(abilityType);
            Ability ability = animal.GetAbility(type);
            if (ability != null)
            {
                toSetActive.Add(ability);
            }
        }

        List<ActiveAbility> toSetTargets = new List<ActiveAbility>();
        foreach (var abilityType in age.AbilitiesTypesToActivate)
        {
            Type type = Type.GetType(abilityType);
            ActiveAbility ability = animal.GetAbility(type) as ActiveAbility;
            if (ability != null)
            {
                toSetTargets.Add(ability);
            }
        }

        // Releases abilities that only the previous age deactivated. Example: old age lists A and
        // B, new age lists B and C; toClear starts as {A, B}, B is removed, so only A is released,
        // then B and C get this as deactivator.
        if (currentAge != null)
        {
            var toClear = new List<Ability>();
            foreach (var abilityType in currentAge.AbilitiesTypesToDeactivate)
            {
                Type type = Type.GetType(abilityType);
                Ability ability = animal.GetAbility(type);
                if (ability != null)
                {
                    toClear.Add(ability);
                }
            }
            foreach (var ability in toSetActive)
            {
                toClear.Remove(ability);
            }
            foreach (var ability in toClear)
            {
                ability.RemoveDeactivator(this);
            }
        }
        foreach (var ability in toSetActive)
        {
            ability.AddDeactivator(this);
        }
        // Assigned, not compounded, so each age sets the final multiplier regardless of earlier
        // ages.
        ApplyStatsMultiplier(age.StatsMultiplier);

        var visualAbilities = this.GetAbilities<CustomizeAbillity>();
        // Other customize abilities are deactivated so they do not restore their own look over the
        // age's material.
        if (age.UniqueMaterial != null)
        {
            foreach (CustomizeAbillity ability in visualAbilities)
            {
                if (ability != this)
                {
                    ability.AddDeactivator(this);
                }
            }
            var customMatAbilities = this.GetAbilities<CustomizeMaterialAbility>();
            int changed = 0;
            if (customMatAbilities.Count > 0)
            {
                foreach (CustomizeMaterialAbility ability in customMatAbilities)
                {
                    changed += ability.renderers.Length;
                    foreach (var renderer in ability.renderers)
                    {
                        renderer.sharedMaterial = age.UniqueMaterial;
                    }
                }
            }
            // Fallback when no CustomizeMaterialAbility exists or none of them has renderers.
            if(customMatAbilities.Count == 0 || changed == 0)
            {   //если не нашли кастом скриптов или не от кого не получилось заменить
                // Only mesh and skinned mesh renderers are kept, so other renderer kinds under the
                // animal keep their materials.
                var renderers = animal.GetComponentsInChildren<Renderer>().Where(o => (o as MeshRenderer) || (o as SkinnedMeshRenderer));
                foreach (var renderer in renderers)
                {
                    renderer.sharedMaterial = age.UniqueMaterial;
                }
            }
        }
        else
        {
            // Without a unique material, each other customize ability is released and SetCustom is
            // called on it.
            foreach (CustomizeAbillity ability in visualAbilities)
            {
                if (ability != this)
                {
                    ability.RemoveDeactivator(this);
                    ability.SetCustom();
                }
            }
        }
        // Stored last so the next Set(Age) releases the deactivators of this age.
        currentAge = age;
        AgeChanged?.Invoke(this);
    }
    protected override void Set()
    {
        Age age = ages[selected];
        Set(age);
    }
    
    public void Grow()
    {
        // Example with 3 ages: selected 2 becomes 3, which equals totalObjects, so it wraps to 0.
        selected++;
        if (selected >= totalObjects)
            selected = 0;
        
        Set();
        
        if (playerAbility)
            Mission.Progress(TaskType.GrowUp, 1);
        // Spawned once per ability instance and only when the prefab is assigned, at the animal's
        // position at the first growth.
        if (growUpParticles == null && GamePrefabs.Prefabs.childGrowUpParticles != null)
        {
            growUpParticles = Instantiate(GamePrefabs.Prefabs.childGrowUpParticles,
                animal.animalTransform.position, GamePrefabs.Prefabs.childGrowUpParticles.transform.rotation);
        }
        Grew?.Invoke(this);
    }

    /// <summary>
    /// Move abilities that are not yet initialized get no multiplier; their multiplier is
    /// registered with this ability as the key.
    /// </summary>
    protected void ApplyStatsMultiplier(float multiplier)
    {
        var attackAbility = this.GetAbility<AttackAbility>();
        if (attackAbility != null)
        {
            attackAbility.damageMultiplier = multiplier;
        }

        var moveAbilities = this.GetAbilities<BaseMoveAbility>();
        foreach (var ability in moveAbilities)
        {
            if (ability.initialized)
                ability.AddMultiplier(this, multiplier);
        }
        
        var health = this.GetAbility<Health>();
        if (health != null)
        {
            health.maxValueMultiplier = multiplier;
        }
    }
}
