/*
 * Base behaviour for dungeon characters. It holds the stat modifiers, facing and visual helpers
 * that they share. GetIntDirectionFromVector turns a facing vector into a sector index,
 * IntDirection. GetAnimationUsingDirection turns that index into a clip name of the form
 * Anim_angle, and mirrors the transform so that angles 225, 270 and 315 reuse the 135, 90 and 45
 * clips. FlashColor and FadeToColor tag their tweens with id 1024 and kill that id first, so each
 * new color change replaces the one in progress. Sorting order comes from vertical position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonActor : MonoBehaviour {
	public ParticleSystem OnHitParticle;
	public GameObject OnDieParticle;

	public tk2dTextMesh TextOnDamage;
	public tk2dBaseSprite Shadow;

	[HideInInspector] public float AttackPush = 50;
	[HideInInspector] public float PushDampen = 0.8f;
	[HideInInspector] public float MoveSpeedModifier = 1;
	[HideInInspector] public float PowerModifier = 1;
	[HideInInspector] public float SpeedModifier = 1;
	[HideInInspector] public float WisdomModifier = 1;
	[HideInInspector] public float StaminaModifier = 1;
	[HideInInspector] public float CritModifier = 1;
	[HideInInspector] public float DamageModifier = 1;
	[HideInInspector] public float DefenseModifier = 1;

	protected float _HP = -1;
	protected float _RunSpeed = 10;

	protected bool _Dead = false;
	protected bool FlipXOnRotate = true;
	protected bool ControlEnabled = true;
	protected bool AttackEnabled = true;

	protected float WeaponRange = 0.5f;
	protected float SightRange = 50f;
	protected float AttackCooldown = 0.5f;
	protected int MovementAngles = 4;
	protected Vector3 Direction = Vector3.zero;

	protected tk2dBaseSprite BaseSprite;
	protected tk2dSpriteAnimator BaseAnimate;
	protected int IntDirection = 0;

	protected RaycastHit HitRefCache;
	
	protected Color OriginalColor;

	protected float CurrentCooldown = 0;

	/// <summary>
	/// The bare this check uses Unity's overloaded bool, so a destroyed actor yields Vector3.zero
	/// rather than reading a dead collider.
	/// </summary>
	public Vector3 MidPoint {
		get {
			if (this && this.collider) {
				return this.collider.bounds.center;
			}
			return Vector3.zero;
		}
	}

	public Vector3 CurrentDirection {
		get {
			return Direction;
		}
	}

	public float HP { 
		get {
			return _HP;
		} set {
			_HP = value;
		} 
	}
	
	public bool Dead {
		get {
			return _Dead;
		} set {
			_Dead = value;
		}
	}
	
	/// <summary>
	/// The getter applies MoveSpeedModifier but the setter stores the raw base. With a base of 10
	/// and a modifier of 1.5, reading back gives 15.
	/// </summary>
	protected float RunSpeed { 
		get {
			return _RunSpeed * MoveSpeedModifier;
		} set {
			_RunSpeed = value;
		} 
	}

	public virtual void Hit(DungeonActor Attacker, float Damage, Vector3 Direction = default(Vector3), bool Crit = false) {}

	/// <summary>
	/// Clones the template text mesh as a floating number that rises and then fades. A null
	/// template does nothing.
	/// </summary>
	public void CreateText(tk2dTextMesh Text, string Number) {
		if (Text == null) {
			return;
		}
		tk2dTextMesh FloatingText = Text;
		// Activating the template before Instantiate makes the clone start active. The template is
		// hidden again once the clone is set up.
		Text.gameObject.SetActive(true);
		FloatingText = Instantiate(Text, Text.transform.position, Text.transform.rotation) as tk2dTextMesh;
		FloatingText.text = Number;
		
		// The clone is parented to the level rather than to this actor, so it neither follows nor
		// mirrors with the actor.
		if (DBTerrain.CurrentBuilder != null) {
			FloatingText.transform.parent = DBTerrain.CurrentBuilder.transform;
		} else {
			FloatingText.transform.parent = DBTerrain.CurrentTerrain.transform;
		}
		// Ten above the actor's order keeps the number drawn over its sprite.
		FloatingText.SortingOrder = BaseSprite.SortingOrder + 10;
		Text.gameObject.SetActive(false);
		Go.to(FloatingText.transform, 0.5f, new GoTweenConfig().position(Vector3.up * 2,true).setEaseType(GoEaseType.BackOut));
		// The fade starts after 0.725s and lasts 0.125s, so the text is clear by 0.85s, after the
		// 0.5s rise has ended.
		Go.to(FloatingText, 0.125f, new GoTweenConfig().setDelay(0.725f).colorProp("color2", Color.clear, false).colorProp("colorCommit", Color.clear, false));
	}

	/// <summary>
	/// A zero vector keeps the current facing. With four angles, a downward vector gives -v = up,
	/// angle 0, plus the half-sector 45 gives 45, so index 0. A rightward vector gives -v pointing
	/// left with XAngle 180, so the angle becomes 360 - 90 = 270, plus 45 gives 315, so index 3.
	/// </summary>
	public int GetIntDirectionFromVector(Vector3 vector) {
		if (vector == Vector3.zero) {
			return IntDirection;
		}

		float Angle = Vector3.Angle(-vector.normalized, Vector3.up);
		float XAngle = Vector3.Angle(-vector.normalized, Vector3.right);

		if (XAngle > 90) {
			Angle = 360 - Angle;
		}

		// Shifting by half a sector centers each index on its direction instead of starting it
		// there.
		Angle += (360f / MovementAngles) / 2f;
		if (Angle >= 360) {
			Angle -= 360;
		}

		return Mathf.FloorToInt(Angle / (360f / MovementAngles));
	}

	public virtual void PlayAnimation(string Clip, int ForceAngle = -1) {
		if (BaseAnimate != null) {
			PlayAnimation(GetAnimationUsingDirection(Clip, ForceAngle));
		}
	}

	public virtual void PlayAnimation(tk2dSpriteAnimationClip Clip, float OverrideFPS = -1) {
		if (Clip != null && BaseAnimate != null) {
			if (OverrideFPS < 0) {
				OverrideFPS = Clip.fps;
			}
		
			BaseAnimate.Play(Clip, 0, OverrideFPS * MoveSpeedModifier);
		}
	}

	/// <summary>
	/// IntDirection is an index, scaled to degrees here. ForceAngle is already in degrees and
	/// overrides it.
	/// </summary>
	public virtual tk2dSpriteAnimationClip GetAnimationUsingDirection(string Anim, int ForceAngle = -1) {
		if (BaseAnimate == null) {
			return null;
		}

		int Angle = IntDirection * 45;
		if (MovementAngles == 4){
			Angle = IntDirection * 90;
		}
		if (ForceAngle >= 0) {
			Angle = ForceAngle;
		}

		if (FlipXOnRotate) {
			if (Angle == 225) {
				Angle = 135;
				FlipXCoord(true);
			} else if (Angle == 270) {
				Angle = 90;
				FlipXCoord(true);
			} else if (Angle == 315) {
				Angle = 45;
				FlipXCoord(true);
			} else {
				FlipXCoord(false);
			}
		}

		return BaseAnimate.GetClipByName(Anim + "_" + Angle.ToString());
	}

	/// <summary>
	/// Only flips when the sign of the x scale disagrees with Flip, so repeated calls with the same
	/// value change nothing.
	/// </summary>
	protected void FlipXCoord(bool Flip) {
		if (FlipXOnRotate) {
			if (transform.localScale.x > 0 && Flip) {
				transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, 1);
			}
			
			if (transform.localScale.x < 0 && !Flip) {
				transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, 1);
			}
		}
	}

	/// <summary>
	/// Emission stops at TimeToDestroy - EmitPadding and the object is destroyed at TimeToDestroy.
	/// With the defaults, emission stops at 4s and destruction comes at 5s, letting live particles
	/// finish.
	/// </summary>
	public void DismantleParticles(GameObject Obj, float TimeToDestroy = 5f, float EmitPadding = 1f) {
		StartCoroutine(DismantleParticlesRoutine(Obj, TimeToDestroy, EmitPadding));
	}
	
	protected IEnumerator DismantleParticlesRoutine(GameObject Obj, float TimeToDestroy, float EmitPadding) {
		yield return new WaitForSeconds(TimeToDestroy - EmitPadding);
		ParticleSystem[] Particles = Obj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < Particles.Length; ++i) {
			Particles[i].enableEmission = false;
		}
		yield return new WaitForSeconds(EmitPadding);
		Destroy(Obj);
	}

	/// <summary>
	/// This is the inverse of GetIntDirectionFromVector: index 0 maps to a downward vector. Any
	/// count other than 4 or 8 gives zero.
	/// </summary>
	public virtual Vector3 GetDirectionVector() {
		if (MovementAngles == 4) {
			return Quaternion.AngleAxis(IntDirection * 90, -Vector3.forward) * -Vector3.up;
		}
		if (MovementAngles == 8) {
			return Quaternion.AngleAxis(IntDirection * 45, -Vector3.forward) * -Vector3.up;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Must be run through StartCoroutine for the delay to apply.
	/// </summary>
	public IEnumerator PlayClipWithDelay(string ClipName, float Delay) {
		yield return new WaitForSeconds(Delay);
		PlayAnimation(ClipName);
	}
	
	/// <summary>
	/// Sets the color instantly, then tweens back to OriginalColor over 0.25s.
	/// </summary>
	public void FlashColor(Color color) {
		Utils.KillAllTweensWithID(1024, BaseSprite);
		BaseSprite.color = color;
		Go.to(BaseSprite, 0.25f, new GoTweenConfig().setId(1024).colorProp("color", OriginalColor, false));
	}

	public void FadeToColor(Color color, float Duration = 0.25f) {
		Utils.KillAllTweensWithID(1024, BaseSprite);
		Go.to(BaseSprite, Duration, new GoTweenConfig().setId(1024).colorProp("color", color, false));
	}
	
	/// <summary>
	/// For example, y = 3.24 gives order -32 and y = -1 gives 10, so actors lower on screen draw in
	/// front. A disabled collider skips this, which keeps DropSorting's value.
	/// </summary>
	public void UpdateSorting() {
		if (collider.enabled) {
			int Order = -Mathf.RoundToInt(transform.position.y * 10);
			if (BaseSprite.SortingOrder != Order) {
				BaseSprite.SortingOrder = Order;
			}
		}
	}
	
	/// <summary>
	/// Sends the sprite far behind. Disabling the collider also stops UpdateSorting from raising
	/// the order again.
	/// </summary>
	protected void DropSorting() {
		if (BaseSprite != null) {
			BaseSprite.SortingOrder = -1200;
		}
		collider.enabled = false;
	}
}
