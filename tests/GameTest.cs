using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds scenes in code as a scene file would hold them; every test starts from an empty world in
/// the scene "game", with no saved prefs.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        StandIn.Reset();
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene("game");
        UnityEngine.Random.InitState(1);
    }

    public void Dispose() => StandIn.Reset();

    /// <summary>
    /// An animal root that sleeps until Wake, so its abilities are added first, as in a prefab.
    /// Bots get a solid box and a kinematic body; the player a character controller.
    /// </summary>
    protected static T NewAnimal<T>(string name, Vector3 position = default, Transform parent = null) where T : Animal
    {
        var root = new GameObject(name);
        root.SetActive(false);
        root.transform.SetParent(parent, false);
        root.transform.position = position;
        if (typeof(T) == typeof(Player))
        {
            var cc = root.AddComponent<CharacterController>();
            cc.height = 2; cc.radius = 0.5f;
        }
        else
        {
            root.AddComponent<BoxCollider>();
            root.AddComponent<Rigidbody>().isKinematic = true;
        }
        var animal = root.AddComponent<T>();
        if (animal is Player) animal.side = Side.Friendly;
        return animal;
    }

    /// <summary>An ability on a child object of its own.</summary>
    protected static T Add<T>(Animal animal) where T : Ability
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(animal.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>The canvas button a scene wires to a player ability: its onClick calls Act.</summary>
    protected static Button ButtonFor(ActiveAbility ability)
    {
        var button = new GameObject(ability.name + " button").AddComponent<Button>();
        button.onClick.AddListener(ability.Act);
        return ability.button = button;
    }

    /// <summary>A trigger sphere on the animal (layer Ignore Raycast) that lists what it touches.</summary>
    protected static PlayerTriggerCollider Trigger(Animal animal, float radius, Vector3 local = default)
    {
        var go = new GameObject("Trigger") { layer = 2 };
        go.transform.SetParent(animal.transform, false);
        go.transform.localPosition = local;
        var sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        return go.AddComponent<PlayerTriggerCollider>();
    }

    /// <summary>Activates the animal (Awake) and runs one frame (Start).</summary>
    protected static T Wake<T>(T animal) where T : Animal
    {
        animal.gameObject.SetActive(true);
        StandIn.Step();
        return animal;
    }

    protected static GameObject Box(string name, Vector3 center, Vector3 size, int layer = 0, bool trigger = false)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = center;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>An inactive holder: prefabs kept under it never wake.</summary>
    protected static Transform PrefabHolder()
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>Writes a private serialized field, as Unity's loader does for assets.</summary>
    protected static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    protected static Age NewAge(float scale, float stats = 1, Material unique = null, params string[] deactivate)
    {
        var age = ScriptableObject.CreateInstance<Age>();
        SetField(age, "scale", scale);
        SetField(age, "statsMultiplier", stats);
        SetField(age, "uniqueMaterial", unique);
        SetField(age, "abilitiesTypesToDeactivate", new System.Collections.Generic.List<string>(deactivate));
        return age;
    }
}
