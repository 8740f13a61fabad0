using UnityEngine;

/// <summary>
/// What one makeup step paints with: its canvas layer, the brush and the eraser, the mask of where
/// it may paint, and the pattern its colours come from.
/// </summary>
public class MakeupStepData
{
	public MakeupStepType stepType;
	public int layerId;
	public Texture2D brushMask;
	public Texture2D eraseMask;
	public Texture2D canvasMask;
	public Texture2D patternMask;
	public TallenorMakeupPattern.FillMode patternFillMode;
}
