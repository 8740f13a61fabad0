/// <summary>
/// The makeup painted on the face, one step each; None is a category that is not painted.
/// </summary>
public enum MakeupStepType
{
	None = 0,
	LipStick,
	LipGloss,
	Rouge,
	EyeShadow,
	EyeLine
}
