/*
 * Shared base for movement abilities. Each Act reads input from the player's joystick or from bot
 * logic, moves the animal, then feeds moveDirection to every animator. Speed factors from
 * different sources combine into speedMultiplier. Update starts, resumes or pauses a looped move
 * sound depending on how far the animal travelled.
 */
using System.Collections.Generic;
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.FixedUpdate)]
public abstract class BaseMoveAbility : PassiveAbility
{
    [Header("Base Move")]
    public Vector3 moveDirection;

    #region multipliers
    public float speedMultiplier { get; private set; }
    #endregion

    public float moveSpeed = 1;
    public float rotateSpeed = 90;
    /// <summary>
    /// Seconds for which walking is held; AttackAbility and HowlAbility set it.
    /// </summary>
    public float delay;
    public AudioClip moveSound;
    Audio moveSoundAudio;
    float velocity;
    Vector3 lastPosition;

    protected PathFindAbility pathFindAbility;

    protected Dictionary<Object, float> multipliersDictionary;

    #region Awake/Start

    /// <summary>
    /// Caches base.transform in a field that hides Component.transform inside this class; it is
    /// filled before base.AbilityAwake runs.
    /// </summary>
    Transform transform;
    public override void AbilityAwake()
    {
        transform = base.transform;
        base.AbilityAwake();
        multipliersDictionary = new Dictionary<Object, float>();
        speedMultiplier = 1f;
        if (!playerAbility)
        {
            pathFindAbility = GetAbility<PathFindAbility>();
        }
    }
    #endregion

    /// <summary>
    /// Each source keeps one factor and speedMultiplier is their product. Example: 0.5 and 1.2 give
    /// 0.6; setting the first source to 1 later gives 1.2.
    /// </summary>
    public void AddMultiplier(Object source, float multiplier)
    {
        if (multipliersDictionary.ContainsKey(source))
            multipliersDictionary[source] = multiplier;
        else
            multipliersDictionary.Add(source, multiplier);
        speedMultiplier = 1f;
        foreach (var multiply in multipliersDictionary)
        {
            speedMultiplier *= multiply.Value;
        }
    }

    #region Act
    public override void Act()
    {
        base.Act();

        if (playerAbility)
        {
            CastPlayerJoystick();
        }
        else
        {
            CastBotMovement();
        }

        Move();

        UpdateAnimator();
    }

    protected virtual void UpdateAnimator()
    {
        foreach (Animator animator in animal.animators)
        {
            // Turning by more than 0.3 lifts moveForward by 0.3; the offset is removed before the
            // lerp and added back after. Example: stored 0.8, x 0.5, z 1, t 0.24: 0.5 lerps to
            // 0.62, so 0.92 is stored.
            float velocity = Mathf.Lerp(animator.GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0f), moveDirection.z, Time.deltaTime * 12);
            animator.SetFloat("moveForward", velocity + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0f));
            animator.SetFloat("rotate", moveDirection.x);
        }
    }

    protected abstract void CastPlayerJoystick();

    protected abstract void CastBotMovement();

    protected abstract void Move();
    #endregion

    protected virtual void Update()
    {
        if (moveSound)
        {
            velocity = Vector3.Distance(lastPosition, animal.animalTransform.position) / refreshTime;
            // Speed is the distance since the last Update divided by refreshTime. Between 0.05 and
            // 0.1 the sound keeps its current play or pause state.
            if (velocity > 0.1f)
            {
                if (moveSoundAudio == null || moveSoundAudio.audioSource == null)
                {
                    var tempId = SoundManager.PlaySound(moveSound, 1, true, animal.animalTransform);
                    moveSoundAudio = SoundManager.GetSoundAudio(tempId);
                }
                if (moveSoundAudio.paused) moveSoundAudio.Resume();
            }
            else if (velocity < 0.05f && moveSoundAudio != null && moveSoundAudio.audioSource != null) moveSoundAudio.Pause();
        }

        lastPosition = animal.animalTransform.position;
    }
}
