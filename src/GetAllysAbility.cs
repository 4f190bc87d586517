/*
 * Builds and saves the player's group of allies. On start it registers with a trigger and
 * recreates the saved allies from PlayerPrefs. Each saved ally is instantiated by prefab name near
 * the animal, has its mating flag and customization choices restored, is bound to this animal and
 * is watched for death. Same-side living animals with an active, unbound AllyAbility that enter
 * the trigger become activators; Act picks one at random and AddAlly binds it, reports mission
 * progress and saves. Adding an ally and an ally's death both rewrite the whole saved group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Prefix("Группа", "Group", PrefixAttribute.PrefixType.Show)]
public class GetAllysAbility : ActiveAbility, IItemChecker
{
    /// <summary>
    /// Sets the group limit checked in Act: level * alliesPerLevel + 1 allies.
    /// </summary>
    public int alliesPerLevel = 1;

    public PlayerTriggerCollider triggerCollider;

    /// <summary>
    /// Bound allies in slot order; a list index becomes the slot number used in the PlayerPrefs
    /// keys.
    /// </summary>
    public List<AllyAbility> allies;
    [SerializeField]
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    private List<AllyAbility> inTriggerAllies;

    private MakeChildAbility makeChildAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();

        inTriggerAllies = new List<AllyAbility>();
        allies = new List<AllyAbility>();
        triggerCollider.itemCheckers.Add(this);
        makeChildAbility = GetAbility<MakeChildAbility>();

        LoadAllies();
    }

    private void LoadAllies()
    {
        // GetInt returns 0 for a missing key, so with no save no allies are loaded.
        int alliesCount = PlayerPrefs.GetInt("alliesCount");

        for (int i = 0; i < alliesCount; i++)
        {
            LoadAlly(i);
        }
    }

    private void LoadAlly(int i)
    {
        string allyName = PlayerPrefs.GetString("ally_" + i + "_name");

        Animal tempAnimal = InstantiateAlly(allyName);

        AllyAbility tempAlly = tempAnimal.GetAbility<AllyAbility>();

        // The stored flag is canMakeChild, the inverse of iFuckedWithYou: 0 is saved when
        // iFuckedWithYou is true.
        bool canMakeChild = PlayerPrefs.GetInt("ally_" + i + "_canMakeChild") != 0;

        tempAlly.iFuckedWithYou = !canMakeChild;

        LoadCustomizes(i, tempAnimal);

        tempAlly.SetAlly(animal);

        allies.Add(tempAlly);

        Health allyHealth = tempAlly.GetAbility<Health>();
        if (allyHealth != null)
        {
            allyHealth.Death += OnAllyDies;
        }
    }

    private Animal InstantiateAlly(string allyName)
    {
        // If no ally prefab has the saved name, a random ally prefab is spawned instead.
        Animal allyPrefab = GamePrefabs.Prefabs.allies.FirstOrDefault(b => b.name.Equals(allyName));
        if (allyPrefab == null)
        {
            allyPrefab = GamePrefabs.Prefabs.allies.RandomItem();
        }

        Animal tempAnimal = Instantiate(allyPrefab, animal.animalTransform.position.RandomizeXZ(4, 6), animal.animalTransform.rotation);

        return tempAnimal;
    }

    private static void LoadCustomizes(int i, Animal tempAnimal)
    {
        List<CustomizeAbillity> tempCustomize = tempAnimal.GetAbilities<CustomizeAbillity>();

        foreach (CustomizeAbillity a in tempCustomize)
        {
            // -1 is used when no choice was saved for this slot and customization name.
            int selectedVariant = PlayerPrefs.GetInt("ally_" + i + "_customize_" + a.name, -1);

            a.selected = selectedVariant;
        }
    }

    /// <summary>
    /// Writes the count and every slot from 0. Slots beyond a smaller new count stay in PlayerPrefs
    /// but are never read, because loading stops at alliesCount.
    /// </summary>
    public void SaveAllies()
    {
        PlayerPrefs.SetInt("alliesCount", allies.Count);

        for (int i = 0; i < allies.Count; i++)
        {
            SaveAlly(i);
        }
    }

    private void SaveAlly(int i)
    {
        // Unity appends "(Clone)" to instantiated objects; stripping it lets the name match a
        // prefab when loading.
        PlayerPrefs.SetString("ally_" + i + "_name", allies[i].animal.name.Replace("(Clone)", String.Empty));
        PlayerPrefs.SetInt("ally_" + i + "_canMakeChild", allies[i].iFuckedWithYou ? 0 : 1);

        SaveCustomizes(i);
    }

    private void SaveCustomizes(int i)
    {
        List<CustomizeAbillity> tempCustomize = allies[i].GetAbilities<CustomizeAbillity>();

        foreach (CustomizeAbillity a in tempCustomize)
        {
            PlayerPrefs.SetInt("ally_" + i + "_customize_" + a.name, a.selected);
        }
    }

    public override void Act()
    {
        base.Act();

        // Example: at level 2 with alliesPerLevel 1, the limit is 3, so a fourth ally is refused
        // and the shop hint is shown.
        if (allies.Count >= (level * alliesPerLevel + 1))
        {
            CM1112Eyjhc66256932.GameManager.Instance.ShowInfo("Upgrade your group ability in shop to get more animals!");
            return;
        }

        // Only activators that are AllyAbility components are candidates.
        var temp = activators.FindAll(o => o as AllyAbility != null).RandomItem();
        if (temp != null)
        {
            AddAlly(temp as AllyAbility);
        }
    }

    public void AddAlly(AllyAbility ally)
    {
        // Allies that are already bound are ignored, so the same animal is never added twice.
        if (ally.isAlly == false)
        {
            ally.SetAlly(animal);

            Health allyHealth = ally.GetAbility<Health>();
            if (allyHealth != null)
            {
                allyHealth.Death += OnAllyDies;
            }

            // Removing it from the activators keeps Act from picking it again.
            RemoveActivator(ally);

            allies.Add(ally);

            CM1112Eyjhc66256932.GameManager.Instance.ShowInfo("You've got a new animal in your group!");

            // An ally without a ChildAbility, or with no parent, counts as a found female; a child
            // with a parent counts as a child joining the group.
            if(ally.GetAbility<ChildAbility>() == null || ally.GetAbility<ChildAbility>().parent == null)
            {
                Mission.Progress(TaskType.FindFemale);
            }
            else
            {
                Mission.Progress(TaskType.GetChildToAGroup);
            }

            SaveAllies();
        }
    }

    private void OnAllyDies(Health allyHealth, string source)
    {
        AllyAbility ally = allyHealth.GetAbility<AllyAbility>();
        if (ally)
        {
            // Removing the dead ally before saving keeps it from being recreated on the next load.
            allies.Remove(ally);
            SaveAllies();
        }
    }

    /// <summary>
    /// Animals without Health count as alive. Only same-side animals whose AllyAbility is active
    /// and not yet bound become activators.
    /// </summary>
    public void CheckItem(GameObject item)
    {
        Animal _animal = item.GetComponent<Animal>();
        if (_animal != null && _animal.side == animal.side)
        {
            AllyAbility ally = _animal.GetAbility<AllyAbility>();

            bool canBecomAlly = ally != null && 
                ally.active &&
                !ally.isAlly;
            Health health = _animal.GetAbility<Health>();
            bool isLife = health == null || health.Value > 0;

            if (canBecomAlly)
            {
                if (isLife)
                {
                    AddActivator(ally);
                }
            }
        }
    }

    public void UncheckItem(GameObject item)
    {
        // Removes both the GameObject and its AllyAbility, since CheckItem adds the AllyAbility
        // component as the activator.
        RemoveActivator(item);

        Animal itemAnimal = item.GetComponent<Animal>();
        if (itemAnimal != null)
        {
            AllyAbility ally = itemAnimal.GetAbility<AllyAbility>();

            RemoveActivator(ally);
        }
    }
}
