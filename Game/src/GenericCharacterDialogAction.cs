/*
 * Applies the configured animation state and variation to the character model passed to Setup,
 * then destroys its own GameObject, so each instance acts once.
 */
using UnityEngine;

public class GenericCharacterDialogAction : MonoBehaviour 
{
	public ddCharAnims animationState = ddCharAnims.Emote;
	public ddCharAnimVariationData[] animationVariation = null;
	internal ddCharacterModel Char;
	
	public virtual void Setup(ddCharacterModel ddCharModel) 
	{
		Char = ddCharModel;
		Char.SetAnim(animationState, animationVariation);
		
		Destroy(gameObject);
	}
}
