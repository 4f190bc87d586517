using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An animal: holds the abilities on its child objects, wakes and starts them, and passes its
/// collision and trigger messages to the abilities listed in collisionCheckers.
/// </summary>
public class Animal : MonoBehaviour
{
    [Serializable]
    public class CloudAbilitiesData
    {
        public float baseLevel;
        public float perLevelBonus;
        public float regeneration;
        public float perLevelRegenerationBonus;
    }

    public Transform animalTransform;
    public List<Animator> animators = new List<Animator>();
    public List<Ability> abilities = new List<Ability>();
    public List<Ability> collisionCheckers = new List<Ability>();
    public CharacterController cc;
    public Rigidbody rb;
    public Side side;
    public float size = 1;

    [SerializeField] bool gravity = true;

    /// <summary>
    /// rb.useGravity follows it; a character controller is moved down by FixedUpdate while it is set.
    /// </summary>
    public bool useGravity
    {
        get => gravity;
        set
        {
            gravity = value;
            if (rb) rb.useGravity = value;
        }
    }

    protected virtual void Awake()
    {
        if (!animalTransform) animalTransform = transform;
        if (!cc) cc = GetComponent<CharacterController>();
        if (!rb) rb = GetComponent<Rigidbody>();
        if (rb) rb.useGravity = gravity;
        if (animators.Count == 0) animators = GetComponentsInChildren<Animator>(true).ToList();

        // Every ability is registered before any of them wakes, so AbilityAwake may look up others.
        abilities = GetComponentsInChildren<Ability>(true).ToList();
        foreach (var ability in abilities) ability.animal = this;
        foreach (var ability in abilities) ability.AbilityAwake();
    }

    protected virtual void Start()
    {
        foreach (var ability in abilities) ability.AbilityStart();
    }

    void FixedUpdate()
    {
        if (gravity && cc && cc.enabled) cc.Move(Physics.gravity * Time.fixedDeltaTime);
    }

    public T GetAbility<T>() where T : Ability => abilities.Find(a => a is T) as T;

    public List<T> GetAbilities<T>() where T : Ability => abilities.OfType<T>().ToList();

    public Ability GetAbility(Type type) => type == null ? null : abilities.Find(type.IsInstanceOfType);

    // A copy, since checkers add and remove themselves while handling.
    void ForEachChecker(Action<Ability> handle)
    {
        foreach (var checker in collisionCheckers.ToArray()) handle(checker);
    }

    void OnCollisionEnter(Collision col) => ForEachChecker(a => a.AnimalOnCollisionEnter(col));

    void OnCollisionStay(Collision col) => ForEachChecker(a => a.AnimalOnCollisionStay(col));

    void OnCollisionExit(Collision col) => ForEachChecker(a => a.AnimalOnCollisionExit(col));

    void OnTriggerEnter(Collider col) => ForEachChecker(a => a.AnimalOnTriggerEnter(col));

    void OnTriggerStay(Collider col) => ForEachChecker(a => a.AnimalOnTriggerStay(col));

    void OnTriggerExit(Collider col) => ForEachChecker(a => a.AnimalOnTriggerExit(col));

    void OnControllerColliderHit(ControllerColliderHit hit) => ForEachChecker(a => a.AnimalOnControllerColliderHit(hit));
}
