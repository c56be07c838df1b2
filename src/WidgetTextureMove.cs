/*
 * Scrolls one texture offset of a material by movementVector per cycle, each cycle lasting 60 /
 * movementsPerMinutes seconds. Begin picks one of four offset properties from materialType and
 * passes its name to a relative vector2 tween on this component, which reads and writes the offset
 * through the matching property below.
 */
using UnityEngine;

public class WidgetTextureMove : Widget {
	public enum TextureMoveType { Diffuse, Illumination, Reflect, BumpMap }
	#region Editor Instance Variables
	public Vector2 movementVector = Vector2.one;
	public float movementsPerMinutes = 60;
	public int numberOfMovements = -1;
	public GoLoopType loopType = GoLoopType.RestartFromBeginning;
	public GoEaseType movementType = GoEaseType.Linear;
	public Material theMaterial;
	public TextureMoveType materialType;
	public float delay = 0f;
	#endregion
	
	public Material referencedMaterial
	{
		get
		{
			// The assigned material wins; otherwise renderer.material gives the renderer's own
			// material instance.
			if( theMaterial != null )
				return theMaterial;
			return renderer.material;
		}
	}
	
	public Vector2 diffuseOffset
	{
		get { return referencedMaterial.mainTextureOffset; }
		set { referencedMaterial.mainTextureOffset = value; }
	}
	
	public Vector2 illuminationOffset
	{
		// These offsets address named texture slots on the material's shader.
		get { return referencedMaterial.GetTextureOffset( "_Illum" ); }
		set { referencedMaterial.SetTextureOffset( "_Illum", value ); }
	}
	
	public Vector2 reflectOffset
	{
		get { return referencedMaterial.GetTextureOffset( "_Cube" ); }
		set { referencedMaterial.SetTextureOffset( "_Cube", value ); }
	}
	
	/// <summary>
	/// Drives the _BumpMap slot and is the property chosen for the BumpMap type.
	/// </summary>
	public Vector2 specOffset
	{
		get { return referencedMaterial.GetTextureOffset( "_BumpMap" ); }
		set { referencedMaterial.SetTextureOffset( "_BumpMap", value ); }
	}
	
	public override void Begin()
	{
		base.Begin();
		// Diffuse, and any value not matched below, scrolls the main texture offset.
		string propPath = "diffuseOffset";
		if( materialType == TextureMoveType.Illumination ) 
			propPath = "illuminationOffset";
		else if( materialType == TextureMoveType.Reflect ) 
			propPath = "reflectOffset";
		else if( materialType == TextureMoveType.BumpMap ) 
			propPath = "specOffset";
		
		// The relative tween adds movementVector each cycle; example: 30 movements per minute give
		// 2 s per cycle, repeated numberOfMovements times with the chosen loop type.
		Go.to( this,(60.0f/movementsPerMinutes),
		      new GoTweenConfig().vector2Prop( propPath, movementVector, true ).setEaseType( movementType ).setIterations( numberOfMovements, loopType ).onComplete( OnComplete ).setDelay( delay ) ); 
	}
}
