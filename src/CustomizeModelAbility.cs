/*
 * Lets the animal switch between model variants, given either as skins (sets of animators) or as
 * plain GameObjects, and shows only the variant at index selected. AbilityAwake sets totalObjects
 * from whichever list is non-empty, with skins taking priority. Set hides every other variant and,
 * for skins, points animal.animators at the chosen skin.
 */
using UnityEngine;
using System.Collections.Generic;

[Prefix("Смена модели", "Работает с GameObject или Animator")]
public class CustomizeModelAbility : CustomizeAbillity
{
    private GrabAbility grabAbility;

    public List<Skin> skins = new List<Skin>();
    public List<GameObject> gameObjects = new List<GameObject>();

    public override void AbilityAwake()
    {
        base.AbilityAwake();

        if (skins.Count > 0)
        {
            totalObjects = skins.Count;
        }
        else if (gameObjects.Count > 0)
        {
            totalObjects = gameObjects.Count;
        }

        grabAbility = GetAbility<GrabAbility>();
    }

    protected override void Set()
    {
        if (skins.Count > 0)
        {
            for (int i = 0; i < skins.Count; i++)
            {
                // Only the first animator's GameObject is toggled, so each skin needs at least one
                // animator and should have its model under that object.
                skins[i].animators[0].gameObject.SetActive(selected == i);
            }

            // A new list is built, so later edits to animal.animators leave the skin's own list
            // unchanged.
            animal.animators = new List<Animator>(skins[selected].animators);
        }
        else
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                gameObjects[i].SetActive(selected == i);
            }
        }
    }

    [System.Serializable]
    public class Skin
    {
        public List<Animator> animators;
    }
}
