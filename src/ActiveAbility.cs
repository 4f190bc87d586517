/*
 * Gives animal abilities a shared on/off state built from lists of objects that hold them off
 * (deactivators) or, for active abilities, turn them on (activators). Every add or remove goes
 * through UpdateState, which recomputes active in CheckState and calls ChangeState only when the
 * value flips. AbilityAwake must run first because it creates the lists. AbilityStart applies the
 * first state and sets initialized, after which OnEnable and OnDisable also drive the state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Ability : MonoBehaviour
{
    internal Animal animal;
    internal bool playerAbility;

    public bool active { get; protected set; }

    [ColorBackground(ColorBackground.ColorType.DebugOnly)] public List<Object> deactivators;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)] public int level = 0;

    [Header("Ability")] public bool disableAbilityItself = true;

    #region level
    event AbilityEvent OnUpdateLevel;
    #endregion

    #region Awake/Start

    /// <summary>
    /// animal must already be assigned here, because playerAbility comes from comparing it with
    /// Player.Instance.
    /// </summary>
    public virtual void AbilityAwake()
    {
        playerAbility = animal == Player.Instance;
        deactivators = new List<Object>();
    }

    public bool initialized { get; protected set; }

    public virtual void AbilityStart()
    {
        CheckState();
        ChangeState();
        initialized = true;
    }

    #endregion

    #region activity
    protected virtual void OnActivate() { }

    protected virtual void OnDeactivate() { }
    #endregion

    #region state
    protected virtual void CheckState()
    {
        active = deactivators.Count == 0;
    }


    protected virtual void OnEnable()
    {
        if (initialized)
        {
            CheckState();
            ChangeState();
        }
    }

    protected virtual void OnDisable()
    {
        if (initialized)
        {
            active = false;
            OnDeactivate();
        }
    }

    /// <summary>
    /// Example: with one deactivator, removing it flips active from false to true and ChangeState
    /// runs; adding another deactivator while one is present leaves active false and skips
    /// ChangeState.
    /// </summary>
    protected virtual void UpdateState()
    {
        var lastActive = active;
        CheckState();
        if (active != lastActive) ChangeState();
    }

    /// <summary>
    /// When disableAbilityItself is set, SetActive on this object also fires this component's
    /// OnEnable or OnDisable, which after initialization run their own activate or deactivate path
    /// inside this call.
    /// </summary>
    protected virtual void ChangeState()
    {
        if (disableAbilityItself) gameObject.SetActive(active);

        if (active) OnActivate(); else OnDeactivate();
    }
    #endregion

    #region deactivators
    public void AddDeactivator(Object deactivator)
    {
        if (!deactivators.Contains(deactivator)) { deactivators.Add(deactivator); UpdateState(); }
    }

    /// <summary>
    /// List.Remove drops only the first match and returns false if it is absent; the state is
    /// rechecked either way.
    /// </summary>
    public bool RemoveDeactivator(Object deactivator)
    {
        var result = deactivators.Remove(deactivator);
        UpdateState();
        return result;
    }
    #endregion

    #region Act
    public virtual void Act()
    {
    }
    #endregion

    #region Methods

    public T GetAbility<T>() where T : Ability => animal.GetAbility<T>();

    public List<T> GetAbilities<T>() where T : Ability => animal.GetAbilities<T>();

    #endregion

    #region level
    private delegate void AbilityEvent();

    /// <summary>
    /// Raises this ability's own event, so every ability subscribed through SubscribeForLevelUpdate
    /// reruns its UpdateLevel, which in turn raises theirs.
    /// </summary>
    public virtual void UpdateLevel()
    {
        OnUpdateLevel?.Invoke();
    }

    /// <summary>
    /// The link runs one way: level updates on source call this ability's UpdateLevel.
    /// </summary>
    public void SubscribeForLevelUpdate(Ability source)
    {
        source.OnUpdateLevel += UpdateLevel;
    }
    #endregion

    /// <summary>
    /// The base version only logs an error naming the ability type; subclasses that take remote
    /// values override it.
    /// </summary>
    public virtual void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        Debug.LogError($"Подгрузка данных для абилки {GetType()} еще не готова! Может напишешь? ;)", this);
    }

    #region collisions
    public virtual void AnimalOnControllerColliderHit(ControllerColliderHit hit)
    {

    }

    public virtual void AnimalOnCollisionEnter(Collision col)
    {

    }

    public virtual void AnimalOnCollisionStay(Collision col)
    {

    }

    public virtual void AnimalOnCollisionExit(Collision col)
    {

    }

    public virtual void AnimalOnTriggerEnter(Collider col)
    {

    }

    public virtual void AnimalOnTriggerStay(Collider col)
    {

    }

    public virtual void AnimalOnTriggerExit(Collider col)
    {

    }
    #endregion
}

/// <summary>
/// Active only with no deactivators and at least one activator, and drives the player's UI button.
/// </summary>
public abstract class ActiveAbility : Ability
{
    [Header("Active")]
    [SerializeField, ColorBackground(ColorBackground.ColorType.DebugOnly)] protected List<Object> activators;

    [ColorBackground(ColorBackground.ColorType.GUI), Tooltip("Кнопка на канвасе. Только для игрока.")]
    public Button button;
    [ColorBackground(ColorBackground.ColorType.GUI)] public Sprite buttonSprite;

    [ColorBackground(ColorBackground.ColorType.GUI)] protected btnCd buttonCoolDown;

    public AudioClip[] actionSounds;

    [ColorBackground(ColorBackground.ColorType.GUI)]
    public bool disableButtonOnDeactivate = true;

    [ColorBackground(ColorBackground.ColorType.GUI)]
    public bool changeInteractableValue = true;

    #region Awake/Start

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        activators = new List<Object>();
    }

    /// <summary>
    /// The cooldown widget is looked up only for the player's ability with a button assigned,
    /// inactive children included.
    /// </summary>
    public override void AbilityStart()
    {
        base.AbilityStart();
        if (playerAbility && button != null)
            buttonCoolDown = button.GetComponentInChildren<btnCd>(true);
    }
    #endregion

    #region Update
    protected virtual void Update()
    {
        //чистка от нулевых объектов
        for (int i = 0; i < activators.Count; i++)
        {
            // Destroyed Unity objects compare equal to null. The i-- keeps the index on the
            // element that slid into the freed slot, so [A, destroyed, B] next checks B at index
            // 1.
            if (activators[i] == null)
            {
                activators.RemoveAt(i);
                UpdateState();
                i--;
            }
        }
    }
    #endregion

    public override void Act()
    {
        base.Act();
        if (actionSounds.Length > 0)
            SoundManager.PlaySound(actionSounds.RandomItem(), 1, false, animal.animalTransform);
    }

    #region activity

    protected override void OnActivate()
    {
        base.OnActivate();
        if (animal == Player.Instance)
        {
            if (changeInteractableValue) button.interactable = true;
            if (disableButtonOnDeactivate) button.gameObject.SetActive(true);
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (animal == Player.Instance)
        {
            if (button != null)
            {
                if (changeInteractableValue) button.interactable = false;
                if (disableButtonOnDeactivate) button.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("Button missing! " + name);
            }
        }
    }

    #endregion

    #region state

    protected override void CheckState()
    {
        active = (deactivators.Count == 0 && activators.Count > 0);
    }

    /// <summary>
    /// The cooldown overlay follows active only when changeInteractableValue is set and the
    /// player's widget was found in AbilityStart.
    /// </summary>
    protected override void ChangeState()
    {
        if (disableAbilityItself) gameObject.SetActive(active);
        base.ChangeState();
        if (buttonCoolDown != null && changeInteractableValue)
            buttonCoolDown.gameObject.SetActive(active);
    }

    #endregion

    #region activators
    public void AddActivator(Object activator)
    {
        if (!activators.Contains(activator))
        {
            activators.Add(activator);
            UpdateState();
        }
    }

    /// <summary>
    /// Unlike RemoveDeactivator, this loops until every copy of activator is gone and reports
    /// whether any was removed.
    /// </summary>
    public bool RemoveActivator(Object activator)
    {
        var result = false;
        while (activators.Remove(activator))
        {
            result = true;
        }
        UpdateState();
        return result;
    }

    public virtual void ClearActivators()
    {
        activators.Clear();
        UpdateState();
    }
    #endregion
}
