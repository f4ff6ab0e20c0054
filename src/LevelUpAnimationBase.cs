/*
 * Gives empty, overridable level-up animation steps, so subclasses override only what they need.
 */
using UnityEngine;
using System.Collections;

public class LevelUpAnimationBase : MonoBehaviour
{
	public virtual void StartAnimation(){}
	public virtual IEnumerator WaitForShowingResult(){yield break;}
	public virtual void FinalizeAnim(){}
	public virtual void Advance(){}
}
