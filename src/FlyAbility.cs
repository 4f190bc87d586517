/*
 * Drives flight for an animal. Activation turns off gravity, blocks the listed abilities and sets
 * the animators' moveType to 1. Each Move step blends forward speed, climbs or dives along Y,
 * banks the body, and moves it through the CharacterController or the Rigidbody. A trigger feeds
 * ground and water objects through CheckItem and UncheckItem: ground contact enables the land
 * button, and water contact can hand control to a swim, walk or wall move through
 * ChangeMoveTypeAbility. Speed and turn rate are taken from the passive flight abilities whenever
 * UpdateLevel runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Moves a flying animal, can fall on water and change to walk/swim,
/// takes forward speed and maneuverability from passive level abilities,
/// clamps forward movement to at least minFlySpeed when minFlySpeed != 0
/// </summary>
[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "flyMove")]
[Prefix("Полет", null, PrefixAttribute.PrefixType.Show)]
public class FlyAbility : BaseMoveAbility, IItemChecker
{
    /// <summary>
    /// Invoked at the end of UpdateLevel, after moveSpeed and rotateSpeed have been refreshed, so
    /// listeners read the new values.
    /// </summary>
    public Action flyUpdateLevelEvent;

    [Header("Возможность залетать в воду с переключением на плавание/передвижение")]
    public bool fallOnWater;
    [Header("Минимальное передвижение вперед (0 если может зависать в воздухе)")]
    [Range(0, 1)]
    public float minFlySpeed;

    public PlayerTriggerCollider trigger;

    public GameObject flyButton;
    public GameObject landButton;
    public GameObject controls;

    /// <summary>
    /// Trimmed in AbilityStart to abilities the animal actually has; each one gets this ability as
    /// a deactivator for as long as flight is active.
    /// </summary>
    public List<Ability> abilitiesToDeactivate;

    private FlightSpeedAbility passiveFlySpeedAbility;
    private FlightVectorAbility passiveManeuverAbility;

    private int groundLayer;
    [SerializeField]
    private List<GameObject> grounds;

    /// <summary>
    /// Smoothed forward input. Move eases it toward moveDirection.z, and OnDeactivate resets it to
    /// 0 so the next flight starts from rest.
    /// </summary>
    private float currentFlySpeed;

    /// <summary>
    /// Move handed to ChangeMoveTypeAbility when the animal enters water; null when the animal has
    /// none of the candidate moves.
    /// </summary>
    private BaseMoveAbility onEnterWaterMove;
    private ChangeMoveTypeAbility changeMoveType;

    private int waterLayer;
    
    [Header("Fly")]
    public float rotateAngles = 30;

    /// <summary>
    /// Minimum height above a water hit point that CheckWaterCollision keeps.
    /// </summary>
    public float waterGap = .5f;

    public override void AbilityAwake()
    {
        base.AbilityAwake();

        grounds = new List<GameObject>();

        passiveFlySpeedAbility = GetAbility<FlightSpeedAbility>();
        passiveManeuverAbility = GetAbility<FlightVectorAbility>();

        if (passiveFlySpeedAbility)
        {
            SubscribeForLevelUpdate(passiveFlySpeedAbility);
        }
        if (passiveManeuverAbility)
        {
            SubscribeForLevelUpdate(passiveManeuverAbility);
        }
    }

    public override void AbilityStart()
    {
        // Dropping entries the animal does not own means OnActivate and OnDeactivate only touch
        // this animal's abilities.
        abilitiesToDeactivate.RemoveAll(a => !animal.abilities.Contains(a));

        changeMoveType = GetAbility<ChangeMoveTypeAbility>();
        // NameToLayer returns -1 for an undefined layer, and then no object matches that layer
        // check.
        groundLayer = LayerMask.NameToLayer("Ground");
        waterLayer = LayerMask.NameToLayer("Water");

        base.AbilityStart();
        
        GetOnEnterWaterMove();
        
        PathFindAbility pathFindAbility = GetAbility<PathFindAbility>();
        if (pathFindAbility != null)
        {
            // Opens water-tagged areas to path finding, since a flyer can pass over water.
            pathFindAbility.SetTagAvailability("water", true);
        }
    }

    /// <summary>
    /// Picks the first move found in this order of preference: SwimAbility, then MoveAbility, then
    /// WallMoveAbility.
    /// </summary>
    private void GetOnEnterWaterMove()
    {
        onEnterWaterMove = GetAbility<SwimAbility>();

        if (onEnterWaterMove == null)
        {
            onEnterWaterMove = GetAbility<MoveAbility>();
        }

        if (onEnterWaterMove == null)
        {
            onEnterWaterMove = GetAbility<WallMoveAbility>();
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        if (trigger != null)
        {
            trigger.itemCheckers.Add(this);
        }

        // With gravity off the animal holds its altitude, and vertical motion comes only from
        // moveDirection.y in Move.
        animal.useGravity = false;

        foreach (Ability a in abilitiesToDeactivate)
        {
            a.AddDeactivator(this);
        }

        animal.animators.ForEach(animator => {
            animator.SetInteger("moveType", 1);
        });

        // Given a zero vector, CheckWaterCollision returns only the lift needed. Example: with the
        // animal 1 below a water surface and waterGap 0.5, it returns y = 1.5, so the animal is
        // lifted out on takeoff.
        animal.animalTransform.position += CheckWaterCollision(Vector3.zero);

        CheckLandButtons();
    }
    
    protected override void Move()
    {
        if (minFlySpeed != 0)
        {
            // Example: with minFlySpeed 0.3, a joystick z of 0 or -1 becomes 0.3, so the animal
            // keeps moving forward and cannot hover or back up.
            moveDirection.z = Mathf.Clamp(moveDirection.z, minFlySpeed, float.PositiveInfinity);
        }
        // Example: with refreshTime 0.05 the factor is 0.2, so starting at 0 with input 1 the
        // speed steps 0.2, 0.36, and so on. Lerp clamps the factor, so a refreshTime of 0.25 or
        // more jumps straight to the input.
        currentFlySpeed = Mathf.Lerp(currentFlySpeed, moveDirection.z, refreshTime * 4);
        // Only the horizontal heading is used, so the pitch applied below never tilts the
        // direction of travel.
        Vector3 forwardVector = animal.animalTransform.forward.XZ().normalized * currentFlySpeed * moveSpeed;

        Vector3 upDownVector = Vector3.up * moveDirection.y * moveSpeed;

        // Unless the animal may fall into water and has a move to go on with there, vertical
        // motion is clamped to stay above water.
        if (onEnterWaterMove == null || !fallOnWater)
        {
            // Only the y component can change, and only upward, to keep the animal waterGap above
            // any water found below.
            upDownVector = CheckWaterCollision(upDownVector);
        }

        Vector3 moveVector = (forwardVector + upDownVector) * speedMultiplier;
        animal.animalTransform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;

        Vector3 euler = animal.animalTransform.eulerAngles;
        // Unity reports angles in the range 0..360. Mapping values above 180 to negatives (for
        // example 350 to -10) lets the lerp below take the short way to the target tilt.
        if (euler.x > 180)
        {
            euler.x -= 360;
        }

        if (euler.z > 180)
        {
            euler.z -= 360;
        }

        // The target keeps the current yaw, pitches by -moveDirection.y * rotateAngles and rolls
        // by -moveDirection.x * rotateAngles. With rotateAngles 30 and full up input, the target x
        // angle is -30 degrees; releasing input eases the tilt back to 0.
        euler = Vector3.Lerp(euler, animal.animalTransform.eulerAngles.Y() - Vector3.right * moveDirection.y * rotateAngles - Vector3.forward * moveDirection.x * rotateAngles,
            refreshTime * 4);

        animal.animalTransform.eulerAngles = euler;

        // A CharacterController takes precedence; otherwise the Rigidbody is moved to the offset
        // position.
        if (animal.cc != null)
        {
            animal.cc.Move(moveVector * refreshTime);
        }
        else
        {
            animal.rb.MovePosition(animal.animalTransform.position + moveVector * refreshTime);
        }
    }

    /// <summary>
    /// Casts down from 2 units above the animal, over one step of travel plus 4 units. Layer 2
    /// (Unity's Ignore Raycast) is skipped, and triggers are included so water volumes are hit. For
    /// each water hit, up.y is raised to at least the offset that puts the animal waterGap above
    /// the hit point.
    /// </summary>
    private Vector3 CheckWaterCollision(Vector3 up)
    {
        Ray ray = new Ray(animal.animalTransform.position + Vector3.up * 2, Vector3.down);
        RaycastHit[] hits = Physics.RaycastAll(ray, (moveSpeed * speedMultiplier + 1) * refreshTime + 4, ~(1 << 2), QueryTriggerInteraction.Collide);
        var waterHits = hits.Where(o => o.collider.gameObject.layer == waterLayer);

        foreach (var hit in waterHits)
        {
            up.y = Mathf.Clamp(up.y, hit.point.y - animal.animalTransform.position.y + waterGap, float.PositiveInfinity);
        }
        
        return up;
    }

    /// <summary>
    /// While turning hard (|x| &gt; 0.3), a 0.3 bump is removed before easing and added back after
    /// it. Easing therefore works on the unbumped value. Example: stored 0.8 while turning, with
    /// target 0.5, eases from 0.5 to 0.5 and writes 0.8 again.
    /// </summary>
    protected override void UpdateAnimator()
    {
        foreach (Animator animator in animal.animators)
        {
            float currentForward = Mathf.Lerp(animator.GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z * speedMultiplier, Time.deltaTime * 12);
            animator.SetFloat("moveForward", currentForward + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));
            animator.SetFloat("rotate", moveDirection.x);
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        if (trigger != null)
        {
            trigger.itemCheckers.Remove(this);
        }

        currentFlySpeed = 0;

        foreach (Ability a in abilitiesToDeactivate)
        {
            a.RemoveDeactivator(this);
        }

        // Refreshes the buttons after this ability has become inactive.
        CheckLandButtons();
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        CheckLandButtons();
    }

    /// <summary>
    /// Player only. Controls follow active. While flying, the fly button is hidden and the land
    /// button shows only with ground in the trigger. When not flying, both buttons hide if any
    /// deactivator matches the Find predicate; otherwise the fly button shows. The predicate
    /// matches this ability, or any deactivator when changeMoveType is null, or any deactivator
    /// other than changeMoveType. So a ChangeMoveTypeAbility deactivator on its own leaves the fly
    /// button visible.
    /// </summary>
    private void CheckLandButtons()
    {
        if (playerAbility)
        {
            if (controls)
            {
                controls.SetActive(active);
            }

            if (active)
            {
                if (grounds.Count > 0)
                {
                    if (landButton)
                    {
                        landButton.SetActive(true);
                    }
                    if (flyButton)
                    {
                        flyButton.SetActive(false);
                    }
                }
                else
                {
                    if (landButton)
                    {
                        landButton.SetActive(false);
                    }
                    if (flyButton)
                    {
                        flyButton.SetActive(false);
                    }
                }
            }
            else if (deactivators.Find(o => o == this || changeMoveType == null || o != changeMoveType) != null)
            {
                if (flyButton)
                {
                    flyButton.SetActive(false);
                }
                if (landButton)
                {
                    landButton.SetActive(false);
                }
            }
            else
            {
                if (flyButton)
                {
                    flyButton.SetActive(true);
                }
                if (landButton)
                {
                    landButton.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Receives trigger items only between OnActivate and OnDeactivate, the span during which this
    /// ability is in trigger.itemCheckers. Water triggers a change of move type only when
    /// fallOnWater is set.
    /// </summary>
    public void CheckItem(GameObject item)
    {
        if (item.layer == groundLayer)
        {
            grounds.Add(item);
            CheckLandButtons();
        }
        else if (item.layer == waterLayer && fallOnWater)
        {
            changeMoveType.ChangeMoveType(onEnterWaterMove);
        }
    }

    public void UncheckItem(GameObject item)
    {
        if (item.layer == groundLayer)
        {
            grounds.Remove(item);
            CheckLandButtons();
        }
    }

    protected override void CastPlayerJoystick()
    {
        moveDirection = Player.Instance.Joystick;
    }

    /// <summary>
    /// Keeps the previous moveDirection when path finding is inactive. At the target, the lerp
    /// factor is refreshTime * rotateSpeed / 90; for example, rotateSpeed 45 and refreshTime 0.1
    /// give 0.05 per step.
    /// </summary>
    protected override void CastBotMovement()
    {
        if (pathFindAbility.active)
        {
            moveDirection = pathFindAbility.moveDirection;
        }

        if ((animal as Bot).mustLookOnTarget)
        {
            if (pathFindAbility.TargetReached)
            {
                Quaternion look = Quaternion.LookRotation((pathFindAbility.target.position - transform.position).XZ(), Vector3.up);
                animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, look, refreshTime * rotateSpeed / 90);
            }
        }
    }

    /// <summary>
    /// Order matters: the base update runs first, then the passive values overwrite rotateSpeed and
    /// moveSpeed, then the event fires.
    /// </summary>
    public override void UpdateLevel()
    {
        base.UpdateLevel();

        if (passiveManeuverAbility != null)
        {
            rotateSpeed = passiveManeuverAbility.currentVector;
        }

        if (passiveFlySpeedAbility != null)
        {
            moveSpeed = passiveFlySpeedAbility.currentSpeed;
        }

        if (flyUpdateLevelEvent != null)
        {
            flyUpdateLevelEvent();
        }
    }
}
