/*
 * Base for shop entries that show a mannequin's rendered texture in a RawImage. Initialize runs
 * from Start and OnEnable, creates a mannequin when none is set, copies its texture and reports
 * through InitializeEvent whether a mannequin exists. OnEnable then switches every mannequin
 * animator to unscaled time, so it keeps animating when the time scale is zero, and sets the
 * configured bool or trigger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
	public RawImage skinImage;

	public new Camera camera;

	public Transform mannequinTarget;

	public bool setAnimationBool;

	public string animationBoolToSet;

	public bool setAnimationTrigger;

	public string animationTriggerToSet;

	public bool freezeMannequin;

	public Action<bool> InitializeEvent;

	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public Mannequin mannequin;

	[NonSerialized]
	protected bool initialized;

	public virtual void Initialize()
	{
		if (initialized)
		{
			return;
		}
		// Only in play mode is the item marked done, so edit-mode calls repeat the setup each
		// time.
		if (Application.isPlaying)
		{
			initialized = true;
		}
		if (mannequin == null)
		{
			Mannequin.CreateMannequin(this);
		}
		if (mannequin != null)
		{
			skinImage.texture = mannequin.texture;
		}
		if (InitializeEvent != null)
		{
			InitializeEvent(mannequin != null);
		}
	}

	public void CheckMannequins()
	{
		Mannequin[] componentsInChildren = GetComponentsInChildren<Mannequin>(includeInactive: true);
		// Creates a mannequin only when neither the field nor any child, active or inactive, holds
		// one.
		if (mannequin == null && componentsInChildren.Length == 0)
		{
			Mannequin.CreateMannequin(this);
		}
	}

	public void Start()
	{
		Initialize();
	}

	private void OnEnable()
	{
		Initialize();
		SetAnimatorParameters();
	}

	public void SetAnimatorParameters()
	{
		if (mannequin == null || mannequin.animators == null)
		{
			return;
		}
		mannequin.animators.ForEach(delegate(Animator animator)
		{
			animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		});
		if (setAnimationBool)
		{
			foreach (Animator animator in mannequin.animators)
			{
				animator.SetBool(animationBoolToSet, value: true);
			}
		}
		if (setAnimationTrigger)
		{
			foreach (Animator animator in mannequin.animators)
			{
				animator.SetTrigger(animationTriggerToSet);
			}
		}
	}
}
